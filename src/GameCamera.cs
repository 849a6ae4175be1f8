/*
 * Orbits the camera around a follow point: each LateUpdate places it at targetPosition plus an
 * offset set by game state, backed off by distance along the yaw, pitch and roll rotation. While a
 * session runs in Start or InGame, the point only moves forward with the player and eases sideways
 * toward half the player's x; after a crash it trails the player. Shake drives roll from a curve,
 * and the finish cutscene takes over the follow point, angles and distance.
 */
using UnityEngine;
using System.Collections;

public class GameCamera : MonoBehaviour {
	
	bool cutscene;
	
	[Header("Rotation")]
	public float yaw;	// left and right
	public float pitch;	// down and up
	public float roll;	// tilt
	
	public float distance = 10f;	// distance to player
	
	public float inGameOffset = 6f;
	public float mainMenuOffset = 7f;
	
	Vector3 offset, offsetTarget;
	
	Vector3 playerPosition;
	
	Vector3 targetPosition;
	
	Coroutine shakeCoroutine;
	
	public AnimationCurve shakeCurve;
	
	public AnimationCurve finishCutsceneCurve;
		
	void Awake() {
		
		// Keeps the device screen from dimming during play.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		Stc.camera = this;
		
		transform.position = new Vector3(0f, 0f, 0f);
		
		targetPosition = new Vector3(0f, 0f, 0f);
		
		playerPosition = targetPosition;
		
		SetOffsets(true);
		
		// Angles start from the rotation set in the scene.
		yaw = transform.eulerAngles.y;
		pitch = transform.eulerAngles.x;
		roll = 0f;
		
	}
	
	
	void LateUpdate() {

		SetOffsets(false);
		
		if (Stc.player != null) {
			
			playerPosition = Stc.player.transform.position;
			
			if (!cutscene) {
				
				if (MonoSingleton<GameMgr>.instance.sessionActive && 
					(GameMgr.gameState == GameState.InGame || GameMgr.gameState == GameState.Start)) {

					// Forward only, so the camera never pulls back if the player drops behind.
					if (playerPosition.z >= targetPosition.z) {

						targetPosition.z = playerPosition.z;

					}

					// lerp x towards player position
					var t = Mathf.InverseLerp(targetPosition.z - 5f, targetPosition.z, playerPosition.z);
					targetPosition.x = Mathf.Lerp(targetPosition.x, playerPosition.x * .5f, t * 3f * Time.deltaTime);
					
				} else if (Stc.player.state == Vehicle.State.Crashed) {

					// follow player
					targetPosition = Vector3.Lerp(targetPosition, new Vector3(playerPosition.x * .5f, playerPosition.y, playerPosition.z), 2f * Time.deltaTime);

				}

			}
		
		}
		
		// rotate
		transform.rotation = Quaternion.Euler(pitch, yaw, roll);
		// apply targetPos + offs + camRot * new Vector3(0,0,-dist) 
		transform.position = targetPosition + offset + transform.rotation * new Vector3(0f, 0f, -distance);
		
	}
	
	void SetOffsets(bool snap) {
		
		// Offsets stay frozen once the level is complete.
		if (!MonoSingleton<GameMgr>.instance.levelComplete) {
			
			var off = Vector3.zero;
					
			switch (GameMgr.gameState) {
			case GameState.Start:
				off.z = mainMenuOffset;				
				break;
			case GameState.InGame:
				off.z = inGameOffset;				
				break;
			case GameState.GameOver:
				off.z = inGameOffset;				
				break;
			case GameState.Revive:
				off.z = inGameOffset;
				break;
			default:
				break;
			}

            offsetTarget = off;
            // When snapping, the lerp below starts from the target and leaves it unchanged.
            if(snap) {
            	offset = offsetTarget;
            }
            
            offset = Vector3.Lerp(offset, offsetTarget, 2f * Time.deltaTime);
			
		}
		
	}
	
	public void Shake(ParkDirection dir, float amount, float duration) {

		if (shakeCoroutine != null) {

			StopCoroutine(shakeCoroutine);
			roll = 0f;
		}

		shakeCoroutine = StartCoroutine(ShakeCoroutine(dir, amount, duration));

	}

	IEnumerator ShakeCoroutine(ParkDirection dir, float amount, float duration) {

		var origRoll = roll;
		var t = 0f;
		// Anything but a left park tilts the other way; the sign applies to the whole lerped roll.
		var dirMult = -1f;
		
		if (dir == ParkDirection.Left) {
			dirMult = 1f;
		}
		
		// Roll follows shakeCurve over duration seconds, mirrored for left parks; a new Shake
		// stops the previous one and levels the roll first.
		while (t < 1f) {
			
			t += Time.deltaTime / duration;
			roll = Mathf.LerpUnclamped(origRoll, amount, shakeCurve.Evaluate(t)) * dirMult;

			yield return null;
		}
	}
	
	public void StartFinishAnimation() {
		
		// Runs at most once, as cutscene is never cleared in this class; it also stops LateUpdate
		// from moving the follow point.
		if (!cutscene) {

			cutscene = true;
			StartCoroutine(FinishAnimation());
		}
	}
	
	IEnumerator FinishAnimation() {
		
		var t = 0f;
		var time = 1.5f;
		
		var origYaw = yaw;
		// Turns toward the player's side of the road, for example 58 degrees when x is positive.
		var yawTarget = 58f * Mathf.Sign(playerPosition.x);

		var origPitch = pitch;
		var pitchTarget = 25f;

		var origDistance = distance;
		var distanceTarget = 7f;

		var origOffset = offset;
		var offsetTarget = Vector3.zero;

		var origTargetPosition = targetPosition;
		var targetPositionTarget = playerPosition;
			
		while (t < 1f) {

			t += Time.deltaTime / time;

			var et = finishCutsceneCurve.Evaluate(t);

			yaw = Mathf.LerpUnclamped(origYaw, yawTarget, et);
			pitch = Mathf.LerpUnclamped(origPitch, pitchTarget, et);
			distance = Mathf.LerpUnclamped(origDistance, distanceTarget, et);
			offset = Vector3.LerpUnclamped(origOffset, offsetTarget, et);
			targetPosition = Vector3.LerpUnclamped(origTargetPosition, targetPositionTarget, et);

			yield return null;
		}

		yield return null;

	}

}
