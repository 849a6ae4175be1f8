/*
 * Sets the waiting text and closes the panel without animation after duration seconds, and calling
 * Show again restarts that timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaitingPanel : UIPanel {

	public Text txt_Waiting;
	public float duration = 2f;

	public void Show(string text = "") {
		if (txt_Waiting != null) {
			txt_Waiting.text = text;
		}
		if (IsInvoking("OnInvoke")) {
			CancelInvoke("OnInvoke");
		}
		// A duration of zero or less leaves the panel open.
		if (duration > 0f) {
			Invoke("OnInvoke", duration);
		}
	}

	void OnInvoke() {
		if (isOpen) {
			Close(false);
		}
	}
}
