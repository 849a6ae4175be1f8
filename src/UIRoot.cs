/*
 * Root of the UI that persists across scene loads. It registers itself in Stc.uiRoot, initialises
 * UIMgr with its transform and hides the tap mask. It also opens named panels through UIMgr,
 * resumes a revive through GameMgr, and maps car rarity to button sprites.
 */
using UnityEngine;
using System;

public class UIRoot : MonoBehaviour {

	public Camera uiCamera;
	public GameObject tapMask;
	public BlankAD blankAD;

	public Sprites sprites;

	private void Awake() {
		DontDestroyOnLoad(gameObject);
		
		Stc.uiRoot = this;
		UIMgr.Init(transform);
		
		if(tapMask != null) {
			tapMask.SetActive(false);
		}
	}
	
	public void ContinueRevive() {
		// Assumes tapMask is assigned, unlike Awake, which checks it.
		tapMask.SetActive(false);
		MonoSingleton<GameMgr>.instance.ContinueRevive();
	}
	
	public void ShowMain() {
		UIMgr.Open("MainPanel", false);
		// Restores normal game speed in case timeScale was lowered.
		Time.timeScale = 1.0f;
	}

	public void ShowWaiting(string text = "") {
		UIMgr.Open("WaitingPanel", false);
	}

	public Sprite GetCarRaritySprite(CarRarity rarity)
	{
		switch (rarity) {
		case CarRarity.Common:
			return sprites.btnNormal;
		case CarRarity.Rare:
			return sprites.btnRare;
		case CarRarity.Epic:
			return sprites.btnEpic;
		case CarRarity.Legendary:
			return sprites.BtnLegendary; 
		case CarRarity.Legendary2:
			return sprites.BtnLegendary;
		// None falls back to the normal sprite, and both legendary tiers share one sprite.
		default:
			return sprites.btnNormal;
		}
	}

	[Serializable]
	public class Sprites {
		public Sprite btnNormal;
		public Sprite btnRare;
		public Sprite btnEpic;
		public Sprite BtnLegendary;
		public Sprite buttonLocked;
	}
}
