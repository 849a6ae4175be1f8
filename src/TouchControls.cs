/*
 * Reports whether the current pointer position, read from Input.mousePosition, hits any UI element
 * when raycast through the active EventSystem.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchControls : MonoBehaviour {
    
	public static bool IsPointerBlocked() {
		PointerEventData pData = new PointerEventData(EventSystem.current);
		pData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		
		List<RaycastResult> hitObjects = new List<RaycastResult>();
		EventSystem.current.RaycastAll(pData, hitObjects);
		
		return (hitObjects.Count > 0);
	}
}
