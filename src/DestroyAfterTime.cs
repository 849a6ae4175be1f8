/*
 * Destroys its GameObject once the time it has counted up, scaled or unscaled, exceeds the time
 * field.
 */
using UnityEngine;

public class DestroyAfterTime : MonoBehaviour {

	float t = 0;
	public bool useUnscaledTime = false;
	public float time = 1.0f;
	void Update () {
		float deltaTime = Time.deltaTime;
		if (useUnscaledTime)
			deltaTime = Time.unscaledDeltaTime;
		
		t += deltaTime;
		if (t > time) {
			Destroy(gameObject);
		}
	}
}
