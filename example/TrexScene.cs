/*
 * Builds the T-Rex course in code and plays it, reporting events as the simulation produces them.
 * Build lays the obstacles along +z in course order and gives both dummies one shared Explosion
 * prefab. Play steps up to 3000 frames and turns checks on positions, colliders and Animator
 * parameters into one-time lines through once. It stops when the camera is seen orbiting the dead
 * T-Rex, then prints the camera for two more seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Effects;

/// <summary>
/// The T-Rex run as a Unity scene would hold it: a ground box, the T-Rex, the scene controller, the
/// following camera, and down the course along +z its checkpoints, obstacles and dummies.
/// </summary>
public class TrexScene
{
    public GameObject Trex, Camera, Construction, Wall, Crate;
    public Animator Anim;
    public DummyController Dummy, DangerousDummy;
    public List<GameObject> CheckPoints = new List<GameObject>();

    static GameObject Box(string name, string tag, Vector3 position, Vector3 size, bool trigger)
    {
        GameObject g = BattleScene.Make(name, null, position);
        g.tag = tag;
        BoxCollider box = g.AddComponent<BoxCollider>();
        box.size = size;
        // Raising the collider centre by half the height makes every box rest on its position: the
        // ground at y -1 with height 1 spans y -1 to 0.
        box.center = new Vector3(0, size.y / 2, 0);
        box.isTrigger = trigger;
        return g;
    }

    public static TrexScene Build(SceneState state)
    {
        Frames.Reset();
        TrexScene s = new TrexScene();
        // At 300 long and centred on z 100, the ground runs from z -50 to 250, past the last dummy
        // at 158.
        Box("Ground", "Untagged", new Vector3(0, -1, 100), new Vector3(60, 1, 300), false);
        GameObject controller = new GameObject("SceneController");
        controller.tag = "GameController";
        // The scene state is set on the object tagged GameController before any frame runs.
        controller.AddComponent<SceneControllerScript>().currentSceneState = state;

        s.Trex = Box("TRex", "Player", Vector3.zero, new Vector3(1.5f, 3, 4), false);
        s.Anim = s.Trex.AddComponent<Animator>();
        Rigidbody body = s.Trex.AddComponent<Rigidbody>();
        body.mass = 100;
        body.drag = 2;
        s.Trex.AddComponent<TyrannosaurusController>();
        BattleScene.Make("head", s.Trex.transform, new Vector3(0, 3, 2));

        s.Camera = BattleScene.Make("Main Camera", null, new Vector3(0, 6, -10));
        // Pitched down 20 degrees and turned to yaw 310; Play watches this yaw fall to detect the
        // orbit.
        s.Camera.transform.rotation = Quaternion.Euler(20, 310, 0);
        s.Camera.tag = "MainCamera";
        s.Camera.AddComponent<Camera>();
        s.Camera.AddComponent<TargetFollow>().targetToFollow = s.Trex.transform;

        GameObject explosion = Frames.Prefab("Explosion");
        explosion.AddComponent<ExplosionPhysicsForce>();
        explosion.AddComponent<ParticleSystemMultiplier>();

        // Course order along z: CheckPoint_Run 6, Construction 30, Wall 65, Dummy 100, Crate 120,
        // CheckPoint_Walk 135, CheckPoint_Steal 150, DangerousDummy 158.
        s.CheckPoint("CheckPoint_Run", 6);
        s.Construction = Box("Construction", "Construction", new Vector3(0, 0, 30), new Vector3(4, 1, 1), false);
        // At 2.4 wide and placed at x -1, the Wall spans x -2.2 to 0.2, so it covers the centre
        // line at x 0.
        s.Wall = Box("Wall", "Wall", new Vector3(-1, 0, 65), new Vector3(2.4f, 3, 1), false);
        s.Dummy = MakeDummy("Dummy", new Vector3(1.1f, 0, 100), explosion);
        s.Crate = Box("Crate", "Untagged", new Vector3(2.5f, 0, 120), Vector3.one, false);
        s.Crate.AddComponent<Rigidbody>().drag = 2;
        s.CheckPoint("CheckPoint_Walk", 135);
        s.CheckPoint("CheckPoint_Steal", 150);
        s.DangerousDummy = MakeDummy("DangerousDummy", new Vector3(0, 0, 158), explosion);
        return s;
    }

    void CheckPoint(string name, float z)
    {
        // At 60 wide and 4 high, each checkpoint is a trigger spanning the ground's full width.
        CheckPoints.Add(Box(name, "checkPoint", new Vector3(0, 0, z), new Vector3(60, 4, 1), true));
    }

    static DummyController MakeDummy(string tag, Vector3 position, GameObject explosion)
    {
        // Every dummy object is named Dummy; the tag passed in tells the two kinds apart.
        DummyController dummy = Box("Dummy", tag, position, new Vector3(1, 2, 1), true).AddComponent<DummyController>();
        dummy.Explosion = explosion;
        return dummy;
    }

    /// <summary>Runs the course, printing the T-Rex and the camera twice a game second and each event as it happens.</summary>
    public static void Play(Action<string> print)
    {
        TrexScene s = Build(SceneState.Game);
        HashSet<string> seen = new HashSet<string>();
        // Prints an event on the first frame its condition holds; seen also ends the loop once the
        // orbit line is in it.
        void once(bool happened, string what, string detail = "") { if (happened && seen.Add(what)) print($"t={Time.time:0.00}s  {what}{detail}"); }
        Vector3 dummyStart = s.Dummy.transform.position;
        for (int frame = 1; frame <= 50 * 60 && !seen.Contains("the camera orbits the dead T-Rex"); frame++)
        {
            // Sampled before the step, so a decrease during this frame can be detected.
            float yaw = s.Camera.transform.rotation.eulerAngles.y;
            Frames.Step();
            Vector3 p = s.Trex.transform.position;
            // The T-Rex box reaches 2 ahead of its position, and the margin here is 2.5, so
            // CheckPoint_Run at z 6 is reported once p.z passes 3.5.
            foreach (GameObject cp in s.CheckPoints) once(p.z + 2.5f > cp.transform.position.z, "reaches " + cp.name);
            once(s.Anim.GetBool("isJump"), "jumps");
            once(!s.Construction.GetComponent<BoxCollider>().enabled, "touched the Construction, which no longer collides");
            once(s.Anim.GetFloat("Horz") != 0, "steers away from the Wall");
            // A destroyed Unity object compares equal to null; these checks rely on that to spot
            // the blown-up Dummy.
            once(s.Dummy != null && s.Dummy.transform.parent == null && s.Dummy.transform.position != dummyStart, "the Dummy runs");
            once(s.Anim.GetBool("Attack"), "attacks the Dummy");
            once(s.Dummy != null && s.Dummy.transform.parent != null, "the Dummy is caught in the head");
            once(s.Dummy == null, "the Dummy is blown up");
            Vector3 crate = s.Crate.GetComponent<Rigidbody>().velocity;
            // A sqrMagnitude above 0.01 means a speed above 0.1.
            once(crate.sqrMagnitude > 0.01f, "the explosion pushes the crate", ": velocity " + crate);
            once(s.Anim.GetBool("isSteal"), "isSteal: the camera turns");
            once(s.DangerousDummy != null && s.DangerousDummy.transform.parent != null, "the DangerousDummy is caught");
            once(s.Anim.GetBool("isDie"), "the T-Rex dies");
            // A falling yaw counts as orbiting only after the death has been seen.
            once(seen.Contains("the T-Rex dies") && s.Camera.transform.rotation.eulerAngles.y < yaw, "the camera orbits the dead T-Rex");
            if (frame % 25 == 0)
                print($"t={Time.time:0.0}s  T-Rex {p} v {s.Trex.GetComponent<Rigidbody>().velocity}  Vert {s.Anim.GetFloat("Vert"):0.00} Horz {s.Anim.GetFloat("Horz"):0.00}"
                    + $" isJump {s.Anim.GetBool("isJump")} isSteal {s.Anim.GetBool("isSteal")} isDie {s.Anim.GetBool("isDie")}  camera {s.Camera.transform.position} yaw {s.Camera.transform.rotation.eulerAngles.y:0.0}");
        }
        // Four half-second runs print the camera for two more seconds.
        for (int i = 0; i < 4; i++)
        {
            Frames.Run(0.5f);
            print($"t={Time.time:0.0}s  camera {s.Camera.transform.position} yaw {s.Camera.transform.rotation.eulerAngles.y:0.0}");
        }
    }
}
