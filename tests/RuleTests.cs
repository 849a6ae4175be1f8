/*
 * Checks the rules under play by calling the game's managers directly on a booted game. Covered
 * are weighted car draws, spot validation and lookup, bonus growth, the run save, game-over
 * branching, ad offers, spawner spacing, and the garage and draw panels. Most tests boot from a
 * prepared save, set Env or DataMgr values to force a branch, then read state, panel visibility,
 * log lines and the save file. Random.InitState fixes Unity's random sequence wherever a result
 * depends on chance.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Game;

/// <summary>
/// The rules that play rests on, called on the booted game.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// Over 20000 seeded draws, each model's share must be within 0.012 of its weight over the sum
    /// of weights, and newCar adds DataMgr.newCarSpawnWeightBonus to every weight. E.g. weights 1
    /// and 3 expect shares 0.25 and 0.75. At 20000 draws a share's standard deviation is at most
    /// about 0.0035, so 0.012 is over three of them.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void GetNextCar_DrawsCarsInProportionToTheirWeights(bool newCar)
    {
        BootSaved();
        VehicleModel[] models = Mgr.cars;
        float total = models.Sum(m => m.spawnWeight + (newCar ? DataMgr.newCarSpawnWeightBonus : 0));
        Random.InitState(5);
        const int draws = 20000;
        var counts = models.ToDictionary(m => m, m => 0);
        for (int i = 0; i < draws; i++)
        {
            counts[Mgr.GetNextCar(models, newCar)]++;
        }
        foreach (VehicleModel m in models)
        {
            float expected = (m.spawnWeight + (newCar ? DataMgr.newCarSpawnWeightBonus : 0)) / total;
            Assert.InRange(counts[m] / (float)draws, expected - 0.012f, expected + 0.012f);
        }
    }

    /// <summary>
    /// Only Coupe is both in the formation and ever drawn: Hatchback is out of it and Ghost is
    /// never returned, so all 100 draws give Coupe. Coupe's bonus then uses its owned level of 3,
    /// and an empty car list gives null.
    /// </summary>
    [Fact]
    public void GetNextCar_DrawsOnlyFromTheLineupAtTheCarsLevel()
    {
        BootSaved(cars: new[] { "Hatchback 1 0", "Coupe 3 1", "Ghost 1 1" });
        Random.InitState(5);
        for (int i = 0; i < 100; i++)
        {
            Assert.Equal("Coupe", Mgr.GetNextCar(DataMgr.data.cars).carName);
        }
        VehicleModel coupe = DataMgr.GetCar("Coupe");
        Assert.Equal(DataMgr.GetParkingBonus(coupe.parkingBonus, 3), coupe.GetParkingBonus());
        Assert.Null(Mgr.GetNextCar(new CarData[0]));
    }

    /// <summary>
    /// inward moves the point from the spot toward the road centre, dz moves it along the street,
    /// and length is the car's. At the spot a 4.4 car fits, and 2.2 ahead a 3.8 car still fits. 1.7
    /// behind, a 5.4 car does not fit, and 2.6 or 8 inward fails. A valid check also marks the spot
    /// parked, and an illegal spot never validates.
    /// </summary>
    [Theory]
    [InlineData(0f, 0f, 4.4f, true)]
    [InlineData(0f, 2.2f, 3.8f, true)]
    [InlineData(0f, -1.7f, 5.4f, false)]
    [InlineData(2.6f, 0f, 4.4f, false)]
    [InlineData(8f, 0f, 3.8f, false)]
    public void ValidateParkingSpot_NeedsTheKerbBesideAFreeSpot(float inward, float dz, float length, bool valid)
    {
        BootSaved();
        StartRound();
        ParkingSpot spot = NextSpot();
        Vector3 p = spot.transform.position;
        // Mathf.Sign(p.x) makes inward point to the centre on both sides; e.g. a spot at x 3.5
        // with inward 2.6 is checked at x 0.9.
        var at = new Vector3(p.x - Mathf.Sign(p.x) * inward, 0f, p.z + dz);
        Assert.Equal(valid, Scene.ValidateParkingSpot(at, length));
        Assert.Equal(valid, spot.parked);
        ParkingSpot illegal = Scene.activeParkingSpots.First(s => s.type == ParkingSpot.Type.Illegal);
        Assert.False(Scene.ValidateParkingSpot(illegal.transform.position, length));
    }

    /// <summary>
    /// Only free normal spots strictly ahead count. From 20 before the first spot the result is the
    /// first; from the first's own z it is the second. After validating the first, which parks it,
    /// the result is the second again, and from the last spot there is none.
    /// </summary>
    [Fact]
    public void GetClosestParkingSpot_IsTheNearestFreeSpotAhead()
    {
        BootSaved();
        StartRound();
        List<ParkingSpot> free = null;
        // The list is assigned inside the condition, so it holds the spots of the moment the wait
        // ended.
        Assert.True(Until(() => (free = Scene.activeParkingSpots.Where(s => s.type == ParkingSpot.Type.Normal && !s.parked
            && s.transform.position.z > Stc.player.transform.position.z).OrderBy(s => s.transform.position.z).ToList()).Count >= 2, 20f));
        Vector3 a = free[0].transform.position;
        Assert.Same(free[0], Scene.GetClosestParkingSpot(new Vector3(0f, 0f, a.z - 20f)));
        Assert.Same(free[1], Scene.GetClosestParkingSpot(new Vector3(0f, 0f, a.z)));
        Assert.True(Scene.ValidateParkingSpot(a, 4f));
        Assert.Same(free[1], Scene.GetClosestParkingSpot(new Vector3(0f, 0f, a.z - 20f)));
        Assert.Null(Scene.GetClosestParkingSpot(new Vector3(0f, 0f, free.Last().transform.position.z)));
    }

    /// <summary>
    /// Base 10 at level 3 is 10 + 2 × 3 = 16. Base 15 at level 2 is 15 + 4.5 = 19.5, and the
    /// expected 19 means the fraction is dropped.
    /// </summary>
    [Theory]
    [InlineData(10f, 3f, 16)]
    [InlineData(15f, 2f, 19)]
    public void GetParkingBonus_GrowsThirtyPercentOfTheBasePerLevel(float baseBonus, float level, int bonus)
    {
        Assert.Equal(bonus, DataMgr.GetParkingBonus(baseBonus, level));
    }

    /// <summary>
    /// No file, a cut-off JSON and a file without cars all give the defaults: the starting cars,
    /// level 1, best 0, and tutorial not done. This holds even when the file states level 4 and
    /// best 50. The main save is booted with level 3 and best 40 so its values cannot be mistaken
    /// for these.
    /// </summary>
    [Theory]
    [InlineData(null)]
    [InlineData("{\"cars\":[{\"name\":")]
    [InlineData("{\"bestScore\":50,\"curLevel\":4}")]
    public void RunData_MissingDamagedOrCarlessFileStartsWithTheStartingCars(string content)
    {
        BootSaved(level: 3, best: 40);
        if (content != null)
        {
            File.WriteAllText(Path.Combine(Dir, "other.dat"), content);
        }
        var data = new RunData("other.dat");
        Assert.Equal(Mgr.startingCars.Select(c => c.carName), data.cars.Select(c => c.name));
        Assert.All(data.cars, c => Assert.True(c.ownedNum == 1 && c.inFormation));
        Assert.Equal("1 0 False", $"{data.curLevel} {data.bestScore} {data.tutorialComplete}");
    }

    /// <summary>
    /// The formation holds four cars: Coupe joins as the fourth, while Van and a second Coupe are
    /// added outside it. A repeated name adds another entry rather than raising the first's count.
    /// Only added cars are new, and level, best and tutorial survive the save.
    /// </summary>
    [Fact]
    public void RunData_ReadsBackItsSaveAndAddCarJoinsTheLineupWhileThereIsRoom()
    {
        BootSaved(level: 3, best: 40, cars: new[] { "Hatchback 2 1", "Taxi 1 1", "Jeep 1 1" });
        Assert.Equal("3 40 True", $"{DataMgr.data.curLevel} {DataMgr.data.bestScore} {DataMgr.data.tutorialComplete}");
        Assert.Equal("Hatchback 2 True,Taxi 1 True,Jeep 1 True", Cars(DataMgr.data));

        DataMgr.data.AddCar("Coupe", 1);
        DataMgr.data.AddCar("Van", 2);
        DataMgr.data.AddCar("Coupe", 1);
        DataMgr.Save();
        var data = new RunData(DataMgr.datafileName);
        Assert.Equal("Hatchback 2 True,Taxi 1 True,Jeep 1 True,Coupe 1 True,Van 2 False,Coupe 1 False", Cars(data));
        Assert.True(data.cars[3].isNew && data.cars[4].isNew && !data.cars[0].isNew);
        Assert.Equal("3 40 True", $"{data.curLevel} {data.bestScore} {data.tutorialComplete}");
    }

    static string Cars(RunData data) => string.Join(",", data.cars.Select(c => $"{c.name} {c.ownedNum} {c.inFormation}"));

    /// <summary>
    /// Game over with Env.showAdDieCount at 8 and a best of 10: a score of 10 opens the lose panel,
    /// 5 goes back to the menu, and a win always opens the panel. Deaths count up by one per loss.
    /// 7 + 1 reaching 8 shows the interstitial and resets the count to 0. The best score becomes
    /// the larger of score and best, both in memory and in the file.
    /// </summary>
    [Theory]
    [InlineData("win", 0, 0, 0)]
    [InlineData("lose panel", 10, 10, 0)]
    [InlineData("low score", 5, 10, 0)]
    [InlineData("ad threshold", 5, 10, 7)]
    public void GameOver_WinOrScoreChoosesThePanelAndDeathsTheInterstitial(string branch, int score, int best, int died)
    {
        BootSaved(best: best);
        Env.showAdDieCount = 8;
        Env.gameOverAdChance2 = 0f;
        // One click loads an interstitial so it is ready when the death threshold is reached.
        Run("click MainPanel OnClickInter");
        StartRound();
        bool win = branch == "win";
        // A win sets the score to the level target, so it also counts toward the best.
        DataMgr.score = score = win ? Env.customsScore : score;
        DataMgr.curDiedCount = died;
        Mgr.GameOver(win ? FailEnum.None : FailEnum.WrongParking, win);
        Assert.Equal(GameState.GameOver, GameMgr.gameState);
        Assert.Equal(Mathf.Max(score, best), DataMgr.data.bestScore);

        Run("wait 2.1");
        Assert.Equal(!win, Stc.policeCar != null);
        Assert.Equal(win || branch == "lose panel", UIMgr.IsOpen("GameOverPanel"));
        Assert.Equal(win, Shown("GameOverPanel/winObj"));
        Assert.Equal(branch == "ad threshold", Has("MoPub: ShowInterstitialAd"));
        Assert.Equal(branch == "ad threshold" ? 0 : died + (win ? 0 : 1), DataMgr.curDiedCount);
        Assert.Contains($"\"bestScore\":{Mathf.Max(score, best)}", File.ReadAllText(SavePath));
        // The menu stays shut for a second when a panel opened, and opens otherwise.
        Assert.Equal(branch.EndsWith("panel") || win, !Until(() => UIMgr.IsOpen("MainPanel"), 1f));
    }

    /// <summary>
    /// Opens the panel on prepared counts of cars used, deaths and revive chance. The rows expect
    /// the video button with no car used, and with two used at chance 1, but not with two used at
    /// chance 0, nor with one used after 8 deaths. That last row plays an interstitial on Again
    /// instead, as 8 meets showAdDieCount.
    /// </summary>
    [Theory]
    [InlineData(0, 0, 0f, true, false)]
    [InlineData(2, 0, 1f, true, false)]
    [InlineData(2, 0, 0f, false, false)]
    [InlineData(1, 8, 1f, false, true)]
    public void GameOverPanel_OffersTheReviveOrAnInterstitialOnAgain(int carsUsed, int died, float reviveChance, bool revive, bool interstitial)
    {
        BootSaved();
        Env.showAdDieCount = 8;
        Env.showAdDrivingCount = 2;
        Env.gameOverAdChance1 = reviveChance;
        Env.gameOverAdChance2 = 0f;
        Run("click MainPanel OnClickRewardVideo");
        Run("click MainPanel OnClickInter");
        StartRound();
        DataMgr.score = 5;
        // Cars used sets the remaining count, e.g. 2 used of 5 leaves 3.
        DataMgr.curDrivingCount = Env.drivingCount - carsUsed;
        DataMgr.curDiedCount = died;
        UIMgr.Open("GameOverPanel", true);
        Stc.gameOver.OnGameOver();
        Assert.Equal(revive, Shown("GameOverPanel/btn_Ad"));

        Log.Clear();
        Run("click GameOverPanel OnAgainBtnClick");
        Assert.Equal(interstitial, Has("MoPub: ShowInterstitialAd"));
        Assert.True(Until(() => UIMgr.IsOpen("MainPanel"), 2f));
    }

    /// <summary>
    /// The free car button shows by chance or when the visit count reaches its turn, and stays once
    /// it is shown. Entering at a count of 1 steps it to 2. Entering at 4 shows the button and
    /// resets the count to 0.
    /// </summary>
    [Theory]
    [InlineData(1, 1f, false, true, true, 2)]
    [InlineData(1, 0f, false, true, false, 2)]
    [InlineData(4, 0f, false, true, true, 0)]
    [InlineData(1, 0f, true, true, true, 2)]
    public void MainPanel_FreeCarButtonByChanceOrOnTheNthVisitWithAVideo(int visits, float chance, bool shownBefore, bool video,
        bool shown, int visitsAfter)
    {
        BootSaved();
        if (video)
        {
            Run("click MainPanel OnClickRewardVideo");
        }
        Env.gameStartAdChance = shownBefore ? 1f : 0f;
        // A first visit with the count at 0 sets whether the button was already showing.
        DataMgr.enterMainPanelCount = 0;
        Run("click MainPanel ShowOptions");
        Run("click OptionsPanel CloseOptions");
        Assert.Equal(shownBefore, Shown("MainPanel/btn_Ad"));

        Env.gameStartAdChance = chance;
        DataMgr.enterMainPanelCount = visits;
        Run("click MainPanel ShowOptions");
        Run("click OptionsPanel CloseOptions");
        Assert.Equal(shown, Shown("MainPanel/btn_Ad"));
        Assert.Equal(visitsAfter, DataMgr.enterMainPanelCount);
    }

    /// <summary>
    /// tutorial is passed to BootSaved as given. In a round with it false, arrowed spots lie more
    /// than 40 apart; with it true, arrows follow Env.guidepost and gaps exceed 30. Without a round
    /// no arrows show, even on a guidepost level, and illegal spots never get one.
    /// </summary>
    [Theory]
    [InlineData(false, true, false, 40f, true)]
    [InlineData(false, false, true, 40f, false)]
    [InlineData(true, true, true, 30f, true)]
    [InlineData(true, true, false, 30f, false)]
    public void Spawner_SpacesRealSpotsAndArrowsThemInTheTutorialOrOnGuidepostLevels(bool tutorial, bool round, bool guidepost, float gap,
        bool arrows)
    {
        BootSaved(tutorial: tutorial);
        // Every spot choice real, so that only the spacing rule keeps spots apart.
        Env.realSpotStartingChance = 1f;
        Env.guidepost = guidepost;
        if (round)
        {
            StartRound();
        }
        SceneMgr scene = Scene;
        var seen = new Dictionary<float, bool>();
        // The condition records each normal spot's arrow state while waiting, keyed by z so each
        // spot counts once. It stops at six spots, a scene change or game over. Its result is not
        // needed, since what was seen is asserted below.
        Until(() =>
        {
            foreach (ParkingSpot s in scene.activeParkingSpots.Where(s => s.type == ParkingSpot.Type.Normal))
            {
                seen[s.transform.position.z] = s.parkingArrow != null;
            }
            return seen.Count >= 6 || Scene != scene || GameMgr.gameState == GameState.GameOver;
        }, 40f);
        var z = seen.Keys.OrderBy(k => k).ToList();
        Assert.True(z.Count >= 2);
        Assert.All(z.Zip(z.Skip(1), (a, b) => b - a), d => Assert.True(d > gap, d + " <= " + gap));
        Assert.All(seen.Values, a => Assert.Equal(arrows, a));
        Assert.DoesNotContain(scene.activeParkingSpots, s => s.type == ParkingSpot.Type.Illegal && s.parkingArrow != null);
    }

    /// <summary>
    /// Forces a meeting with the oncoming car and parks the car. It then checks the oncoming car
    /// drives again within its intervalTime once the next car is under way.
    /// </summary>
    [Fact]
    public void ComingCar_ComesAgainAfterPassingTheCamera()
    {
        BootSaved(2, seed: 2);
        StartRound();
        // Each car meets the oncoming car. This one parks in the spot it heads for, and it passes the camera.
        DataMgr.comingCarChance = 0f;
        Assert.True(Until(() => Stc.comingCar != null, 20f));
        ComingCar coming = Stc.comingCar;
        Player car = Stc.player;
        Park();
        Assert.True(Until(() => coming.state == Vehicle.State.Parked && Stc.player == car, 1f));
        // It comes again after intervalTime, at a spot ahead of the next car.
        Assert.True(Until(() => Driving, 1f));
        // Set again because the chance changes from car to car, which the losing test's loop
        // relies on.
        DataMgr.comingCarChance = 0f;
        Assert.True(Until(() => coming.state == Vehicle.State.Driving, coming.intervalTime));
    }

    /// <summary>
    /// DataMgr.parkingSpotSize is set before the boot and read by it, so the finally block puts 7.5
    /// back whatever happens.
    /// </summary>
    [Theory]
    [InlineData(4f, false)]
    [InlineData(7.5f, true)]
    public void Spawner_GoesOnWhenEveryPooledSpotOrObstacleIsInUse(float spotSize, bool obstaclesOnly)
    {
        // Short slots need more spots than the pool holds; a street of obstacles more obstacles.
        DataMgr.parkingSpotSize = spotSize;
        try
        {
            BootSaved();
            if (obstaclesOnly)
            {
                Env.IllegalParkingSpotChance = 1f;
                Env.realSpotStartingChance = 0f;
                Env.realSpotChanceIncrease = 0f;
            }
            // After 20 of play no exception may be logged, and a spot must exist more than 50
            // beyond the camera, showing spawning continued.
            Run("wait 20");
            Assert.DoesNotContain(Log, l => l.Contains("Exception"));
            Assert.Contains(Scene.activeParkingSpots, s => s.transform.position.z > Stc.camera.transform.position.z + 50f);
        }
        finally
        {
            DataMgr.parkingSpotSize = 7.5f;
        }
    }

    /// <summary>
    /// Calls the private FillSpace through reflection on a worker task and allows it 5 seconds.
    /// That way a loop that never ends with an empty filler list fails the test instead of blocking
    /// it.
    /// </summary>
    [Fact]
    public void FillSpace_EndsOnALevelWithNoFillers()
    {
        BootSaved();
        Env.spaceFillers = new IllegalParkingSpot[0];
        Scene.ReStart();
        MethodInfo fill = typeof(SceneMgr).GetMethod("FillSpace", BindingFlags.NonPublic | BindingFlags.Instance);
        var run = System.Threading.Tasks.Task.Run(() => fill.Invoke(Scene, new object[] { Vector3.zero, new Vector3(0f, 0f, 11f), ParkDirection.Left }));
        Assert.True(run.Wait(5000));
    }

    /// <summary>
    /// Selecting Jeep, pressing formation and picking a slot puts Jeep in that slot. Slot 0 held
    /// Hatchback, which leaves the formation; slot 3 was empty, so nothing leaves. The saved
    /// formation is compared sorted.
    /// </summary>
    [Theory]
    [InlineData(0, "Hatchback")]
    [InlineData(3, null)]
    public void Garage_PickAnOwnedCarThenASlotAndItReplacesTheSlotsCar(int slot, string leaves)
    {
        BootSaved(cars: new[] { "Hatchback 1 1", "Taxi 1 1", "Sedan 1 1", "Jeep 1 0" });
        Run("click MainPanel ShowGarage");
        string jeep = Tile("Jeep");
        Run("click " + jeep + " Click");
        Run("click " + jeep + " OnFormation");
        Assert.True(Shown("GaragePanel/btn_Area") && Shown("GaragePanel/Formation/" + slot + "/replace"));

        Run("click GaragePanel/Formation/" + slot + " Click");
        Assert.False(Shown("GaragePanel/Formation/" + slot + "/replace"));
        Assert.Equal("Jeep", Text("GaragePanel/Formation/" + slot + "/txt_Name"));
        Assert.True(Shown(Tile("Jeep") + "/ready_Flag"));
        Run("click GaragePanel CloseGarage");
        var saved = new RunData(DataMgr.datafileName).cars.Where(c => c.inFormation).Select(c => c.name).OrderBy(n => n);
        var expected = new[] { "Hatchback", "Taxi", "Sedan", "Jeep" }.Where(n => n != leaves).OrderBy(n => n);
        Assert.Equal(expected, saved);
    }

    /// <summary>
    /// With pumpCars set to a single index, the draw always gives that car. The result shows the
    /// next level and its bonus, and the earnings start at the current level's bonus and count up.
    /// jiantou shows only for a car already owned. The video button redraws once and stays hidden
    /// afterwards.
    /// </summary>
    [Theory]
    [InlineData(0, 2)]
    [InlineData(3, 0)]
    public void PumpCarPanel_EarningsCountUpToTheNextLevelsBonusAndAVideoRedraws(int car, int owned)
    {
        BootSaved(cars: new[] { "Hatchback " + System.Math.Max(owned, 1) + " 1", "Taxi 1 1", "Sedan 1 1" });
        // The level draws only this car and always offers the video.
        Env.pumpCars = car.ToString();
        Env.getCarAdChance = 1f;
        Run("click MainPanel OnClickRewardVideo");
        UIMgr.Open("PumpCarPanel", false);
        VehicleModel model = Mgr.cars[car];
        Run("wait 1.1");
        Run("click PumpCarPanel ClickCar");
        Assert.Equal(model.carName, Text("PumpCarPanel/result/result_name"));
        Assert.Equal((owned + 1).ToString(), Text("PumpCarPanel/result/txt_level"));
        Assert.Equal(model.GetParkingBonus(owned + 1).ToString(), Text("PumpCarPanel/result/result_num"));
        // E.g. owned 2 starts at level 2's bonus and counts up to level 3's. Owned 0 starts and
        // ends at level 1's bonus, so nothing counts.
        Assert.Equal(model.GetParkingBonus(owned > 0 ? owned : 1).ToString(), Text("PumpCarPanel/result/txt_earn"));
        Assert.True(Until(() => Shown("PumpCarPanel/result/btn_Ad"), 1.5f));
        Assert.True(Until(() => Text("PumpCarPanel/result/txt_earn") == model.GetParkingBonus(owned + 1).ToString(), 0.5f));
        Assert.Equal(owned > 0, Until(() => Shown("PumpCarPanel/result/jiantou"), 0.3f));
        Assert.True(Until(() => Shown("PumpCarPanel/result/btn_Sure"), 1.5f));
        Run("click PumpCarPanel ClickAd");
        Assert.True(Shown("PumpCarPanel/running") && !Shown("PumpCarPanel/result"));
        Draw();
        Assert.False(Shown("PumpCarPanel/result/btn_Ad"));
        Run("click PumpCarPanel SureBtnClick");
        Assert.Equal(owned + 1, DataMgr.data.cars.Single(c => c.name == model.carName).ownedNum);
    }
}
