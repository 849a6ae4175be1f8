/*
 * Keeps audio flags and volumes in static fields and stores the enabled flags, along with the
 * Audio and Vibration switches, in PlayerPrefs as 0/1 integers. LoadGameSettings reads them back
 * with defaults, and SaveGameSettings writes them.
 */
using UnityEngine;
using System;

public static class Prefs {
	
	public static bool musicEnabled = true;
	public static float musicVolume = 1.0f;
	
	public static bool soundEnabled = true;
	public static float soundVolume = 10.0f;

	public static string CurrentBinaryTimeString() {
		return DateTime.Now.ToBinary().ToString();
	}

	public static bool GetBool(string key, bool defaultValue = true) {
		// Converts the bool default to 1 or 0 so both overloads read the same stored integer,
		// where any nonzero value counts as true.
		return GetBool(key, defaultValue ? 1 : 0);
	}

	public static bool GetBool(string key, int defaultValue = 1) {
		return PlayerPrefs.GetInt(key, defaultValue) != 0;
	}

	public static void LoadGameSettings() {
		soundEnabled = GetBool("SoundEnabled", 1);
		musicEnabled = GetBool("MusicEnabled", 1);
		Audio.enabled  = GetBool("AudioEnabled", 1);
		// Unlike the other settings, vibration defaults to off when no value is stored.
		Vibration.isEnabled = GetBool("VibrationEnabled", 0);
	}

	public static void SaveGameSettings() {
		SetBool("SoundEnabled", soundEnabled);
		SetBool("MusicEnabled", musicEnabled);
		SetBool("AudioEnabled", Audio.enabled);
		SetBool("VibrationEnabled", Vibration.isEnabled);
	}

	public static void SetBool(string key, bool b) {
		PlayerPrefs.SetInt(key, b ? 1 : 0);
	}
}
