/*
 * Drives the battle game end to end: each test builds a fresh BattleScene, places units with a
 * team and position, lets time pass through Frames, and then checks layers, team lists, unit
 * states, panels, pooled effects or saved data. The tests read and write static state such as
 * GameManager.Instance, SaveData.Instance and the Projectiles pool, which is why the assembly
 * attribute turns off parallel runs. Start and Battle are the usual setup paths. Start steps one
 * frame after placing and then calls StartBattle. Battle runs one soldier a side until the scene
 * reports its end.
 */
using System.IO;
using API;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The battle game, through the start's own scene.
public class BattleTests
{
    /// <summary>
    /// The one Step lets the placed units run their first frame before StartBattle; the setup test
    /// shows their layers and team lists are filled by then.
    /// </summary>
    static void Start(BattleScene s)
    {
        Frames.Step();
        s.Manager.StartBattle();
    }

    /// <summary>
    /// Only direct children of the pool's transform are searched. Clones carry Instantiate's
    /// "(Clone)" suffix, so callers pass names such as "Blood(Clone)".
    /// </summary>
    static bool Pooled(string name)
    {
        Transform pool = PathologicalGames.PoolManager.Pools["Projectiles"].transform;
        for (int i = 0; i < pool.childCount; i++) if (pool.GetChild(i).name == name) return true;
        return false;
    }

    /// <summary>
    /// A child without a Text component, or with text that is not a number, throws here and fails
    /// the test.
    /// </summary>
    static float Shown(GameObject panel, int i) { return float.Parse(panel.transform.GetChild(i).GetComponent<UnityEngine.UI.Text>().text); }

    /// <summary>
    /// The grid check uses == null rather than Assert.Null because a destroyed Unity object
    /// compares equal to null while its C# reference is still set.
    /// </summary>
    [Fact]
    public void GridsAreLaidOutAndCampaignRemovesGridB()
    {
        BattleScene s = BattleScene.Build(false);
        Frames.Step();
        Assert.Equal(9, s.Manager.GridA.transform.childCount);
        Transform first = s.Manager.GridA.transform.GetChild(0);
        Assert.Equal(Vector3.zero, first.localPosition);
        Assert.StartsWith("Grid Dark", first.GetComponent<MeshRenderer>().material.name);
        Assert.StartsWith("Grid Light", s.Manager.GridA.transform.GetChild(1).GetComponent<MeshRenderer>().material.name);
        Assert.True(s.Manager.GridB == null);
    }

    /// <summary>
    /// The last argument of the yaw asserts is a precision of 3 decimal places. The Levels check
    /// after a second Step shows only the first entry is filled.
    /// </summary>
    [Fact]
    public void UnitSetupPutsUnitsOnTheirLayersListsAndFacings()
    {
        BattleScene s = BattleScene.Build(false);
        NPCBehaviour giant = s.Place(s.Giant, NPCTeams.TeamA, new Vector3(0, 0, -5));
        NPCBehaviour tower = s.Place(s.Tower, NPCTeams.TeamB, new Vector3(0, 0, 5));
        Frames.Step();
        Assert.Equal(new[] { 10, 11 }, new[] { giant.gameObject.layer, tower.gameObject.layer });
        Assert.Same(giant, s.Manager.TeamA_NPC[0].AI);
        Assert.Same(tower.transform, s.Manager.TeamB_NPC[0].AITransform);
        Assert.Single(s.Manager.TeamB_NPCManager);
        Assert.Equal(180, tower.transform.rotation.eulerAngles.y, 3);
        Assert.Equal(0, giant.transform.rotation.eulerAngles.y, 3);
        Assert.Equal(0.5f, giant.GetComponentInChildren<Animator>().speed);
        Assert.Equal("TeamB", giant.GetComponent<NPCWeapon>().TargetMask);
        Frames.Step();
        Assert.True(tower.Levels[0] != null);
        Assert.True(tower.Levels[1] == null && tower.Levels[2] == null);
    }

    /// <summary>
    /// StartsWith lets the material name carry a suffix after the colour and type.
    /// </summary>
    [Fact]
    public void TeamColoursFollowTeamAndType()
    {
        BattleScene s = BattleScene.Build(false);
        NPCBehaviour a = s.Place(s.Soldier, NPCTeams.TeamA, new Vector3(0, 0, -5));
        NPCBehaviour b = s.Place(s.Archer, NPCTeams.TeamB, new Vector3(0, 0, 5));
        Frames.Step();
        Assert.StartsWith("Blue Soldier", a.GetComponentInChildren<SkinnedMeshRenderer>().material.name);
        Assert.StartsWith("Red Archer", b.GetComponentInChildren<SkinnedMeshRenderer>().material.name);
    }

