/*
 * Drives the game headlessly from typed commands. Start resets the engine and the recording stubs,
 * registers the scenes, loads the splash scene and prints what it drew. Execute then turns each
 * command into button clicks, touches, drags, timed runs or camera zoom, and each command steps
 * the engine itself. Click, Tap and Drag build input from world points through the main camera.
 * Show reads the live scene objects and the game's managers, and writes a plain-text report of
 * state, screens, buttons, structures, enemies and abilities.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// The host: starts the splash scene, turns typed commands into clicks, taps, drags and frames, and
/// prints what a screen would show.
/// </summary>
public static class Host
{
    /// <summary>
    /// Set only by Quit and cleared by Start, so Quit shuts the engine down at most once per Start.
    /// </summary>
    public static bool Quitted { get; private set; }

    /// <summary>
    /// The words after a command name count its numeric arguments: "drag X1 Y1 X2 Y2" needs 4
    /// numbers. Commands missing here take no checked arguments.
    /// </summary>
    static readonly Dictionary<string, string> Usages = new() { ["tap"] = "tap X Y", ["drag"] = "drag X1 Y1 X2 Y2", ["wait"] = "wait SECONDS", ["zoom"] = "zoom SIZE" };

    public static void Start(int width, int height, string saveFolder)
    {
        // Clears the engine and the calls and lines recorded by the stubs, so each Start begins
        // from empty records.
        Engine.Reset();
        FlurryAndroid.Reset();
        PlayGameServices.Reset();
        Chartboost.Reset();
        MATBinding.Calls.Clear();
        EtceteraAndroid.Prompts.Clear();
        Debug.Lines.Clear();
        Quitted = false;
        // Screen size and save path are set before any scene loads, so scripts that read them at
        // startup see these values.
        Screen.width = width;
        Screen.height = height;
        Application.persistentDataPath = saveFolder;
        Directory.CreateDirectory(saveFolder);
        Scenes.Register();
        // The first step runs the splash scene and fills GUI.drawn, which is printed before the
        // second step moves on.
        Engine.LoadScene("Splash");
        Engine.Step();
        foreach (var drawn in GUI.drawn)
            Console.WriteLine("[Screen] splash " + drawn.texture.name + " at " + drawn.rect + ", art " + tk2dSystem.CurrentPlatform);
        Engine.Step();
    }

    /// <summary>Runs one command line; returns false on quit.</summary>
    public static bool Execute(string line)
    {
        // RemoveEmptyEntries lets repeated spaces count as one, so "tap  1 2" still gives three
        // words.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A blank line is ignored and does not end the loop.
        if (words.Length == 0) return true;
        float F(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        // For "drag" the usage has 5 words, so count is 4. Unknown or unchecked commands give 0,
        // and usage stays null.
        int count = Usages.TryGetValue(words[0], out var usage) ? usage.Split(' ').Length - 1 : 0;
        // For "tap 3", words.Length is 2 and count is 2, so the usage prints. For "tap 3 x", "x"
        // fails to parse. Arguments beyond count are ignored. When count is 0 this test is always
        // false.
        if (words.Length <= count || words.Skip(1).Take(count).Any(w => !float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
        {
            Console.WriteLine("usage: " + usage);
            return true;
        }
        switch (words[0])
        {
            // Puts the rest of the line back together with single spaces, so names and paths may
            // contain spaces.
            case "click": Click(string.Join(" ", words.Skip(1))); break;
            case "tap": Tap(new Vector3(F(1), F(2))); break;
            case "drag": Drag(new Vector3(F(1), F(2)), new Vector3(F(3), F(4))); break;
            case "wait": Engine.Run(F(1)); break;
            // The new size only takes effect in the frame that Step runs, so the next "show" sees
            // the zoomed view.
            case "zoom": Player.Instance.MainCam.orthographicSize = F(1); Engine.Step(); break;
            case "show": Console.Write(Show()); break;
            // The only command that returns false, which ends the caller's input loop.
            case "quit": Quit(); return false;
            default: Console.WriteLine("unknown command: " + words[0]); break;
        }
        return true;
    }

    public static void Quit()
    {
        // Program calls Quit both on "quit" and at the end of input; this guard keeps Engine.Quit
        // to a single call.
        if (Quitted) return;
        Quitted = true;
        Engine.Quit();
    }

    /// <summary>
    /// Builds the path from the root down, for example "GUI/Screens/Pause/Restart".
    /// </summary>
    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    /// <summary>
    /// A path suffix tells apart buttons that share a name. "Pause/Restart" and "GameOver/Restart"
    /// each match only their own screen's Restart. "(Clone)" matches instantiated copies.
    /// </summary>
    static bool Matches(tk2dUIItem item, string name) =>
        item.name == name || item.name == name + "(Clone)" || PathOf(item.transform).EndsWith("/" + name);

    /// <summary>Clicks the first active button of that name; one that stands in the field is tapped.</summary>
    public static void Click(string name)
    {
        var item = UnityEngine.Object.FindObjectsOfType<tk2dUIItem>().FirstOrDefault(i => Matches(i, name));
        if (item == null) { Console.WriteLine("no active button " + name); return; }
        // A button with a BoxCollider stands in the field, so it goes through Tap. The raycast and
        // the mouse press then run as a real touch would.
        if (item.GetComponent<BoxCollider>() != null) { Tap(item.transform.position); return; }
        // Screen buttons have no collider, so they are clicked directly and then given one frame
        // to react.
        item.SimulateClick();
        Engine.Step();
    }

    static Vector3 ScreenPoint(Vector3 world) => Camera.main.WorldToScreenPoint(world);

    /// <summary>A touch at a world point: down on one frame, up on the next. A button hit there is clicked, as tk2d's UI camera does.</summary>
    public static void Tap(Vector3 world)
    {
        // The ray goes from the main camera through the screen point, and the first collider hit
        // receives the click. A structure's collider at z 0 hides the ground behind it.
        var point = ScreenPoint(world);
        if (Physics.Raycast(Camera.main.ScreenPointToRay(point), out var hit))
            hit.collider.GetComponent<tk2dUIItem>()?.SimulateClick();
        // Press and release fall on separate frames, so scripts that poll the mouse see both a
        // down and an up.
        Input.PressMouse(point);
        Engine.Step();
        Input.ReleaseMouse(point);
        Engine.Step();
    }

    public static void Drag(Vector3 from, Vector3 to)
    {
        Input.PressMouse(ScreenPoint(from));
        Engine.Step();
        // Ten moves, each on its own frame. At i = 10 the point equals "to", so the last move
        // lands on the release point. Dragging from (0,0) to (1,0) moves through x = 0.1, 0.2, …,
        // 1.0, for 12 frames in all.
        for (int i = 1; i <= 10; i++)
        {
            Input.MoveMouse(ScreenPoint(from + (to - from) * (i / 10f)));
            Engine.Step();
        }
        Input.ReleaseMouse(ScreenPoint(to));
        Engine.Step();
    }

    public static string Show()
    {
        var gm = GameManager.Instance;
        var waves = WavesManager.Instance;
        var s = new StringBuilder();
        // Each screen is a direct child of "Screens". Only activeSelf is checked, so a screen
        // counts even if its parent is hidden.
        var screen = GameObject.Find("Screens").transform;
        var active = Enumerable.Range(0, screen.childCount).Select(i => screen.GetChild(i)).Where(t => t.gameObject.activeSelf).Select(t => t.name);
        // CurrentLVL is zero-based, so level 0 is printed as "level 1".
        s.AppendLine($"time {Time.time:0.00}  state {gm.State}  screen {string.Join(",", active)}  level {gm.CurrentLVL + 1}  timeScale {Time.timeScale}");
        // The wave part appears only while a level with wave data is loaded, so it is skipped in
        // the menu, where CurrentLVL is negative.
        s.AppendLine($"coins {Player.Instance.Storage.CurrentCoins}" + (gm.CurrentLVL >= 0 && waves.Waves.ContainsKey(gm.CurrentLVL)
            ? $"  wave {waves.CurrentWaveIndex + 1}/{waves.Waves[gm.CurrentLVL].Count}" : ""));
        s.AppendLine("texts: " + string.Join(" | ", UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>().Where(t => t.text != "").Select(t => t.name + "=" + t.text)));
        // In-field buttons (those with a BoxCollider) and the marching figures' items are left
        // out, which leaves only screen buttons.
        var buttons = UnityEngine.Object.FindObjectsOfType<tk2dUIItem>().Where(i => i.GetComponent<BoxCollider>() == null && i.transform.parent?.name != "MarchingGuys");
        s.AppendLine("buttons: " + string.Join(" ", buttons.Select(b => b.name + (b.GetComponent<tk2dUIToggleButton>() is tk2dUIToggleButton t ? (t.IsOn ? "[on]" : "[off]") : ""))));
        foreach (var level in UnityEngine.Object.FindObjectsOfType<UILevelStars>())
        {
            // Relies on the first three children of a level button being its stars, each with its
            // lit marker as child 0.
            int stars = Enumerable.Range(0, 3).Count(i => level.transform.GetChild(i).GetChild(0).gameObject.activeSelf);
            var colour = level.transform.Find("Text").GetComponent<tk2dTextMesh>().color;
            // The text colour is compared exactly against GameManager's colours. Any other colour
            // reads "not yet".
            string state = colour == gm.LevelFreeColor ? "next" : colour == gm.LevelFinishedColor ? "finished" : "not yet";
            s.AppendLine($"level {level.name}: {stars} stars, {state}" + (level.transform.Find("Done").gameObject.activeSelf ? ", done" : ""));
        }
        foreach (var st in gm.AllStructures.Where(x => x.gameObject.activeInHierarchy))
        {
            var hud = st.HUD;
            var on = new[] { hud.HPBar, hud.RepairButtonON, hud.RepairButtonOFF, hud.BuildButtonON }.Where(g => g.activeSelf).Select(g => g.name);
            // "intact" while the main model shows. Otherwise the index of the first visible damage
            // model is shown, and "ruins" when none is visible.
            string model = st.MainStructure.gameObject.activeSelf ? "intact" : st.DamageTransforms.FindIndex(d => d.gameObject.activeSelf) is int d && d >= 0 ? "damage " + d : "ruins";
            var c = hud.HPSpriteBG.color;
            string colour = c == gm.HPBarFullColor ? "full" : c == gm.HPBarHalfColor ? "half" : c == gm.HPBarBadColor ? "bad" : "-";
            s.AppendLine($"  {st.name}: HP {st.HP}/{st.FullHP} {(st.IsStructureBuilt ? "built" : "fallen")} {model} HUD[{(hud.IsFullHUDShowing ? "full" : "game")} {colour}: {string.Join(" ", on)}] at {st.transform.position}");
        }
        foreach (var unit in EnemyManager.Instance.ActiveUnits)
        {
            var u = unit.UnitData;
            // The flags are checked from the last stage back, so a unit that reached its end point
            // reads "shooting" even if the earlier flags are also set.
            string stage = unit.EndPointReached ? "shooting" : unit.FunAnimationPlayed ? "to end" : unit.MiddlePointReached ? "taunting" : "to middle";
            s.AppendLine($"  enemy {u.EType} HP {u.HP}/{u.FullHP} at {unit.transform.position} {stage} on track {unit.Track.TapID}{(unit.GetComponent<EnemyObstacleCollisions>()._isSlowed ? " slowed" : "")}");
        }
        if (gm.State == GameManager.GameState.MainMenu)
            s.AppendLine($"menu: settings panel x {UIMainMenu.Instance.SettingsPanel.localPosition.x:0.00}, sound volume {GameSettings.Instance.SettingsData.SoundVolume}, music volume {GameSettings.Instance.SettingsData.MusicVolume}");
        var results = UnityEngine.Object.FindObjectsOfType<UIGameOver>().FirstOrDefault();
        if (results != null)
            s.AppendLine("results: " + (results.Win.activeSelf ? $"win, stars {results.Stars.Count(x => x.activeSelf)}, new record {(results.NewRecord.activeSelf ? "yes" : "no")}" : "lose")
                + $", next {(results.NextButton.activeSelf ? "yes" : "no")}");
        // Only groups whose tap target is showing are listed. "marked" means the enemy manager has
        // queued the group, and "aims at it" means its tower's current target is this group.
        foreach (var group in UnityEngine.Object.FindObjectsOfType<UnitGroup>().Where(g => g.TapButton.gameObject.activeSelf))
            s.AppendLine($"  target {group.name}/TapButton at {group.TapButton.position}" + (EnemyManager.Instance.UnitGroupsToDestroy.Contains(group) ? " marked" : "")
                + (group.Tower.TargetGroup == group ? ", " + group.Tower.name + " aims at it" : ""));
        var guys = UnityEngine.Object.FindObjectsOfType<MarchingGuyController>();
        if (guys.Length > 0)
            s.AppendLine("marching figures: " + string.Join(" ", guys.Select(g => g.MarchingGuyWeapon.Any(w => w.activeSelf) ? "armed" : "unarmed")));
        var ab = AbilityManager.Instance;
        // Collects every active object across the five ability pools, with its pool entry's name
        // and world position.
        var placed = new[] { ab.LocalExplosionMinePool, ab.BarbedWirePool, ab.AirBombsPool, ab.SpeedSlowerPool, ab.MassDeathPool }
            .SelectMany(p => p.Pool).Where(p => p.Obj.activeSelf).Select(p => p.Name + " at " + p.Obj.transform.position).ToList();
        if (placed.Count > 0) s.AppendLine("placed: " + string.Join(", ", placed));
        var cd = UnityEngine.Object.FindObjectsOfType<UIAbilities>().FirstOrDefault();
        if (cd != null)
            s.AppendLine($"cool-downs: mine {cd.MiningCD.Value:0.00} wire {cd.BarbedWireCD.Value:0.00} airbomb {cd.LocalExplosionCD.Value:0.00} slowdown {cd.SpeedSlowCD.Value:0.00} massdeath {cd.KillAllCD.Value:0.00}"
                + $"  armed: {(ab.IsMiningEnabled ? "mine " : "")}{(ab.IsBarbedWireEnabled ? "wire " : "")}{(ab.IsBombingEnabled ? "airbomb " : "")}{(ab.IsSlowSpeedEnabled ? "slowdown" : "")}");
        return s.ToString();
    }
}
