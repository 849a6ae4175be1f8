/*
 * Each LateUpdate, in the editor as well, sets a camera's pixel rectangle to this UI element's
 * screen area, using the parent canvas's scale factor to turn canvas units into pixels.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UICameraRect : MonoBehaviour {

	public Camera _camera;
	Canvas canvas = null;
	
	void LateUpdate () {
		if(_camera != null && transform is RectTransform && (transform.parent != null || transform.parent is RectTransform)) {
			// The canvas is looked up once and then cached.
			if(canvas == null)
				canvas = GetComponentInParent<Canvas>();
			
			float scale = 1;
			if(canvas != null && _camera != null && _camera.gameObject.activeInHierarchy) {
				scale = canvas.scaleFactor;
				
				RectTransform rt = (RectTransform)transform;
				RectTransform canvasTransform = (RectTransform)canvas.transform;
				
				float posX = rt.anchoredPosition.x * scale;
				float posY = rt.anchoredPosition.y * scale;
				Vector2 size = new Vector2(rt.sizeDelta.x * scale, rt.sizeDelta.y * scale);

				// For example, scale 2, anchorMin (0,0), anchoredPosition (100,50) and sizeDelta
				// (200,100) give origin (0,0) and size (400,200).
				Vector2 pos = new Vector2(posX - size.x * 0.5f + canvasTransform.sizeDelta.x * rt.anchorMin.x * scale, 
				                          posY - size.y * 0.5f + canvasTransform.sizeDelta.y * rt.anchorMin.y * scale);
				_camera.pixelRect = new Rect(pos, size);
			}
		}
	}
}
