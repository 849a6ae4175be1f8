/*
 * Runs the game without a screen and turns it into text. Boot points persistent data at a folder
 * and can seed Unity's random generator. It then builds the shared prefabs, registers the two
 * scenes and loads scene 0. Run turns one command into touch changes, fixed-length frames or a
 * reflective method call, then always appends a text render of the screen. Find, PathOf and
 * Segment read and write the same paths under Stc.uiRoot, so a path printed by Screen can be typed
 * back into a click command. ResetStatics returns the game's static fields to launch values
 * between runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part: boots the scenes, runs the frames, hands in the touch and the button clicks,
/// and prints the screen. Tests drive the same entry points.
/// </summary>
public static class Host
{
    /// <summary>
    /// Each simulated frame lasts 1/30 s, and Wait turns seconds into a frame count with this rate.
    /// </summary>
    public const int FramesPerSecond = 30;

    public static void Boot(string dataDir, int? seed)
    {
        // CreateDirectory does nothing when the folder already exists, so a second boot on the
        // same folder keeps its saved data.
        Directory.CreateDirectory(dataDir);
        Application.persistentDataPath = dataDir;
        // Without a seed, Unity's generator keeps whatever state it already has, so runs repeat
        // exactly only when a seed is given.
        if (seed.HasValue)
        {
            UnityEngine.Random.InitState(seed.Value);
        }

        // Prefabs must exist before any scene builder runs, because Scenes.Street reads
        // Prefabs.cars, Prefabs.res and Prefabs.sounds.
        Prefabs.Build();
        EngineHost.RegisterScene(0, Scenes.Boot);
        EngineHost.RegisterScene(1, Scenes.Street);
        // Only the boot scene is loaded here; scene 1 is loaded later by the game itself.
        EngineHost.LoadSceneNow(0);
    }

    /// <summary>
    /// Runs one command (wait, press, release, hold, click) and returns the screen after it.
    /// </summary>
    public static string Run(string command)
    {
        // RemoveEmptyEntries makes repeated spaces harmless. An empty command leaves w empty, so
        // w[0] throws, and the catch reports that as an error line.
        string[] w = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string error = null;
        try
        {
            switch (w[0])
            {
                case "wait":
                    // The invariant culture makes "0.5" parse the same on every machine locale. A
                    // missing argument throws and is reported like any other error.
                    Wait(float.Parse(w[1], CultureInfo.InvariantCulture));
                    break;
                case "press":
                case "release":
                    // press and release each set the touch state and run one frame, so the game
                    // sees the change before the screen is printed.
                    EngineHost.SetTouch(w[0] == "press");
                    Frames(1);
                    break;
                case "hold":
                    // hold is press, wait, release. For example, "hold 1.5" keeps the touch down
                    // for 45 frames, then releases it and runs one more frame.
                    EngineHost.SetTouch(true);
                    Wait(float.Parse(w[1], CultureInfo.InvariantCulture));
                    EngineHost.SetTouch(false);
                    Frames(1);
                    break;
                case "click":
                    // Everything after the method name is joined back with single spaces into one
                    // argument, so "click A B C D" passes "C D".
                    error = w.Length < 3 ? "usage: click PATH METHOD [ARGPATH]" : Click(w[1], w[2], string.Join(" ", w.Skip(3)));
                    // A frame runs only after a successful call, so a rejected click leaves the
                    // game state as it was.
                    if (error == null)
                    {
                        Frames(1);
                    }
                    break;
                default:
                    error = "commands: wait SECONDS, press, release, hold SECONDS, click PATH METHOD [ARGPATH], quit";
                    break;
            }
        }
        catch (Exception e)
        {
            // Reflection wraps exceptions thrown inside the invoked method. The inner exception is
            // printed in full with its stack trace; any other exception shows only its message.
            error = e is TargetInvocationException && e.InnerException != null ? e.InnerException.ToString() : e.Message;
        }
        // The screen is appended even after an error, so every command produces a full render.
        return (error != null ? "error: " + error + "\n" : "") + Screen();
    }

    public static void Wait(float seconds)
    {
        // Seconds round to the nearest whole frame: 0.1 s gives 3 frames, while 0.01 s gives 0.3,
        // which rounds to 0, so nothing runs.
        Frames((int)Math.Round(seconds * FramesPerSecond));
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineHost.Frame(1f / FramesPerSecond);
        }
    }

    /// <summary>
    /// A button as its onClick would call it: METHOD on the first component of the object at PATH
    /// that has it; a one-parameter method gets the component of its type on the object at ARGPATH
    /// (a Toggle switched on first), or the text itself for a string.
    /// </summary>
    public static string Click(string path, string method, string arg)
    {
        GameObject go = Find(path);
        if (go == null)
        {
            return "no object " + path;
        }
        // Inactive components are included, but only those on go itself are kept, so components on
        // descendants are never called.
        foreach (MonoBehaviour c in go.GetComponentsInChildren<MonoBehaviour>(true).Where(c => c.gameObject == go))
        {
            // Picks the first public instance method with that name and at most one parameter;
            // overloads with more parameters are ignored.
            MethodInfo m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
            if (m == null)
            {
                // A component without the method is skipped, so the next component on the same
                // object can still match.
                continue;
            }

            // A method that buttons call is only reached through a button on screen.
            Clickable[] buttons = Stc.uiRoot.GetComponentsInChildren<Clickable>(true).Where(b => b.target == c && b.method == method).ToArray();
            // The object must be active in the hierarchy. If any Clickable targets this component
            // and method, at least one of those buttons must be active as well. A method that no
            // button names needs only the object to be active.
            if (!go.activeInHierarchy || (buttons.Length > 0 && !buttons.Any(b => b.gameObject.activeInHierarchy)))
            {
                return "not on screen: " + path + " " + method;
            }
            ParameterInfo[] ps = m.GetParameters();
            // A method with no parameters is invoked with null arguments; a one-parameter method
            // gets its argument converted by Arg.
            m.Invoke(c, ps.Length == 0 ? null : new[] { Arg(ps[0], arg) });
            // null tells Run that the call succeeded, so Run then advances one frame.
            return null;
        }
        return "no method " + method + " on " + path;
    }

    static object Arg(ParameterInfo p, string arg)
    {
        Type t = p.ParameterType;
        // An empty argument gives the parameter's declared default, or null if it has none.
        if (arg.Length == 0)
        {
            return p.HasDefaultValue ? p.DefaultValue : null;
        }
        if (t == typeof(string))
        {
            return arg;
        }
        if (t == typeof(bool))
        {
            // bool.Parse accepts "true" or "false" in any letter case. Any other text throws, and
            // Run reports it.
            return bool.Parse(arg);
        }
        // Every other parameter type treats the text as a path under UIRoot.
        GameObject go = Find(arg);
        // An unknown path passes null instead of failing the click.
        if (go == null || t == typeof(GameObject))
        {
            return go;
        }
        // GetComponent<T> is called through reflection because T is known only at run time, from
        // the parameter type.
        object component = typeof(GameObject).GetMethod("GetComponent", Type.EmptyTypes).MakeGenericMethod(t).Invoke(go, null);
        if (component is Toggle toggle)
        {
            // The toggle is switched on before the call, so the method sees the tab as selected,
            // as a real tap would leave it.
            toggle.isOn = true;
        }
        return component;
    }

    /// <summary>
    /// Names from UIRoot down separated by '/'; a segment may be an index among the children.
    /// </summary>
    public static GameObject Find(string path)
    {
        // Before the UI exists, every lookup returns null.
        if (Stc.uiRoot == null)
        {
            return null;
        }
        Transform t = Stc.uiRoot.transform;
        string[] parts = path.Split('/');
        // A leading "UIRoot" is optional, so "UIRoot/MainPanel" and "MainPanel" reach the same
        // object. The loop stops at the first segment that matches nothing.
        for (int i = parts[0] == "UIRoot" ? 1 : 0; i < parts.Length && t != null; i++)
        {
            Transform next = null;
            // When several children share a name, the first one wins.
            for (int k = 0; k < t.childCount && next == null; k++)
            {
                if (t.GetChild(k).name == parts[i])
                {
                    next = t.GetChild(k);
                }
            }
            // A number is used as an index only if no child bears that literal name, so a child
            // named "2" takes precedence over child index 2.
            if (next == null && int.TryParse(parts[i], out int index) && index >= 0 && index < t.childCount)
            {
                next = t.GetChild(index);
            }
            t = next;
        }
        // "UIRoot" alone skips the loop and returns the root itself.
        return t != null ? t.gameObject : null;
    }

    /// <summary>
    /// The object's path from UIRoot: its name, or its index where siblings share the name.
    /// </summary>
    public static string PathOf(Transform t)
    {
        string path = "";
        // Walks up to Stc.uiRoot, putting each segment in front. For example, the start button's
        // label gives "MainPanel/btn_Start/txt_Start".
        for (; t != null && t != Stc.uiRoot.transform; t = t.parent)
        {
            path = Segment(t) + (path.Length > 0 ? "/" + path : "");
        }
        // The root maps to "UIRoot", which Find accepts back.
        return path.Length > 0 ? path : "UIRoot";
    }

    static string Segment(Transform t)
    {
        // The count includes t itself. A unique name is used as is; when siblings share the name,
        // the sibling index is used instead, and Find resolves it through its index fallback.
        int same = 0;
        for (int i = 0; i < t.parent.childCount; i++)
        {
            if (t.parent.GetChild(i).name == t.name)
            {
                same++;
            }
        }
        return same == 1 ? t.name : t.GetSiblingIndex().ToString();
    }

    /// <summary>
    /// The open panels with their visible texts, sprites, sliders and buttons; the world; the music
    /// and the sounds played since the last screen.
    /// </summary>
    public static string Screen()
    {
        var sb = new StringBuilder();
        // panels is null before the UI is built. Only open panels are listed, each under a header
        // with its object name.
        foreach (UIPanel panel in UIMgr.panels ?? new UIPanel[0])
        {
            if (panel != null && panel.isOpen)
            {
                sb.AppendLine("[" + panel.name + "]");
                Dump(sb, panel.transform);
            }
        }

        sb.Append("world: " + GameMgr.gameState + (GameMgr.autoPlay ? " (self-play)" : "") + (Time.timeScale == 0f ? " (paused)" : ""));
        if (Stc.player != null)
        {
            Vector3 p = Stc.player.transform.position;
            sb.Append("; car " + Stc.player.state + " x=" + F(p.x) + " z=" + F(p.z) + " speed=" + F(Stc.player.speed));
            if (SceneMgr.instance != null)
            {
                var free = SceneMgr.instance.activeParkingSpots
                    .Where(s => s != null && s.type == ParkingSpot.Type.Normal && !s.parked && s.transform.position.z > p.z).ToList();
                // Spots are split by the sign of x. A spot at exactly x = 0 appears on neither
                // side.
                sb.Append("; free spot ahead: left " + Closest(free.Where(s => s.transform.position.x < 0f), p.z)
                    + ", right " + Closest(free.Where(s => s.transform.position.x > 0f), p.z));
            }
        }
        // The oncoming car and the police car are reported only while their objects are active.
        foreach (Vehicle v in new Vehicle[] { Stc.comingCar, Stc.policeCar })
        {
            if (v != null && v.gameObject.activeInHierarchy)
            {
                sb.Append("; " + (v == Stc.comingCar ? "oncoming car " : "police car ") + v.state + " z=" + F(v.transform.position.z) + " speed=" + F(v.speed));
            }
        }
        sb.AppendLine();
        if (DataMgr.data != null)
        {
            sb.AppendLine("score " + DataMgr.score + "/" + DataMgr.customsScore + ", cars left " + DataMgr.curDrivingCount);
        }

        AudioSource music = MusicPlayer.instance != null ? MusicPlayer.instance.GetComponent<AudioSource>() : null;
        sb.AppendLine("music: " + (music != null && music.clip != null && music.isPlaying ? music.clip.name : "none"));
        if (EngineHost.soundsPlayed.Count > 0)
        {
            sb.AppendLine("sounds: " + string.Join(", ", EngineHost.soundsPlayed));
            // The list is cleared after printing, so each sound appears in exactly one screen.
            EngineHost.soundsPlayed.Clear();
        }
        // The trailing blank line separates one screen from the next.
        return sb.AppendLine().ToString();
    }

    static string Closest(IEnumerable<ParkingSpot> spots, float z)
    {
        // Every candidate is ahead, so the smallest z is the nearest. With the car at z 10 and
        // spots at 25 and 40, this gives "z=25 (15 ahead)".
        ParkingSpot spot = spots.OrderBy(s => s.transform.position.z).FirstOrDefault();
        return spot != null ? "z=" + F(spot.transform.position.z) + " (" + F(spot.transform.position.z - z) + " ahead)" : "none";
    }

    static void Dump(StringBuilder sb, Transform t, string rel = "")
    {
        // Checking activeSelf at each level prunes a whole inactive subtree, because its children
        // are never visited.
        if (!t.gameObject.activeSelf)
        {
            return;
        }
        var items = new List<string>();
        Text text = t.GetComponent<Text>();
        if (text != null && !string.IsNullOrEmpty(text.text))
        {
            // Line breaks become " | ", so each element stays on one output line.
            items.Add("\"" + text.text.Replace("\n", " | ") + "\"");
        }
        Image image = t.GetComponent<Image>();
        if (image != null && image.sprite != null)
        {
            items.Add("sprite=" + image.sprite.name);
        }
        Slider slider = t.GetComponent<Slider>();
        if (slider != null)
        {
            items.Add("slider=" + F(slider.value));
        }
        Clickable button = t.GetComponent<Clickable>();
        if (button != null)
        {
            // Prints a ready-made click command: the target object's path, the method, and the
            // button's own path when passSelf is set, which Click uses as ARGPATH.
            items.Add("[click " + PathOf(button.target.transform) + " " + button.method + (button.passSelf ? " " + PathOf(t) : "") + "]");
        }
        if (items.Count > 0)
        {
            // Paths are relative to the panel, with "." meaning the panel itself. Prefixing the
            // panel's name gives the full path that Find expects.
            sb.AppendLine("  " + (rel.Length > 0 ? rel : ".") + ": " + string.Join(" ", items));
        }
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            Dump(sb, child, (rel.Length > 0 ? rel + "/" : "") + Segment(child));
        }
    }

    static string F(float v)
    {
        // Keeps at most two decimals, drops trailing zeros and always uses a dot: 3.14159 gives
        // "3.14", 2.5 gives "2.5" and 4 gives "4".
        return v.ToString("0.##", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Puts the game's statics back as a fresh launch has them, so that Boot on a fresh data folder
    /// starts like a new launch (tests call it with EngineHost.Reset between runs).
    /// </summary>
    public static void ResetStatics()
    {
        GameMgr.reviving = false;
        GameMgr.loseType = FailEnum.None;
        GameMgr.parkingPoints = 0;
        GameMgr.gameState = GameState.Start;
        GameMgr.isWin = false;
        GameMgr.hasExtraDrivingCount = false;
        GameMgr.autoPlay = false;
        DataMgr.isInit = true;
        DataMgr.score = 0;
        DataMgr.customsScore = 0;
        DataMgr.curReviveCount = 0;
        DataMgr.perfectStreak = 0;
        DataMgr.policeOffset = 0;
        DataMgr.comingCarChance = 0;
        DataMgr.enterMainPanelCount = 0;
        DataMgr.curDiedCount = 0;
        DataMgr.curDrivingCount = 0;
        Stc.gameCtrl = null;
        Stc.camera = null;
        Stc.player = null;
        Stc.policeCar = null;
        Stc.comingCar = null;
        Stc.uiRoot = null;
        Stc.gamePanel = null;
        Stc.gameOver = null;
        Stc.garage = null;
        UIMgr.curPanel = null;
        UIMgr.panels = null;
        Prefs.musicEnabled = true;
        Prefs.musicVolume = 1f;
        Prefs.soundEnabled = true;
        Prefs.soundVolume = 10f;
        Audio.enabled = true;
        Vibration.isEnabled = false;
        PumpCarPanel.adShow = false;
        GaragePanel.inFormationNum = 0;
        CarItem.onCarItemClick = null;
        SecretMenu.settingsVersion = 1;
        LocalizationManager.instance = null;
        ADManager.m_Instance = null;

        // These fields are not reachable by name from here, so reflection sets them, including
        // non-public ones.
        const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        typeof(DataMgr).GetField("_data", statics).SetValue(null, null);
        typeof(CarItem).GetField("curItem", statics).SetValue(null, null);
        typeof(ResMgr).GetField("_instance", statics).SetValue(null, null);
        foreach (Type t in new[] { typeof(GameMgr), typeof(SceneMgr), typeof(GameCtrl), typeof(MusicPlayer) })
        {
            // Each closed MonoSingleton<T> has its own static _instance, so every type in the list
            // must be cleared separately.
            typeof(MonoSingleton<>).MakeGenericType(t).GetField("_instance", statics).SetValue(null, null);
        }
    }
}
