/*
 * Drives a single oncoming car toward negative z and registers it as Stc.comingCar. It speeds up
 * while it drives. Each LateUpdate it moves and tests for a hit on the player. On a hit it crashes
 * itself and calls the player's CrashPark. Once it passes behind the camera it hides, and a
 * coroutine on the scene manager brings it back after intervalTime unless the player has crashed.
 */
using UnityEngine;
using System.Collections;

public class ComingCar : Vehicle {

	public float intervalTime = 2f;
	
	public override void Awake() {

		Stc.comingCar = this;
		
	}
	
	public override void Crash(Vector3 push) {
		
		state = State.Crashed;
		
		// Hands the body to physics and spins it about x, faster the faster it was going.
		model.body.isKinematic = false;
		
		model.body.angularVelocity = new Vector3(-speed * 2f, 0f, 0f);
	}
	
	public override void Create() {
		
		SetModel(null);
		
		state = State.Driving;
		
		speed = baseSpeed;
		
		gameObject.SetActive(true);
		
	}
	
	public void Create(Vector3 pos) {
		
		Create();
		
		transform.position = pos;
	}
	
	public override void OnUpdate() { }
	
	public override void Kill() {
		
		state = State.Parked;
		
		gameObject.SetActive(false);
		
	}
	
	public override void LateUpdate() {
		
		base.LateUpdate();
		
		if (state != State.Crashed) {
			
			var myTransform = transform;

			// move
			myTransform.position += (new Vector3(0f, 0f, -speed) * Time.deltaTime);
			
					
			if (state == State.Driving) {

				// increase speed
				speed += (Time.deltaTime * 10f);
				
				// check for hit
				var hit = Vector3.Distance(myTransform.position, Stc.player.transform.position) < 1f;
				if (hit) {
					
					// Half the summed collider widths: with widths 2 and 2, an x gap under 2
					// counts as a hit.
					var minDist = (model.boxCollider.size.x + Stc.player.model.boxCollider.size.x) / 2f;
					var dist = Mathf.Abs(myTransform.position.x - Stc.player.transform.position.x);
					
					hit = dist < minDist;
					
				}
				
				if (Stc.player.state != State.Crashed && hit){
									
					Crash(myTransform.position);

					Stc.player.CrashPark(this);
					
				} else if (state == State.Crashed || myTransform.position.z < Stc.camera.transform.position.z) {
					
					// reset, run by the scene manager: hiding this object stops its own coroutines
					MonoSingleton<SceneMgr>.instance.StartCoroutine(RunAgain());
				}
			}
		}
	}
	
	IEnumerator RunAgain() {
		
		state = State.Parked;
		
		gameObject.SetActive(false);
		
		yield return new WaitForSeconds(intervalTime);
		
		if (Stc.player.state != State.Crashed) {
			
			Create();
		}
		
	}

}
