/*
 * Keeps six option flags in backing fields. Each setter stores its flag in PlayerPrefs as 1 or 0
 * and flushes to disk every time, while the screen width and height are only ever loaded here.
 */
using UnityEngine;

// The player's options; each toggle saves itself when set.
public static class OptionsData {

	static bool _censorSwearing, _disableAutomaticPortForwarding, _enableLegacyUI, _muteAllText, _muteAllVoice, _toolTips;

	public static int screenWidth;
	public static int screenHeight;

	public static bool censorSwearing { get { return _censorSwearing; } set { _censorSwearing = value; Save ("censorSwearing", value); } }
	public static bool disableAutomaticPortForwarding { get { return _disableAutomaticPortForwarding; } set { _disableAutomaticPortForwarding = value; Save ("disableAutomaticPortForwarding", value); } }
	public static bool enableLegacyUI { get { return _enableLegacyUI; } set { _enableLegacyUI = value; Save ("enableLegacyUI", value); } }
	public static bool muteAllText { get { return _muteAllText; } set { _muteAllText = value; Save ("muteAllText", value); } }
	public static bool muteAllVoice { get { return _muteAllVoice; } set { _muteAllVoice = value; Save ("muteAllVoice", value); } }
	public static bool toolTips { get { return _toolTips; } set { _toolTips = value; Save ("toolTips", value); } }

	/// <summary>
	/// Fills the backing fields directly rather than through the setters, so loading writes nothing
	/// back. A key never saved reads as false, and a missing screen size reads as 0.
	/// </summary>
	public static void LoadStatData () {
		_censorSwearing = Load ("censorSwearing");
		_disableAutomaticPortForwarding = Load ("disableAutomaticPortForwarding");
		_enableLegacyUI = Load ("enableLegacyUI");
		_muteAllText = Load ("muteAllText");
		_muteAllVoice = Load ("muteAllVoice");
		_toolTips = Load ("toolTips");
		screenWidth = PlayerPrefs.GetInt ("screenWidth", 0);
		screenHeight = PlayerPrefs.GetInt ("screenHeight", 0);
	}

	static bool Load (string key) {
		// Any stored value other than 1 counts as false, e.g. a stored 2 reads as false.
		return PlayerPrefs.GetInt (key, 0) == 1;
	}

	static void Save (string key, bool value) {
		PlayerPrefs.SetInt (key, value ? 1 : 0);
		PlayerPrefs.Save ();
	}
}
