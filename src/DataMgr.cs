/*
 * Holds the game's shared static state: the current score and counters, fixed tuning values, and
 * the saved progress in RunData. Init must run before data, Save or ClearData are used, because
 * _data stays null until then. ClearData checks for null, but Save does not. AddScore and
 * SubDrivingCount change values only while GameMgr reports GameState.InGame, and then refresh the
 * game panel. GetCar looks up car prefabs in GameMgr's cars list by name.
 */
using UnityEngine;

public class DataMgr
{
    public static RunData data => _data;

    private static RunData _data;

    public static bool isInit = true;
    public static string datafileName = "localData.dat";

    public static int score;
    
    public static float customsScore;
    
    public static float defaultSpeed = 10;

    public static int curReviveCount;

    public static float roadWidth = 4;
    
    public static float parkingSpotSize = 7.5f;

    /// <summary>
    /// Clamps a constant, so every read returns 5.
    /// </summary>
    public static float maxSpeedIncrease => Mathf.Clamp(5f, 0f, 10f);

    /// <summary>
    /// Clamp(1, 1, 5) always returns 1.
    /// </summary>
    public static int reviveCount => Mathf.Clamp(1, 1, 5);
    
    public static float revivePointsTreshold => Mathf.Clamp(0f, 0f, 500);
    
    public static float reviveTreshold => Mathf.Clamp(0.1f, 0.1f, 1);
    
    public static float speedIncreasePerPoint => Mathf.Clamp(0.0266f, 0f, 0.1f);
    public static bool holdToDrift = true;
    public static float perfectStreak;

    public static float maxCarSpeed = 17;

    public static float policeOffset = 0;
    public static float comingCarChance;
    public static int newCarSpawnWeightBonus = 10000;

    public static int inFormationCount  = 4;


    public static int enterMainPanelCount = 0;
    
    public static int curDiedCount = 0;
    
    public static int curDrivingCount = 0;
    
    /// <summary>
    /// Subtracts only while the count is positive. The panel is refreshed in game even when nothing
    /// was subtracted.
    /// </summary>
    public static void SubDrivingCount(int num = 1)
    {
        if (GameMgr.gameState == GameState.InGame)
        {
            if (curDrivingCount > 0)
            {
                curDrivingCount -= num;
            }
            Stc.gamePanel.Refresh();
        }
    }
    public static void AddScore(int num)
    {
        if (GameMgr.gameState == GameState.InGame)
        {
            score += num;
            // During autoplay the score still grows, but the panel is not redrawn.
            if (!GameMgr.autoPlay)
            {
                Stc.gamePanel.Refresh();
            }
        }
    }

    public static void ClearData()
    {
        if (_data != null)
        {
            _data.Clear();
        }
    }

    /// <summary>
    /// The first prefab whose carName matches wins, and the saved owned count is written onto it.
    /// Later calls to VehicleModel.GetParkingBonus on that prefab use this count. Returns null when
    /// no prefab matches.
    /// </summary>
    public static VehicleModel GetCar(CarData saveCar)
    {
        foreach (var car in MonoSingleton<GameMgr>.instance.cars)
        {
            if (car.carName == saveCar.name)
            {
                car.carsOwned = saveCar.ownedNum;
                return car;
            }
        }
        return null;
    }
    
    public static VehicleModel GetCar(string carName)
    {
        foreach (var car in MonoSingleton<GameMgr>.instance.cars)
        {
            if (car.carName == carName)
            {
                return car;
            }
        }
        return null;
    }
    
    
    /// <summary>
    /// Level 1 gives baseVal, and each further level adds 30% of it. For example, base 10 at level
    /// 3 gives 10 * 1.6 = 16. The cast to int drops any fraction.
    /// </summary>
    public static int GetParkingBonus(float baseVal, float level)
    {
        return (int)(baseVal * (1f + 0.3f * (level - 1f)));
    }

    public static void GetPerfectScore()
    {
        perfectStreak++;
    }

    public static float GetPointsToBeatLevel(int currentLevel)
    {
        // Grows linearly: level 1 needs 10 points and level 3 needs 30.
        return 10 + 10 * (currentLevel - 1);
    }

    public static void Init()
    {
        // Constructing RunData reads the save file at once, falling back to the starting cars if
        // there is none.
        _data = new RunData(datafileName);
    }

    public static void ReduceMaxParkingSpotCount(int amount)
    {
    }

    public static void ResetStreak()
    {
        perfectStreak = 0;
    }

    public static void Save()
    {
        data.Save();
    }
}
