using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the game through example/'s Host on a fresh data folder and plays it as a player does:
/// frames, the touch and button clicks.
/// </summary>
public static class Game
{
    public static readonly List<string> Log = new List<string>();
    public static readonly string[] StartingCars = { "Hatchback 1 1", "Taxi 1 1", "Sedan 1 1" };
    public static string Dir;

    public static string SavePath => Path.Combine(Dir, DataMgr.datafileName);
    public static GameMgr Mgr => MonoSingleton<GameMgr>.instance;
    public static SceneMgr Scene => MonoSingleton<SceneMgr>.instance;
    public static LevelEnv Env => Scene.curEnv;
    public static bool Driving => GameMgr.gameState == GameState.InGame && Stc.player != null && Stc.player.state == Vehicle.State.Driving;

    /// <summary>
    /// A new launch: statics reset, a fresh data folder (the last one removed) or dir for a second
    /// start, an optional save file and PlayerPrefs lines written first; one second of frames.
    /// </summary>
    public static string Boot(int seed = 1, string save = null, string prefs = null, string dir = null)
    {
        EngineHost.Reset();
        Host.ResetStatics();
        Log.Clear();
        EngineHost.log = Log.Add;
        if (dir == null && Dir != null && Directory.Exists(Dir))
        {
            Directory.Delete(Dir, true);
        }
        Dir = dir ?? Path.Combine(Path.GetTempPath(), "pgtest-" + Guid.NewGuid());
        Directory.CreateDirectory(Dir);
        if (save != null)
        {
            File.WriteAllText(SavePath, save);
        }
        if (prefs != null)
        {
            File.WriteAllText(Path.Combine(Dir, "playerprefs.txt"), prefs);
        }
        Host.Boot(Dir, seed);
        return Run("wait 1");
    }

    /// <summary>
    /// Boots on a save file: cars as "Name owned inLineup(1/0)", the starting three by default.
    /// </summary>
    public static string BootSaved(int level = 1, bool tutorial = true, int best = 0, int seed = 1, string prefs = null, params string[] cars)
    {
        var list = (cars.Length > 0 ? cars : StartingCars).Select(c => c.Split(' '))
            .Select(p => "{\"name\":\"" + p[0] + "\",\"ownedNum\":" + p[1] + ",\"inFormation\":" + (p[2] == "1" ? "true" : "false") + "}");
        return Boot(seed, "{\"cars\":[" + string.Join(",", list) + "],\"bestScore\":" + best + ",\"tutorialComplete\":"
            + (tutorial ? "true" : "false") + ",\"curLevel\":" + level + "}", prefs);
    }

    /// <summary>
    /// One command as example/ reads it; a command the game refuses fails the test.
    /// </summary>
    public static string Run(string command)
    {
        string screen = Host.Run(command);
        Assert.False(screen.StartsWith("error"), command + ": " + screen);
        return screen;
    }

    /// <summary>
    /// Runs frames until the condition holds, at most the given game seconds.
    /// </summary>
    public static bool Until(Func<bool> done, float seconds = 10f)
    {
        for (int i = 0; i < seconds * Host.FramesPerSecond && !done(); i++)
        {
            Host.Frames(1);
        }
        return done();
    }

    public static void StartRound()
    {
        Run("click MainPanel StartGame");
        Assert.True(Until(() => Driving, 3f));
    }

    public static GameObject Ui(string path) => Host.Find(path);
    public static bool Shown(string path) => Host.Find(path) is GameObject go && go.activeInHierarchy;
    public static string Text(string path) => Host.Find(path).GetComponent<Text>().text;
    public static string Tile(string car) => Host.PathOf(Ui("GaragePanel/Cars").GetComponentsInChildren<CarItem>(true)
        .First(t => t.model.carName == car).transform);
    public static bool Has(string line) => Log.Any(l => l.StartsWith(line));

    public static ParkingSpot NextSpot() => Scene.GetClosestParkingSpot(Stc.player.transform.position);

    /// <summary>
    /// The side a press now drifts to (towards the closest free spot ahead, else right) and the z
    /// where the car comes to rest there.
    /// </summary>
    public static float Side => NextSpot() is ParkingSpot s ? Mathf.Sign(s.transform.position.x) : 1f;
    public static float Landing => Stc.player.transform.position.z + Stc.player.DriftDistance();

    /// <summary>
    /// Drives on until a press now would bring the car to rest shortOf units before the closest
    /// free spot ahead (within a frame's travel); returns that spot.
    /// </summary>
    public static ParkingSpot AtSpot(float shortOf = 0f)
    {
        ParkingSpot spot = null;
        Assert.True(Until(() =>
        {
            spot = Driving ? NextSpot() : null;
            float d = spot != null ? spot.transform.position.z - Landing - shortOf : float.NaN;
            return d <= 0.2f && d > -0.3f;
        }, 30f));
        return spot;
    }

    /// <summary>
    /// Parks in the closest free spot: presses at its drift distance and holds until the car
    /// has stopped at the kerb.
    /// </summary>
    public static ParkingSpot Park()
    {
        ParkingSpot spot = AtSpot();
        Run("hold 0.9");
        return spot;
    }

    /// <summary>
    /// Drives on until a press now would come to rest where the condition (side, z) holds, then
    /// presses.
    /// </summary>
    public static void PressWhen(Func<float, float, bool> landing)
    {
        Assert.True(Until(() => Driving && landing(Side, Landing), 30f));
        Run("press");
    }

    /// <summary>
    /// Parked cars at the kerb of a side: their z.
    /// </summary>
    public static IEnumerable<float> ParkedCars(float side) => Scene.vehicles
        .Where(v => v is RoadsideVehicle && v.gameObject.activeSelf && Mathf.Sign(v.transform.position.x) == side)
        .Select(v => v.transform.position.z);

    /// <summary>
    /// A stretch of kerb with no free spot and no parked car near: a press lands there as a wrong park.
    /// </summary>
    public static bool BareKerb(float side, float z) => !ParkedCars(side).Any(c => c > z - 10f && c < z + 5f)
        && !Scene.activeParkingSpots.Any(s => s.type == ParkingSpot.Type.Normal && Mathf.Abs(s.transform.position.z - z) < 8f);

    /// <summary>
    /// Live objects whose name starts so (effects that nothing else holds), from the engine's list.
    /// </summary>
    public static List<GameObject> Objects(string name) =>
        ((List<GameObject>)typeof(EngineHost).GetField("objects", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
        .Where(o => o != null && o.activeInHierarchy && o.name.StartsWith(name)).ToList();

    /// <summary>
    /// Loads a rewarded video with the menu's video button, then visits the menu (options and back)
    /// until the free-car button shows, at the latest on the showAdMinCount-th visit; clicks it.
    /// </summary>
    public static void FreeCar()
    {
        Run("click MainPanel OnClickRewardVideo");
        for (int i = 0; i < Env.showAdMinCount && !Shown("MainPanel/btn_Ad"); i++)
        {
            Run("click MainPanel ShowOptions");
            Run("click OptionsPanel CloseOptions");
        }
        Run("click MainPanel ClickAd");
        Assert.True(Until(() => UIMgr.IsOpen("PumpCarPanel"), 1f));
    }

    /// <summary>
    /// In the car draw: waits out the intro, opens the prize and waits for OK.
    /// </summary>
    public static void Draw()
    {
        Run("wait 1.1");
        Run("click PumpCarPanel ClickCar");
        Assert.True(Until(() => Shown("PumpCarPanel/result/btn_Sure"), 3f));
    }
}