    /// <summary>
    /// The popup is checked at 1 second and again 2.1 seconds later, so it must close somewhere
    /// between 1 and 3.1 seconds after StartBattle. Nothing else may change: the unit stays Idle
    /// and the placement panel stays up.
    /// </summary>
    [Fact]
    public void StartWithOneSideEmptyShowsThePopupAndStartsNothing()
    {
        BattleScene s = BattleScene.Build(false);
        NPCBehaviour a = s.Place(s.Soldier, NPCTeams.TeamA, new Vector3(0, 0, -5));
        Frames.Step();
        s.Manager.StartBattle();
        Frames.Run(1);
        Assert.Equal(Vector3.one, s.Manager.info.PopUp.transform.localScale);
        Assert.Equal(s.Manager.info.Text, s.Manager.info.PopUp.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Frames.Run(2.1f);
        Assert.Equal(Vector3.zero, s.Manager.info.PopUp.transform.localScale);
        Assert.Equal(NPCStates.Idle, a.GetComponent<NPCStateManager>().State);
        Assert.False(GameManager.Instance.BattleStarted);
        Assert.True(s.BattlePanel.activeSelf);
    }

    /// <summary>
    /// Both units have left Idle 0.3 seconds after the start, the placement grid and panel are
    /// hidden, and the pause control is shown.
    /// </summary>
    [Fact]
    public void StartWithBothSidesRunsEveryUnitAndHidesPlacement()
    {
        BattleScene s = BattleScene.Build(false);
        NPCBehaviour a = s.Place(s.Soldier, NPCTeams.TeamA, new Vector3(0, 0, -5));
        NPCBehaviour b = s.Place(s.Archer, NPCTeams.TeamB, new Vector3(0, 0, 5));
        Start(s);
        Frames.Run(0.3f);
        Assert.NotEqual(NPCStates.Idle, a.GetComponent<NPCStateManager>().State);
        Assert.NotEqual(NPCStates.Idle, b.GetComponent<NPCStateManager>().State);
        Assert.False(a.GetComponent<BoxCollider>().enabled);
        Assert.False(s.BattlePanel.activeSelf || s.Manager.GridA.activeSelf);
        Assert.True(s.Manager.Pause.activeSelf && GameManager.Instance.BattleStarted);
    }

    /// <summary>
    /// The asserts use exact equality, so each slide must end exactly on the target's position, not
    /// merely near it, within its one second.
    /// </summary>
    [Fact]
    public void PanelSlidesOutAndIn()
    {
        BattleScene s = BattleScene.Build(false);
        s.Manager.MoveOut();
        Frames.Run(1);
        Assert.Equal(s.Manager.info.Out.transform.position, s.BattlePanel.transform.position);
        s.Manager.MoveIn();
        Frames.Run(1);
        Assert.Equal(s.Manager.info.In.transform.position, s.BattlePanel.transform.position);
    }

    /// <summary>
    /// The first hit must leave the soldier between 0 and 100 health and put a Blood clone in the
    /// pool. After death, b compares equal to null yet b.GetComponentInChildren still answers, so
    /// the object is destroyed in Unity's sense while its C# object can still be read.
    /// </summary>
    [Fact]
    public void MeleeFightEndsInDeathWithRagdollAndBlood()
    {
        BattleScene s = BattleScene.Build(false);
        NPCBehaviour a = s.Place(s.Giant, NPCTeams.TeamA, new Vector3(0, 0, -4));
        NPCBehaviour b = s.Place(s.Soldier, NPCTeams.TeamB, new Vector3(0, 0, 4));
        Start(s);
        Assert.True(Frames.RunUntil(() => b.Health < 100 && b.Health > 0, 20));
        Assert.True(Pooled("Blood(Clone)"));
        Assert.True(Frames.RunUntil(() => b.name.EndsWith("(DEAD)"), 20));
        Assert.Empty(s.Manager.TeamB_NPC);
        Assert.True(b == null);
        Assert.NotNull(GameObject.Find("RagDoll(Clone)"));
        Assert.False(b.GetComponentInChildren<SkinnedMeshRenderer>().enabled);
    }

    /// <summary>
    /// Health is raised to 1000 so one shot cannot kill. The first drop must equal exactly one
    /// Damage: with Damage 10, for example, health reads 990, showing the first bullet landed once.
    /// </summary>
    [Fact]
    public void ProjectileUnitShootsBulletsThatDamage()
    {
        BattleScene s = BattleScene.Build(false);
        NPCBehaviour a = s.Place(s.Archer, NPCTeams.TeamA, new Vector3(0, 0, -6));
        NPCBehaviour b = s.Place(s.Soldier, NPCTeams.TeamB, new Vector3(0, 0, 6));
        b.Health = 1000;
        Start(s);
        Assert.True(Frames.RunUntil(() => b.Health < 1000, 20));
        Assert.Equal(1000 - a.Damage, b.Health);
        Assert.True(Pooled("Bullet(Clone)"));
        Assert.Equal(NPCStates.Attack, a.GetComponent<NPCStateManager>().State);
    }

    /// <summary>
    /// The airplane at (0,3,3) is the nearest enemy, about 4.24 from the origin, but it flies. The
    /// soldier at z 8 is the nearest ground enemy, and the one at z 12 is farther. The target
    /// chosen after 0.25 seconds must be the z 8 soldier.
    /// </summary>
    [Fact]
    public void MeleeUnitPassesOverANearerAirplaneForTheNearestGroundEnemy()
    {
        BattleScene s = BattleScene.Build(false);
        NPCBehaviour a = s.Place(s.Soldier, NPCTeams.TeamA, new Vector3(0, 0, 0));
        s.Place(s.Soldier, NPCTeams.TeamB, new Vector3(0, 0, 12));
        s.Place(s.Airplane, NPCTeams.TeamB, new Vector3(0, 3, 3));
        NPCBehaviour near = s.Place(s.Soldier, NPCTeams.TeamB, new Vector3(0, 0, 8));
        Start(s);
        Frames.Run(0.25f);
        Assert.Same(near, a.TargetAI_B);
    }

    /// <summary>
    /// The tower lies straight ahead along +z from the plane, both at x 0, so the heading it turns
    /// toward is yaw 0. Starting from yaw 340, the short way is upward through 360.
    /// </summary>
    [Fact]
    public void AirplaneRetreatsAfterEachShotAndComesBack()
    {
        BattleScene s = BattleScene.Build(false);
        NPCBehaviour plane = s.Place(s.Airplane, NPCTeams.TeamA, new Vector3(0, 6, -12));
        NPCBehaviour b = s.Place(s.Tower, NPCTeams.TeamB, new Vector3(0, 0, 8));
        Start(s);
        NPCStateManager state = plane.GetComponent<NPCStateManager>();
        Assert.True(Frames.RunUntil(() => plane.NPC_Mover.RotateSpeed < 100, 1));
        plane.transform.rotation = Quaternion.Euler(0, 340, 0);
        Frames.Step();
        Assert.InRange(plane.transform.rotation.eulerAngles.y, 340, 360); // the short way round, past 360 to 0
        Assert.True(Frames.RunUntil(() => state.State == NPCStates.Retreat, 30));
        Frames.Run(0.1f);
        Assert.NotNull(plane.newPoint);
        Transform point = plane.newPoint;
        Assert.Equal(6, point.position.y, 3); // ahead of the plane, at its own height
        // The return to Search must come within retreatCoolDown plus half a second. One more Step
        // then must have destroyed the retreat point and cleared newPoint.
        Assert.True(Frames.RunUntil(() => state.State == NPCStates.Search, plane.retreatCoolDown + 0.5f));
        Frames.Step();
        Assert.True(point == null && plane.newPoint == null);
    }

    /// <summary>
    /// Tower health 100000 keeps the tower standing throughout. After the first damage, the camera
    /// must still be at rest at 0.44 s, moved by 0.54 s, and back exactly at rest by 1.04 s.
    /// </summary>
    [Fact]
    public void GiantHitShakesTheCameraAndTowerAimsItsTurret()
    {
        BattleScene s = BattleScene.Build(false);
        NPCBehaviour giant = s.Place(s.Giant, NPCTeams.TeamA, new Vector3(4, 0, 0));
        NPCBehaviour tower = s.Place(s.Tower, NPCTeams.TeamB, new Vector3(0, 0, 4));
        tower.Health = 100000;
        Start(s);
        Vector3 rest = s.MainCamera.transform.position;
        Assert.True(Frames.RunUntil(() => tower.Health < 100000, 20));
        Frames.Run(0.44f);
        Assert.Equal(rest, s.MainCamera.transform.position);
        Frames.Run(0.1f);
        Assert.NotEqual(rest, s.MainCamera.transform.position);
        Frames.Run(0.5f);
        Assert.Equal(rest, s.MainCamera.transform.position);
        Assert.True(giant.Health < 300);
        // The aim is compared in the ground plane only. A dot product above 0.9 means the turret
        // faces within about 25.8 degrees of the giant.
        Vector3 aim = giant.transform.position - tower.Turret.transform.position;
        aim.y = 0;
        Assert.True(Vector3.Dot(aim.normalized, tower.Turret.transform.forward) > 0.9f);
        // The beam must run from the turret's position to within 0.01 of the giant.
        LineRenderer line = PathologicalGames.PoolManager.Pools["Projectiles"].GetComponentInChildren<LineRenderer>();
        Assert.Equal(tower.Turret.transform.position, line.GetPosition(0));
        Assert.True(Vector3.Distance(giant.transform.position, line.GetPosition(1)) < 0.01f);
        Assert.NotEqual(NPCStates.Idle, tower.GetComponent<NPCStateManager>().State);
    }

    // One unit a side; the loser has 1 health. Returns the panel that shows.
    static BattleScene Battle(bool sandbox, NPCTeams loser)
    {
        BattleScene s = BattleScene.Build(sandbox);
        NPCBehaviour a = s.Place(s.Soldier, NPCTeams.TeamA, new Vector3(0, 0, -4));
        NPCBehaviour b = s.Place(s.Soldier, NPCTeams.TeamB, new Vector3(0, 0, 4));
        (loser == NPCTeams.TeamA ? a : b).Health = 1;
        Start(s);
        // s.Ended is the only exit, with a limit of 30 passed to RunUntil.
        Assert.True(Frames.RunUntil(() => s.Ended, 30));
        return s;
    }

    /// <summary>
    /// The six values come from the first six children of whichever end panel shows: 1,1,0,1,0,1
    /// when TeamA wins and 1,0,1,1,1,0 when it loses. A loss also records LooseReason 1, and a win
    /// records TaskCompleted.
    /// </summary>
    [Theory]
    [InlineData(NPCTeams.TeamB, new float[] { 1, 1, 0, 1, 0, 1 })]
    [InlineData(NPCTeams.TeamA, new float[] { 1, 0, 1, 1, 1, 0 })]
    public void CampaignEndShowsItsPanelNumbersAndRecord(NPCTeams loser, float[] numbers)
    {
        BattleScene s = Battle(false, loser);
        bool won = loser == NPCTeams.TeamB;
        GameObject panel = won ? s.Manager.BattleCompleted : s.Manager.BattleLoose;
        Assert.True(panel.activeSelf && !(won ? s.Manager.BattleLoose : s.Manager.BattleCompleted).activeSelf);
        Assert.Equal(numbers, new[] { Shown(panel, 0), Shown(panel, 1), Shown(panel, 2), Shown(panel, 3), Shown(panel, 4), Shown(panel, 5) });
        Assert.Equal(won, GameManager.Instance.TaskCompleted);
        if (!won) Assert.Equal(1, GameManager.Instance.LooseReason);
        Assert.True(s.Manager.camm.activeSelf);
        Assert.Equal(s.Units[won ? 1 : 0].transform.position, s.Manager.camm.transform.position);
    }

    /// <summary>
    /// The expected total is taken from the gem count read before the battle, not a fixed number.
    /// In sandbox mode a TeamA loss still shows BattleCompleted and adds 10 gems. The save file
    /// must contain "Gems": with that new total, so the reward is written to disk as well as held
    /// in SaveData.
    /// </summary>
    [Fact]
    public void SandboxKeepsBothGridsAndEitherSideGoneGivesSavedGems()
    {
        int gems = SaveData.Instance.Gems;
        BattleScene s = Battle(true, NPCTeams.TeamA);
        Assert.True(s.Manager.GridB != null);
        Assert.Equal(9, s.Manager.GridB.transform.childCount);
        Assert.True(s.Manager.BattleCompleted.activeSelf);
        Assert.Equal(gems + 10, SaveData.Instance.Gems);
        Assert.Contains("\"Gems\":" + (gems + 10), File.ReadAllText(GSF_SaveLoad.SavePath));
    }

    /// <summary>
    /// a is 2 from its set target b but only 1 from c, which is also TeamB. a must still hold b, so
    /// the given target is not swapped for a nearer enemy. a must be attacking within 0.15 s and
    /// must hurt b within 3.
    /// </summary>
    [Fact]
    public void MainMenuUnitsAttackTheTargetsTheSceneGave()
    {
        BattleScene s = BattleScene.Build(false);
        NPCBehaviour a = s.Place(s.Soldier, NPCTeams.TeamA, new Vector3(0, 0, -1));
        NPCBehaviour b = s.Place(s.Giant, NPCTeams.TeamB, new Vector3(0, 0, 1));
        NPCBehaviour c = s.Place(s.Soldier, NPCTeams.TeamB, new Vector3(0, 0, -2));
        BattleScene.Target(a, b);
        c.MainMenuCheck = true;
        c.TargetAI_B = a; // a target with no transform: Attack sends it to Chase, which must measure to a
        Frames.Step();
        s.Manager.StartBattleForMainMenu();
        Frames.Run(0.15f);
        Assert.Equal(NPCStates.Attack, a.GetComponent<NPCStateManager>().State);
        Assert.True(Frames.RunUntil(() => b.Health < 300, 3));
        Assert.Same(b, a.TargetAI_B);
    }
}
