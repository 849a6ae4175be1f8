/*
 * Base for pooled road objects: cacheable ones register in the scene manager's pool on Awake,
 * Create reactivates and reparents them, and OnUpdate returns them to ResMgr's pool once they fall
 * behind the camera.
 */
using UnityEngine;

public class GameObj : MonoBehaviour {

	protected bool created;
	public bool cacheable = true;
	
	public Transform endPoint;

	public virtual void Awake() {
		
		if (cacheable) {
			MonoSingleton<SceneMgr>.instance.objsPool.Add(this);
		}
	}
	
	public virtual void Create() {
		
		created = true;

		gameObject.SetActive(true);

		transform.SetParent(MonoSingleton<SceneMgr>.instance.transform);
		
	}
	
	public virtual void Create(Vector3 position, Quaternion rotation) {
		
		Create();
		
		transform.position = position;
		transform.rotation = rotation;
	}
	
	public virtual void Init() {}

	public virtual void OnUpdate () {
		
		var pos = transform.position.z;
		
		if (endPoint != null) {
			
			pos = endPoint.position.z;
		}
		
		// Example: with the camera at z 100, an end point at z 94 is killed.
		if (pos < Stc.camera.transform.position.z - 5f) {
			
			Kill();
		}
	}
	
	public virtual void Kill() {
		
		created = false;
		
		ResMgr.instance.PutInPool(gameObject);
	}
	
}
