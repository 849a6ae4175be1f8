/*
 * Removes a visual effect lifetime seconds after it was enabled, either destroying it or
 * deactivating it for reuse, as destroyMethod says.
 */
using UnityEngine;

public class GameFX : MonoBehaviour {
	
	public GameFX.DestroyMethod destroyMethod;
	
	float time;
	
	public ParticleSystem[] particleSystems;
	
	public float lifetime = 1f;
	public bool useUnscaledTime;
	
	public virtual void Kill() {
		
		time = 0f;
		
		switch (destroyMethod) {
		
		case DestroyMethod.Destroy:
			Destroy(gameObject);
			break;
	
		case DestroyMethod.Disable:
			gameObject.SetActive(false);
			break;
		}
	}
	
	void OnEnable() {
		
		time = 0f;
		
	}
	
	
	public virtual void Update () {
		
		var dt = Time.deltaTime;
		
		// Unscaled time keeps the countdown running when the time scale is zero.
		if (useUnscaledTime) {
			dt = Time.unscaledDeltaTime;
		}
		
		time += dt;
		
		if (time >= lifetime) {
			Kill();
		}
	}
	
	public enum DestroyMethod {
		
		Destroy, 
		Disable
	}
}
