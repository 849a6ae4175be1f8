/*
 * Runs one play session from scene load to game over and carries results across reloads of scene
 * 1. Because static fields outlive each reload, the game state, revive flag, win flag and
 * extra-driving flag written before a reload are what Awake and Start read afterwards. Start
 * either revives or, by the stored state, shows the menu or starts play, then spawns the player.
 * GameOver records the result and starts OnGameOver, which stages the police scene on a loss,
 * saves, and either shows the result panel or reloads to the menu. ResetSceneSequence advances the
 * level on a win, saves and reloads.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine;
using Assets.Scripts.Managers;

public class GameMgr : MonoSingleton<GameMgr>
{
    /// <summary>
    /// Set by Revive just before the reload and cleared by the next Start, so exactly one load
    /// takes the revive path.
    /// </summary>
    public static bool reviving = false;
    public static FailEnum loseType = FailEnum.None;
    public static float parkingPoints = 0;
    public static GameState gameState;
    public static bool isWin = false;
    public static bool hasExtraDrivingCount;

    /// <summary>
    /// Cleared by GameOver and set again on each Awake and revive.
    /// </summary>
    [HideInInspector] public bool sessionActive = true;
    [HideInInspector] public bool levelComplete = false;

    [HideInInspector] public bool tutorialParkedLeft = false;
    [HideInInspector] public bool tutorialParkedRight = false;

    [Reorderable] public VehicleModel[] cars;
    public VehicleModel policeCar;
    public VehicleModel[] startingCars;

    public int rareCarSpawnWeight = 500;
    public int epicCarSpawnWeight = 250;
    public int legendaryCarSpawnWeight = 200;

    /// <summary>
    /// Stays true once a reset is queued, so repeated StartGame or Reset calls on this instance
    /// start only one reload coroutine.
    /// </summary>
    bool resetting;
    bool waitingForTap = true;
    public static bool autoPlay = false;

    protected override void Awake()
    {
        base.Awake();

        Application.targetFrameRate = 30;
        Prefs.LoadGameSettings();

        // A reload that follows a game over opens on the menu rather than staying in the game-over
        // state.
        if (gameState == GameState.GameOver)
        {
            gameState = GameState.Start;
        }

        loseType = FailEnum.None;

        sessionActive = true;

        // A revive reload keeps the revive count and loaded data. ResetSceneSequence clears isInit
        // before every reload, so Init runs only on loads where isInit is still true.
        if (!reviving)
        {
            DataMgr.curReviveCount = 0;

            if (DataMgr.isInit)
            {
                gameState = GameState.Start;
                autoPlay = true;
                DataMgr.Init();
            }
        }

        waitingForTap = true;
    }

    void Start()
    {
        if (reviving)
        {
            reviving = false;
            autoPlay = false;
            gameState = GameState.Revive;
            StartCoroutine(ReviveSequence());
        }
        else
        {
            switch (gameState)
            {
                // The menu runs in autoPlay mode, so its game overs count no deaths and lead
                // straight back here.
                case GameState.Start:
                    autoPlay = true;
                    Stc.uiRoot.ShowMain();
                    break;

                // Fresh play loads its targets from the current environment. For example,
                // drivingCount 5 with the extra flag and extraDrivingCount 2 gives 7, and the flag
                // is then cleared so the bonus applies once.
                case GameState.InGame:
                    parkingPoints = 0;
                    autoPlay = false;
                    UIMgr.Open("GamePanel", true);
                    DataMgr.score = 0;
                    DataMgr.customsScore = SceneMgr.instance.curEnv.customsScore;
                    DataMgr.curDrivingCount = SceneMgr.instance.curEnv.drivingCount;

                    if (hasExtraDrivingCount)
                    {
                        DataMgr.curDrivingCount += SceneMgr.instance.curEnv.extraDrivingCount;
                    }

                    hasExtraDrivingCount = false;

                    if (Stc.gamePanel != null)
                    {
                        Stc.gamePanel.Refresh(true);
                    }
                    break;
            }

            CreatePlayer();
        }

        // Music
        Audio.PlayTrack(ResMgr.instance.sounds.bgMusic, true);
    }

    /// <summary>
    /// Waits one second of scaled time, then adds any extra driving count to the remaining count
    /// rather than resetting it. It recentres the camera, returns to InGame and spawns a new
    /// player.
    /// </summary>
    IEnumerator ReviveSequence()
    {
        UIMgr.Open("GamePanel", true);
        yield return new WaitForSeconds(1);

        if (hasExtraDrivingCount)
        {
            DataMgr.curDrivingCount += SceneMgr.instance.curEnv.extraDrivingCount;
        }

        hasExtraDrivingCount = false;

        if (Stc.gamePanel != null)
        {
            Stc.gamePanel.Refresh(true);
        }

        Stc.camera.transform.position = Vector3.zero;

        gameState = GameState.InGame;
        sessionActive = true;

        CreatePlayer();
    }

    /// <summary>
    /// Reset sets autoPlay true, but the InGame branch of Start clears it again after the reload.
    /// </summary>
    public void StartGame()
    {
        if (!resetting)
        {
            autoPlay = false;
            Reset(GameState.InGame);

            Audio.StopAllMusic();
        }
    }

    public void Reset(GameState state)
    {
        if (!resetting)
        {
            resetting = true;
            autoPlay = true;
            StartCoroutine(ResetSceneSequence(state));
        }
    }

    IEnumerator ResetSceneSequence(GameState state)
    {
        // Real-time wait, so the reload still happens if time scale is zero.
        yield return new WaitForSecondsRealtime(.2f);

        // A win bumps the level once and clears the flag, so a later reset cannot count it twice.
        if (isWin)
        {
            DataMgr.data.curLevel++;
            isWin = false;
        }

        DataMgr.isInit = false;
        DataMgr.Save();

        autoPlay = true;
        gameState = state;

        ResetScene();
    }

    /// <summary>
    /// Skips the resetting guard and the save, and reloads at once.
    /// </summary>
    public void Revive()
    {
        reviving = true;
        ResetScene();
    }

    void ResetScene()
    {
        SceneManager.LoadScene(1);
    }

    public void GameOver(FailEnum targetLoseType, bool win = false, bool delay = true)
    {
        // Only a running or menu session can end, so a second call after game over does nothing.
        if (gameState != GameState.InGame && gameState != GameState.Start)
        {
            return;
        }

        gameState = GameState.GameOver;
        sessionActive = false;

        loseType = targetLoseType;
        isWin = win;

        if (levelComplete)
        {
            isWin = true;
        }

        // Only player-driven losses feed the ad death counter.
        if (!isWin && !autoPlay)
        {
            DataMgr.curDiedCount++;
        }

        StartCoroutine(OnGameOver());

        // Best score is raised here, before OnGameOver compares against half of it. Score 200 with
        // best 150 makes best 200, and 200 > 100 still opens the panel.
        if (DataMgr.score > DataMgr.data.bestScore)
        {
            DataMgr.data.bestScore = DataMgr.score;
		}
	}

    IEnumerator OnGameOver()
    {
        if (!isWin)
        {
            // A player within one unit of the centre gets the police car 0.8 to the other side.
            // For x = 0.5 the offset is -0.8; Mathf.Sign(0) is 1, so x = 0 also gives -0.8.
            if (Mathf.Abs(Stc.player.transform.position.x) < 1.0f)
            {
                DataMgr.policeOffset = -.8f * Mathf.Sign(Stc.player.transform.position.x);
            }
            else
            {
                DataMgr.policeOffset = 0f;
            }

            // An oncoming car that is still driving is sped up by 10, and there is a one-second
            // wait before the police car appears.
            if (Stc.comingCar != null && Stc.comingCar.state == Vehicle.State.Driving)
            {
                Stc.comingCar.speed += 10;
                yield return new WaitForSeconds(1);
            }

            // The police car is placed 50 units ahead of the player, turned to face back toward
            // it.
            Instantiate(ResMgr.instance.prefabs.policeCar,
                    new Vector3(DataMgr.policeOffset, 0, Stc.player.transform.position.z + 50),
                    Quaternion.Euler(0, 180, 0));
            Stc.policeCar.speed = 30;

            Audio.PlayClip(ResMgr.instance.sounds.policeSiren, .06f);
        }

        yield return new WaitForSeconds(2);

        DataMgr.Save();

        if (autoPlay)
        {
            Reset(GameState.Start);
        }
        else
        {
            // show GameOver
            if (isWin || DataMgr.score > DataMgr.data.bestScore / 2)
            {
                UIMgr.Open("GameOverPanel", true);
                Stc.gameOver.OnGameOver();
            }
            else
            {
                // An ad is due once deaths reach the environment threshold, or else by random
                // chance. The death counter resets only when an interstitial is actually available
                // and shown, and the session returns to the menu either way.
                bool showAd = DataMgr.curDiedCount >= SceneMgr.instance.curEnv.showAdDieCount;
                if (!showAd)
                {
                    showAd = UnityEngine.Random.value < SceneMgr.instance.curEnv.gameOverAdChance2;
                }
                if (showAd && ADManager.Instance.MopubInterstitialAvailable(true))
                {
                    DataMgr.curDiedCount = 0;

                    // Show AD
                    ADManager.Instance.MoPubInterstitialShow();
                }

                Reset(GameState.Start);
            }
        }
    }

    public void ContinueRevive()
    {
        waitingForTap = false;
    }

    public void LevelFinished()
    {
        Stc.camera.StartFinishAnimation();
    }

    public void CreatePlayer(float delay = 0)
    {
        // The chance roll is made before the delay, so it is set by the time the new player
        // exists.
        DataMgr.comingCarChance = Random.value;

        StartCoroutine(OnCreatePlayer(delay));
    }

    IEnumerator OnCreatePlayer(float delay = 0)
    {
        yield return new WaitForSeconds(delay);

        // The previous player is flagged to remove itself rather than destroyed here, and any
        // oncoming car is killed before the new player spawns at the camera's z on the centre
        // line.
        if (Stc.player != null)
        {
            Stc.player.autoKill = true;
        }

        if (Stc.comingCar != null)
        {
            Stc.comingCar.Kill();
        }
            
        Stc.player = Instantiate(ResMgr.instance.prefabs.player, new Vector3(0, 0, Stc.camera.transform.position.z), Quaternion.identity);
        Stc.player.Create();
        Stc.player.ShowSpawnFx();
    }

    /// <summary>
    /// Only formation cars that resolve to a model take part. If none do, the weighted pick gets an
    /// empty array and returns null.
    /// </summary>
    public VehicleModel GetNextCar(CarData[] cars, bool newCar = true)
    {
        var carModels = new System.Collections.Generic.List<VehicleModel>();

        for (int i = 0; i < cars.Length; i++)
        {
            if (!cars[i].inFormation)
            {
                continue;
            }

            var model = DataMgr.GetCar(cars[i]);

            if (model != null)
            {
                carModels.Add(model);
            }
        }

        return GetNextCar(carModels.ToArray(), newCar);
    }

    /// <summary>
    /// Weighted pick in which each model's range is its spawnWeight plus the new-car bonus when
    /// newCar is set. Weights 10 and 30 with bonus 5 give maxRan 50: ran 0–14 picks the first model
    /// and 15–49 the second. If the array is empty or all weights are zero, maxRan is 0 and null is
    /// returned.
    /// </summary>
    public VehicleModel GetNextCar(VehicleModel[] models, bool newCar = true)
    {
        int maxRan = 0;

        foreach (var model in models)
        {
            maxRan += model.spawnWeight;

            if (newCar)
            {
                maxRan += DataMgr.newCarSpawnWeightBonus;
            }
        }

        int total = 0;
        int ran = Random.Range(0, maxRan);

        foreach (var model in models)
        {
            total += model.spawnWeight;

            if (newCar)
            {
                total += DataMgr.newCarSpawnWeightBonus;
            }

            if (ran < total)
            {
                return model;
            }
        }

        return null;
    }
}
