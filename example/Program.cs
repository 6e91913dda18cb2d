/*
 * Picks a scenario from the first argument and drives it: builds a scene, places units, presses
 * the manager's buttons in order and steps frames through Frames. Watch turns each frame's changes
 * into one-time event lines plus a unit summary once a second, and stops early when a result panel
 * shows. A missing or unknown argument prints usage and exits with 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using API;
using UnityEngine;

/// <summary>
/// The start: does the host's part. It builds a scene, presses what a player presses, runs the
/// stand-in engine's frames and prints what a player would see.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // A missing argument becomes an empty string, which no case matches.
        switch (args.Length > 0 ? args[0] : "")
        {
            case "battle": Battle(false); return 0;
            case "sandbox": Battle(true); return 0;
            case "menu": Menu(); return 0;
            case "trex": TrexScene.Play(Console.WriteLine); return 0;
        }
        Console.WriteLine("usage: dotnet run --project example -- battle|sandbox|menu|trex");
        return 1;
    }

    static string Units(BattleScene s)
    {
        // Each unit reads as team, name, state and health; a unit without its state manager shows
        // "gone".
        return string.Join(" | ", s.Units.Select(u => (u.Team == NPCTeams.TeamA ? "A " : "B ") + u.name + " "
            + (u.GetComponent<NPCStateManager>()?.State.ToString() ?? "gone") + " " + u.Health));
    }

    // Runs the frames, printing the units once a game second and the events a player would notice.
    static void Watch(BattleScene s, float seconds)
    {
        // The camera's position before the first frame counts as rest, and any other position
        // means a shake.
        Vector3 rest = s.MainCamera.transform.position;
        bool shaking = false;
        // Holds both units and retreat points, so each death and each new retreat point is printed
        // once.
        HashSet<UnityEngine.Object> reported = new HashSet<UnityEngine.Object>();
        // At 50 frames a game second, 240 seconds allow 12000 frames; the loop also stops once
        // Ended is true.
        for (int frame = 1; frame <= seconds * 50 && !s.Ended; frame++)
        {
            Frames.Step();
            bool shake = s.MainCamera.transform.position != rest;
            // Printed only on the frame the camera leaves rest, not while it keeps shaking.
            if (shake && !shaking) Console.WriteLine($"t={Time.time:0.00}s  the main camera shakes");
            shaking = shake;
            foreach (NPCBehaviour u in s.Units)
            {
                string who = $"t={Time.time:0.00}s  {u.Team} {u.name}";
                // Death is read from the name suffix. A unit with a ragdoll reports that, and
                // others report their Animator's state. A turret with no parent counts as thrown
                // off.
                if (u.name.EndsWith("(DEAD)") && reported.Add(u))
                    Console.WriteLine(who + (u.RagDoll != null ? " dies: a ragdoll takes its place" : " dies: animation " + u.GetComponentInChildren<Animator>().CurrentState)
                        + (u.Turret != null && u.Turret.transform.parent == null ? ", its turret is thrown off" : ""));
                if (u.newPoint != null && reported.Add(u.newPoint)) Console.WriteLine(who + " retreats to " + u.newPoint.position);
            }
            if (frame % 50 == 0) Console.WriteLine($"t={Time.time:0}s  {Units(s)}");
        }
    }

    static void Battle(bool sandbox)
    {
        BattleScene s = BattleScene.Build(sandbox);
        // One frame runs before the grids' children are counted.
        Frames.Step();
        NPCManager m = s.Manager;
        Console.WriteLine($"{(sandbox ? "Sandbox" : "Campaign")} battle. Grid A has {m.GridA.transform.childCount} cells; grid B "
            + (m.GridB == null ? "was removed" : $"has {m.GridB.transform.childCount} cells"));
        s.PlaceTeamA();
        // Campaign only: presses Start with team B still empty and prints whether the battle
        // began, with the popup's text and scale. It then moves the panel out and back, one second
        // each.
        if (!sandbox)
        {
            Frames.Step();
            m.StartBattle();
            Frames.Run(1);
            Console.WriteLine($"Start pressed with no enemy placed: battle started {GameManager.Instance.BattleStarted}, popup \""
                + m.info.PopUp.GetComponentInChildren<UnityEngine.UI.Text>().text + $"\" at scale {m.info.PopUp.transform.localScale}");
            m.MoveOut();
            Frames.Run(1);
            Console.WriteLine($"MoveOut: the placement panel is at {s.BattlePanel.transform.position}");
            m.MoveIn();
            Frames.Run(1);
            Console.WriteLine($"MoveIn: the placement panel is at {s.BattlePanel.transform.position}; popup scale now {m.info.PopUp.transform.localScale}");
        }
        s.PlaceTeamB();
        // One frame passes between placing team B and pressing Start.
        Frames.Step();
        m.StartBattle();
        Console.WriteLine("Team colours: " + string.Join(", ", s.Units.Select(u => $"{u.Team} {u.name} {u.GetComponentInChildren<SkinnedMeshRenderer>().material.name}")));
        Console.WriteLine($"Start pressed: battle started {GameManager.Instance.BattleStarted}, placement panel shown {s.BattlePanel.activeSelf}, "
            + $"grid A shown {m.GridA.activeSelf}, pause shown {m.Pause.activeSelf}");
        Console.WriteLine($"t={Time.time:0}s  {Units(s)}");
        Watch(s, 240);
        // Another 1.5 seconds pass after the watch ends, before the panels are read.
        Frames.Run(1.5f);
        // The win panel is checked first; null means neither panel showed.
        GameObject panel = m.BattleCompleted.activeSelf ? m.BattleCompleted : m.BattleLoose.activeSelf ? m.BattleLoose : null;
        Console.WriteLine($"t={Time.time:0}s  {Units(s)}");
        if (panel == null)
        {
            Console.WriteLine("No result panel within the time cap.");
            return;
        }
        // Reads the six labels by child position, in the order Panel made them.
        var numbers = Enumerable.Range(0, 6).Select(i => panel.transform.GetChild(i)).Select(t => t.name + " " + t.GetComponent<UnityEngine.UI.Text>().text);
        Console.WriteLine($"{panel.name} shown: {string.Join(", ", numbers)}");
        Console.WriteLine($"GameManager recorded: {(GameManager.Instance.TaskCompleted ? "level won" : "level lost, reason " + GameManager.Instance.LooseReason)}");
        Console.WriteLine($"Action camera on: {m.camm.activeSelf}, at {m.camm.transform.position}");
        if (sandbox)
        {
            // ReadAllText needs the save file to exist by this point and throws if it does not.
            Console.WriteLine($"Gems: {SaveData.Instance.Gems}; saved to {GSF_SaveLoad.SavePath}: {File.ReadAllText(GSF_SaveLoad.SavePath)}");
        }
    }

    static void Menu()
    {
        BattleScene s = BattleScene.Build(false);
        // Two pairs face each other across z 0: soldier against giant, and archer against archer.
        NPCBehaviour[] a = { s.Place(s.Soldier, NPCTeams.TeamA, new Vector3(-2, 0, -1)), s.Place(s.Archer, NPCTeams.TeamA, new Vector3(3, 0, -4)) };
        NPCBehaviour[] b = { s.Place(s.Giant, NPCTeams.TeamB, new Vector3(-2, 0, 1)), s.Place(s.Archer, NPCTeams.TeamB, new Vector3(3, 0, 4)) };
        // Each pair targets the other both ways, so StartBattleForMainMenu finds every unit's
        // target already set.
        for (int i = 0; i < 2; i++)
        {
            BattleScene.Target(a[i], b[i]);
            BattleScene.Target(b[i], a[i]);
        }
        Frames.Step();
        s.Manager.StartBattleForMainMenu();
        Console.WriteLine("Main-menu battle started with the targets set in the scene.");
        Frames.Run(0.3f);
        foreach (NPCBehaviour u in s.Units)
            Console.WriteLine($"{u.Team} {u.name} is in {u.GetComponent<NPCStateManager>().State}, attacking {u.TargetAI_B.Team} {u.TargetAI_B.name}");
        Watch(s, 12);
    }
}
