/*
 * Editor-created asset pairing a set of illegal-parking obstacle prefabs with an unlockedAt number
 * (default 20).
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Parking Game/Unlocked illegal parking")]
public class UnlockedIllegalParking : ScriptableObject
{
    public IllegalParkingSpot[] unlockedIllegalParkingObjects;
    public int unlockedAt = 20;
}
