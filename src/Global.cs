/*
 * Shared enums for game state, car rarity, lane and road types, failure reasons, parking spot
 * sizes and directions, and fade targets, plus a parameterless callback delegate.
 */
using UnityEngine;

public enum GameState
{
	Start, InGame, GameOver, Revive,
}
public enum CarRarity
{		
	None, Common, Rare, Epic, Legendary, Legendary2
}
public enum SideLaneType
{
	None,
	Bike,
	Tram,
	Bus,
	Length
}
public enum RoadType
{
	Straight,
	Cross
}

public enum FailEnum
{
	None,
	Crash,
	WrongParking,
	DidntParking
}

public enum ParkingSpotSize {
	ExtraSmall,
	Small,
	Regular,
	Large
}

public enum ParkDirection {
	Left,
	Right
}

public enum FadeGoal
{
	Black,
	Game
}

public delegate void CallbackVoid();
