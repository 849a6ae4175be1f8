/*
 * Saved progress: best score, current level, tutorial flag and owned cars, stored as JSON under
 * persistentDataPath. The constructor loads at once. If the file is missing, is not valid JSON, or
 * has no cars array, GameMgr's starting cars are used, each owned once and in formation. Save
 * writes the whole object. Clear deletes the file, resets the defaults and saves again. CarData is
 * one owned-car record, and its isNew flag is kept in PlayerPrefs, not in the JSON.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RunData
{
    public CarData[] cars;
    public int bestScore;
    /// <summary>
    /// Private and without SerializeField, so JsonUtility leaves the file name out of the saved
    /// JSON.
    /// </summary>
    private string _fileName;
    public bool tutorialComplete;
    public int curLevel = 1;

    public RunData(string fileName)
    {
        Load(fileName);
    }

    private string fileName => _fileName;

    public string savePath => System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, fileName);

    public void Load(string fileName)
    {
        _fileName = fileName;
        var carList = new List<CarData>();
        RunData runData = null;
        if (System.IO.File.Exists(savePath))
        {
            try
            {
                // JsonUtility.FromJson builds a separate instance, whose values are then copied
                // field by field below.
                runData = JsonUtility.FromJson<RunData>(System.IO.File.ReadAllText(savePath));
            }
            catch (System.ArgumentException)
            {
                runData = null;
            }
        }
        // On the fallback path, tutorialComplete, bestScore and curLevel keep their current
        // values: false, 0 and 1 for a new object.
        if (runData != null && runData.cars != null)
        {
            tutorialComplete = runData.tutorialComplete;
            bestScore = runData.bestScore;
            curLevel = runData.curLevel;
            foreach (var car in runData.cars)
            {
                carList.Add(new CarData(car.name, car.ownedNum, car.inFormation));
            }
        }
        else
        {
            foreach (var car in MonoSingleton<GameMgr>.instance.startingCars)
            {
                carList.Add(new CarData(car.carName, 1, true));
            }
        }
        cars = carList.ToArray();
    }
    
    public void AddCar(string name, int num)
    {
        var carList = new List<CarData>();
        var count = 0;
        foreach (var car in cars)
        {
            carList.Add(new CarData(car.name, car.ownedNum, car.inFormation));
            if (car.inFormation)
            {
                count++;
            }
        }
        // The new car joins the formation only while fewer than DataMgr.inFormationCount (4) cars
        // are in it. With 4 already in, it is added outside the formation. An existing name gets a
        // second entry rather than a higher count.
        var newCar = new CarData(name, num, count < DataMgr.inFormationCount);
        // Writes to PlayerPrefs immediately, separate from Save.
        newCar.isNew = true;
        carList.Add(newCar);
        cars = carList.ToArray();
    }
    public void Save()
    {
        System.IO.File.WriteAllText(savePath, JsonUtility.ToJson(this));
    }

    public void Clear()
    {
        if (System.IO.File.Exists(savePath))
        {
            System.IO.File.Delete(savePath);
        }
        tutorialComplete = false;
        curLevel = 1;
        bestScore = 0;
        var carList = new List<CarData>();
        foreach (var car in MonoSingleton<GameMgr>.instance.startingCars)
        {
            carList.Add(new CarData(car.carName, 1, true));
        }
        cars = carList.ToArray();
        Save();
    }
}

[System.Serializable]
public class CarData
{
    public string name;
    public int ownedNum;
    public bool inFormation;

    public CarData(string name, int ownedNum, bool inFormation = false)
    {
        this.name = name;
        this.ownedNum = ownedNum;
        this.inFormation = inFormation;
    }

    public bool isNew
    {
        // The key is "isNew:" plus the car name, so records with the same name share one flag. An
        // unset key reads as false.
        get { return PlayerPrefs.GetInt("isNew" + ":" + name, 0) == 1; }
        set { PlayerPrefs.SetInt("isNew" + ":" + name, value ? 1 : 0); }
    }
}
