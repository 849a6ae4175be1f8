/*
 * Static helpers for random sampling and scene setup: random points in an origin-centred box,
 * which can be rotated or mapped through a transform, static batching of child meshes, and
 * recursive layer assignment.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomHelper {

	public static bool isHalf
	{
		get { return Random.value < 0.5f; }
	}

    public static Vector3 RandomInsideBox(Vector3 size) {
        // Each axis is drawn from [-size, size] and then halved, so a size of (2,4,2) gives points
        // within ±1, ±2, ±1.
        return new Vector3(Random.Range(-size.x, size.x), Random.Range(-size.y, size.y), Random.Range(-size.z, size.z)) * 0.5f;
    }

    public static Vector3 RandomInsideBox(Vector3 size, Quaternion rot) {
        Vector3 p = RandomInsideBox(size);
        return rot * p;
    }

    public static Vector3 RandomInsideTransform(Transform trans) {
        // A unit box gives local points within ±0.5, which TransformPoint maps into the
        // transform's scaled and rotated volume.
        Vector3 p = RandomInsideBox(Vector3.one);
        return trans.TransformPoint(p);
    }
    
    public static void BatchChildren(GameObject parent) {
        List<GameObject> gos = new List<GameObject>();
        foreach (MeshRenderer sr in parent.GetComponentsInChildren<MeshRenderer>(true)) {
            // Static objects tagged Animated are left out of the batch.
            if (sr.gameObject.isStatic && sr.gameObject.tag != "Animated") {
                gos.Add(sr.gameObject);
            }
        }
        StaticBatchingUtility.Combine(gos.ToArray(), parent);
    }
	
	public static void SetLayerRecursively(GameObject obj, int layer) {
		obj.layer = layer;
		foreach (Transform child in obj.transform)
			SetLayerRecursively(child.gameObject, layer);
	}
}
