// Unity's part: builds in code the objects each scene holds that the scripts find by name or are handed in the inspector, and wires the UI events as the scene files do.
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using NATTraversal;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
	/// <summary>
	/// Top-level objects built since the last Activate, kept inactive until it runs.
	/// </summary>
	static readonly List<GameObject> roots = new List<GameObject>();

	/// <summary>Builds the objects of the scene that just loaded (the sceneLoaded handler of the start).</summary>
	public static void Build(Scene scene, LoadSceneMode mode)
	{
		// Scenes not named here get nothing built.
		switch (scene.name)
		{
			case "MainMenu": MainMenu(); break;
			case "PlayMenu": PlayMenu(); break;
			case "CustomizationScene": Customization(); break;
			case "OnlineMenu": OnlineMenu(); break;
		}
	}

	// --- building blocks: objects are built inactive, then switched on, as a scene load wakes them ---
	public static GameObject Obj(string name, GameObject parent = null)
	{
		// Only parentless objects are switched off and queued; a child keeps its own active flag
		// and wakes with its root. SetParent with false keeps the child's local position rather
		// than its world one.
		GameObject g = new GameObject(name);
		if (parent != null) g.transform.SetParent(parent.transform, false);
		else { g.SetActive(false); roots.Add(g); }
		return g;
	}

	public static void Activate()
	{
		// The list is copied and cleared first, so objects created by Awake or OnEnable during
		// activation go into a fresh list and wait for the next Activate, leaving the array being
		// walked unchanged.
		GameObject[] woken = roots.ToArray();
		roots.Clear();
		foreach (GameObject g in woken) g.SetActive(true);
	}

	public static Text Label(string name, GameObject parent = null, string text = "")
	{
		Text t = Obj(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}

	public static Toggle Toggle(string name, GameObject parent, UnityAction<bool> changed)
	{
		Toggle t = Obj(name, parent).AddComponent<Toggle>();
		t.onValueChanged.AddListener(changed);
		return t;
	}

	public static Slider Slider(string name, GameObject parent, float min, float max, float value, UnityAction<float> changed)
	{
		Slider s = Obj(name, parent).AddComponent<Slider>();
		// Bounds and whole numbers are set before value, so the value is clamped and rounded to
		// them; HealthSlider, 1 to 20 starting at 10, keeps 10.
		s.minValue = min; s.maxValue = max; s.wholeNumbers = true; s.value = value;
		// The child label starts with the start value as text, such as "100" for the fuel slider.
		Label("ValueText", s.gameObject, value.ToString());
		// The listener is added after value is set, so setting the start value does not call it.
		s.onValueChanged.AddListener(changed);
		return s;
	}

	public static InputField Field(string name, GameObject parent, UnityAction<string> endEdit = null)
	{
		InputField f = Obj(name, parent).AddComponent<InputField>();
		// A child label serves as the empty placeholder text.
		f.placeholder = Label("Placeholder", f.gameObject);
		if (endEdit != null) f.onEndEdit.AddListener(endEdit);
		return f;
	}

	static AudioSource Sound(string name, GameObject parent) { return Obj(name, parent).AddComponent<AudioSource>(); }

	static GameObject Curtains()
	{
		GameObject c = Obj("Curtains");
		c.AddComponent<Animator>();
		return c;
	}

	// --- objects kept across scenes (in the MainMenu scene, DontDestroyOnLoad) ---
	public static GameObject PlayerPrefab()
	{
		GameObject p = EngineLoop.Prefab("Player");
		// A fresh prefab is built each time a network manager is created.
		p.tag = "Player";
		p.AddComponent<NetworkIdentity>();
		p.AddComponent<HealthController>();
		p.AddComponent<PlayerNetworking>().chatLinePrefab = ChatLinePrefab();
		p.AddComponent<PlayerIdentification>();
		return p;
	}

	public static GameObject ChatLinePrefab()
	{
		GameObject line = EngineLoop.Prefab("ChatLine");
		line.AddComponent<Text>();
		// Four colors for the chat line's color picker.
		line.AddComponent<ChatTextColorPicker>().chatColors = new List<Color> { Color.red, Color.green, Color.blue, Color.white };
		return line;
	}

	// The network manager object each menu scene holds; the one kept from an earlier scene stands and a game end replaces it.
	public static NetworkManagerBehavior NetworkManagerObject()
	{
		// Kept objects are built only while MasterRestarterBehavior.singleton is null.
		if (MasterRestarterBehavior.singleton == null) Kept();
		// An existing network manager is reused and nothing below is built; a fresh one is made
		// only when NetworkManager.singleton is null.
		if (UnityEngine.Networking.NetworkManager.singleton != null) return UnityEngine.Networking.NetworkManager.singleton.GetComponent<NetworkManagerBehavior>();
		GameObject g = Obj("NetworkManager");
		NetworkManagerBehavior manager = g.AddComponent<NetworkManagerBehavior>();
		g.AddComponent<NetworkDiscovery>();
		manager.myNATHelper = g.AddComponent<NATHelper>();
		// The alternate address source is local, at the port AlternateIPSource.Start gives back.
		manager.alternateIPSourceAddress = "127.0.0.1";
		manager.alternateIPSourcePort = AlternateIPSource.Start();
		// The web address sources: a closed port on 127.0.0.1 refuses them (as offline), so the alternate source answers.
		TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
		// Port 0 lets the system pick a free port; stopping the listener right after leaves
		// nothing listening on that port.
		closed.Start();
		manager.webIPv4SourceAddress = manager.webIPv6SourceAddress = "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port + "/";
		closed.Stop();
		g.AddComponent<MidGameJoiningHandler>();
		g.AddComponent<TeldavikSteamLobbyAttempt>();
		manager.playerPrefab = PlayerPrefab();
		return manager;
	}

	static void Kept()
	{
		GameObject steam = Obj("SteamManager");
		steam.AddComponent<SteamManager>();
		// Marked to survive scene loads while still inactive; the Activate at the end of the scene
		// build wakes it.
		Object.DontDestroyOnLoad(steam);
		Obj("MasterRestarter").AddComponent<MasterRestarterBehavior>();
		GameObject techLog = Obj("TechLogCanvas");
		Label("TechLogText", techLog);
		techLog.AddComponent<TechLogCanvasBehavior>();
		Object.DontDestroyOnLoad(techLog);
	}

	// --- scenes ---
	public static MainMenuManagerBehavior MainMenu()
	{
		// Every menu scene starts with the network manager, so the kept objects and manager exist
		// before the scene's own scripts are built.
		NetworkManagerObject();
		GameObject m = Obj("MainMenuManager");
		MainMenuManagerBehavior menu = m.AddComponent<MainMenuManagerBehavior>();
		menu.curtainSound = Sound("CurtainSound", m);
		Curtains();
		Obj("ExitPrompt");
		GameObject options = Obj("OptionsWindow");
		// Each toggle is wired to the menu method a scene file would hook to it.
		menu.tipsToggle = Toggle("TipsToggle", options, menu.ToggleTips);
		menu.censorSwearingToggle = Toggle("CensorSwearingToggle", options, menu.ToggleCensorSwearing);
		GameObject video = Obj("VideoOptionsWindow");
		menu.fullScreenToggle = Toggle("FullScreenToggle", video, menu.FullScreenToggle);
		menu.screenToggle = Toggle("ScreenToggle", video, menu.FullScreenToggle);
		GameObject audio = Obj("AudioOptionsWindow");
		Toggle("VoiceToggle", audio, menu.ToggleVoice);
		Toggle("TextToggle", audio, menu.ToggleText);
		GameObject tech = Obj("TechnicalOptionsWindow");
		menu.disableUPNPToggle = Toggle("DisableUPNPToggle", tech, menu.ToggleAutomaticPortForwarding);
		menu.enableLegacyUIToggle = Toggle("LegacyUIToggle", tech, menu.ToggleLegacyUI);
		Obj("ControlOptionsWindow");
		Field("AccessCodeField", Obj("ExtrasWindow"));
		Obj("CreditsWindow");
		GameObject board = Obj("LeaderBoardWindow");
		LeaderboardWindowBehavior leaderboard = board.AddComponent<LeaderboardWindowBehavior>();
		leaderboard.leaderboardURL = "https://leaderboard.invalid/entries";
		leaderboard.entriesText = Label("Entries", board);
		GameObject help = Obj("HelpWindow");
		// The help pages are children, so they wake with HelpWindow.
		menu.helpPage1 = Obj("HelpPage1", help); menu.helpPage2 = Obj("HelpPage2", help);
		menu.helpPage3 = Obj("HelpPage3", help); menu.helpPage4 = Obj("HelpPage4", help);
		menu.helpPage5 = Obj("HelpPage5", help); menu.helpPage6 = Obj("HelpPage6", help);
		menu.helpPage7 = Obj("HelpPage7", help); menu.helpPage8 = Obj("HelpPage8", help);
		Obj("GamepadControlWindow");
		Obj("ControlsWindow");
		GameObject jerry = Obj("JumpScare", m);
		jerry.AddComponent<AudioSource>();
		// Switched off by hand, since Activate only wakes roots: the jump scare stays hidden after
		// the scene wakes.
		jerry.SetActive(false);
		menu.jumpScareJerry = jerry;
		Label("DeepestDepthText").gameObject.AddComponent<DeepestDepthTextBehavior>();
		// Activate comes last so every field above is assigned before any script's Awake runs.
		Activate();
		return menu;
	}

	public static PlayMenuManagerBehavior PlayMenu()
	{
		NetworkManagerObject();
		GameObject m = Obj("PlayMenuManager");
		PlayMenuManagerBehavior menu = m.AddComponent<PlayMenuManagerBehavior>();
		menu.curtainSound = Sound("CurtainSound", m);
		Curtains();
		Obj("Join-OpenPanel");
		GameObject host = Obj("Host-OpenPanel");
		// The typed text is dropped; the menu's check methods take no argument.
		Field("HostLanLobbyNameField", host, s => menu.EnterCheckHostLAN());
		Field("HostLobbyNameField", host, s => menu.EnterCheckHostOnline());
		Obj("HostONLINEButton", host);
		GameObject password = Obj("HostONLINEPasswordButton");
		Field("HostLobbyPasswordField", password, s => menu.EnterCheckPassword());
		Toggle("PasswordCheckbox", password, menu.SetUsePassword);
		GameObject pick = Obj("PickNetworkInterface");
		// The chosen index goes straight to the menu.
		Obj("InterfaceDropdown", pick).AddComponent<Dropdown>().onValueChanged.AddListener(menu.PickedNetworkInterface);
		Activate();
		return menu;
	}

	public static CustomizationMenuBehavior Customization()
	{
		NetworkManagerObject();
		GameObject m = Obj("CustomizationMenu");
		CustomizationMenuBehavior menu = m.AddComponent<CustomizationMenuBehavior>();
		menu.curtainSound = Sound("CurtainSound", m);
		Curtains();
		Obj("CustomizationSelector").AddComponent<CustomizationSelector>();
		GameObject marker = Obj("PlayerSpawnPoint");
		// The position is set before Activate, so it is in place when the spawn script starts.
		marker.transform.position = new Vector3(2f, -1f, 0f);
		marker.AddComponent<CustomizationSpawnPlayerBehavior>().playerPrefab = EngineLoop.Prefab("PreviewPlayer");
		Activate();
		return menu;
	}

	public static CustomGameOptionsPanelBehavior OnlineMenu()
	{
		NetworkManagerObject();
		// This scene's curtains carry a CurtainBehavior, unlike the ones the Curtains helper
		// builds.
		Obj("Curtains").AddComponent<Animator>().gameObject.AddComponent<CurtainBehavior>();
		Obj("OnlineMenuCanvas");
		// GameSessionOptions sits beside a NetworkIdentity, which a NetworkBehaviour needs in
		// order to sync.
		Obj("GameSessionOptions").AddComponent<NetworkIdentity>().gameObject.AddComponent<GameSessionOptions>();
		GameObject p = Obj("CustomGameOptionsPanel");
		CustomGameOptionsPanelBehavior panel = p.AddComponent<CustomGameOptionsPanelBehavior>();
		panel.toggle = Toggle("CustomGameToggle", p, panel.Toggled);
		panel.midgameToggle = Toggle("MidgameToggle", p, panel.MidgameJoinToggle);
		panel.botPlayerToggle = Toggle("BotPlayerToggle", p, panel.PlayerReplaceBotToggle);
		panel.safeDynamiteToggle = Toggle("SafeDynamiteToggle", p, panel.ToggleSafeDynamite);
		panel.startWithBackpacksToggle = Toggle("BackpackToggle", p, panel.ToggleStartWithBackpacks);
		// The four sliders and two toggles; the slider listeners ignore the new value and call
		// panel methods without arguments. AmmoSlider, for example, runs 0 to 20 from 5.
		panel.interactableElements = new List<GameObject> {
			Slider("FuelSlider", p, 0, 100, 100, v => panel.FuelSlider()).gameObject,
			Slider("AmmoSlider", p, 0, 20, 5, v => panel.AmmoSlider()).gameObject,
			Slider("HealthSlider", p, 1, 20, 10, v => panel.HealthSlider()).gameObject,
			Slider("HullSlider", p, 1, 200, 100, v => panel.HullSlider()).gameObject,
			panel.safeDynamiteToggle.gameObject, panel.startWithBackpacksToggle.gameObject };
		Activate();
		return panel;
	}
}
