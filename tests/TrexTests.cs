/*
 * Drives the T-Rex run through TrexScene.Build, either in Game state, where the T-Rex and camera
 * move, or in MainMenu, where the T-Rex stays put. The tests check Animator parameters, Rigidbody
 * velocities and the camera pose as time passes. They also check an explosion's push on nearby
 * crates and the SplineNode constructors.
 */
using UnityEngine;
using Xunit;

// The T-Rex run, through the start's own scene, and the spline data.
public class TrexTests
{
    /// <summary>
    /// The camera's x and y must be exactly unchanged after 4 seconds. It must end between 0.01 and
    /// 2 units behind the T-Rex along z, so it trails without catching up.
    /// </summary>
    [Fact]
    public void CameraKeepsItsXAndYAndEasesItsZTowardTheTrex()
    {
        TrexScene s = TrexScene.Build(SceneState.Game);
        Vector3 start = s.Camera.transform.position;
        Frames.Run(4);
        Vector3 p = s.Camera.transform.position;
        Assert.Equal(start.x, p.x);
        Assert.Equal(start.y, p.y);
        float gap = s.Trex.transform.position.z - p.z;
        Assert.InRange(gap, 0.01f, 2);
    }

    [Fact]
    public void TrexDoesNothingInTheMainMenu()
    {
        TrexScene s = TrexScene.Build(SceneState.MainMenu);
        Frames.Run(2);
        Assert.Equal(0, s.Anim.GetFloat("Vert"));
        Assert.Equal(0, s.Trex.transform.position.z, 3);
    }

    /// <summary>
    /// The course is checked as one sequence of stages. Vert is 0.5 after a second, then 1 with
    /// forward speed above 7. The jump comes before the Construction, whose collider then turns
    /// off. A turn follows with Horz and x velocity both positive. The Attack parents the Dummy to
    /// "head", turns its collider off and destroys it within 1.2 s. The T-Rex slows back to x 0 and
    /// steals while the camera yaws up. Death removes DangerousDummy and the camera yaws back down.
    /// The yaw comparisons assume the angle does not wrap past 0 or 360.
    /// </summary>
    [Fact]
    public void TrexRunsTheCourseInOrder()
    {
        TrexScene s = TrexScene.Build(SceneState.Game);
        Rigidbody body = s.Trex.GetComponent<Rigidbody>();
        Frames.Run(1);
        Assert.Equal(0.5f, s.Anim.GetFloat("Vert"));
        Assert.True(Frames.RunUntil(() => s.Anim.GetFloat("Vert") == 1, 5));
        Assert.True(body.velocity.z > 7);
        Assert.True(Frames.RunUntil(() => s.Anim.GetBool("isJump"), 5));
        Assert.True(s.Trex.transform.position.z < s.Construction.transform.position.z);
        Assert.True(Frames.RunUntil(() => !s.Construction.GetComponent<BoxCollider>().enabled, 2));
        Assert.True(Frames.RunUntil(() => s.Anim.GetFloat("Horz") > 0 && body.velocity.x > 0, 2));
        Assert.True(Frames.RunUntil(() => s.Dummy.transform.parent != null, 15));
        Assert.True(s.Anim.GetBool("Attack"));
        Assert.Equal("head", s.Dummy.transform.parent.name);
        Assert.False(s.Dummy.GetComponent<Collider>().enabled);
        Assert.True(Frames.RunUntil(() => s.Dummy == null, 1.2f));
        Assert.True(Frames.RunUntil(() => s.Anim.GetFloat("Vert") < 1, 5));
        Assert.Equal(0, s.Trex.transform.position.x);
        Assert.True(Frames.RunUntil(() => s.Anim.GetBool("isSteal"), 10));
        float yaw = s.Camera.transform.rotation.eulerAngles.y;
        Frames.Run(1);
        Assert.True(s.Camera.transform.rotation.eulerAngles.y > yaw);
        Assert.True(Frames.RunUntil(() => s.Anim.GetBool("isDie"), 15));
        Assert.True(s.DangerousDummy == null);
        yaw = s.Camera.transform.rotation.eulerAngles.y;
        Frames.Run(1);
        Assert.True(s.Camera.transform.rotation.eulerAngles.y < yaw);
    }

    /// <summary>
    /// The crate and its twin sit 4 units either side of the Dummy on x. After BlowUp their x
    /// velocities must be equal and opposite to 4 decimals. The twin gets an extra BoxCollider, so
    /// equal speeds show that more colliders on one body do not add pushes. The copy 11 units away
    /// on z must not move at all.
    /// </summary>
    [Fact]
    public void ExplosionPushesEachBodyInItsRadiusOnce()
    {
        TrexScene s = TrexScene.Build(SceneState.MainMenu);
        Vector3 at = s.Dummy.transform.position;
        s.Crate.transform.position = at + new Vector3(4, 0, 0);
        GameObject twin = Object.Instantiate(s.Crate, at + new Vector3(-4, 0, 0), Quaternion.identity);
        twin.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
        GameObject far = Object.Instantiate(s.Crate, at + new Vector3(0, 0, 11), Quaternion.identity);
        s.Dummy.BlowUp();
        Frames.Run(0.1f);
        Vector3 v = s.Crate.GetComponent<Rigidbody>().velocity, w = twin.GetComponent<Rigidbody>().velocity;
        Assert.True(v.x > 0 && w.x < 0);
        Assert.Equal(v.x, -w.x, 4);
        Assert.Equal(Vector3.zero, far.GetComponent<Rigidbody>().velocity);
    }

    /// <summary>
    /// The value constructor's leave time is the sum of the two floats after the rotation: 2 + 0.5
    /// = 2.5. The copy keeps point, ease and leave time. The transform constructor takes world
    /// position and rotation, and its single float 1.5 is the whole leave time.
    /// </summary>
    [Fact]
    public void SplineNodesFromValuesTransformOrCopy()
    {
        SplineNode a = new SplineNode("a", new Vector3(1, 2, 3), Quaternion.identity, 2, 0.5f, new Vector2(0.1f, 0.9f));
        Assert.Equal(2.5f, a.GetLeaveTime());
        SplineNode copy = new SplineNode(a);
        Assert.Equal(a.Point, copy.Point);
        Assert.Equal(a.EaseIO.y, copy.EaseIO.y);
        Assert.Equal(a.GetLeaveTime(), copy.GetLeaveTime());
        GameObject g = new GameObject("node");
        g.transform.position = new Vector3(4, 5, 6);
        g.transform.rotation = Quaternion.Euler(0, 90, 0);
        SplineNode fromTransform = new SplineNode("t", g.transform, 1.5f);
        Assert.Equal(g.transform.position, fromTransform.Point);
        Assert.Equal(g.transform.rotation, fromTransform.Rot);
        Assert.Equal(1.5f, fromTransform.GetLeaveTime());
    }
}
