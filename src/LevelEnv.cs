/*
 * Editor-created asset with one level's settings: lighting and ambient colour, road piece prefabs,
 * illegal-parking obstacle sets (including sets tied to an unlock value), oncoming-car settings,
 * road and parking-spot spacing and chances, ad chances and counts, and two configuration strings.
 * Every value is set in the inspector and read by other code; the asset has no logic of its own.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[CreateAssetMenu(menuName = "Parking Game/LevelEnv")]
public class LevelEnv :ScriptableObject
{
    public string levelName;
    public LayerMask hitLayer;
    public GameObject light;
    public Color ambientColor;
    
    //道路
    public RoadPiece[] normalRoadPieces;
    public RoadPiece[] specialRoadPieces;
    
    //障碍物
    public IllegalParkingSpot[] defaultIllegalParkingSpots;
    public IllegalParkingSpot[] specificIllegalObjects;
    public UnlockedIllegalParking[] unlockedIllegalParkingSpots;
    public IllegalParkingSpot[] spaceFillers;
    public bool guidepost = false;
    
    public int customsScore = 10;
    public int drivingCount = 10;
    
    public bool comingCarAllowed = true;
    public float comingCarDistance = 50f;
    public float comingCarChance = 0.5f;

    public int roadPieceCount = 3;
    public float firstParkingSpotDist = 30f;
    public float parkingSpotDist = 30f;

    public float realSpotStartingChance = 0.2f;
    public float realSpotChanceIncrease = 0.25f;
    public float IllegalParkingSpotChance = 0.05f;

    public float gameStartAdChance = 0.2f;
    public float gameOverAdChance1 = 0.3f;
    public float gameOverAdChance2 = 0.2f;
    public float getCarAdChance = 0.5f;
    public int showAdMinCount = 5;
    public int showAdDieCount = 8;
    public int showAdDrivingCount = 3;
    public int extraDrivingCount = 3;

    public string pumpCars = String.Empty;
    
    public string parkingStr = "0.2,0.9,0.6,0.2";
}
