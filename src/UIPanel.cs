/*
 * Base class for panels that form a back chain through UIMgr.curPanel. Open saves the panel that
 * was current as previousPanel and makes itself current. Back closes this panel and reopens the
 * previous one without overwriting that panel's link. Close plays an optional sound and then fires
 * the Close trigger or deactivates the object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(RectTransform))]
public class UIPanel : MonoBehaviour {

	[HideInInspector]
	public bool isOpen = false;
	[HideInInspector]
	public UIPanel previousPanel;

	public bool single = true;

	public Animator anim;
	public AudioClip openSound;
	public AudioClip closeSound;

	public virtual void Awake() { }

	public virtual void Open(bool anim = true, bool setPreviousMenu = true) {
		// Opening a panel that is already open does nothing, so its previousPanel is kept.
		if (isOpen)
			return;

		isOpen = true;
		gameObject.SetActive(true);

		if (openSound != null) {
			Audio.PlayClip(openSound, 1.0f);
		}

		if (anim && this.anim != null) {
			this.anim.SetTrigger("Open");
		}

		if (setPreviousMenu) {
			previousPanel = UIMgr.curPanel;
		}
		
		UIMgr.curPanel = this;
	}

	public virtual void Back() {
		Close(true);
		if (UIMgr.curPanel == this) {
			UIMgr.curPanel = null;
		}

		if (previousPanel != null) {
			previousPanel.Open(true, false);
		}
	}

	public virtual void Close(bool anim = true) {
		if (isOpen && gameObject.activeInHierarchy) {
			isOpen = false;

			if (closeSound != null) {
				Audio.PlayClip(closeSound, 1.0f);
			}

			// When the trigger is used, this method leaves the object active.
			if (anim && this.anim != null) {
				this.anim.SetTrigger("Close");
			} else {
				gameObject.SetActive(false);
			}
		}
	}
}
