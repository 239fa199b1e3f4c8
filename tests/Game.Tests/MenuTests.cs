/*
 * Drives the menu scenes through the engine loop the way a player would. Each test loads a scene
 * through LoadScene, so the scene builders make its objects, and runs a short stretch of frames
 * before using the menu. It then calls menu methods or sets UI values, and asserts on scene
 * objects, game statics and the active scene's name. Restart stands in for quitting and launching
 * again, so saved options, codes and depths can be checked from restored statics with the same
 * save folder. Leaving a scene first closes the curtains, and the next scene loads about a second
 * of frames later. The online tests wait with RunUntil for the manager's onlineReady before they
 * start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The menus as the start builds their scenes.
public class MenuTests : GameTest
{
	// The next start of the program: a fresh world and fresh statics, on this test's save folder.
	sealed class NextStart : GameTest { public string Folder { get { return saveFolder; } } }

	/// <summary>
	/// Building a NextStart runs GameTest's constructor, which resets the engine, puts every game
	/// static back to its initial value and creates a new empty folder set as persistentDataPath.
	/// That folder is deleted at once and the path is pointed back here, so the next scene reads
	/// what this test saved before the restart.
	/// </summary>
	void Restart()
	{
		NextStart next = new NextStart();
		Directory.Delete(next.Folder);
		Application.persistentDataPath = saveFolder;
	}

	/// <summary>
	/// These read the scene that is active when they are called, so they must run after the scene's
	/// objects exist.
	/// </summary>
	static string Scene { get { return SceneManager.GetActiveScene().name; } }
	static string TextOf(string name) { return GameObject.Find(name).GetComponent<Text>().text; }
	/// <summary>
	/// Reads the "open" flag of the Curtains animator. A button that leaves the scene sets it false
	/// at once, so tests use it to see that a scene change has begun.
	/// </summary>
	static bool CurtainsOpen { get { return GameObject.Find("Curtains").GetComponent<Animator>().GetBool("open"); } }

	static MainMenuManagerBehavior MainMenu()
	{
		LoadScene("MainMenu");
		// The manager is fetched right after loading, and Run(0.1f) then gives about five 0.02 s
		// frames before the menu is used.
		MainMenuManagerBehavior menu = GameObject.Find("MainMenuManager").GetComponent<MainMenuManagerBehavior>();
		Run(0.1f);
		return menu;
	}

	static PlayMenuManagerBehavior PlayMenu()
	{
		LoadScene("PlayMenu");
		PlayMenuManagerBehavior menu = GameObject.Find("PlayMenuManager").GetComponent<PlayMenuManagerBehavior>();
		Run(0.1f);
		return menu;
	}

	static NetworkManagerBehavior Manager { get { return NetworkManager.singleton.GetComponent<NetworkManagerBehavior>(); } }

	[Fact]
	public void MainMenuWindowsOpenAndClose()
	{
		// The windows are looked up before any frame runs. Once the menu has started they are
		// expected to be inactive, and Unity's GameObject.Find does not return inactive objects.
		LoadScene("MainMenu");
		var windows = new Dictionary<string, GameObject>();
		foreach (string w in new[] { "ExitPrompt", "OptionsWindow", "VideoOptionsWindow", "AudioOptionsWindow", "TechnicalOptionsWindow",
			"ControlOptionsWindow", "ExtrasWindow", "CreditsWindow", "HelpWindow", "GamepadControlWindow", "ControlsWindow" })
			windows[w] = GameObject.Find(w);
		MainMenuManagerBehavior menu = GameObject.Find("MainMenuManager").GetComponent<MainMenuManagerBehavior>();
		Run(0.1f);
		// Each tuple pairs a window with the menu method that opens it and the one that closes it.
		var pairs = new (string window, Action open, Action close)[] {
			("ExitPrompt", menu.ExitButton, menu.NoStay), ("OptionsWindow", menu.OptionsButton, menu.OptionsCloseButton),
			("VideoOptionsWindow", menu.VideoOptionsButton, menu.VideoOptionsCloseButton), ("AudioOptionsWindow", menu.AudioOptionsButton, menu.AudioOptionsCloseButton),
			("TechnicalOptionsWindow", menu.TechnicalOptionsButton, menu.TechnicalOptionsCloseButton), ("ControlOptionsWindow", menu.ControlsButton, menu.ControlsCloseButton),
			("ExtrasWindow", menu.ExtrasButton, menu.ExtrasCloseButton), ("CreditsWindow", menu.CreditsButton, menu.CreditsCloseButton),
			("HelpWindow", menu.HowToPopUp, menu.HowToClose), ("GamepadControlWindow", menu.GamepadControlsOn, menu.GamepadControlsOff),
			("ControlsWindow", menu.KeyboardControlsOn, menu.KeyboardControlsOff) };
		// Each window must be closed before its turn, open after its open method and closed again
		// after its close method. So one window's close must not leave another one open.
		foreach (var p in pairs)
		{
			Assert.False(windows[p.window].activeSelf, p.window);
			p.open(); Assert.True(windows[p.window].activeSelf, p.window);
			p.close(); Assert.False(windows[p.window].activeSelf, p.window);
		}

		// Help pages: one at a time, wrapping both ways.
		GameObject[] pages = { menu.helpPage1, menu.helpPage2, menu.helpPage3, menu.helpPage4, menu.helpPage5, menu.helpPage6, menu.helpPage7, menu.helpPage8 };
		// FindIndex is 0-based and gives -1 when no page is active, so page() is 1 for the first
		// page and 0 when none is shown.
		Func<int> page = () => Array.FindIndex(pages, g => g.activeSelf) + 1;
		Assert.Equal(1, page());
		// Starting on page 1, eight calls to HowToNext give pages 2 through 8 and then, at i = 9,
		// wrap back to 1. The two calls to HowToPrevious below then step from 1 back to 8 and then
		// to 7.
		for (int i = 2; i <= 9; i++) { menu.HowToNext(); Assert.Equal(i > 8 ? 1 : i, page()); }
		menu.HowToPrevious(); Assert.Equal(8, page());
		menu.HowToPrevious(); Assert.Equal(7, page());
		Assert.Single(pages, g => g.activeSelf);

		// Escape (on its release) opens the options.
		Input.PressKey(KeyCode.Escape); Run(0.02f);
		// The options window was closed again by the loop above. Holding Escape for a frame must
		// not open it; only the release frame does.
		Assert.False(windows["OptionsWindow"].activeSelf);
		Input.ReleaseKey(KeyCode.Escape); Run(0.02f);
		Assert.True(windows["OptionsWindow"].activeSelf);

		// Links open their addresses.
		TextWriter console = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		try { menu.ReportBug(); menu.Discord(); menu.Forums(); menu.Twitch(); menu.Wiki(); menu.UpdateLink(); }
		finally { Console.SetOut(console); }
		string[] opened = log.ToString().Split(Environment.NewLine).Where(line => line.StartsWith("OpenURL: ")).ToArray(); // the address thread may log meanwhile
		// The other five addresses are compared in call order, with index 4 (the wiki) left out of
		// the comparison.
		Assert.Equal(new[] { "OpenURL: http://steamcommunity.com/app/307110/discussions/3/", "OpenURL: https://discord.gg/wntgd", "OpenURL: https://steamcommunity.com/app/307110/discussions/",
			"OpenURL: https://www.twitch.tv/examplestudio", "OpenURL: http://steamcommunity.com/app/307110/allnews/" }, opened.Where((line, i) => i != 4));
		// The wiki's address carries the game's published name, so it is matched by its form.
		Assert.Matches(@"^OpenURL: https://\w+\.gamepedia\.com/\w+_Wiki$", opened[4]);
	}

	/// <summary>
	/// When serving, the local source answers with exactly the text the window should show. When
	/// not serving, the port refuses the connection and the window shows its failure message.
	/// </summary>
	[Theory]
	[InlineData(true, "1. Deep Diver 300 fathoms")]
	[InlineData(false, "Could not fetch the leaderboard.")]
	public void LeaderboardFetchesItsEntries(bool serving, string shown)
	{
		string url = WebSource(serving ? shown : null);
		LoadScene("MainMenu");
		GameObject window = GameObject.Find("LeaderBoardWindow");
		// The address is swapped for the local source before any frame runs, so the fetch started
		// by opening the window reaches it.
		window.GetComponent<LeaderboardWindowBehavior>().leaderboardURL = url;
		MainMenuManagerBehavior menu = GameObject.Find("MainMenuManager").GetComponent<MainMenuManagerBehavior>();
		Run(0.1f);

		menu.LeaderBoardOpen();
		Assert.True(window.activeSelf);
		Assert.Equal("Loading...", TextOf("Entries"));
		// The request is real socket I/O, so frames run until the placeholder text changes, for up
		// to 45 seconds.
		RunUntil(() => TextOf("Entries") != "Loading...", 45);
		Assert.Equal(shown, TextOf("Entries"));
		menu.LeaderBoardClose();
		Assert.False(window.activeSelf);
	}

	[Fact]
	public void ExitAndRestartQuit()
	{
		MainMenuManagerBehavior menu = MainMenu();
		// ExitReally asks the engine to quit at once, with no frames run.
		menu.ExitReally();
		Assert.True(EngineLoop.quitRequested);

		Restart();
		menu = MainMenu();
		// The launcher is missing here: the button's exception is logged, the quit still comes 2 s later.
		Button restart = new GameObject("RestartButton").AddComponent<Button>();
		restart.onClick.AddListener(menu.RestartButton);
		restart.onClick.Invoke();
		// Together with the next 0.2 s, this brackets the quit between 1.9 s and 2.1 s after the
		// click.
		Run(1.9f);
		Assert.False(EngineLoop.quitRequested);
		Run(0.2f);
		Assert.True(EngineLoop.quitRequested);
	}

	[Fact]
	public void OptionsAreSavedAndShownAtTheNextStart()
	{
		MainMenuManagerBehavior menu = MainMenu();
		// Swear words are allowed before any option is changed.
		Assert.True(Censor.allowSwearWords);
		menu.tipsToggle.isOn = true;
		menu.censorSwearingToggle.isOn = true;
		menu.disableUPNPToggle.isOn = true;
		menu.enableLegacyUIToggle.isOn = true;
		menu.AudioOptionsButton();
		GameObject.Find("VoiceToggle").GetComponent<Toggle>().isOn = true;
		// The toggle starts off and its isOn setter fires only on a change, so it is turned on and
		// then off to send the false value through onValueChanged.
		menu.fullScreenToggle.isOn = true;
		menu.fullScreenToggle.isOn = false;
		// Each toggle writes its OptionsData static as soon as it changes, without frames.
		Assert.True(OptionsData.toolTips && OptionsData.censorSwearing && OptionsData.disableAutomaticPortForwarding && OptionsData.enableLegacyUI && OptionsData.muteAllVoice);
		// Only voice is muted by the voice toggle; text muting stays off.
		Assert.False(OptionsData.muteAllText);
		Assert.False(Screen.fullScreen);

		Restart();
		// Statics are back at their initial values until the main menu reads the saved options
		// again.
		Assert.False(OptionsData.toolTips);
		menu = MainMenu();
		Assert.True(menu.tipsToggle.isOn && menu.censorSwearingToggle.isOn && menu.disableUPNPToggle.isOn && menu.enableLegacyUIToggle.isOn);
		Assert.True(OptionsData.toolTips && OptionsData.censorSwearing && OptionsData.muteAllVoice);
		// With the censor option saved as on, loading the menu turns allowSwearWords off.
		Assert.False(Censor.allowSwearWords);

		// Turning the option off is saved too, and allowSwearWords is true again after the next
		// start.
		menu.censorSwearingToggle.isOn = false;
		Restart();
		MainMenu();
		Assert.True(Censor.allowSwearWords);
	}

	/// <summary>
	/// Each row gives the saved width and height and the expected screen size. 480 by 480 is
	/// applied, while a width of 320 or a height of 479 leaves 1920 by 1080.
	/// </summary>
	[Theory]
	[InlineData(480, 480, 480, 480)]
	[InlineData(320, 600, 1920, 1080)]
	[InlineData(800, 479, 1920, 1080)]
	public void SavedResolutionOfAtLeast480IsApplied(int savedWidth, int savedHeight, int width, int height)
	{
		PlayerPrefs.SetInt("screenWidth", savedWidth);
		PlayerPrefs.SetInt("screenHeight", savedHeight);
		MainMenu();
		Assert.Equal((width, height), (Screen.width, Screen.height));
	}

	/// <summary>
	/// Each row is a code, the one item it should mark purchased (null for none) and whether the
	/// Encased Staff relic is unlocked. The rows show that matching is case-sensitive and that one
	/// code works only with that relic unlocked.
	/// </summary>
	[Theory]
	[InlineData("MARKIPLIER", "markiplierMustache", false)]
	[InlineData("jimsterling", "boglinHat", false)]
	[InlineData("1180-1754-0725", "blobfishHat", false)]
	[InlineData("LordGrumGrum", "SharkCatHat", false)]
	[InlineData("EXSUPRA", "eldritchStaff", true)]
	[InlineData("Markiplier", null, false)]
	[InlineData("EXSUPRA", null, false)]
	[InlineData("NOT-A-CODE", null, false)]
	public void AccessCodeMarksItsItemsPurchased(string code, string item, bool relicUnlocked)
	{
		MainMenuManagerBehavior menu = MainMenu();
		// The relic state must be set before the code is entered, since it decides whether the
		// relic-bound code gives its item.
		RelicsController.GetRelic(RelicsController.RELICS.Encased_Staff).unlocked = relicUnlocked;
		menu.ExtrasButton();
		GameObject.Find("AccessCodeField").GetComponent<InputField>().text = code;
		menu.AccessCodeInput();

		// The purchase is checked after a restart, so it must have been saved, not just set in
		// memory.
		Restart();
		MainMenu();
		// Every item in the enum is checked, so a code must mark its own item and no other, and a
		// refused code marks none.
		foreach (PublicItemVariables.Items i in Enum.GetValues(typeof(PublicItemVariables.Items)))
			Assert.Equal(i.ToString() == item, PublicItemVariables.CheckPurchased(i.ToString()));
	}

	[Fact]
	public void DevCodeUnlocksEverythingAndDeleteSaveClearsIt()
	{
		PlayerPrefs.SetInt("globalDepth", 420);
		MainMenuManagerBehavior menu = MainMenu();
		// The saved depth of 420 is shown with " Fathoms" after it.
		Assert.Equal("420 Fathoms", TextOf("DeepestDepthText"));
		menu.ExtrasButton();
		GameObject.Find("AccessCodeField").GetComponent<InputField>().text = "VIPTOUR";
		menu.AccessCodeInput();
		// The developer code both unlocks and purchases items, as these two samples show.
		Assert.True(PublicItemVariables.CheckUnlocked("icyHat") && PublicItemVariables.CheckPurchased("duopusHat"));

		// DeleteSave clears the depth and the item flags at once, and the restart below shows the
		// cleared state was saved.
		menu.DeleteSave();
		Assert.Equal(0, GlobalStats.globalDepth);
		Assert.False(PublicItemVariables.CheckUnlocked("icyHat") || PublicItemVariables.CheckPurchased("duopusHat"));
		Restart();
		MainMenu();
		Assert.Equal("0 Fathoms", TextOf("DeepestDepthText"));
		Assert.False(PublicItemVariables.CheckPurchased("duopusHat"));
	}

	[Fact]
	public void PlayClosesTheCurtainsThenEndsTheGameIntoPlayMenu()
	{
		MainMenuManagerBehavior menu = MainMenu();
		// The first manager is kept so the test can check that the scene change destroys it.
		NetworkManager first = NetworkManager.singleton;
		Assert.True(NetworkServer.active);
		menu.PlayButton();
		Assert.False(CurtainsOpen);
		Assert.True(menu.curtainSound.isPlaying);
		// The curtains close straight away, but the scene is still MainMenu after about 0.9 s and
		// has become PlayMenu by about 1.2 s.
		Run(0.9f);
		Assert.Equal("MainMenu", Scene);
		Run(0.3f);
		Assert.Equal("PlayMenu", Scene);
		// first == null uses UnityEngine.Object equality, which counts a destroyed object as null,
		// while the play menu brings its own singleton.
		Assert.True(first == null && NetworkManager.singleton != null);
		Assert.False(NetworkServer.active);
		Assert.True(CurtainsOpen);
	}

	static void UseAdapters(params NetworkManagerBehavior.IPNamePair[] adapters)
	{
		// The shared list is cleared and refilled in place rather than replaced, so code holding a
		// reference to it sees the test's adapters.
		NetworkManagerBehavior.allPrivateIPs.Clear();
		NetworkManagerBehavior.allPrivateIPs.AddRange(adapters);
	}

	static InputField Field(string name) { return GameObject.Find(name).GetComponent<InputField>(); }

	// What the start's "type": the text, then Enter ends the edit (or leaving the field, without Enter).
	static void Type(string field, string text, bool enter = true)
	{
		// The Return key is held while onEndEdit fires and released after it. This lets the
		// handler tell Enter from leaving the field by reading the key during the event.
		InputField f = Field(field);
		f.text = text;
		if (enter) Input.PressKey(KeyCode.Return);
		Run(0.02f);
		f.onEndEdit.Invoke(text);
		Input.ReleaseKey(KeyCode.Return);
		Run(0.02f);
	}

	[Fact]
	public void PlayMenuHostsALanGameOnThePickedInterface()
	{
		PlayMenuManagerBehavior menu = PlayMenu();
		// The pairs appear to take an IPv4 address, an IPv6 address, a name and a type. The second
		// adapter has only IPv6.
		UseAdapters(new NetworkManagerBehavior.IPNamePair("10.0.0.5", null, "eth0", NetworkInterfaceType.Ethernet),
			new NetworkManagerBehavior.IPNamePair(null, "fd00::7", "wlan0", NetworkInterfaceType.Wireless80211));
		menu.HostButton();
		Assert.NotNull(GameObject.Find("Host-OpenPanel"));
		menu.HostLAN();
		// Without a lobby name, the LAN host is refused with this message and no interface picker
		// opens.
		Assert.Equal("You have to name your game!", TextOf("TechLogText"));
		Assert.Null(GameObject.Find("PickNetworkInterface"));

		// Ending the edit without Enter still opens no picker; only the Enter edit does.
		Type("HostLanLobbyNameField", "Deep Lobby", enter: false);
		Assert.Null(GameObject.Find("PickNetworkInterface"));
		Type("HostLanLobbyNameField", "Deep Lobby");
		Dropdown interfaces = GameObject.Find("InterfaceDropdown").GetComponent<Dropdown>();
		// The dropdown lists adapters by name in list order, and the first one's IPv4 address is
		// bound at once.
		Assert.Equal(new[] { "eth0", "wlan0" }, interfaces.options.ConvertAll(o => o.text));
		Assert.Equal("10.0.0.5", NetworkManager.singleton.serverBindAddress);
		// Picking the IPv6-only adapter binds its IPv6 address and also stores it as privateIPv6.
		interfaces.value = 1;
		Assert.Equal("fd00::7", NetworkManager.singleton.serverBindAddress);
		Assert.Equal("fd00::7", NetworkManagerBehavior.privateIPv6);

		// Confirming closes the curtains and loads OnlineMenu as the LAN host within about 1.1 s.
		menu.ConfirmedNetworkInterface();
		Assert.False(CurtainsOpen);
		Run(1.1f);
		Assert.Equal("OnlineMenu", Scene);
		Assert.Equal("Deep Lobby", NetworkManagerBehavior.LANLobbyName);
		Assert.True(NetworkManagerBehavior.LANGame && NetworkManagerBehavior.isLANHost);
		Assert.True(NetworkManager.singleton.serverBindToIP);
	}

	[Theory]
	[InlineData("BackButton", "MainMenu")]
	[InlineData("CatalogButton", "Catalog")]
	[InlineData("CustomizationButton", "CustomizationScene")]
	[InlineData("RelicButton", "RelicMenu")]
	[InlineData("JoinLAN", "OnlineMenu")]
	public void PlayMenuButtonsLoadTheirScenes(string button, string scene)
	{
		PlayMenuManagerBehavior menu = PlayMenu();
		// The join panel is opened first, since JoinLAN is one of the buttons called. Each button
		// is then called through reflection by its method name.
		menu.JoinButton();
		typeof(PlayMenuManagerBehavior).GetMethod(button).Invoke(menu, null);
		Assert.False(CurtainsOpen);
		// The scene is still PlayMenu after about 0.9 s and has become the target scene by about
		// 1.3 s.
		Run(0.9f);
		Assert.Equal("PlayMenu", Scene);
		Run(0.4f);
		Assert.Equal(scene, Scene);
		if (button == "JoinLAN")
			Assert.True(NetworkManager.singleton.GetComponent<NetworkDiscovery>().isClient && NetworkManagerBehavior.LANGame && !NetworkManagerBehavior.isLANHost);
	}

	[Fact]
	public void OnlineHostAsksForThePasswordAndBindsTheBestAdapter()
	{
		PlayMenuManagerBehavior menu = PlayMenu();
		// Online hosting needs onlineReady, which waits on real I/O, so frames run until it holds.
		RunUntil(() => Manager.onlineReady, 45);
		// Of these adapters, the test expects eth0's IPv4 address to be bound and privateIPv6 to
		// stay empty. That passes over the earlier tunnel, ethernet and IPv6-only adapters, the
		// later wireless one and eth0's own IPv6 address.
		UseAdapters(new NetworkManagerBehavior.IPNamePair("10.8.0.2", null, "tun0", NetworkInterfaceType.Tunnel),
			new NetworkManagerBehavior.IPNamePair("10.9.0.2", null, "Hamachi", NetworkInterfaceType.Ethernet),
			new NetworkManagerBehavior.IPNamePair("192.168.56.1", null, "VirtualBox Host-Only", NetworkInterfaceType.Ethernet),
			new NetworkManagerBehavior.IPNamePair(null, "fd00::9", "v6only", NetworkInterfaceType.Ethernet),
			new NetworkManagerBehavior.IPNamePair("192.168.1.20", "fd00::2", "eth0", NetworkInterfaceType.Ethernet),
			new NetworkManagerBehavior.IPNamePair("192.168.1.21", null, "wlan0", NetworkInterfaceType.Wireless80211));
		menu.HostButton();
		menu.HostONLINE();
		// Without a lobby name, online hosting is refused and the password step does not appear.
		Assert.Equal("You have to name your game!", TextOf("TechLogText"));
		Assert.Null(GameObject.Find("HostONLINEPasswordButton"));

		// Ending the name edit with Enter swaps the host button for the password button.
		Type("HostLobbyNameField", "Deep Lobby");
		Assert.Null(GameObject.Find("HostONLINEButton"));
		Assert.NotNull(GameObject.Find("HostONLINEPasswordButton"));
		GameObject.Find("PasswordCheckbox").GetComponent<Toggle>().isOn = true;
		Assert.True(Field("HostLobbyPasswordField").interactable);
		// With the password checkbox on, hosting is refused until a password is entered.
		menu.StartOnlineHost();
		Assert.Equal("No password set", TextOf("TechLogText"));
		// Entering the password with Enter locks the field and starts hosting, and OnlineMenu
		// loads within about 1.1 s.
		Type("HostLobbyPasswordField", "secret");
		Assert.False(Field("HostLobbyPasswordField").interactable);
		Run(1.1f);
		Assert.Equal("OnlineMenu", Scene);
		Assert.Equal(("Deep Lobby", "secret", "secret"), (TeldavikSteamLobbyAttempt.lobbyName, TeldavikSteamLobbyAttempt.lobbyPassword, NetworkManagerBehavior.plainTextLobbyPassForCheck));
		Assert.True(NetworkManagerBehavior.onlineGame && NetworkManagerBehavior.isLANHost && !NetworkManagerBehavior.LANGame);
		Assert.Equal("192.168.1.20", NetworkManager.singleton.serverBindAddress);
		Assert.Equal("", NetworkManagerBehavior.privateIPv6);

		// Back in the play menu, a lobby hosted with the checkbox off keeps no earlier password.
		Manager.CallFireOnGameEnd();
		Run(1.1f);
		menu = GameObject.Find("PlayMenuManager").GetComponent<PlayMenuManagerBehavior>();
		RunUntil(() => Manager.onlineReady, 45);
		menu.HostButton();
		Type("HostLobbyNameField", "Shallow Lobby");
		menu.StartOnlineHost();
		Run(1.1f);
		// With the checkbox left off, the lobby password is empty and the check value is "Nil",
		// not the earlier "secret".
		Assert.Equal(("Shallow Lobby", "", "Nil"), (TeldavikSteamLobbyAttempt.lobbyName, TeldavikSteamLobbyAttempt.lobbyPassword, NetworkManagerBehavior.plainTextLobbyPassForCheck));
	}

	[Fact]
	public void OnlineRequirementsAreReportedInOrderThenJoinLoadsTheLobby()
	{
		PlayMenuManagerBehavior menu = PlayMenu();
		RunUntil(() => Manager.onlineReady, 45);
		string ip = NetworkManagerBehavior.publicIP;
		// Each row makes one requirement fail while every earlier one passes, in the order the
		// menu checks them, and shows the message for that first failure. A GUID of 0 stands for a
		// facilitator link not yet made. The two checker flags pick which public IP source is
		// still awaited.
		var cases = new (bool internet, bool steam, bool matchmaker, bool facilitatorFailed, ulong guid, bool first, bool second, string shown)[] {
			(false, true, true, false, 1, false, false, "An unkown error has occurred preventing online play. Please contact the devs for help."),
			(true, false, true, false, 1, false, false, "Steam integration not initialized"),
			(true, true, false, false, 1, false, false, "Checking for matchmaker connection..."),
			(true, true, true, true, 1, false, false, "Failed to connect to punchthrough facilitator"),
			(true, true, true, false, 0, false, false, "Still connecting to punchthrough facilitator..."),
			(true, true, true, false, 1, false, false, "Waiting for primary public IP source..."),
			(true, true, true, false, 1, true, false, "Waiting for alternate public IP source..."),
			(true, true, true, false, 1, true, true, "All public IP sources failed to return a public IP. Is a firewall or ISP in the way?") };
		foreach (var c in cases)
		{
			Manager.hasInternetConnection = c.internet;
			SteamManager.Initialized = c.steam;
			NetworkManagerBehavior.checkedMatchmakerStability = c.matchmaker;
			NetworkManagerBehavior.failedToConnectToFacilitator = c.facilitatorFailed;
			NetworkManagerBehavior.natHelperGUID = c.guid;
			NetworkManagerBehavior.firstIPCheckerFailed = c.first;
			NetworkManagerBehavior.secondIPCheckerFailed = c.second;
			// The public IP is cleared and a primary fetch is marked as running, so the checks
			// reach the IP sources.
			NetworkManagerBehavior.publicIP = "";
			NetworkManagerBehavior.gettingPrimaryIPv4 = true;
			menu.HostONLINE();
			Assert.Equal(c.shown, TextOf("TechLogText"));
			// The text is cleared between Host and Join so the Join assertion cannot pass on
			// Host's leftover message.
			TechLogCanvasBehavior.SetDisplayString("");
			menu.JoinONLINE();
			Assert.Equal(c.shown, TextOf("TechLogText"));
		}
		// No refused attempt has started a scene change.
		Assert.True(CurtainsOpen);

		// Restoring the real public IP makes the manager ready again, even with the last row's
		// flags still set.
		NetworkManagerBehavior.publicIP = ip;
		Assert.True(Manager.onlineReady);
		menu.JoinONLINE();
		Run(1.1f);
		Assert.Equal("OnlineMenu", Scene);
		Assert.True(NetworkManagerBehavior.onlineGame && !NetworkManagerBehavior.isLANHost);
		// Joining leaves the lobby name unset, since only hosting fills it.
		Assert.Null(TeldavikSteamLobbyAttempt.lobbyName);
	}

	[Fact]
	public void OfflineSteamUserIsRefused()
	{
		LoadScene("PlayMenu");
		PlayMenuManagerBehavior menu = GameObject.Find("PlayMenuManager").GetComponent<PlayMenuManagerBehavior>();
		// Steam reads as uninitialized during the first frame after loading and as initialized
		// afterwards. The test expects the user to be treated as offline for both join and host.
		SteamManager.Initialized = false;
		Run(0.02f);
		SteamManager.Initialized = true;
		RunUntil(() => Manager.onlineReady, 45);
		const string offline = "Steam is offline. Make sure you're set to 'Online' in Steam.";
		menu.JoinONLINE();
		Assert.Equal(offline, TextOf("TechLogText"));
		TechLogCanvasBehavior.SetDisplayString("");
		menu.HostButton();
		// The name is set here without ending the edit, so only the offline check stands in the
		// way.
		Field("HostLobbyNameField").text = "Deep Lobby";
		menu.HostONLINE();
		Assert.Equal(offline, TextOf("TechLogText"));
		Assert.Null(GameObject.Find("HostONLINEPasswordButton"));
		// Even a confirmed name brings no password step and no scene change.
		Type("HostLobbyNameField", "Deep Lobby");
		Assert.Null(GameObject.Find("HostONLINEPasswordButton"));
		Run(1.1f);
		Assert.Equal("PlayMenu", Scene);
		Assert.True(CurtainsOpen);
	}

	[Fact]
	public void CustomizationLoadsItsItemsShowsThePreviewAndGoesBack()
	{
		PlayMenu().CustomizationButton();
		Run(1.1f);
		Assert.Equal("CustomizationScene", Scene);
		CustomizationMenuBehavior menu = GameObject.Find("CustomizationMenu").GetComponent<CustomizationMenuBehavior>();
		Assert.True(CurtainsOpen && menu.curtainSound.isPlaying);
		// The preview player is placed at (2, -1, 0), and no object named CustomizationSelector is
		// found, while all eight item lists report ready.
		Assert.Equal(new Vector3(2f, -1f, 0f), GameObject.Find("PreviewPlayer(Clone)").transform.position);
		Assert.Null(GameObject.Find("CustomizationSelector"));
		Assert.True(CustomizationSelector.costumesReady && CustomizationSelector.skinsReady && CustomizationSelector.hatsReady && CustomizationSelector.facialHairsReady
			&& CustomizationSelector.hairsReady && CustomizationSelector.headsReady && CustomizationSelector.mouthsReady && CustomizationSelector.nosesReady);

		var male = CustomizationSelector.Gender.Male;
		var lady = CustomizationSelector.Gender.Female;
		// Male lists hold the Male_ and Neutral_ items, lady lists the Lady_ and Neutral_ ones; a lady item comes by its index in the lady list.
		Assert.Equal(new[] { "Diver", "Sailor", "Diver" }, new[] { CustomizationSelector.GetCostume(0, male).Name, CustomizationSelector.GetCostume(1, male).Name, CustomizationSelector.GetCostume(-2, male).Name });
		// Index 1 gives the very same costume object in both lists.
		Assert.Same(CustomizationSelector.GetCostume(1, male), CustomizationSelector.GetCostume(1, lady));
		Assert.Equal(new[] { "Lady_LadyPantLeg_Gown", "Lady_LadyLeg_Pale", "Lady_Hair_Long", "Lady_Mouth_Smile", "Lady_Nose_Small" }, new[] { CustomizationSelector.GetCostume(0, lady).PantLeg.name,
			CustomizationSelector.GetSkin(0, lady).Leg.name, CustomizationSelector.GetHair(0, lady).Sprite.name, CustomizationSelector.GetMouth(0, lady).Sprite.name, CustomizationSelector.GetNose(0, lady).Sprite.name });
		Assert.Equal("Tan", CustomizationSelector.GetSkin(0, male).Name);
		// Head index 3 gives Square again, as index 1 does.
		Assert.Equal(new[] { "Round", "Square", "Oval", "Square" }, new[] { 0, 1, 2, 3 }.Select(i => CustomizationSelector.GetHead(i, male).Name));
		Assert.Equal(new[] { "Short", "Bald" }, new[] { 0, 1 }.Select(i => CustomizationSelector.GetHair(i, male).Name));
		Assert.Equal("Flat", CustomizationSelector.GetMouth(1, lady).Name);
		Assert.Equal("Large", CustomizationSelector.GetNoseByName("Large", male).Name);
		Assert.Equal("muyskermHat", CustomizationSelector.GetHat(5, lady).Name);
		Assert.Equal("Beard", CustomizationSelector.GetFacialHairByName("Beard", male).Name);
		Hat hat = CustomizationSelector.GetHat(0, male);
		// The first male hat starts neither unlocked nor purchased.
		Assert.False(hat.Unlocked || hat.Purchased);
		// Marking the item purchased in PublicItemVariables shows at once in the hat found by
		// name.
		PublicItemVariables.SetPurchased(PublicItemVariables.Items.muyskermHat, true);
		Assert.True(CustomizationSelector.GetHatByName("muyskermHat", male).Purchased);

		NetworkManager manager = NetworkManager.singleton;
		Assert.True(NetworkServer.active);
		// Going back closes the curtains, returns to PlayMenu by about 1.2 s, destroys this
		// manager and stops the server.
		menu.BackButton();
		Assert.False(CurtainsOpen);
		Run(1.2f);
		Assert.Equal("PlayMenu", Scene);
		Assert.True(manager == null && !NetworkServer.active);
	}

	static CustomGameOptionsPanelBehavior Lobby()
	{
		// The lobby scene is loaded with no game hosted or joined, so the panel starts in its
		// non-host state.
		LoadScene("OnlineMenu");
		CustomGameOptionsPanelBehavior panel = GameObject.Find("CustomGameOptionsPanel").GetComponent<CustomGameOptionsPanelBehavior>();
		Run(0.1f);
		return panel;
	}

	[Fact]
	public void CustomGameOptionsAreTheHostsToChange()
	{
		CustomGameOptionsPanelBehavior panel = Lobby();
		Slider fuel = panel.interactableElements[0].GetComponent<Slider>();
		// Before hosting, every control is disabled.
		Assert.False(panel.toggle.interactable || panel.midgameToggle.interactable || panel.botPlayerToggle.interactable || fuel.interactable);
		Manager.StartLANHost();
		Run(0.1f);
		// Hosting enables the three toggles, but the fuel slider stays disabled until the custom
		// game toggle is on.
		Assert.True(panel.toggle.interactable && panel.midgameToggle.interactable && panel.botPlayerToggle.interactable);

		GameSessionOptions options = GameControllerBehavior.gameSessionOptions;
		panel.toggle.isOn = true;
		// The custom game flag is copied to the session options, the cheat checker and the lobby.
		Assert.True(options.customGame && CheatCheckerBehavior.cheatedOrCustomGame && TeldavikSteamLobbyAttempt.singleton.customGame && fuel.interactable);
		panel.midgameToggle.isOn = true;
		panel.botPlayerToggle.isOn = true;
		panel.safeDynamiteToggle.isOn = true;
		panel.startWithBackpacksToggle.isOn = true;
		Assert.True(options.allowMidGameJoining && GameSessionOptions.staticAllowMidgameJoining && options.playersReplaceBots && GameSessionOptions.staticPlayersReplaceBots);
		Assert.True(options.safeDynamite && options.startWithBackpack);
		// A slider value of 50 becomes a fuel modifier of 0.5 and the label "50%". The other three
		// sliders are copied as whole values.
		fuel.value = 50;
		panel.interactableElements[1].GetComponent<Slider>().value = 7;
		panel.interactableElements[2].GetComponent<Slider>().value = 15;
		panel.interactableElements[3].GetComponent<Slider>().value = 150;
		Assert.Equal((0.5f, 7, 15, 150), (options.fuelConsumptionModifier, options.startingTorpedoes, options.startingPlayerHealth, options.startingSubHealth));
		Assert.Equal("50%", fuel.GetComponentInChildren<Text>().text);

		panel.toggle.isOn = false;
		// Turning the custom game off clears both custom flags and disables the slider and the
		// options that depend on it.
		Assert.False(options.customGame || TeldavikSteamLobbyAttempt.singleton.customGame || fuel.interactable || panel.safeDynamiteToggle.interactable);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void LobbyCurtainsOpenOnceConnectedUnlessJoiningMidGame(bool midGameJoin)
	{
		Lobby();
		// The flag is set after loading but before the connection, which is when it decides
		// whether the curtains open.
		MidGameJoiningHandler.keepCurtainsClosed = midGameJoin;
		GameObject canvas = GameObject.Find("OnlineMenuCanvas");
		Run(0.1f);
		Assert.False(CurtainsOpen);
		Assert.True(canvas.activeSelf);
		Manager.StartLANHost();
		Run(0.1f);
		// Once the host starts, the online canvas hides, and the curtains open unless mid-game
		// joining keeps them closed.
		Assert.Equal(!midGameJoin, CurtainsOpen);
		Assert.False(canvas.activeSelf);
	}

	[Fact]
	public void AlwaysClosedCurtainsAndCredits()
	{
		// The objects are built by hand and started with Scenes.Activate, with no scene loaded.
		GameObject curtains = Scenes.Obj("CurtainsCanvas");
		Animator curtainsAnimator = curtains.AddComponent<Animator>();
		// The curtains start open so that the behaviour's closing can be seen.
		curtainsAnimator.SetBool("open", true);
		curtains.AddComponent<CurtainsCanvasAlwaysClosedBehavior>().curtainsAnimator = curtainsAnimator;
		GameObject credits = Scenes.Obj("CreditsCanvas");
		CreditsCanvasBehavior behavior = credits.AddComponent<CreditsCanvasBehavior>();
		behavior.creditsAnim = credits.AddComponent<Animator>();
		behavior.creditsMusic = credits.AddComponent<AudioSource>();
		AudioManagerBehavior audio = Scenes.Obj("AudioManager").AddComponent<AudioManagerBehavior>();
		audio.exteriorSFX = new List<AudioSource> { Scenes.Obj("Propeller", audio.gameObject).AddComponent<AudioSource>() };
		audio.interiorSFX = new List<AudioSource> { Scenes.Obj("Engine", audio.gameObject).AddComponent<AudioSource>() };
		audio.exteriorSFX[0].Play();
		audio.interiorSFX[0].Play();
		Scenes.Activate();
		Assert.False(curtainsAnimator.GetBool("open"));
		Assert.True(curtainsAnimator.GetCurrentAnimatorStateInfo(0).IsName("CurtainsClosed"));
		Run(0.02f);
		// The credits behaviour registers itself as GameControllerBehavior.credits within one
		// frame.
		Assert.Same(behavior, GameControllerBehavior.credits);

		GameControllerBehavior.credits.RunCreditsAnimation();
		Assert.True(behavior.creditsAnim.GetBool("ScrollUp"));
		GameControllerBehavior.credits.PlayCreditsMusic();
		Assert.True(behavior.creditsMusic.isPlaying);
		// Starting the credit music stops the submarine's exterior and interior sounds and sets
		// their volumes to 0.
		Assert.False(audio.exteriorSFX[0].isPlaying || audio.interiorSFX[0].isPlaying);
		Assert.Equal(0f, audio.exteriorSFX[0].volume + audio.interiorSFX[0].volume);

		GameControllerBehavior.credits.StopCreditsMusic();
		Run(1f);
		// Stopping the music fades it out. After 1 s the volume is between 0.3 and 0.4 and it is
		// still playing, and by 4 s it has stopped at near zero volume.
		Assert.InRange(behavior.creditsMusic.volume, 0.3f, 0.4f);
		Assert.True(behavior.creditsMusic.isPlaying);
		Run(3f);
		Assert.False(behavior.creditsMusic.isPlaying);
		Assert.True(behavior.creditsMusic.volume <= 0.02f);
	}

	[Fact]
	public void HudTextsShowTheGameState()
	{
		GameObject sub = Scenes.Obj("Submarine");
		SubStats stats = Scenes.Obj("SubStats").AddComponent<SubStats>();
		// A depth of 123.8 is expected to show as 123, so the shown depth is cut off, not rounded.
		stats.totalDepthTraveled = 123.8f;
		sub.AddComponent<MoveSubmarine>().subStats = stats.gameObject;
		Text depth = Scenes.Label("DepthStatText");
		depth.gameObject.AddComponent<DepthStatTextBehavior>();
		// The countdown label starts with old text that must be cleared while no countdown runs.
		Text countdown = Scenes.Label("CountdownText", null, "old");
		countdown.gameObject.AddComponent<CountdownTextBehavior>();
		TorpedoDispenserBehavior dispenser = Scenes.Obj("TorpedoDispenser").AddComponent<TorpedoDispenserBehavior>();
		dispenser.numTorpedoes = 4;
		// The label sits three levels below the dispenser and shows its torpedo count, updated
		// each frame.
		Text torpedoes = Scenes.Label("ControlText", Scenes.Obj("Screen", Scenes.Obj("Canvas", dispenser.gameObject)));
		torpedoes.gameObject.AddComponent<ControlText>();
		// Any three sprites will do; they only tell the normal, pressed and relic images apart.
		Sprite[] sprites = Resources.LoadAll<Sprite>("Hair");
		GameObject key = Scenes.Obj("InteractKey");
		Image keyImage = key.AddComponent<Image>();
		Text keyName = Scenes.Label("KeyName", key);
		ControlButtonDisplayBehavior display = key.AddComponent<ControlButtonDisplayBehavior>();
		// In the hardInput stub "Interact" is bound to E, so the key's name shows as "E".
		display.hardKeyString = "Interact";
		display.keySprite = sprites[0];
		display.keyPressedSprite = sprites[1];
		GameObject popup = Scenes.Obj("RelicInfoPopup");
		RelicInfoPopupController relic = popup.AddComponent<RelicInfoPopupController>();
		relic.relicImage = Scenes.Obj("RelicImage", popup).AddComponent<Image>();
		relic.relicName = Scenes.Label("RelicName", popup);
		relic.description = Scenes.Label("Description", popup);
		Scenes.Activate();
		Run(0.02f);

		Assert.Equal("TOTAL DEPTH of 123 Fathoms.", depth.text);
		Assert.Equal("", countdown.text);
		stats.canCountToExplode = true;
		// With 2.6 s left, the label shows 3 after a 0.02 s frame.
		stats.explodeCountdownTimer = 2.6f;
		Run(0.02f);
		Assert.Equal("Explosion in 3...", countdown.text);
		Assert.Equal("4", torpedoes.text);
		dispenser.numTorpedoes = 3;
		Run(0.02f);
		Assert.Equal("3", torpedoes.text);

		Assert.Equal("E", keyName.text);
		Assert.Same(sprites[0], keyImage.sprite);
		// The pressed sprite shows while the key is held, and the normal one returns after
		// release.
		Input.PressKey(KeyCode.E);
		Run(0.02f);
		Assert.Same(sprites[1], keyImage.sprite);
		Input.ReleaseKey(KeyCode.E);
		Run(0.02f);
		Assert.Same(sprites[0], keyImage.sprite);

		relic.SetInfo(sprites[2], "Encased Staff", "A staff sealed in stone.");
		Assert.Equal(("Encased Staff", "A staff sealed in stone."), (relic.relicName.text, relic.description.text));
		Assert.Same(sprites[2], relic.relicImage.sprite);
		// Closing hides the popup's own object.
		relic.CloseWindow();
		Assert.False(popup.activeSelf);
	}

	[Fact]
	public void LauncherQuitsAfterSixSeconds()
	{
		// Only a Windows or macOS player starts the game's program; here the launcher only waits.
		Scenes.Obj("Launcher").AddComponent<ZLauncherBehavior>();
		Scenes.Activate();
		// Together with the next 0.2 s, this brackets the quit between 5.9 s and 6.1 s.
		Run(5.9f);
		Assert.False(EngineLoop.quitRequested);
		Run(0.2f);
		Assert.True(EngineLoop.quitRequested);
	}
}
