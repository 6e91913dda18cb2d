/*
 * Builds the whole battle in code and keeps handles to what the runner needs. Build wires up the
 * NPCManager while its object is inactive and switches it on only once every field is set. It then
 * calls MakePrefabs, which makes the shared effect and projectile objects before Unit reads them.
 * Place copies a prefab onto a team and records it in Units, which the runner walks to report each
 * unit. Target prepares main-menu pairs, and Ended says whether either result panel is showing.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle scene as a Unity scene would hold it: NPCManager with its grids, UI objects and popup,
/// the "Projectiles" pool, a ground box, the main camera, and a prefab of every kind of unit.
/// </summary>
public class BattleScene
{
    public NPCManager Manager;
    public GameObject MainCamera, BattlePanel;
    public GameObject Soldier, Archer, Giant, Tower, Tank, Airplane;
    /// <summary>
    /// Every unit made by Place, in placement order; the prefabs themselves are not in it.
    /// </summary>
    public List<NPCBehaviour> Units = new List<NPCBehaviour>();
    /// <summary>
    /// Shared by the unit prefabs and set in MakePrefabs before any Unit call, since Unit hands
    /// bullet to each ranged weapon.
    /// </summary>
    GameObject blood, bullet, ray, wreck;

    /// <summary>
    /// SetParent with worldPositionStays false makes position local to the parent, or a world
    /// position when parent is null.
    /// </summary>
    public static GameObject Make(string name, Transform parent, Vector3 position)
    {
        GameObject g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        g.transform.localPosition = position;
        return g;
    }

    /// <summary>
    /// A bare material known only by its name, which the runner prints to show team colours.
    /// </summary>
    static Material Mat(string name) { return new Material { name = name }; }

    public static BattleScene Build(bool sandbox)
    {
        Frames.Reset();
        GameManager.Instance.Sandbox = sandbox;
        BattleScene s = new BattleScene();
        // A box centred at y -0.5 with height 1 puts the ground's top face at y 0, spanning x and
        // z from -100 to 100.
        Make("Ground", null, new Vector3(0, -0.5f, 0)).AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
        s.MainCamera = Make("Main Camera", null, new Vector3(0, 15, -25));
        // Camera.main finds the camera by this tag.
        s.MainCamera.tag = "MainCamera";
        s.MainCamera.AddComponent<Camera>();
        s.MainCamera.AddComponent<CameraMovement>();

        // Unity defers Awake for components added to an inactive object, so poolName is already
        // set when the pool wakes on SetActive(true). ProjectileBullet later looks the pool up
        // under this name.
        GameObject pool = Make("Projectiles", null, Vector3.zero);
        pool.SetActive(false);
        pool.AddComponent<SpawnPool>().poolName = "Projectiles";
        pool.SetActive(true);

        GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
        s.BattlePanel = new GameObject("BattlePanel", typeof(RectTransform));
        s.BattlePanel.transform.SetParent(canvas.transform);
        // NPCManager.Reference reads this component back below to reach the placement panel.
        canvas.AddComponent<ActiveDeactiveBattleStarted>().BattlePanel = s.BattlePanel;

        GameObject manager = new GameObject("NPCManager");
        // Kept inactive so that any Awake or OnEnable of NPCManager, which Unity defers, sees the
        // fields set below.
        manager.SetActive(false);
        NPCManager m = s.Manager = manager.AddComponent<NPCManager>();
        m.Reference = canvas.GetComponent<ActiveDeactiveBattleStarted>();
        m.offsetPoint = Frames.Prefab("OffsetPoint");
        m.offsetPoint.AddComponent<DestroyObject>();
        // Both grids sit just above the ground's top. A lies on team A's side at negative z, and B
        // on team B's side.
        m.GridA = Make("GridA", null, new Vector3(-3, 0.01f, -12));
        m.GridB = Make("GridB", null, new Vector3(-3, 0.01f, 8));
        m.Rows = 3;
        m.Columns = 3;
        m.CellOffset = 2;
        m.Cell = Frames.Prefab("Cell");
        m.Cell.AddComponent<MeshRenderer>();
        m.TeamAM1 = Mat("Grid Light");
        m.TeamAM2 = Mat("Grid Dark");
        // Only Soldier and Archer have entries. Giant, Tank, Airplane and MageTower are built with
        // NPCTypes.Soldier, so they match their team's soldier material.
        m.TeamAMaterials = new[] { Colour(NPCTypes.Soldier, "Blue Soldier"), Colour(NPCTypes.Archer, "Blue Archer") };
        m.TeamBMaterials = new[] { Colour(NPCTypes.Soldier, "Red Soldier"), Colour(NPCTypes.Archer, "Red Archer") };
        // Each call returns the panel's six Text fields in the order Panel creates them, and their
        // parent is the panel itself.
        Text[] won = Panel(canvas, "BattleCompleted"), lost = Panel(canvas, "BattleLoose");
        m.BattleCompleted = won[0].transform.parent.gameObject;
        m.BattleLoose = lost[0].transform.parent.gameObject;
        // Indices 0 to 2 are team A's total, killed and dead, and 3 to 5 are team B's, matching
        // the labels in Panel.
        m.CompleteGameTotalTeamA = won[0]; m.CompleteGameKilledTeamA = won[1]; m.CompleteGameDeadTeamA = won[2];
        m.CompleteGameTotalTeamB = won[3]; m.CompleteGameKilledTeamB = won[4]; m.CompleteGameDeadTeamB = won[5];
        m.FailGameTotalTeamA = lost[0]; m.FailGameKilledTeamA = lost[1]; m.FailGameDeadTeamA = lost[2];
        m.FailGameTotalTeamB = lost[3]; m.FailGameKilledTeamB = lost[4]; m.FailGameDeadTeamB = lost[5];
        // An empty root whose child camera sits 3 up and 6 behind, kept off until something turns
        // it on.
        m.camm = Make("ActionCam", null, Vector3.zero);
        Make("Camera", m.camm.transform, new Vector3(0, 3, -6)).AddComponent<ActionCamera>();
        m.camm.SetActive(false);
        m.Pause = Make("Pause", canvas.transform, Vector3.zero);
        m.Pause.SetActive(false);
        m.Play = Make("Play", canvas.transform, Vector3.zero);
        // The popup starts at zero scale and inactive; its message goes to the Text child made
        // next.
        m.info.PopUp = new GameObject("PopUp", typeof(RectTransform));
        m.info.PopUp.transform.SetParent(canvas.transform);
        m.info.PopUp.transform.localScale = Vector3.zero;
        Make("Message", m.info.PopUp.transform, Vector3.zero).AddComponent<Text>();
        m.info.PopUp.SetActive(false);
        m.info.Text = "Place units on both sides first";
        // Out lies 400 units left of In; MovingPanel is the placement panel that travels between
        // them.
        m.info.Out = Make("Out", canvas.transform, new Vector3(-400, 0, 0));
        m.info.In = Make("In", canvas.transform, Vector3.zero);
        m.info.MovingPanel = s.BattlePanel;
        manager.SetActive(true);
        s.MakePrefabs();
        return s;
    }

    static NPCManager.NPCMaterials Colour(NPCTypes type, string material)
    {
        return new NPCManager.NPCMaterials { Type = type, NPCMaterial = Mat(material) };
    }

    static Text[] Panel(GameObject canvas, string name)
    {
        GameObject panel = Make(name, canvas.transform, Vector3.zero);
        // Order matters: callers index the result, and the runner reads the panel's children 0 to
        // 5 by position.
        string[] labels = { "TotalTeamA", "KilledTeamA", "DeadTeamA", "TotalTeamB", "KilledTeamB", "DeadTeamB" };
        Text[] texts = new Text[6];
        for (int i = 0; i < 6; i++) texts[i] = Make(labels[i], panel.transform, Vector3.zero).AddComponent<Text>();
        // Result panels start hidden; Ended watches for either of them to become active.
        panel.SetActive(false);
        return texts;
    }

    void MakePrefabs()
    {
        // Made first, because Unit reads bullet and the soldier setup reads blood and the ragdoll.
        blood = Frames.Prefab("Blood");
        wreck = Frames.Prefab("Wreck");
        bullet = Frames.Prefab("Bullet");
        bullet.AddComponent<ProjectileBullet>();
        bullet.AddComponent<BoxCollider>().isTrigger = true;
        ray = Frames.Prefab("Ray");
        // With speed 0 the ray stays where it spawns instead of flying at its target.
        ray.AddComponent<ProjectileBullet>().speed = 0;
        ray.AddComponent<rayshoot>();
        ray.AddComponent<LineRenderer>();
        // One shared ragdoll with a skinned Body child, given only to the Soldier.
        GameObject ragdoll = Frames.Prefab("RagDoll");
        Make("Body", ragdoll.transform, Vector3.zero).AddComponent<SkinnedMeshRenderer>();

        // The arguments are weapon, health, damage, reach, move speed and colour type. A Soldier's
        // reach of 2 is stored squared as 4.
        Soldier = Unit("Soldier", NPCWeapons.MELEE, 100, 25, 2, 3, NPCTypes.Soldier);
        NPCBehaviour soldier = Soldier.GetComponent<NPCBehaviour>();
        soldier.BloodEffect = blood;
        soldier.EffectPoint = Make("EffectPoint", Soldier.transform, new Vector3(0, 1.5f, 0));
        soldier.RagDoll = ragdoll;
        Archer = Unit("Archer", NPCWeapons.PROJECTILE, 80, 20, 9, 3, NPCTypes.Archer);
        Giant = Unit("Giant", NPCWeapons.MELEE, 300, 40, 2.5f, 2, NPCTypes.Soldier);
        Giant.GetComponent<NPCBehaviour>().Era = NPCEra.Giant;
        Tank = Unit("Tank", NPCWeapons.PROJECTILE, 200, 30, 10, 2, NPCTypes.Soldier);
        Tank.GetComponent<NPCBehaviour>().Era = NPCEra.Tanks;
        Tank.GetComponent<NPCBehaviour>().Particle = wreck;
        Airplane = Unit("Airplane", NPCWeapons.PROJECTILE, 120, 20, 10, 6, NPCTypes.Soldier);
        NPCBehaviour plane = Airplane.GetComponent<NPCBehaviour>();
        plane.Era = NPCEra.Airplane;
        plane.Tier = AirForceTier.Plane;
        // Only the airplane gets retreat settings and flies without gravity; PlaceTeamA puts it at
        // height 6.
        plane.RetreatPointOffset = 12;
        plane.retreatCoolDown = 2;
        Airplane.GetComponent<Rigidbody>().useGravity = false;
        // Move speed 0 and a kinematic body keep the tower in place. It is built as PROJECTILE so
        // that Unit gives it the Turret the Tip is hung on below.
        Tower = Unit("MageTower", NPCWeapons.PROJECTILE, 250, 15, 11, 0, NPCTypes.Soldier);
        NPCBehaviour tower = Tower.GetComponent<NPCBehaviour>();
        tower.Era = NPCEra.MageTower;
        // Three level children, named 0, 1 and 2.
        tower.Levels = new[] { Make("0", Tower.transform, Vector3.zero), Make("1", Tower.transform, Vector3.zero), Make("2", Tower.transform, Vector3.zero) };
        Tower.GetComponent<Rigidbody>().isKinematic = true;
        // The tower swaps the shared bullet for the ray, and ProjectileOrigin then lists only a
        // Tip 0.5 ahead on the turret.
        Tower.GetComponent<NPCWeapon>().BulletPrefab = ray;
        Tower.GetComponent<NPCWeapon>().ProjectileOrigin = new[] { Make("Tip", tower.Turret.transform, new Vector3(0, 0, 0.5f)).transform };
    }

    // A unit prefab: NPCBehaviour brings the components it requires; its model holds the Animator.
    GameObject Unit(string name, NPCWeapons weapon, float health, float damage, float reach, float speed, NPCTypes type)
    {
        GameObject g = Frames.Prefab(name);
        NPCBehaviour npc = g.AddComponent<NPCBehaviour>();
        npc.NPCType = type;
        npc.Health = health;
        npc.Damage = damage;
        // Ranges are stored squared. The Archer's reach of 9 gives AttackRange 81 and StrafeRange
        // (9 + 2)² = 121.
        npc.AttackRange = reach * reach;
        npc.StrafeRange = (reach + 2) * (reach + 2);
        npc.AttackDelay = 1;
        g.GetComponent<NPCStateManager>().UpdateDelay = 0.1f;
        g.GetComponent<NPCMovement>().MoveSpeed = speed;
        g.GetComponent<CapsuleCollider>().center = new Vector3(0, 1, 0);
        // A second box, a trigger at the capsule's height, kept apart from the solid capsule.
        BoxCollider placement = g.AddComponent<BoxCollider>();
        placement.isTrigger = true;
        placement.center = new Vector3(0, 1, 0);
        NPCWeapon w = g.GetComponent<NPCWeapon>();
        w.Weapon = weapon;
        // Only ranged units get a Turret, 1.5 up, with a Muzzle 0.6 ahead on it; melee units keep
        // Turret null.
        if (weapon == NPCWeapons.PROJECTILE)
        {
            npc.Turret = Make("Turret", g.transform, new Vector3(0, 1.5f, 0));
            w.BulletPrefab = bullet;
            w.ProjectileOrigin = new[] { Make("Muzzle", npc.Turret.transform, new Vector3(0, 0, 0.6f)).transform };
        }
        // NPCAnimator and the runner find the Animator and renderer on this child through
        // GetComponentInChildren.
        GameObject model = Make("Model", g.transform, Vector3.zero);
        model.AddComponent<Animator>();
        model.AddComponent<SkinnedMeshRenderer>();
        model.AddComponent<NPCMaterial>();
        return g;
    }

    /// <summary>Places a unit as the player's placement does: a copy of the prefab, on a team.</summary>
    public NPCBehaviour Place(GameObject prefab, NPCTeams team, Vector3 position)
    {
        // Instantiate adds a "(Clone)" suffix to the copy's name. Restoring the prefab name gives
        // the runner the name it prints and checks for a "(DEAD)" suffix.
        GameObject g = Object.Instantiate(prefab, position, Quaternion.identity);
        g.name = prefab.name;
        NPCBehaviour npc = g.GetComponent<NPCBehaviour>();
        npc.Team = team;
        Units.Add(npc);
        return npc;
    }

    public void PlaceTeamA()
    {
        Place(Soldier, NPCTeams.TeamA, new Vector3(-2, 0, -10));
        Place(Archer, NPCTeams.TeamA, new Vector3(2, 0, -12));
        Place(Giant, NPCTeams.TeamA, new Vector3(0, 0, -10));
        Place(Tank, NPCTeams.TeamA, new Vector3(4, 0, -12));
        Place(Airplane, NPCTeams.TeamA, new Vector3(-4, 6, -14));
    }

    public void PlaceTeamB()
    {
        Place(Soldier, NPCTeams.TeamB, new Vector3(-2, 0, 10));
        Place(Soldier, NPCTeams.TeamB, new Vector3(2, 0, 10));
        Place(Archer, NPCTeams.TeamB, new Vector3(0, 0, 12));
        Place(Tower, NPCTeams.TeamB, new Vector3(4, 0, 14));
        Place(Tank, NPCTeams.TeamB, new Vector3(-4, 0, 12));
    }

    /// <summary>A main-menu unit: the scene gives it its target.</summary>
    public static void Target(NPCBehaviour unit, NPCBehaviour target)
    {
        // Both target fields are filled from the same unit.
        unit.MainMenuCheck = true;
        unit.TargetAI_B = target;
        unit.TargetAI_T = target.transform;
    }

    /// <summary>
    /// True once either result panel is active; the runner stops watching at that point.
    /// </summary>
    public bool Ended { get { return Manager.BattleCompleted.activeSelf || Manager.BattleLoose.activeSelf; } }
}
