/*
 * Spot placed like other road objects but killed at once if the scene manager rejects its
 * position.
 */
using UnityEngine;

public class IllegalParkingSpot : GameObj {

	public int spawnWeight = 100;
	public ParkingSpotSize parkingSpotSize = ParkingSpotSize.Regular;
	public bool rotate = true;
	
	public override void Create (Vector3 position, Quaternion rotation) {
		
		base.Create (position, rotation);
		
		if (!MonoSingleton<SceneMgr>.instance.CanExistOnRoad(transform)) {
			Kill();
		}
	}

	/// <summary>
	/// With a base size of 6, extra small, small, regular and large give 2, 3, 6 and 12.
	/// </summary>
	public float GetSize() {

		switch (parkingSpotSize) {
		
			case ParkingSpotSize.ExtraSmall:
				return DataMgr.parkingSpotSize / 3f;

			case ParkingSpotSize.Small:
				return DataMgr.parkingSpotSize / 2f;

			case ParkingSpotSize.Regular:
				return DataMgr.parkingSpotSize;

			case ParkingSpotSize.Large:
				return DataMgr.parkingSpotSize * 2f;
		}

		return DataMgr.parkingSpotSize;
	}

}
