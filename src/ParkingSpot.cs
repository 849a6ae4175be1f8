/*
 * Pooled parking spot that sets its lines to the shared spot size and stays in the scene manager's
 * active list while created. While the player drives past it in game, it shows the tutorial guide
 * and asks for the coming car.
 */
using UnityEngine;

public class ParkingSpot : GameObj {
	
	public enum Type {
		
		Normal,
		Illegal
	}
	
	[HideInInspector]
	public Transform parkingArrow;
	
	public GameObject parkingLineBack;
	public GameObject parkingLineFront;
	
	Type _type;
	
	bool passed;
	
	public bool parked;
	
	public override void Awake() {
		
		if (parkingLineBack != null) {
			parkingLineBack.transform.localPosition = new Vector3(0f, 0f, -DataMgr.parkingSpotSize / 2f);
		}
		
		if (parkingLineFront != null) {
			parkingLineFront.transform.localPosition = new Vector3(0f, 0f, DataMgr.parkingSpotSize / 2f);
		}
		
		base.Awake();
	}
	
	public Type type {
		
		get { return _type; }
		set { _type = value; }
	}
	
	public override void Create () {
		
		base.Create();
		
		passed = false;
		
		// Added before the road check so that the Kill below removes it again.
		MonoSingleton<SceneMgr>.instance.activeParkingSpots.Add(this);
		
		if (!MonoSingleton<SceneMgr>.instance.CanExistOnRoad(transform)) {
			Kill();
		}
		
	}
	
	public override void Kill () {
		
		MonoSingleton<SceneMgr>.instance.activeParkingSpots.Remove(this);
		
		if (parkingArrow != null) {
			Destroy(parkingArrow.gameObject);
		}
		
		base.Kill();
	}
	
	public override void OnUpdate() {

		base.OnUpdate();
		
		// The created check also stops a spot that base.OnUpdate just killed.
		if (!created || passed || parked || Stc.player == null || _type != Type.Normal || GameMgr.gameState != GameState.InGame) return;
		
		if (Stc.player.state != Vehicle.State.Driving) return;
		
		if (parkingArrow != null && !DataMgr.data.tutorialComplete) {

			// show tutorial text if player is near
			var playerZ = (int)(transform.position.z - Stc.player.transform.position.z);
			
			if (playerZ == 9) {

				Stc.gamePanel.ShowGuide();

			}
		}

		MonoSingleton<SceneMgr>.instance.ShowComingCar(transform);
	}
	
}
