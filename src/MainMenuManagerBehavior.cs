/*
 * Drives the main menu scene. Start finds each menu window by name while the windows are still
 * active, then hides them. It also loads saved options, item data and stat data, and pushes the
 * option values into the toggles and into the censor and screen settings. The public methods are
 * UI event targets: they show or hide windows, open web pages, cycle the eight help pages, write
 * toggle changes into OptionsData, and grant items from typed access codes. Delayed actions
 * (leaving for the play menu, restarting, ending the jump scare) go through Invoke by method name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using System.Diagnostics;
using System;

public partial class MainMenuManagerBehavior : MonoBehaviour {

	/// <summary>
	/// Assigned in the Inspector; Start sets tipsToggle, disableUPNPToggle, enableLegacyUIToggle
	/// and censorSwearingToggle from saved options.
	/// </summary>
	public Toggle tipsToggle;
	public Toggle screenToggle;
	public Toggle fullScreenToggle;
	public Toggle disableUPNPToggle;
	public Toggle enableLegacyUIToggle;
	public Toggle censorSwearingToggle;

	public string playScene;

	public AudioSource curtainSound;
	/// <summary>
	/// HowToNext and HowToPrevious cycle these eight help pages and assume exactly one of them is
	/// active; Start sets that up by showing page 1 and hiding the rest.
	/// </summary>
	public GameObject helpPage1;
	public GameObject helpPage2;
	public GameObject helpPage3;
	public GameObject helpPage4;
	public GameObject helpPage5;
	public GameObject helpPage6;
	public GameObject helpPage7;
	public GameObject helpPage8;
	/// <summary>
	/// JumpScare shows this object and plays its own AudioSource, and JumpScareOff hides it 1.5 s
	/// later.
	/// </summary>
	public GameObject jumpScareJerry;

	/// <summary>
	/// These are filled in by Start and stay null until it runs, so a button handler that touches
	/// one of them before Start would throw.
	/// </summary>
	private InputField myInputField;
	private GameObject exitPrompt;
	private GameObject options;
	private GameObject vidOptions;
	private GameObject audOptions;
	private GameObject techOptions;
	private GameObject controls;
	private GameObject extras;
	private GameObject credits;
	private GameObject leaderBoards;
	private GameObject help;
	private GameObject gamepadControls;
	private GameObject keyboardControls;
	private GameObject curtains;


	// Use this for initialization
	void Start () {

		// GameObject.Find returns only active objects, so each window must be active in the scene
		// when Start runs. Each one is looked up first and hidden right after; a name that finds
		// nothing leaves null, and the SetActive call then throws.
		exitPrompt = GameObject.Find ("ExitPrompt");
		exitPrompt.SetActive (false);

		options = GameObject.Find ("OptionsWindow");
		options.SetActive (false);

		vidOptions = GameObject.Find ("VideoOptionsWindow");
		vidOptions.SetActive (false);

		audOptions = GameObject.Find ("AudioOptionsWindow");
		audOptions.SetActive (false);

		techOptions = GameObject.Find ("TechnicalOptionsWindow");
		techOptions.SetActive (false);

		controls = GameObject.Find ("ControlOptionsWindow");
		controls.SetActive (false);

		extras = GameObject.Find ("ExtrasWindow");
		extras.SetActive (false);

		credits = GameObject.Find ("CreditsWindow");
		credits.SetActive (false);

		leaderBoards = GameObject.Find ("LeaderBoardWindow");
		leaderBoards.SetActive (false);

		// Page 1 is the only active page at startup. Closing the help window later does not reset
		// the pages, so it reopens on the last page viewed.
		helpPage1.SetActive (true);
		helpPage2.SetActive (false);
		helpPage3.SetActive (false);
		helpPage4.SetActive (false);
		helpPage5.SetActive (false);
		helpPage6.SetActive (false);
		helpPage7.SetActive (false);
		helpPage8.SetActive (false);
		help = GameObject.Find ("HelpWindow");
		help.SetActive (false);

		gamepadControls = GameObject.Find ("GamepadControlWindow");
		gamepadControls.SetActive (false);

		keyboardControls = GameObject.Find ("ControlsWindow");
		keyboardControls.SetActive (false);



		// Saved options must be loaded before the toggles and the censor flag are set from them.
		// Setting isOn can fire a toggle's change handler, which writes the same value back into
		// OptionsData.
		OptionsData.LoadStatData ();
		tipsToggle.isOn = OptionsData.toolTips;
		disableUPNPToggle.isOn = OptionsData.disableAutomaticPortForwarding;
		enableLegacyUIToggle.isOn = OptionsData.enableLegacyUI;
		censorSwearingToggle.isOn = OptionsData.censorSwearing;
		// Swearing is allowed exactly when censoring is off.
		Censor.allowSwearWords = !OptionsData.censorSwearing;
		// A saved size below 480 on either side, such as 0x0, is skipped. A size like 1280x720
		// passes and is applied with the current fullscreen mode kept.
		if (OptionsData.screenWidth >= 480 && OptionsData.screenHeight >= 480) {
			Screen.SetResolution (OptionsData.screenWidth, OptionsData.screenHeight, Screen.fullScreen);
		}

		// This must run after extras is found (hidden by now, so inactive children are searched).
		// The code field is the first InputField under the
		// extras window, so adding another InputField above it in the hierarchy changes which
		// field is read.
		myInputField = extras.GetComponentInChildren<InputField> (true);

		// Curtains is looked up but not hidden; PlayButton drives its Animator.
		curtains = GameObject.Find ("Curtains");

		// AccessCodeInput later changes and saves this item data, and DeleteSave removes it.
		PublicItemVariables.LoadItemData ();
		GlobalStats.LoadStatData ();
	}
		
	/// <summary>
	/// Each link button opens a fixed web address in the system browser through
	/// Application.OpenURL.
	/// </summary>
	public void ReportBug(){
		Application.OpenURL ("http://steamcommunity.com/app/307110/discussions/3/");
	}
	public void Discord() {
		Application.OpenURL ("https://discord.gg/wntgd");
	}

	public void Forums(){
		Application.OpenURL ("https://steamcommunity.com/app/307110/discussions/");
	}

	public void Twitch(){
		Application.OpenURL ("https://www.twitch.tv/examplestudio");
	}

	public void Wiki(){
		Application.OpenURL ("https://weneedtogodeeper.gamepedia.com/We_Need_To_Go_Deeper_Wiki");
	}

	// Close the curtains, then open the play menu
	public void PlayButton(){
		// Setting "open" to false starts the closing animation. The 1 s delay lets the animation
		// and the curtain sound play before the menu switch. Invoke finds PlayButtonFunction by
		// name, so renaming that method means changing this string too.
		curtains.GetComponent<Animator> ().SetBool ("open", false);
		curtainSound.Play ();
		Invoke("PlayButtonFunction", 1f);
	}

	public void PlayButtonFunction(){
		// Asks the network manager singleton to move to the play menu, so NetworkManager.singleton
		// must exist by this point.
		NetworkManager.singleton.GetComponent<NetworkManagerBehavior>().CallFireOnGameEnd ("PlayMenu");
	}

	// Open and close the Options Window
	public void OptionsButton(){
		// Each open/close pair only flips its own window's active state. Opening one window does
		// not hide another, so windows can stack.
		options.SetActive (true);
	}
	public void OptionsCloseButton(){
		options.SetActive (false);
	}

	public void VideoOptionsButton(){
		vidOptions.SetActive (true);
	}
	public void VideoOptionsCloseButton(){
		vidOptions.SetActive (false);
	}

	public void AudioOptionsButton(){
		audOptions.SetActive (true);
	}
	public void AudioOptionsCloseButton(){
		audOptions.SetActive (false);
	}

	public void TechnicalOptionsButton(){
		techOptions.SetActive (true);
	}
	public void TechnicalOptionsCloseButton(){
		techOptions.SetActive (false);
	}

	public void ControlsButton(){
		controls.SetActive (true);
	}
	public void ControlsCloseButton(){
		controls.SetActive (false);
	}

	// FULLSCREEN TOGGLE
	public void FullScreenToggle(bool state) {
		// The fullscreen state is applied directly and is not stored in OptionsData here. The
		// logged value can still show the old mode, because Unity applies the switch at the end of
		// the frame.
		Screen.fullScreen = state;
		UnityEngine.Debug.Log ("FullScreen equals " + Screen.fullScreen.ToString());
	}

	// Open and close the Extras Window
	public void ExtrasButton(){
		extras.SetActive (true);
	}
	public void ExtrasCloseButton(){
		extras.SetActive (false);
	}
	public void CreditsButton(){
		credits.SetActive (true);
	}
	public void CreditsCloseButton(){
		credits.SetActive (false);
	}

	// Access Code Input
	public void AccessCodeInput(){
		// The checks are separate ifs rather than else-ifs, so the text is tested against every
		// code, and each match marks its items purchased and saves at once. Most codes compare
		// exact strings, so only the listed spellings match; the last three compare after ToUpper
		// and accept any casing. Any exception, including one from a null field or a failed save,
		// is logged as a warning instead of reaching the UI event.
		try{
			if (myInputField.text == "00204-389-1902-5530" || myInputField.text == "0020438919025530") {
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.duopusHat, true);
				PublicItemVariables.SaveItemData (true);
			}
			if (myInputField.text == "9980-1754-0725" || myInputField.text == "1180-1754-0725") {
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.blobfishHat, true);
				PublicItemVariables.SaveItemData (true);
			}
			if (myInputField.text == "JIMSTERLING" || myInputField.text == "jimsterling") {
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.boglinHat, true);
				PublicItemVariables.SaveItemData (true);
			}
			if (myInputField.text == "MARKIPLIER" || myInputField.text == "markiplier") {
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.markiplierMustache, true);
				PublicItemVariables.SaveItemData (true);
			}
			if (myInputField.text == "JACKSEPTICEYE" || myInputField.text == "jacksepticeye") {
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.septicEyeHat, true);
				PublicItemVariables.SaveItemData (true);
			}
			if (myInputField.text == "LORDMINION777" || myInputField.text == "lordminion777") {
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.lordMinionHat, true);
				PublicItemVariables.SaveItemData (true);
			}
			if (myInputField.text == "MUYSKERM" || myInputField.text == "muyskerm") {
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.muyskermHat, true);
				PublicItemVariables.SaveItemData (true);
			}
			if (myInputField.text == "DISNEYDEV" || myInputField.text == "disneydev" || myInputField.text == "VIPTOUR") {
				// Walks every value of the item enum, unlocking and purchasing each one, then
				// saves once after the loop.
				foreach (PublicItemVariables.Items i in Enum.GetValues(typeof(PublicItemVariables.Items)))
				{
					PublicItemVariables.SetUnlocked (i, true);
					PublicItemVariables.SetPurchased (i, true);
				}
				PublicItemVariables.SaveItemData (true);
			}
			if (myInputField.text == "POISONAPPLE") {
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.poisonApple, true);
				PublicItemVariables.SaveItemData (true);
			}

			if (myInputField.text == "B-0V1N3") {
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.bessieMask, true);
				PublicItemVariables.SaveItemData (true);
			}

			if (myInputField.text == "70SGUY") {
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.seventiesHeadband, true);
				PublicItemVariables.SaveItemData (true);
			}

			// Needs both the code and a relic that is already unlocked; the code alone grants
			// nothing.
			if (myInputField.text == "EXSUPRA" && RelicsController.GetRelic(RelicsController.RELICS.Encased_Staff).unlocked) {
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.eldritchStaff, true);
				PublicItemVariables.SaveItemData (true);
			}

			if (myInputField.text == "LONELYASTRONAUT" || myInputField.text == "lonelyastronaut") {
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.lonelyAstronaut, true);
				PublicItemVariables.SaveItemData (true);
			}

			// Halloween 2018 - All level 6 items in one go
			if (myInputField.text == "HALLOWEEN_ITEMS_FAIL_SAFE01") {
				// Grants the whole set of items, then saves once.
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.horsemanAttire, true);
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.squashMask, true);
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.cornMask, true);
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.pumpkinMask, true);
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.appleMask, true);
				PublicItemVariables.SaveItemData (true);
			}

			// Holiday 2018 - All level 6 items in one go
			if (myInputField.text == "HOLIDAY_ITEMS_FAIL_SAFE02") {
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.sugarPlumAttire, true);
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.sugarPlumHair, true);
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.sugarPlumHat, true);
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.nutCrackerMask1, true);
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.nutCrackerMask2, true);
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.nutCrackerMask3, true);
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.nutCrackerMask4, true);
				PublicItemVariables.SaveItemData (true);
			}

			// Summer 2019 - All level 6 items in one go
			if (myInputField.text == "SUMMER_ITEMS_FAIL_SAFE03") {
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.aztecEagleHat, true);
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.aztecJaguarHat, true);
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.aztecSunCrown, true);
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.aztecTurquoiseMask, true);
				PublicItemVariables.SaveItemData (true);
			}

			// Easter 2019 - All level 6 items in one go
			if (myInputField.text == "EASTER_ITEMS_FAIL_SAFE04") {
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.chickMask, true);
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.rabbitMask, true);
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.duckMask, true);
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.lambMask, true);
				PublicItemVariables.SaveItemData (true);
			}

			// ToUpper makes this comparison case-insensitive, so lower-case or mixed-case input
			// matches as well.
			if (myInputField.text.ToUpper () == "LORDGRUMGRUM") {
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.SharkCatHat, true);
				PublicItemVariables.SaveItemData (true);
			}

			if (myInputField.text.ToUpper () == "IGP") {
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.igpHat, true);
				PublicItemVariables.SaveItemData (true);
			}

			if (myInputField.text.ToUpper () == "ICYCARESS") {
				PublicItemVariables.SetPurchased (PublicItemVariables.Items.icyHat, true);
				PublicItemVariables.SaveItemData (true);
			}
			
		}
		catch (Exception e) {
			UnityEngine.Debug.LogWarning ("Error inputting access code. Error: " + e.ToString());
		}
	}

	public void CatalogButton() {
		
	}

	// EXIT GAME BUTTON
	public void ExitButton(){
		// Only shows the confirmation prompt. ExitReally quits, and NoStay hides the prompt again.
		exitPrompt.SetActive (true);
	}
	// Exit Dialogue
	public void ExitReally(){
		// Application.Quit has no effect when running inside the Unity Editor.
		Application.Quit ();
	}
	public void NoStay(){
		exitPrompt.SetActive (false);
	}

	// Delete Game Save
	public void DeleteSave() {
		// Removes the saved stats and item data; options are left as they are.
		GlobalStats.DeleteStatData ();
		PublicItemVariables.DeleteItemData ();
	}

	// HOW TO PLAY BING BONG!!!!!!!
	public void HowToPopUp() {
		help.SetActive (true);
	}

	public void HowToClose() {
		help.SetActive (false);
	}

	public void HowToNext() {
		// Finds the first active page, hides it and shows the next one, returning so that a press
		// moves only one step; page 8 wraps to page 1. The log below runs only when no page is
		// active.
		if (helpPage1.activeSelf) {
			helpPage1.SetActive (false);
			helpPage2.SetActive (true);
			return;
		}

		if (helpPage2.activeSelf) {
			helpPage2.SetActive (false);
			helpPage3.SetActive (true);
			return;
		}

		if (helpPage3.activeSelf) {
			helpPage3.SetActive (false);
			helpPage4.SetActive (true);
			return;
		}

		if (helpPage4.activeSelf) {
			helpPage4.SetActive (false);
			helpPage5.SetActive (true);
			return;
		}

		if (helpPage5.activeSelf) {
			helpPage5.SetActive (false);
			helpPage6.SetActive (true);
			return;
		}

		if (helpPage6.activeSelf) {
			helpPage6.SetActive (false);
			helpPage7.SetActive (true);
			return;
		}

		if (helpPage7.activeSelf) {
			helpPage7.SetActive (false);
			helpPage8.SetActive (true);
			return;
		}

		if (helpPage8.activeSelf) {
			helpPage8.SetActive (false);
			helpPage1.SetActive (true);
			return;
		}
		UnityEngine.Debug.Log ("Next Button pressed.");
	}
	public void HowToPrevious() {
		// Works like HowToNext in reverse: page 3 goes back to page 2, and page 1 wraps to page 8.
		// If no page is active, nothing changes.
		if (helpPage1.activeSelf) {
			helpPage1.SetActive (false);
			helpPage8.SetActive (true);
			return;
		}

		if (helpPage2.activeSelf) {
			helpPage2.SetActive (false);
			helpPage1.SetActive (true);
			return;
		}

		if (helpPage3.activeSelf) {
			helpPage3.SetActive (false);
			helpPage2.SetActive (true);
			return;
		}

		if (helpPage4.activeSelf) {
			helpPage4.SetActive (false);
			helpPage3.SetActive (true);
			return;
		}

		if (helpPage5.activeSelf) {
			helpPage5.SetActive (false);
			helpPage4.SetActive (true);
			return;
		}

		if (helpPage6.activeSelf) {
			helpPage6.SetActive (false);
			helpPage5.SetActive (true);
			return;
		}

		if (helpPage7.activeSelf) {
			helpPage7.SetActive (false);
			helpPage6.SetActive (true);
			return;
		}

		if (helpPage8.activeSelf) {
			helpPage8.SetActive (false);
			helpPage7.SetActive (true);
			return;
		}
	}

	// LEADERBOARD
	public void LeaderBoardOpen() {
		// The window is activated before entries are requested, so the behaviour on it is already
		// enabled when the request starts.
		leaderBoards.SetActive (true);
		leaderBoards.GetComponent<LeaderboardWindowBehavior> ().GrabLeaderboardEntries ();
	}
	public void LeaderBoardClose() {
		leaderBoards.SetActive (false);
	}
	public void LeaderBoardNext() {
		
	}

	public void LeaderBoardPrevious() {
		
	}

	// Restart the Game -> Developer Tool
	public void RestartButton() {
		// The quit is scheduled 2 s ahead before the executable is started, and the executable's
		// name resolves against the process working directory. Because the quit is scheduled
		// first, it still runs even if Process.Start throws.
		Invoke ("RestartFunction", 2f);
		Process.Start("DeeperLauncherZ.exe");
	}
	public void RestartFunction() {
		Application.Quit();
	}

	// VOICE TOGGLE
	public void ToggleVoice(bool state) {
		// These toggle handlers only set the in-memory OptionsData flag and log it; nothing here
		// writes the flag to disk.
		OptionsData.muteAllVoice = state;
		UnityEngine.Debug.Log ("Changed option state: Toggle Voice: " + OptionsData.muteAllVoice);
	}
	// TEXT TOGGLE
	public void ToggleText(bool state) {
		OptionsData.muteAllText = state;
		UnityEngine.Debug.Log ("Changed option state: Mute All Text: " + OptionsData.muteAllText);
	}
	// TIPS TOGGLE
	public void ToggleTips(bool state) {
		
		OptionsData.toolTips = state;
		UnityEngine.Debug.Log ("Changed option state: Tool Tips: " + OptionsData.toolTips);
	}
	// DISABLE AUTOMATIC PORT FORWARDING TOGGLE
	public void ToggleAutomaticPortForwarding(bool state){
		// Reads the toggle's own isOn instead of the state argument. Unity sets isOn before it
		// raises the change event, so both hold the same value.
		OptionsData.disableAutomaticPortForwarding = disableUPNPToggle.isOn;
		UnityEngine.Debug.Log ("Changed option state: Disable Automatic Port Forwarding: " + OptionsData.disableAutomaticPortForwarding);
	}
	public void ToggleLegacyUI(bool state) {
		OptionsData.enableLegacyUI = enableLegacyUIToggle.isOn;
		UnityEngine.Debug.Log ("Changed option state: Enable Legacy UI: " + OptionsData.enableLegacyUI);
	}

	public void ToggleCensorSwearing(bool state) {
		OptionsData.censorSwearing = censorSwearingToggle.isOn;
		UnityEngine.Debug.Log ("Changed option state: Censor Swearing: " + OptionsData.censorSwearing);
	}

	public void UpdateLink() {
		Application.OpenURL ("http://steamcommunity.com/app/307110/allnews/");
	}

	public void JumpScare() {
		// Each call schedules its own hide. With repeated presses inside 1.5 s, the earliest
		// pending hide turns the object off.
		jumpScareJerry.SetActive (true);
		jumpScareJerry.GetComponent<AudioSource> ().Play ();
		Invoke ("JumpScareOff", 1.5f);
	}
	public void JumpScareOff() {
		jumpScareJerry.SetActive (false);
	}

	public void Update() {
		// GetKeyUp fires once, on release. Escape only opens the options window and never closes
		// it.
		if (Input.GetKeyUp (KeyCode.Escape)) {
			OptionsButton ();	
		}

	}

	public void GamepadControlsOn() {
		// The gamepad and keyboard control windows are shown and hidden independently of each
		// other.
		gamepadControls.SetActive (true);
	}

	public void KeyboardControlsOn() {
		keyboardControls.SetActive (true);
	}

	public void GamepadControlsOff() {
		gamepadControls.SetActive (false);
	}

	public void KeyboardControlsOff() {
		keyboardControls.SetActive (false);
	}
}
