/*
 * Plays the game from start to finish, one player action at a time. Each test boots the game fresh
 * or from a prepared save, drives it with scripted commands (click, press, release, hold, wait),
 * then checks the managers' state, the open panels, their texts and the log lines the game writes.
 * Boot starts with no save and BootSaved starts from one built from the given cars, prefs and
 * values. StartRound leaves the menu for a round, and Park, PressWhen and AtSpot steer the current
 * car. Tests set Env and DataMgr values directly before acting, so a branch that normally waits on
 * chance or a long round is reached at once.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

/// <summary>
/// One test for each thing a player does in the game, played through example/'s scenes.
/// </summary>
public class PlayTests
{
    /// <summary>
    /// A first boot with no save writes the starting cars as owned once and in the formation, and
    /// the menu plays a demo car in autoplay. That car must park about 4 from the street's centre
    /// on either side (hence the absolute value) within 20. The next car must be driving within 1
    /// more, and the state stays Start because no round has begun.
    /// </summary>
    [Fact]
    public void Boot_OpensTheMenuOnLevelOneWithACarPlayingBehindIt()
    {
        // Only the vibration pref is given, so Vibration.isEnabled below can come only from it.
        Boot(prefs: "VibrationEnabled=1");

        Assert.True(Has("AppsFlyer: Open_Game"));
        Assert.NotNull(Mgr);
        Assert.Equal(Mgr.startingCars.Select(c => c.carName), DataMgr.data.cars.Select(c => c.name));
        Assert.All(DataMgr.data.cars, c => Assert.True(c.ownedNum == 1 && c.inFormation));
        Assert.True(Vibration.isEnabled);
        Assert.True(UIMgr.IsOpen("MainPanel"));
        Assert.Equal("Level 1", Text("MainPanel/txt_Level"));
        Assert.True(GameMgr.autoPlay);
        Player first = Stc.player;
        Assert.True(Until(() => first.state == Vehicle.State.Parked, 20f));
        Assert.Equal(4f, Mathf.Abs(first.transform.position.x), 2);
        Assert.True(Until(() => Stc.player != first && Stc.player.state == Vehicle.State.Driving, 1f));
        Assert.Equal(GameState.Start, GameMgr.gameState);
    }

    /// <summary>
    /// Each menu button leads to its panel, and closing that panel comes back to the menu. The free
    /// car is a rewarded video followed by a car draw. Starting a round must switch off autoplay
    /// and load the car count and target score from the level's Env.
    /// </summary>
    [Fact]
    public void MainMenu_ShowsTheLevelAndOpensOptionsGarageFreeCarAndARound()
    {
        BootSaved();
        // Back with no panel before it closes the menu, which opens again.
        UIMgr.GetPanel("MainPanel").Back();
        Assert.NotNull(UIMgr.Open("MainPanel"));

        Assert.Equal(Env.levelName, Text("MainPanel/txt_LevelName"));
        Assert.Equal("Level 1", Text("MainPanel/txt_Level"));
        Assert.Equal(Env.customsScore.ToString(), Text("MainPanel/txt_Earn"));
        Run("click MainPanel ShowOptions");
        Assert.True(UIMgr.IsOpen("OptionsPanel") && !UIMgr.IsOpen("MainPanel"));
        Run("click OptionsPanel CloseOptions");
        Run("click MainPanel ShowGarage");
        Assert.True(UIMgr.IsOpen("GaragePanel") && !UIMgr.IsOpen("MainPanel"));
        Run("click GaragePanel CloseGarage");
        // FreeCar goes through the rewarded video, so the reward event and PumpCarPanel.adShow
        // must both be set before the draw.
        FreeCar();
        Assert.True(PumpCarPanel.adShow);
        Assert.True(Has("AppsFlyer: RV_ReceivedReward"));
        Draw();
        Run("click PumpCarPanel SureBtnClick");
        Assert.True(UIMgr.IsOpen("MainPanel"));

        StartRound();
        Assert.True(Has("AppsFlyer: Click_GO"));
        Assert.True(UIMgr.IsOpen("GamePanel") && !UIMgr.IsOpen("MainPanel"));
        Assert.False(GameMgr.autoPlay);
        Assert.Equal(Env.drivingCount, DataMgr.curDrivingCount);
        Assert.Equal(Env.customsScore, DataMgr.customsScore);
    }

    /// <summary>
    /// The core loop: a car drives at DataMgr.defaultSpeed, a press near a spot starts the turn in,
    /// and the release parks it, pays its bonus and brings the next car.
    /// </summary>
    [Fact]
    public void Round_ReleaseParksInASpotScoresAndBringsTheNextCar()
    {
        BootSaved();
        StartRound();

        Assert.True(Scene.activeRoadPieces.Count >= 4);
        Assert.Contains(Scene.activeParkingSpots, s => s.type == ParkingSpot.Type.Normal && !s.parked);
        Assert.Contains(Scene.activeParkingSpots, s => s.type == ParkingSpot.Type.Illegal && !s.parked);
        Assert.NotEmpty(ParkedCars(1f).Concat(ParkedCars(-1f)));
        Player car = Stc.player;
        float z = car.transform.position.z;
        Run("wait 1");
        // After one second of play z has grown by defaultSpeed, checked to 1 decimal; e.g. a car
        // at z 0 with a speed of 10 is at about 10.
        Assert.Equal(z + DataMgr.defaultSpeed, car.transform.position.z, 1);
        // Read before parking because the round starts from 0, so the score afterwards must equal
        // exactly this bonus.
        int bonus = car.model.GetParkingBonus();

        ParkingSpot spot = AtSpot();
        Run("press");
        // After 0.6 of holding the car is still in Parking; it settles only on the release.
        Run("wait 0.6");
        Assert.Equal(Vehicle.State.Parking, car.state);
        Run("release");
        Assert.Equal(Vehicle.State.Parked, car.state);
        // A parked car ends between 3 and 3.9 from the centre line, whichever side its spot is on.
        Assert.InRange(Mathf.Abs(car.transform.position.x), 3f, 3.9f);
        Assert.True(spot.parked);
        Assert.Equal(bonus, DataMgr.score);
        Assert.Equal(Env.drivingCount - 1, DataMgr.curDrivingCount);
        Assert.True(Until(() => Stc.player != car && Driving, 1f));
        Run("wait 1.5");
        Assert.Equal(bonus.ToString(), Text("GamePanel/txt_Score"));
        Assert.Equal((Env.drivingCount - 1).ToString(), Text("GamePanel/txt_CarNum"));
        Assert.Equal(bonus / DataMgr.customsScore, Ui("GamePanel/progress").GetComponent<Slider>().value, 1);
    }

    /// <summary>
    /// Four ways to lose, each with its expected FailEnum: pressing at bare kerb, releasing a press
    /// at once, pressing beside a parked car, and meeting the oncoming car. parkFirst scores one
    /// park before the fault, so the score is above 0 and the GameOverPanel branch below is
    /// reached.
    /// </summary>
    [Theory]
    [InlineData("wrong park", FailEnum.WrongParking, true)]
    [InlineData("short of the kerb", FailEnum.DidntParking, false)]
    [InlineData("parked car", FailEnum.Crash, true)]
    [InlineData("oncoming car", FailEnum.Crash, false)]
    public void Losing_BringsThePoliceThenTheLosePanelOrTheMenu(string how, FailEnum lose, bool parkFirst)
    {
        BootSaved(how == "oncoming car" ? 2 : 1);
        StartRound();
        if (parkFirst)
        {
            Park();
        }
        Assert.True(Until(() => Driving));

        if (how == "wrong park")
        {
            // Pressing wherever BareKerb holds must end in WrongParking.
            PressWhen(BareKerb);
        }
        else if (how == "short of the kerb")
        {
            // A press released straight away never reaches the kerb, which is the DidntParking
            // case.
            Run("press");
            Run("release");
        }
        else if (how == "parked car")
        {
            // Presses when a parked car on the current side is within 1 of the car's z, so the
            // turn runs into it.
            PressWhen((side, z) => ParkedCars(side).Any(c => Mathf.Abs(c - z) < 1f));
        }
        else
        {
            // Cars come until one meets the oncoming car (each has its chance of it).
            while (DataMgr.comingCarChance >= Env.comingCarChance)
            {
                // Each car is parked so the round goes on until a car meets the oncoming one; the
                // score rises meanwhile.
                Park();
                Assert.True(Until(() => Driving));
            }
        }
        Assert.True(Until(() => GameMgr.gameState == GameState.GameOver, 30f));
        Assert.Equal(lose, GameMgr.loseType);
        // The police car comes down the street and stops in front of the car (or at the oncoming car's wreck).
        Assert.True(Until(() => Stc.policeCar != null && Stc.policeCar.state != Vehicle.State.Driving, 3f));
        if (how != "oncoming car")
        {
            // Checked to 2 decimals: police z equals player z plus stopDistance, e.g. a car at 40
            // with a stopDistance of 6 puts the police car at 46.
            Assert.Equal(Stc.player.transform.position.z + Stc.policeCar.stopDistance, Stc.policeCar.transform.position.z, 2);
        }

        // With no points the game returns straight to the menu. With points the lose panel shows
        // the score, target, level and level name, and Again returns to the menu. Either way the
        // game panels must be closed by then.
        if (DataMgr.score > 0)
        {
            Assert.True(Until(() => UIMgr.IsOpen("GameOverPanel"), 2f));
            Assert.True(Shown("GameOverPanel/loseObj") && !Shown("GameOverPanel/winObj"));
            Assert.Equal(DataMgr.score.ToString(), Text("GameOverPanel/scoreText"));
            Assert.Equal("EARN " + Env.customsScore, Text("GameOverPanel/earnText"));
            Assert.Equal("LEVEL " + DataMgr.data.curLevel, Text("GameOverPanel/levelTxt"));
            Assert.Equal(Env.levelName, Text("GameOverPanel/levelName"));
            Run("click GameOverPanel OnAgainBtnClick");
        }
        Assert.True(Until(() => UIMgr.IsOpen("MainPanel"), 3f));
        Assert.False(UIMgr.IsOpen("GameOverPanel") || UIMgr.IsOpen("GamePanel"));
    }

    /// <summary>
    /// Parks car after car until the level reports completion, checking the round is still InGame
    /// before each park. Then it follows the finish: camera turn, win panel, car draw, garage, and
    /// the next level saved.
    /// </summary>
    [Fact]
    public void Winning_PlaysTheFinishThenTheWinPanelCarDrawGarageAndNextLevel()
    {
        BootSaved();
        StartRound();
        while (!Mgr.levelComplete)
        {
            Assert.Equal(GameState.InGame, GameMgr.gameState);
            Park();
        }
        Assert.True(DataMgr.score >= Env.customsScore);

        Run("wait 1.5");
        // 1.5 after the last park the camera yaw is 58 toward the parked side: a negative x gives
        // −58 and a positive x gives 58.
        Assert.Equal(58f * Mathf.Sign(Stc.player.transform.position.x), Stc.camera.yaw, 1);
        Assert.True(Until(() => UIMgr.IsOpen("GameOverPanel"), 3f));
        Assert.Contains("win", EngineHost.soundsPlayed);
        Assert.True(Has("AppsFlyer: Victory"));
        Assert.True(Shown("GameOverPanel/winObj") && Shown("GameOverPanel/btn_GetCar"));
        // A win offers only the car draw; the again and ad buttons stay hidden.
        Assert.False(Shown("GameOverPanel/btn_agin") || Shown("GameOverPanel/btn_Ad"));

        Run("click GameOverPanel GetCar");
        Assert.True(UIMgr.IsOpen("PumpCarPanel"));
        Draw();
        Run("click PumpCarPanel SureBtnClick");
        Assert.True(UIMgr.IsOpen("GaragePanel"));
        // Reached through the win flow, the garage leaves the time scale at 1, while the Garage
        // test expects 0 when it is opened from the menu.
        Assert.Equal(1f, Time.timeScale);
        Run("click GaragePanel CloseGarage");
        Assert.True(Until(() => UIMgr.IsOpen("MainPanel"), 1f));
        Assert.Equal("Level 2", Text("MainPanel/txt_Level"));
        // The level advance must be written to the save file, not only held in memory.
        Assert.Contains("\"curLevel\":2", File.ReadAllText(SavePath));
    }

    /// <summary>
    /// The revive path: a lost round offers a video, watching it shows Continue, and Continue
    /// reloads the round with the score kept and Env.extraDrivingCount cars added.
    /// </summary>
    [Fact]
    public void Revive_VideoShowsContinueWhichReloadsTheRoundWithTheScoreAndMoreCars()
    {
        BootSaved();
        // This level offers the revive once a car is used, always.
        Env.showAdDrivingCount = 1;
        Env.gameOverAdChance1 = 1f;
        // As the Ads test shows, a first click only loads a rewarded video, so one is ready when
        // the game-over panel asks for it.
        Run("click MainPanel OnClickRewardVideo");
        StartRound();
        Park();
        int score = DataMgr.score;
        PressWhen(BareKerb);
        Assert.True(Until(() => UIMgr.IsOpen("GameOverPanel"), 5f));
        Assert.True(Shown("GameOverPanel/btn_Ad"));
        // Continue stays hidden until the video has been watched.
        Assert.False(Shown("GameOverPanel/btn_Goon"));

        Run("click GameOverPanel ClickAD");
        Assert.True(Has("AppsFlyer: Click_WatchAdRevive"));
        Assert.True(Shown("GameOverPanel/btn_Goon"));
        Run("click GameOverPanel Continue");
        Assert.True(Until(() => Driving, 3f));
        Assert.True(UIMgr.IsOpen("GamePanel"));
        Assert.Equal(score, DataMgr.score);
        // Cars left are the count after the one park plus the extras, e.g. 5 cars with 1 used and
        // 3 extra gives 7.
        Assert.Equal(Env.drivingCount - 1 + Env.extraDrivingCount, DataMgr.curDrivingCount);
        Assert.Equal(DataMgr.curDrivingCount.ToString(), Text("GamePanel/txt_CarNum"));
        // The reloaded car starts back near the start of the street, with z between −3 and 1.
        Assert.InRange(Stc.player.transform.position.z, -3f, 1f);
    }

    /// <summary>
    /// The tutorial halts each car 9 to 10 before an arrowed spot with a Hold prompt, and the
    /// prompt changes after 0.9 of holding. Each guided park lands exactly on the spot. The
    /// tutorial completes only after parks on both sides, tracked here by the sign of each spot's
    /// x.
    /// </summary>
    [Fact]
    public void Tutorial_StopsBeforeArrowedSpotsAndGuidedParksOnBothSidesCompleteIt()
    {
        Boot(seed: 2);
        // A target out of reach: a round ends only when its cars run out.
        Env.customsScore = 1000;
        StartRound();
        var sides = new HashSet<float>();
        while (!DataMgr.data.tutorialComplete)
        {
            // Each pass waits for the guide or for game over, whichever comes first.
            Assert.True(Until(() => Shown("GamePanel/guide") || GameMgr.gameState == GameState.GameOver, 30f));
            if (GameMgr.gameState == GameState.GameOver)
            {
                // Every car parked on one side: the next round starts the tutorial over.
                Assert.True(Until(() => UIMgr.IsOpen("GameOverPanel"), 3f));
                Run("click GameOverPanel OnAgainBtnClick");
                Assert.True(Until(() => UIMgr.IsOpen("MainPanel"), 3f));
                StartRound();
                sides.Clear();
                continue;
            }
            ParkingSpot spot = NextSpot();
            float z = Stc.player.transform.position.z;
            Assert.InRange(spot.transform.position.z - z, 9f, 10f);
            Assert.NotNull(spot.parkingArrow);
            Assert.Equal("Hold", Text("GamePanel/guide/txt_Press"));
            // While the guide shows, the car stands still: half a second later its z is unchanged.
            Run("wait 0.5");
            Assert.Equal(z, Stc.player.transform.position.z);

            int score = DataMgr.score;
            Run("press");
            Run("wait 0.9");
            Assert.Equal("Relase", Text("GamePanel/guide/txt_Press"));
            Run("release");
            Assert.False(Shown("GamePanel/guide"));
            Assert.Equal(spot.transform.position, Stc.player.transform.position);
            Assert.True(spot.parked && DataMgr.score > score);
            sides.Add(Mathf.Sign(spot.transform.position.x));
            // Completion follows the set of sides. One side seen keeps it false and the second
            // side sets it true; e.g. parks at x −3.5 then 3.5 give signs −1 and 1.
            Assert.Equal(sides.Count == 2, DataMgr.data.tutorialComplete);
        }
        // Completion must also be saved to disk.
        Assert.Contains("\"tutorialComplete\":true", File.ReadAllText(SavePath));
    }

    /// <summary>
    /// The garage lists owned cars first. Each owned tile shows its sprite, its bonus at the owned
    /// level, a description and flags, while unowned tiles are locked. A formation row holds four
    /// slots. Opening a new car clears its new flag and pref, and the rarity tabs filter the tiles.
    /// </summary>
    [Fact]
    public void Garage_ListsOwnedCarsFirstFiltersByRarityShowsInfoAndClearsNewFlags()
    {
        // Each car string is a name, the owned count and whether the car is in the formation (1 or
        // 0), as the Saving test reads them back.
        BootSaved(prefs: "isNew:Coupe=1", cars: new[] { "Hatchback 1 1", "Taxi 1 1", "Sedan 1 1", "Coupe 2 0" });
        Run("click MainPanel ShowGarage");
        // The garage pauses the game while it is open, and closing it restores a time scale of 1.
        Assert.Equal(0f, Time.timeScale);

        CarItem[] tiles = Ui("GaragePanel/Cars").GetComponentsInChildren<CarItem>();
        Assert.Equal(Mgr.cars.Length, tiles.Length);
        // The first four tiles are the owned cars; they are compared sorted because their order
        // among themselves is not checked.
        Assert.Equal(new[] { "Coupe", "Hatchback", "Sedan", "Taxi" }, tiles.Take(4).Select(t => t.txt_Name.text).OrderBy(n => n));
        foreach (CarItem t in tiles.Take(4))
        {
            int level = t.model.carName == "Coupe" ? 2 : 1;
            Assert.Equal(t.model.carName, t.img_Car.sprite.name);
            // The bonus shown is for the owned level: Coupe is owned twice, so it is level 2, and
            // the rest are level 1.
            Assert.Equal(DataMgr.GetParkingBonus(t.model.parkingBonus, level).ToString(), t.txt_ParkingBonus.text);
            Assert.Equal($"Level: <color=#EAD91A>{level}</color>\nSpeed: <color=#EAD91A>{t.model.speed}</color>km", t.txt_Desc.text);
            Assert.Equal(t.model.carName == "Coupe", t.new_Flag.activeSelf);
            Assert.Equal(t.model.carName != "Coupe", t.ready_Flag.activeSelf);
        }
        Assert.All(tiles.Skip(4), t => Assert.True(t.txt_ParkingBonus.text == "?" && t.background.sprite.name == "btn_locked"
            && !t.img_Car.gameObject.activeSelf));
        // Three formation cars appear in slot order and the fourth slot is empty, because Coupe is
        // owned but not in the formation.
        Assert.Equal(new[] { "Hatchback", "Taxi", "Sedan", "" },
            Ui("GaragePanel/Formation").GetComponentsInChildren<CarItem>().Select(t => t.txt_Name.text));

        string coupe = Tile("Coupe");
        Run("click " + coupe + " Click");
        Assert.True(Shown(coupe + "/info") && !Shown(coupe + "/new_Flag"));
        Assert.Equal(0, PlayerPrefs.GetInt("isNew:Coupe"));
        // The tab id is the CarRarity value as an int. The rare count must lie strictly between 0
        // and all tiles, so the filter both keeps and hides something.
        Run("click GaragePanel OnTabValChange GaragePanel/Tabs/Tab_" + (int)CarRarity.Rare);
        var rare = tiles.Where(t => t.gameObject.activeSelf).Select(t => t.model.carName).ToList();
        Assert.InRange(rare.Count, 1, tiles.Length - 1);
        Assert.Equal(Mgr.cars.Where(c => c.rarity == CarRarity.Rare).Select(c => c.carName).OrderBy(n => n), rare.OrderBy(n => n));
        Run("click GaragePanel OnTabValChange GaragePanel/Tabs/Tab_0");
        Assert.All(tiles, t => Assert.True(t.gameObject.activeSelf));
        Run("click GaragePanel HelpInterface");
        Assert.True(Shown("GaragePanel/HelpInterface"));
        Run("click GaragePanel CloseHelpInterface");
        Assert.False(Shown("GaragePanel/HelpInterface"));

        Run("click GaragePanel CloseGarage");
        Assert.True(UIMgr.IsOpen("MainPanel"));
        Assert.Equal(1f, Time.timeScale);
    }

    /// <summary>
    /// Env.pumpCars lists indices into Mgr.cars separated by commas. The three cards must come from
    /// that list and the prize from the cards. The prize's level is one more than its owned count,
    /// and the earnings counter runs up to that level's bonus.
    /// </summary>
    [Fact]
    public void CarDraw_ShowsThreeCarsOfTheLevelAwardsOneAndOkSavesIt()
    {
        BootSaved();
        FreeCar();
        Assert.Equal(0f, Time.timeScale);
        string[] listed = Env.pumpCars.Split(',').Select(i => Mgr.cars[int.Parse(i)].carName).ToArray();
        string[] shown = Enumerable.Range(0, 3).Select(i => Text($"PumpCarPanel/running/card{i}/txt_Name")).ToArray();
        Assert.All(shown, n => Assert.Contains(n, listed));

        Draw();
        Assert.True(Has("AppsFlyer: RV_Closed"));
        Assert.False(Shown("PumpCarPanel/running"));
        string prize = Text("PumpCarPanel/result/result_name");
        Assert.Contains(prize, shown);
        // E.g. a prize owned once shows level 2, and one not yet owned shows level 1.
        int level = (DataMgr.data.cars.FirstOrDefault(c => c.name == prize)?.ownedNum ?? 0) + 1;
        Assert.Equal(level.ToString(), Text("PumpCarPanel/result/txt_level"));
        Assert.True(Until(() => Text("PumpCarPanel/result/txt_earn") == Text("PumpCarPanel/result/result_num"), 2f));
        Assert.Equal(DataMgr.GetCar(prize).GetParkingBonus(level).ToString(), Text("PumpCarPanel/result/result_num"));

        Run("click PumpCarPanel SureBtnClick");
        Assert.True(UIMgr.IsOpen("MainPanel"));
        Assert.Equal(level, DataMgr.data.cars.Single(c => c.name == prize).ownedNum);
        // Reading the save file again proves the draw was saved when OK was clicked.
        Assert.Equal(level, new RunData(DataMgr.datafileName).cars.Single(c => c.name == prize).ownedNum);
    }

    /// <summary>
    /// Each toggle flips its state, swaps the icons and writes the pref file. Sound also stops or
    /// restarts the background music, which shows up in Run's result.
    /// </summary>
    [Fact]
    public void Options_SoundAndVibrationToggleAndAreSaved()
    {
        Boot();
        Assert.Contains("music: bgMusic", Run("click MainPanel ShowOptions"));
        Assert.True(Shown("OptionsPanel/btn_Sound/sound_on"));

        // Run's result holds the lines the command produced, including the music change.
        Assert.Contains("music: none", Run("click OptionsPanel ToggleSound"));
        Assert.True(!Audio.enabled && Shown("OptionsPanel/btn_Sound/sound_off") && !Shown("OptionsPanel/btn_Sound/sound_on"));
        Assert.Contains("AudioEnabled=0", File.ReadAllText(Path.Combine(Dir, "playerprefs.txt")));
        Assert.Contains("music: bgMusic", Run("click OptionsPanel ToggleSound"));
        Assert.True(Audio.enabled && Shown("OptionsPanel/btn_Sound/sound_on"));
        Assert.Contains("AudioEnabled=1", File.ReadAllText(Path.Combine(Dir, "playerprefs.txt")));

        // A boot without prefs starts with vibration off, so this first toggle turns it on and
        // vibrates once.
        Run("click OptionsPanel ToggleVibration");
        Assert.True(Vibration.isEnabled && Has("Handheld.Vibrate"));
        Assert.Contains("VibrationEnabled=1", File.ReadAllText(Path.Combine(Dir, "playerprefs.txt")));
        // The log is cleared so the off toggle is checked only for a vibration of its own.
        Log.Clear();
        Run("click OptionsPanel ToggleVibration");
        Assert.False(Vibration.isEnabled || Has("Handheld.Vibrate"));

        Run("click OptionsPanel CloseOptions");
        Assert.True(UIMgr.IsOpen("MainPanel") && !UIMgr.IsOpen("OptionsPanel"));
        Assert.Equal(1f, Time.timeScale);
    }

    /// <summary>
    /// A lost round followed by a reboot from the same folder must bring back the best score, the
    /// tutorial state, the cars with their formation and new flags, and the sound setting.
    /// ClearData then writes a fresh save.
    /// </summary>
    [Fact]
    public void Saving_BestScoreProgressAndSettingsComeBackAndClearDataResets()
    {
        BootSaved(prefs: "isNew:Jeep=1", cars: new[] { "Hatchback 1 1", "Taxi 1 1", "Jeep 2 0" });
        Run("click MainPanel ShowOptions");
        Run("click OptionsPanel ToggleSound");
        Run("click OptionsPanel CloseOptions");
        StartRound();
        Park();
        int score = DataMgr.score;
        PressWhen(BareKerb);
        Assert.True(Until(() => UIMgr.IsOpen("GameOverPanel"), 5f));

        // Boot with dir: Dir starts again from the files this test wrote rather than from a new
        // folder.
        Boot(dir: Dir);
        Assert.Equal(score, DataMgr.data.bestScore);
        Assert.True(DataMgr.data.tutorialComplete);
        Assert.Equal(new[] { "Hatchback 1 True", "Taxi 1 True", "Jeep 2 False" },
            DataMgr.data.cars.Select(c => $"{c.name} {c.ownedNum} {c.inFormation}"));
        // The new flag comes from the isNew:Jeep pref given at the first boot.
        Assert.True(DataMgr.data.cars[2].isNew);
        Assert.False(Audio.enabled);
        Assert.Contains("music: none", Run("wait 0.1"));

        DataMgr.ClearData();
        RunData saved = new RunData(DataMgr.datafileName);
        // After ClearData the file holds level 1, best 0, tutorial not done and the three starting
        // cars, and the data in memory is reset too.
        Assert.Equal("1 0 False Hatchback,Taxi,Sedan",
            $"{saved.curLevel} {saved.bestScore} {saved.tutorialComplete} {string.Join(",", saved.cars.Select(c => c.name))}");
        Assert.Equal(1, DataMgr.data.curLevel);
    }

    /// <summary>
    /// Each localized label must show the enUS.json value for its key. Options and the garage's
    /// help are opened first because GetComponentsInChildren without includeInactive skips inactive
    /// objects, so their labels would go unchecked. The count of 5 guards against a run that finds
    /// no labels at all.
    /// </summary>
    [Fact]
    public void Texts_LocalizedLabelsShowTheValuesOfEnUs()
    {
        Boot();
        var values = JsonDocument.Parse(File.ReadAllText(Path.Combine(EngineHost.resourcesFolder, "Localization", "enUS.json")))
            .RootElement.GetProperty("items").EnumerateArray()
            .ToDictionary(i => i.GetProperty("key").GetString(), i => i.GetProperty("value").GetString());
        int checkedLabels = 0;
        void Check(string panel)
        {
            foreach (LocalizedText label in Ui(panel).GetComponentsInChildren<LocalizedText>())
            {
                Assert.Equal(values[label.key], label.GetComponent<Text>().text);
                checkedLabels++;
            }
        }

        Check("MainPanel");
        Run("click MainPanel ShowOptions");
        Check("OptionsPanel");
        Run("click OptionsPanel CloseOptions");
        Run("click MainPanel ShowGarage");
        Run("click GaragePanel HelpInterface");
        Check("GaragePanel");
        Assert.Equal(5, checkedLabels);
        Assert.Equal("START", Text("MainPanel/btn_Start/txt_Start"));
    }

    /// <summary>
    /// Boot must log the SDK start, banner creation and banner show, each once and in exactly that
    /// order. For buttons, a first click loads an interstitial or video, and the second shows it
    /// and loads the next.
    /// </summary>
    [Fact]
    public void Ads_SdkStartsBannerShowsAndInterstitialAndVideoPlayWithEveryEventReported()
    {
        Boot();
        string[] boot = { "MoPub: InitializeSdk", "OnSdkInitializedEvent", "MoPub: CreateBanner", "AppsFlyer: Load_banner",
            "MoPub: ShowBanner YOUR_BANNER_AD_UNIT_ID True", "AppsFlyer: banner_ads_show", "AppsFlyer: banner_loaded" };
        // Every log line that starts with a boot entry is mapped to that entry, so the sequence
        // must equal boot exactly, with no repeats and no reordering.
        Assert.Equal(boot, Log.Where(l => boot.Any(l.StartsWith)).Select(l => boot.First(l.StartsWith)));

        // Clears the log, clicks the menu button and returns the expected events that did not
        // appear, so an empty result means all of them did.
        string[] Play(string button, params string[] events)
        {
            Log.Clear();
            Run("click MainPanel " + button);
            return events.Where(e => !Has(e)).ToArray();
        }
        Assert.Empty(Play("OnClickInter", "AppsFlyer: Load_interstitial", "AppsFlyer: Interstitial_loaded"));
        Assert.Empty(Play("OnClickInter", "MoPub: ShowInterstitialAd", "AppsFlyer: Interstitial_ads_show",
            "AppsFlyer: Interstitial_impression", "AppsFlyer: Interstitial_Dismissed", "AppsFlyer: Load_interstitial"));
        Assert.Empty(Play("OnClickRewardVideo", "AppsFlyer: Load_RV", "AppsFlyer: RV_loaded"));
        Assert.Empty(Play("OnClickRewardVideo", "MoPub: ShowRewardedVideo", "AppsFlyer: RV_ads_show", "AppsFlyer: RV_impression",
            "AppsFlyer: RV_ReceivedReward", "AppsFlyer: RV_Closed", "AppsFlyer: Load_RV"));
        Assert.Empty(Play("OnClickBanner", "MoPub: ShowBanner YOUR_BANNER_AD_UNIT_ID True", "AppsFlyer: banner_ads_show"));

        // A hidden banner stays hidden when the next one loads, and a poll meanwhile makes no second one.
        ADManager ads = ADManager.Instance;
        // The log is cleared so the single CreateBanner counted below is the one after the hide.
        Log.Clear();
        ads.MoPubBannerHide();
        Assert.False(ads.MopubBannerAvailable());
        Run("wait 0.1");
        Assert.Single(Log, l => l.StartsWith("MoPub: CreateBanner"));
        Assert.False(Has("MoPub: ShowBanner YOUR_BANNER_AD_UNIT_ID True"));
        // A shown banner's callbacks hold for the next one; an expired video is dropped and the next loaded.
        int clicks = 0;
        ads.MoPubBannerShow(() => clicks++);
        ads.MoPubBannerDestroy();
        Run("wait 0.1");
        // Calls the private static Action<string> event field of MoPubManager through reflection,
        // as if the SDK had fired it for ad unit "unit".
        void Raise(string sdkEvent) =>
            ((System.Action<string>)typeof(MoPubManager).GetField(sdkEvent, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))("unit");
        Raise("OnAdClickedEvent");
        // The click handler given before the destroy still counts a click on the recreated banner.
        Assert.Equal(1, clicks);
        Assert.True(ads.MopubRewardedVideoAvailable(false));
        Raise("OnRewardedVideoExpiredEvent");
        Assert.False(ads.MopubRewardedVideoAvailable(false));
        Run("wait 0.1");
        Assert.True(ads.MopubRewardedVideoAvailable(false));
    }

    /// <summary>
    /// Eleven taps leave the secret menu hidden, and the twelfth opens it with the build info text.
    /// </summary>
    [Fact]
    public void SecretMenu_EnoughTapsShowTheBuildsVersion()
    {
        Boot();
        Run("click MainPanel ShowOptions");
        for (int i = 0; i < 11; i++)
        {
            Run("click OptionsPanel/Secret SecretButtonClick");
        }
        Assert.False(Shown("OptionsPanel/Secret/secretMenu"));
        Run("click OptionsPanel/Secret SecretButtonClick");
        Assert.True(Shown("OptionsPanel/Secret/secretMenu"));
        Assert.Equal("Version:\nDate: 2020-06-01 12:00\nBuild device:example\nBuild number:17\nSettings version: 1",
            Text("OptionsPanel/Secret/secretMenu/txt_Version"));
    }

    /// <summary>
    /// The waiting panel opens over the menu with the text given after Show. It is still open 1.8
    /// later and gone by 2.1, with the menu still open beneath.
    /// </summary>
    [Fact]
    public void WaitingPanel_OpensShowsItsTextAndClosesAfterItsDuration()
    {
        Boot();
        Run("click UIRoot ShowWaiting");
        Assert.True(UIMgr.IsOpen("WaitingPanel") && UIMgr.IsOpen("MainPanel"));
        Run("click WaitingPanel Show Loading cars");
        Assert.Equal("Loading cars", Text("WaitingPanel/txt_Waiting"));
        Run("wait 1.8");
        Assert.True(UIMgr.IsOpen("WaitingPanel"));
        Run("wait 0.3");
        Assert.False(UIMgr.IsOpen("WaitingPanel") || Shown("WaitingPanel"));
        Assert.True(UIMgr.IsOpen("MainPanel"));
    }

    /// <summary>
    /// Effects over a round: the preview camera's pixel rect, the spawn effect, camera follow, skid
    /// trails and smoke on the rear wheels, perfect and plain park effects, shakes that end level,
    /// and the crash effect's lifetime.
    /// </summary>
    [Fact]
    public void CameraAndEffects_FollowShakeSkidParkScoreCrashAndTheUiCameraRect()
    {
        BootSaved();
        FreeCar();
        Draw();
        Assert.Equal("(x:240.00, y:1035.00, width:600.00, height:450.00)", Ui("PreviewCamera").GetComponent<Camera>().pixelRect.ToString());
        // On a plain transform under the UI it leaves the camera alone.
        var plain = new GameObject("plain");
        plain.transform.SetParent(Ui("PumpCarPanel/result").transform);
        plain.AddComponent<UICameraRect>()._camera = Ui("PreviewCamera").GetComponent<Camera>();
        Run("wait 0.1");
        Assert.False(Has("InvalidCastException"));
        Run("click PumpCarPanel SureBtnClick");

        // A target out of reach keeps the round from ending while the effects are checked.
        Env.customsScore = 1000;
        StartRound();
        Assert.Single(Objects("SpawnFX"));
        Run("wait 1.5");
        Assert.Empty(Objects("SpawnFX"));
        // The camera keeps the same z gap to the car while it drives, checked to 1 decimal a
        // second later.
        float gap = Stc.camera.transform.position.z - Stc.player.transform.position.z;
        Run("wait 1");
        Assert.Equal(gap, Stc.camera.transform.position.z - Stc.player.transform.position.z, 1);

        // A perfect park: skid trails and smoke while drifting, then the perfect effect and a shake.
        Player car = Stc.player;
        AtSpot();
        Run("press");
        Run("wait 0.3");
        Assert.True(car.model.skidding);
        // There are two trails, one per rear wheel, each following its wheel with smoke attached.
        Assert.Equal(2, Objects("SkidTrail").Count);
        Assert.All(car.model.wheels.Where(w => w.type == VehicleModel.Wheel.Type.Rear),
            w => Assert.True(w.skidTrail.following && w.skidSmoke != null));
        Run("wait 0.6");
        Run("release");
        Assert.Equal(Vehicle.State.Parked, car.state);
        Assert.False(car.model.wheels[0].skidTrail.following);
        Assert.True(ResMgr.instance.parkPerfectFx.gameObject.activeSelf && !ResMgr.instance.parkFx.gameObject.activeSelf);
        // The score number reads + and the score, then PERFECT; this is the round's first park, so
        // the score equals the bonus shown.
        Assert.Equal("+" + DataMgr.score + " PERFECT", ResMgr.instance.scoreNumberFx.text.text + " " + ResMgr.instance.scoreNumberFx.txt_Q.text);
        // A roll away from 0 shows the shake is running; 1.1 later both effects are off and the
        // roll is back to 0.
        Assert.NotEqual(0f, Stc.camera.roll);
        Run("wait 1.1");
        Assert.False(ResMgr.instance.parkPerfectFx.gameObject.activeSelf || ResMgr.instance.scoreNumberFx.gameObject.activeSelf);
        Assert.Equal(0f, Stc.camera.roll);
        // A shake that cuts into another, the other way, still ends level.
        Stc.camera.Shake(ParkDirection.Left, 3f, 0.5f);
        Run("wait 0.2");
        Stc.camera.Shake(ParkDirection.Right, 3f, 0.5f);
        Run("wait 0.6");
        Assert.Equal(0f, Stc.camera.roll);

        // A park a metre short: the plain park effect.
        AtSpot(1f);
        // hold presses and releases after 0.9; parking a metre short gives the plain effect and no
        // qualifier after the number.
        Run("hold 0.9");
        Assert.True(ResMgr.instance.parkFx.gameObject.activeSelf && !ResMgr.instance.parkPerfectFx.gameObject.activeSelf);
        Assert.Equal("", ResMgr.instance.scoreNumberFx.txt_Q.text);

        // Pressing beside a parked car crashes. The crash effect must appear once within 1 and be
        // gone 2.5 later.
        PressWhen((side, z) => ParkedCars(side).Any(c => Mathf.Abs(c - z) < 1f));
        Assert.True(Until(() => Objects("HardCrashFX").Count == 1, 1f));
        Run("wait 2.5");
        Assert.Empty(Objects("HardCrashFX"));
    }
}
