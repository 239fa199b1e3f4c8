/*
 * Drives the game's network manager through menu scenes, LAN and Steam joins, public-address
 * lookup, game flow, game end, and player and transform syncing, asserting on its static flags,
 * events, the active scene and the tech log text. The helpers set up the other side of each
 * exchange: a listening host for a LAN game, objects carrying a NetworkIdentity, remote players
 * added on the server, a loopback TCP server that answers with a fixed string, and a drowning rig
 * nested under the player prefab. Most tests load a scene and then advance frames with Run before
 * asserting, so each check sees the state after those frames. SettleAddresses waits out the
 * start's address lookups wherever the tech log or connection state matters. Reflection reaches
 * command and RPC methods and a private field directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Steamworks;

/// <summary>
/// Each test reaches the manager through the singleton. After a scene change that replaces the
/// manager, the properties below resolve to the new instance, and
/// JoinWithNoHostTimesOutAfterTwentySeconds compares against a saved reference to tell the two
/// apart.
/// </summary>
public class NetworkSessionTests : GameTest
{
	/// <summary>
	/// Looked up again on every read rather than cached, since game end destroys the manager
	/// (GameEndRunsOnceInOrderAndRestartsIntoTheNamedScene asserts manager == null afterwards).
	/// </summary>
	static NetworkManagerBehavior Manager { get { return NetworkManager.singleton.GetComponent<NetworkManagerBehavior>(); } }
	/// <summary>
	/// GameObject.Find returns null when no TechLogText object is loaded, so reading this outside a
	/// scene that has the log throws a NullReferenceException.
	/// </summary>
	static string TechLog { get { return GameObject.Find("TechLogText").GetComponent<Text>().text; } }
	static string Scene { get { return SceneManager.GetActiveScene().name; } }

	// The start's fetch of the public address over, so nothing overwrites the tech log behind a test.
	static void SettleAddresses()
	{
		// Stops waiting once the primary IPv4 lookup has either failed or is no longer in
		// progress; the 20 passed to RunUntil bounds the wait.
		RunUntil(() => NetworkManagerBehavior.firstIPCheckerFailed || !NetworkManagerBehavior.gettingPrimaryIPv4, 20);
		Stopwatch watch = Stopwatch.StartNew();
		while (NetworkManagerBehavior.gettingSecondaryIP && watch.Elapsed.TotalSeconds < 20) Thread.Sleep(5);
		// A last tenth of a second of frames lets whatever the lookups finished write to the tech
		// log before a test reads it.
		Run(0.1f);
	}

	// A remote game's host on the LAN: listening on its address, port 7777.
	static NetworkServerSimple RemoteHost(string ip)
	{
		NetworkServerSimple host = new NetworkServerSimple();
		// Port 7777 is the port LanHostBroadcastsItsLobby expects a LAN host to use, so a client's
		// LAN join to this address reaches this listener.
		host.Listen(ip, 7777);
		return host;
	}

	/// <summary>
	/// Adds the NetworkIdentity and every given component while the object is inactive, then
	/// activates it. Unity defers Awake and OnEnable until activation, so they run only once all
	/// the components, the identity included, are present.
	/// </summary>
	static GameObject Networked(string name, params Type[] components)
	{
		GameObject g = new GameObject(name);
		g.SetActive(false);
		g.AddComponent<NetworkIdentity>();
		foreach (Type t in components) g.AddComponent(t);
		g.SetActive(true);
		return g;
	}

	// The host adds a player for a remote connection, as UNET does when a client asks.
	static GameObject AddRemotePlayer(Action<PlayerIdentification> state = null)
	{
		// Copied from the manager's player prefab, so a rig added to the prefab beforehand (see
		// RigDrowning) is carried into this copy.
		GameObject p = Object.Instantiate(Manager.playerPrefab);
		// The callback runs before the server adds the player, so any field values it sets are
		// already in place when the player is spawned.
		if (state != null) state(p.GetComponent<PlayerIdentification>());
		// A new NetworkConnection that no client opened is passed as the owner, with player
		// controller id 0.
		NetworkServer.AddPlayerForConnection(new NetworkConnection(), p, 0);
		return p;
	}

	/// <summary>
	/// Returns the port of a loopback TCP server that writes the answer, ASCII-encoded, to each
	/// client that connects and then closes that connection.
	/// </summary>
	static int Listener(string answer)
	{
		// Port 0 lets the operating system pick a free port; reading LocalEndpoint after Start
		// gives the port it chose.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		// The accept loop keeps running on a background task after this method returns. Disposing
		// each client at the end of the using block closes its connection, so a reader waiting for
		// end of stream sees the answer complete.
		Task.Run(async () => {
			while (true)
				using (TcpClient c = await listener.AcceptTcpClientAsync())
				{
					byte[] b = Encoding.ASCII.GetBytes(answer);
					await c.GetStream().WriteAsync(b, 0, b.Length);
				}
		});
		return ((IPEndPoint)listener.LocalEndpoint).Port;
	}

	// The drowning script sits five levels under the player, its eleven affliction faces rigged (shown).
	static void RigDrowning(GameObject prefab)
	{
		Transform t = prefab.transform;
		// Each pass nests a new level under the previous one, so t ends at Level4, which sits
		// under Level3 and so on up to Level0 under the prefab root.
		for (int i = 0; i < 5; i++) { GameObject level = new GameObject("Level" + i); level.transform.SetParent(t, false); t = level.transform; }
		DrownBehavior drown = t.gameObject.AddComponent<DrownBehavior>();
		drown.pointCheckerPrefab = EngineLoop.Prefab("PointChecker");
		// Face0 to Face10 are created as children of that deepest level, in the order that the
		// afflictions array pairs with them by index.
		drown.afflictionFaces = Enumerable.Range(0, 11).Select(i => { GameObject f = new GameObject("Face" + i); f.transform.SetParent(t, false); return f; }).ToArray();
		// The identification component holds the script directly, so nothing has to search the
		// five levels to find it.
		prefab.GetComponent<PlayerIdentification>().drownBehavior = drown;
	}

	/// <summary>
	/// Field names on PlayerIdentification, set by reflection in
	/// OtherPlayersShowTheirAfflictionFaces. Index i goes with face i, so hypothermia is index 1,
	/// the face that test checks after CmdSetHypothermia.
	/// </summary>
	static readonly string[] afflictions = { "seaSick", "hypothermia", "cursed", "barnacleInfected", "bloodSick", "oilSick", "jellySick", "ancientSick", "heatSick", "madness", "timeSick" };

	// Joined as a client to a remote game's host on the LAN.
	static NetworkServerSimple JoinRemoteHost()
	{
		LoadScene("PlayMenu");
		Run(0.1f);
		NetworkServerSimple host = RemoteHost("192.168.1.20");
		// Set before StartClientFromLANLobby, because the LAN join reads the host address from
		// this static. LanJoinConnectsToTheBroadcastHost shows the join resets it to null
		// afterwards.
		NetworkManagerBehavior.hostPrivateIP = "192.168.1.20";
		Manager.StartClientFromLANLobby();
		return host;
	}

	/// <summary>
	/// Calls a public or non-public instance method by name on the local object, so a command or
	/// RPC body runs in place without going over the network. Exceptions thrown inside the method
	/// come back wrapped in a TargetInvocationException, and GetMethod throws if the name has more
	/// than one overload.
	/// </summary>
	static object Deliver(Component c, string method, params object[] args)
	{
		return c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(c, args);
	}

	// The host follows the scene, and the game ends on each menu change: Play, the play menu's Customization and Back buttons, and Customization's Back.
	[Fact]
	public void HostFollowsTheMenuScenes()
	{
		LoadScene("MainMenu");
		Run(0.2f);
		// The expected states alternate: the main menu and customization run a host with a local
		// player, while the play menu runs none.
		Assert.True(NetworkServer.active);
		Object.FindObjectOfType<MainMenuManagerBehavior>().PlayButton();
		Run(1.5f);
		Assert.Equal("PlayMenu", Scene);
		Assert.False(NetworkServer.active);
		Object.FindObjectOfType<PlayMenuManagerBehavior>().CustomizationButton();
		Run(1.5f);
		Assert.Equal("CustomizationScene", Scene);
		Assert.True(NetworkServer.active);
		Assert.True(NetworkManagerBehavior.myLocalPlayer.GetComponent<NetworkIdentity>().isLocalPlayer);
		Object.FindObjectOfType<CustomizationMenuBehavior>().BackButton();
		Run(1.5f);
		Assert.Equal("PlayMenu", Scene);
		Assert.False(NetworkServer.active);
		// Leaving customization for the play menu also clears the local player reference, not just
		// the server.
		Assert.Null(NetworkManagerBehavior.myLocalPlayer);
		Object.FindObjectOfType<PlayMenuManagerBehavior>().BackButton();
		Run(1.5f);
		Assert.Equal("MainMenu", Scene);
		Assert.True(NetworkServer.active);
		Assert.NotNull(NetworkManagerBehavior.myPlayerNetworking);
	}

	[Fact]
	public void EnteringThePlayMenuStopsARunningHost()
	{
		LoadScene("MainMenu");
		Run(0.2f);
		// Loads the scene directly instead of through the Play button, showing that the host stops
		// because the scene was entered, not because of the button handler.
		SceneManager.LoadScene("PlayMenu");
		Run(0.1f);
		Assert.False(NetworkServer.active);
	}

	// Private addresses
	[Fact]
	public void PrivateAddressesListTheUpInterfaces()
	{
		LoadScene("PlayMenu");
		Run(0.2f);
		// Rebuilds the expected list from the operating system: interfaces that are up and have an
		// IPv4 address or a non-link-local IPv6 one. Since && binds tighter than ||, the
		// link-local filter applies only to IPv6 addresses.
		var up = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up && n.GetIPProperties().UnicastAddresses
			.Any(a => a.Address.AddressFamily == AddressFamily.InterNetwork || a.Address.AddressFamily == AddressFamily.InterNetworkV6 && !a.Address.IsIPv6LinkLocal)).ToList();
		List<NetworkManagerBehavior.IPNamePair> listed = NetworkManagerBehavior.allPrivateIPs;
		// Compared as name plus interface type, in sequence, so the manager's list must keep the
		// operating system's interface order.
		Assert.Equal(up.Select(n => n.Name + n.NetworkInterfaceType), listed.Select(p => p.name + p.interfaceType));
		// privateIP must be the address of the last listed interface that has one; entries whose
		// ip is null are skipped.
		Assert.Equal(listed.Last(p => p.ip != null).ip, NetworkManagerBehavior.privateIP);
		IPAddress any;
		// IPAddress.TryParse accepts both IPv4 and IPv6 text, so beyond the literal "Nil" this
		// only checks that the value is some parseable address.
		Assert.True(NetworkManagerBehavior.privateIPv6 == "Nil" || IPAddress.TryParse(NetworkManagerBehavior.privateIPv6, out any));
	}

	// Public address: the web source answers (a local listener), else it refuses (a closed local port, as the start sets it) and the alternate source (a local listener) answers.
	[Theory]
	[InlineData("web", "198.51.100.7", true, null)]
	[InlineData("own address", "127.0.0.1", true, "Alternate public IP source succeeded!")]
	[InlineData("garbage\n", "", false, "Alternate public IP source failed to return IP")]
	public void PublicAddressComesFromTheWebElseTheAlternateSource(string answer, string publicIP, bool ready, string log)
	{
		LoadScene("PlayMenu");
		// Only the "web" row points the primary source at a local server answering the address
		// plus a newline. The other rows leave the primary source as the start sets it.
		if (answer == "web") Manager.webIPv4SourceAddress = WebSource(publicIP + "\n");
		else if (answer != "own address") Manager.alternateIPSourcePort = Listener(answer);
		SettleAddresses();
		// log is null only in the web row, so falling back to the alternate source goes with both
		// checker flags set. For example, the "garbage\n" row expects both flags true, an empty
		// publicIP, onlineReady false, and the failure message in the log.
		Assert.Equal(log != null, NetworkManagerBehavior.firstIPCheckerFailed);
		Assert.Equal(log != null, NetworkManagerBehavior.secondIPCheckerFailed);
		Assert.Equal(publicIP, NetworkManagerBehavior.publicIP);
		// The NAT helper GUID and the matchmaker check are expected in every row, including the
		// one whose lookup fails.
		Assert.NotEqual(0UL, NetworkManagerBehavior.natHelperGUID);
		Assert.True(NetworkManagerBehavior.checkedMatchmakerStability);
		Assert.Equal(ready, Manager.onlineReady);
		// Only the alternate-source rows check the log, and they compare its whole text, so the
		// message must be the only thing left in it.
		if (log != null) Assert.Equal(log, TechLog);
	}

	/// <summary>
	/// onlineReady needs internet, a stable matchmaker, a public IPv4 or IPv6 address, no primary
	/// IPv4 lookup still running, and Steam initialized. Row two shows that an IPv6 address alone
	/// is enough when IPv4 is empty, while row three fails the same setup only because the IPv4
	/// lookup is still running.
	/// </summary>
	[Theory]
	[InlineData(true, true, "1.2.3.4", null, false, true, true)]
	[InlineData(true, true, "", "2001:db8::1", false, true, true)]
	[InlineData(true, true, "", "2001:db8::1", true, true, false)]
	[InlineData(false, true, "1.2.3.4", null, false, true, false)]
	[InlineData(true, false, "1.2.3.4", null, false, true, false)]
	[InlineData(true, true, "1.2.3.4", null, false, false, false)]
	public void OnlineReadyNeedsEveryCheck(bool internet, bool matchmaker, string ipv4, string ipv6, bool gettingIPv4, bool steam, bool ready)
	{
		// A manager on its own new object, with onlineReady read straight after the statics are
		// set and no frames run.
		NetworkManagerBehavior manager = new GameObject("NetworkManager").AddComponent<NetworkManagerBehavior>();
		manager.hasInternetConnection = internet;
		NetworkManagerBehavior.checkedMatchmakerStability = matchmaker;
		NetworkManagerBehavior.publicIP = ipv4;
		NetworkManagerBehavior.publicIPv6 = ipv6;
		NetworkManagerBehavior.gettingPrimaryIPv4 = gettingIPv4;
		SteamManager.Initialized = steam;
		Assert.Equal(ready, manager.onlineReady);
	}

	// LAN host
	[Fact]
	public void LanHostBroadcastsItsLobby()
	{
		LoadScene("PlayMenu");
		Run(0.2f);
		NetworkManagerBehavior.LANLobbyName = "Deep";
		Manager.StartLANHost();
		Run(0.1f);
		Assert.True(NetworkServer.active);
		// The LAN host binds its private address on port 7777.
		Assert.Equal(7777, Manager.networkPort);
		Assert.Equal(NetworkManagerBehavior.privateIP, Manager.serverBindAddress);
		Assert.NotNull(NetworkManagerBehavior.myPlayerNetworking);
		NetworkDiscovery listener = new GameObject("Listener").AddComponent<NetworkDiscovery>();
		listener.StartAsClient();
		// broadcastsReceived is keyed by sender, so Single throws if more than one source was
		// heard. The data is decoded as UTF-16 (Encoding.Unicode).
		Func<string> heard = () => Encoding.Unicode.GetString(listener.broadcastsReceived.Values.Single().broadcastData);
		// Broadcast fields are separated by pipes: private IPv4, private IPv6, lobby name, a
		// count, the scene name, and a last field that reads unselected here, each followed by a
		// pipe.
		string ips = NetworkManagerBehavior.privateIP + "|" + NetworkManagerBehavior.privateIPv6 + "|";
		Run(0.3f);
		Assert.Equal(ips + "Deep|1|PlayMenu|unselected|", heard());
		// Adding two crew objects changes the count field from 1 to 2, and the test expects the
		// broadcast to carry the new value within 0.6 seconds of frames.
		Networked("Bot", typeof(CrewMember));
		Networked("Bot", typeof(CrewMember));
		Run(0.6f);
		Assert.Equal(ips + "Deep|2|PlayMenu|unselected|", heard());
		// Five extra clients are started in turn. The expected result, four connected and the
		// fifth not, means the host accepts no more than four of them.
		bool[] joined = Enumerable.Range(0, 5).Select(i => {
			GameObject g = new GameObject("RemoteClient");
			g.SetActive(false);
			NetworkManager remote = g.AddComponent<NetworkManager>();
			remote.networkAddress = NetworkManagerBehavior.privateIP;
			return remote.StartClient().isConnected;
		}).ToArray();
		Assert.Equal(new[] { true, true, true, true, false }, joined);
	}

	[Theory]
	[InlineData(true, true)]
	[InlineData(false, false)]
	public void LanBroadcastStopsOnceAGameForbiddingLateJoinsStarts(bool allowMidGame, bool heardAfterStart)
	{
		LoadScene("PlayMenu");
		Run(0.2f);
		NetworkManagerBehavior.LANLobbyName = "Deep";
		Manager.StartLANHost();
		// With hostHitStart set, the row that forbids mid-game joining expects broadcasting to
		// stop; the row that allows it expects it to continue.
		Networked("GameSessionOptions", typeof(GameSessionOptions)).GetComponent<GameSessionOptions>().allowMidGameJoining = allowMidGame;
		Networked("SubLoader", typeof(SubmarineInteriorLoaderBehavior)).GetComponent<SubmarineInteriorLoaderBehavior>().hostHitStart = true;
		NetworkDiscovery listener = new GameObject("Listener").AddComponent<NetworkDiscovery>();
		listener.StartAsClient();
		Run(0.2f);
		// Clears whatever was heard before the start took effect, so the next second counts only
		// broadcasts sent after it.
		listener.broadcastsReceived.Clear();
		Run(1f);
		Assert.Equal(heardAfterStart, listener.broadcastsReceived.Count > 0);
		NetworkDiscovery mine = Manager.GetComponent<NetworkDiscovery>();
		// In both rows, ending the game stops the manager's own discovery component.
		Manager.CallFireOnGameEnd();
		Assert.False(mine.running);
	}

	// Joining: the lobby hands the broadcast host's address to the manager, which joins it.
	[Fact]
	public void LanJoinConnectsToTheBroadcastHost()
	{
		LoadScene("PlayMenu");
		SettleAddresses();
		NetworkServerSimple host = RemoteHost("192.168.1.20");
		Object.FindObjectOfType<PlayMenuManagerBehavior>().JoinLAN();
		Run(1.2f);
		Assert.Equal("OnlineMenu", Scene);
		NetworkDiscovery remote = new GameObject("RemoteLobby").AddComponent<NetworkDiscovery>();
		// A second discovery server broadcasts a lobby in the same pipe format as the host's, with
		// its IPv6 field set to Nil.
		remote.broadcastData = "192.168.1.20|Nil|Deep|1|OnlineMenu|unselected|";
		remote.StartAsServer();
		Run(0.1f);
		// The manager's own discovery, listening in the online menu, must have heard exactly this
		// one broadcast. Its first two fields become the host addresses the join reads.
		string[] heard = Encoding.Unicode.GetString(Manager.GetComponent<NetworkDiscovery>().broadcastsReceived.Values.Single().broadcastData).Split('|');
		NetworkManagerBehavior.hostPrivateIP = heard[0];
		NetworkManagerBehavior.hostPrivateIPv6 = heard[1];
		Manager.StartClientFromLANLobby();
		Run(0.1f);
		Assert.True(Manager.IsClientConnected());
		Assert.True(NetworkManagerBehavior.myLocalPlayer.GetComponent<NetworkIdentity>().isLocalPlayer);
		Assert.False(NetworkManagerBehavior.myPlayerNetworking.isServer);
		// The join consumes hostPrivateIP, so a later join needs it set again.
		Assert.Null(NetworkManagerBehavior.hostPrivateIP);
		// Runs past the 20-second connect timeout checked in
		// JoinWithNoHostTimesOutAfterTwentySeconds; a client that has connected must not trip it
		// and stays in the online menu.
		Run(21f, 0.1f);
		Assert.Equal("OnlineMenu", Scene);
		string shownAtEnd = null;
		// The handler captures the log text at the moment OnGameEndEarly fires, which is the
		// message shown for the disconnect.
		NetworkManagerBehavior.OnGameEndEarly += () => shownAtEnd = TechLog;
		host.DisconnectAllConnections();
		Run(0.3f);
		Assert.Equal("Disconnected.", shownAtEnd);
		Assert.Equal("PlayMenu", Scene);
	}

	[Fact]
	public void JoinWithNoHostTimesOutAfterTwentySeconds()
	{
		LoadScene("PlayMenu");
		SettleAddresses();
		// No listener is set up for this address in the test, so the join is expected never to
		// connect.
		NetworkManagerBehavior.hostPrivateIP = "192.168.1.99";
		// Keeps the manager from before the join; after the failed join the singleton is a
		// different instance, as the last assert shows.
		NetworkManagerBehavior manager = Manager;
		string shownAtEnd = null;
		NetworkManagerBehavior.OnGameEndEarly += () => shownAtEnd = TechLog;
		manager.StartClientFromLANLobby();
		// At 19.8 seconds nothing has ended yet; 0.5 seconds later the end has fired with "Failed
		// to connect." in the log, so the timeout falls between those two points.
		Run(19.8f, 0.1f);
		Assert.Null(shownAtEnd);
		Run(0.5f, 0.1f);
		Assert.Equal("Failed to connect.", shownAtEnd);
		Assert.Equal("PlayMenu", Scene);
		Assert.NotSame(manager, Manager);
	}

	// The Steam lobby's host lists its match (named with its address and GUID) with the matchmaker.
	[Theory]
	[InlineData(4242UL, true)]
	[InlineData(99UL, false)]
	public void SteamJoinTakesTheMatchCarryingTheHostsGuid(ulong lobbyHostGUID, bool byMatch)
	{
		LoadScene("PlayMenu");
		Run(0.2f);
		NetworkManagerBehavior mine = Manager;
		GameObject g = new GameObject("RemoteHost");
		// The object stays inactive until its fields are set. With dontDestroyOnLoad false, UNET's
		// singleton setup takes this manager as the singleton rather than destroying it as a
		// duplicate, so the next lines put the game's manager back.
		g.SetActive(false);
		NATTraversal.NetworkManager remote = g.AddComponent<NATTraversal.NetworkManager>();
		remote.dontDestroyOnLoad = false;
		g.AddComponent<NATTraversal.NATHelper>().guid = 4242;
		g.SetActive(true);
		NetworkManager.singleton = mine;
		Run(0.05f);
		remote.externalIP = "198.51.100.7";
		remote.StartHostAll("10.1.1.5", 4, true, string.Empty, 0, 0, 7777);
		// In one row the GUID is 4242, matching the remote host's NAT helper, so the client should
		// find and use its match with the relay on. In the other row, 99 matches nothing, so the
		// client connects with no match info and the relay off.
		NetworkManagerBehavior.hostGUID = lobbyHostGUID;
		NetworkManagerBehavior.hostPublicIP = "198.51.100.7";
		NetworkManagerBehavior.hostPublicIPv6 = "Nil";
		NetworkManagerBehavior.hostPrivateIP = "10.1.1.5";
		mine.StartClientFromSteamLobby(true);
		Run(0.1f);
		Assert.True(mine.IsClientConnected());
		Assert.Equal(byMatch, NetworkManagerBehavior.clientMatchInfo != null);
		Assert.Equal(byMatch, mine.connectRelay);
		// The join clears hostGUID in both rows.
		Assert.Equal(0UL, NetworkManagerBehavior.hostGUID);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void MidGameJoinWaitsForTheHostsReady(bool steam)
	{
		LoadScene("PlayMenu");
		Run(0.2f);
		RemoteHost("192.168.1.20");
		// Both host addresses point at the listener, and matchmaking is off, so either join path
		// has a reachable host.
		NetworkManagerBehavior.hostPrivateIP = NetworkManagerBehavior.hostPublicIP = "192.168.1.20";
		Manager.useUnityMatchmaking = false;
		// While joiningMidgame is set the client holds back: it is still unconnected after a full
		// second, and connects within 0.1 seconds of readyToJoin being set.
		MidGameJoiningHandler.singleton.joiningMidgame = true;
		if (steam) Manager.StartClientFromSteamLobby(true); else Manager.StartClientFromLANLobby();
		Run(1f);
		Assert.False(Manager.IsClientConnected());
		MidGameJoiningHandler.readyToJoin = true;
		Run(0.1f);
		Assert.True(Manager.IsClientConnected());
	}

	// Game flow
	[Fact]
	public void HostLeadsThePlayersIntoTheGame()
	{
		LoadScene("MainMenu");
		Run(0.2f);
		var fired = new List<string>();
		// Records gameStarted at the moment the ready event fires, so the expected "ready True"
		// shows the flag was already set by then.
		NetworkManagerBehavior.OnAllPlayersLoadoutReady += () => fired.Add("ready " + NetworkManagerBehavior.gameStarted);
		NetworkManagerBehavior.OnStartGame += () => fired.Add("start");
		NetworkManagerBehavior.OnStartLoadout += () => fired.Add("loadout");
		NetworkManagerBehavior.OnAllPlayersLoadedCave += () => fired.Add("cave");
		// The lobby component is added to the manager's object; its singleton later reports the
		// scene the host moved to.
		NetworkManager.singleton.gameObject.AddComponent<TeldavikSteamLobbyAttempt>();
		Networked("SubLoader", typeof(SubmarineInteriorLoaderBehavior));
		GameControllerBehavior.subInteriorRoot = new GameObject("SubInterior");
		NetworkManagerBehavior.readyToCreateSubInterior = true;
		NetworkManagerBehavior manager = Manager;
		// The coroutine is started with the sub interior ready, but the scene stays MainMenu until
		// the local player is listed as having loaded that interior.
		manager.StartSpawnSubInteriorCoroutine();
		Run(0.5f);
		Assert.Equal("MainMenu", Scene);
		manager.playersLoadedSubInterior.Add(NetworkManagerBehavior.myLocalPlayer);
		Run(0.1f);
		Assert.Equal("StableMainScene", Scene);
		Assert.Equal("StableMainScene", TeldavikSteamLobbyAttempt.singleton.currentScene);
		Run(1f);
		Assert.True(NetworkManagerBehavior.loadedMainGameScene);
		// Loading the main game scene alone fires none of the four recorded events.
		Assert.Empty(fired);
		manager.playersLoadoutReady.Add(NetworkManagerBehavior.myLocalPlayer);
		Run(0.5f);
		// ready fires once every player, here only the local one, is loadout-ready.
		Assert.Equal(new[] { "ready True" }, fired);
		manager.StartGame();
		manager.FireOnStartLoadout();
		manager.StartCheckAllPlayersLoadedCave();
		Run(0.5f);
		// The cave event needs the local player's loaded-cave command; start and loadout have
		// already fired from the calls above.
		NetworkManagerBehavior.myPlayerNetworking.CallCmdLoadedCave(NetworkManagerBehavior.myLocalPlayer);
		Run(0.5f);
		Assert.Equal(new[] { "ready True", "start", "loadout", "cave" }, fired);
	}

	[Fact]
	public void LeavingTheCaveBringsTheBotsToTheHatch()
	{
		LoadScene("MainMenu");
		Run(0.2f);
		int left = 0;
		NetworkManagerBehavior.LeaveCave += () => left++;
		// The director and the player both start in the cave. The hatch at (5, -3, 0) is where the
		// cave enemies are expected to be brought.
		AIDirectorBehavior.inCave = true;
		Networked("Sub", typeof(SubStats)).GetComponent<SubStats>().subEnginePower = 1;
		GameObject hatch = new GameObject("Hatch");
		hatch.AddComponent<SubmarineHatchBehavior>();
		hatch.transform.position = new Vector3(5, -3, 0);
		HandleCaves playerCaves = NetworkManagerBehavior.myLocalPlayer.AddComponent<HandleCaves>();
		playerCaves.inCave = true;
		GameObject prefab = EngineLoop.Prefab("Bot");
		prefab.AddComponent<NetworkIdentity>();
		prefab.AddComponent<NPC_Module_AI>();
		prefab.AddComponent<NPC_Module_Health>();
		GameObject bot = Manager.MakeCaveEnemy(prefab, new Vector3(40, 0, 0));
		GameObject deadForGood = Manager.MakeCaveEnemy(prefab, new Vector3(41, 0, 0));
		// A chained assignment sets both dead and livesOnce to true, so this enemy is expected to
		// stay at 41.
		deadForGood.GetComponent<NPC_Module_Health>().dead = deadForGood.GetComponent<NPC_Module_Health>().livesOnce = true;
		GameObject skeletonOf = Manager.MakeCaveEnemy(prefab, new Vector3(42, 0, 0)), skeleton = new GameObject("Skeleton");
		skeletonOf.GetComponent<NPC_Module_Health>().dead = true;
		skeletonOf.GetComponent<NPC_Module_Health>().skeletonInstance = skeleton;
		// An enemy at x 1 that has a HandleCaves component is expected to stay where it is.
		GameObject aboard = Manager.MakeCaveEnemy(prefab, new Vector3(1, 0, 0));
		aboard.AddComponent<HandleCaves>();
		Manager.StartCheckForLeaveCave();
		Run(2f);
		// Nothing fires while the player is still in the cave, even after 2 seconds.
		Assert.Equal(0, left);
		playerCaves.inCave = false;
		Run(0.2f);
		AIDirectorBehavior.inCave = false;
		Run(0.5f);
		// After the player's flag and then the director's clear, LeaveCave fires exactly once. The
		// live bot and the dead enemy's skeleton go to the hatch, while the skeleton's owner stays
		// at 42.
		Assert.Equal(1, left);
		Assert.Equal(hatch.transform.position, bot.transform.position);
		Assert.Equal(new Vector3(41, 0, 0), deadForGood.transform.position);
		Assert.Equal(hatch.transform.position, skeleton.transform.position);
		Assert.Equal(new Vector3(42, 0, 0), skeletonOf.transform.position);
		Assert.Equal(new Vector3(1, 0, 0), aboard.transform.position);
		// Enemies made by MakeCaveEnemy are server objects on the host.
		Assert.True(bot.GetComponent<NetworkIdentity>().isServer);
	}

	/// <summary>
	/// Rows: a hull of 0 with the countdown done ends the game, but a countdown of 1 still running
	/// does not. At full hull, both crew dead ends it and one dead does not.
	/// </summary>
	[Theory]
	[InlineData(0, 0f, 0, true)]
	[InlineData(0, 1f, 0, false)]
	[InlineData(100, 0f, 2, true)]
	[InlineData(100, 0f, 1, false)]
	public void GameOverWhenTheSubIsGoneOrTheCrewIsDead(int hull, float countdown, int dead, bool over)
	{
		LoadScene("MainMenu");
		Run(0.2f);
		int fired = 0;
		NetworkManagerBehavior.OnGameOver += () => fired++;
		// Moves the server to the main game scene, where the game-over check is expected to run.
		Manager.ServerChangeScene("StableMainScene");
		SubStats sub = Networked("Sub", typeof(SubStats)).GetComponent<SubStats>();
		sub.subHealth = hull;
		sub.explodeCountdownTimer = countdown;
		GameObject[] crew = { Networked("Bot", typeof(CrewMember), typeof(HealthController)), Networked("Bot", typeof(CrewMember), typeof(HealthController)) };
		for (int i = 0; i < dead; i++)
			for (int hit = 0; hit < 2; hit++) crew[i].GetComponent<HealthController>().ApplyDamage(10, false, Vector3.zero, null, true); // a death counts once
		Run(1f);
		Assert.Equal(over ? 1 : 0, fired);
		// Sending the game-over command afterwards must leave the total at exactly one: it fires
		// in rows that weren't over, and doesn't fire again in rows that already were.
		NetworkManagerBehavior.myPlayerNetworking.CallCmdSendGameOver();
		Assert.Equal(1, fired);
	}

	// Game end
	[Theory]
	[InlineData(false, false)]
	[InlineData(true, false)]
	[InlineData(true, true)]
	public void GameEndRunsOnceInOrderAndRestartsIntoTheNamedScene(bool custom, bool received)
	{
		LoadScene("OnlineMenu");
		SettleAddresses();
		NetworkManagerBehavior manager = Manager;
		manager.StartLANHost();
		Run(0.1f);
		// Rows: the toggle off, the toggle on, or the synced customGame value arriving while the
		// static cheat flag stays unset.
		if (received) // a joined player's copy: the host's synced value arrives, the static flag unset
		{
			GameControllerBehavior.gameSessionOptions.customGame = true;
			Assert.False(CheatCheckerBehavior.cheatedOrCustomGame);
		}
		else GameObject.Find("CustomGameToggle").GetComponent<Toggle>().isOn = custom; // the lobby's custom-game toggle
		Run(0.1f); // a frame's sync runs the SyncVar hooks
		GameObject player = NetworkManagerBehavior.myLocalPlayer;
		GameControllerBehavior.submarine = new GameObject("Sub");
		NavigationConsoleBehavior nav = new GameObject("Nav").AddComponent<NavigationConsoleBehavior>();
		// A navigation console in use by the player, which the end is expected to release.
		nav.playerUsing = player;
		var order = new List<string>();
		NetworkManagerBehavior.OnGameEndEarly += () => order.Add("early");
		// The OnGameEnd handler throws, yet late still runs after it, so an exception in one stage
		// doesn't stop the next.
		NetworkManagerBehavior.OnGameEnd += () => { order.Add("end"); throw new InvalidOperationException(); };
		NetworkManagerBehavior.OnGameEndLate += () => order.Add("late");
		GlobalStats.globalDepth = 12;
		GlobalStats.damageBooster = 3;
		// Two calls back to back. Each event appears only once and the scene ends as
		// CustomizationScene, so the second call is ignored.
		manager.CallFireOnGameEnd("CustomizationScene");
		manager.CallFireOnGameEnd("MainMenu");
		// Released straight after the calls, before any frame runs.
		Assert.Null(nav.playerUsing);
		Run(0.5f);
		Assert.Equal(new[] { "early", "end", "late" }, order);
		// Depth 12 is saved only for a non-custom game; custom rows expect GetInt's default of 0.
		Assert.Equal(custom ? 0 : 12, PlayerPrefs.GetInt("globalDepth", 0));
		Assert.Equal(0, GlobalStats.damageBooster);
		Assert.False(CheatCheckerBehavior.cheatedOrCustomGame);
		Assert.Null(manager.externalIP);
		// Destroyed Unity objects compare equal to null through Unity's == operator while the
		// reference is still set, which is why these checks use == rather than Assert.Null.
		Assert.True(player == null);
		Assert.True(manager == null);
		Assert.Equal("CustomizationScene", Scene);
	}

	// A bot makes room: the player added is counted once its Start has run.
	[Fact]
	public void AJoiningPlayerTakesTheNewestRemovableBotsPlace()
	{
		LoadScene("MainMenu");
		Run(0.2f);
		GameObject a = Networked("BotA", typeof(CrewMember)), b = Networked("BotB", typeof(CrewMember)), fixedBot = Networked("BotC", typeof(CrewMember));
		// Chained assignment marks all three as bots; the human crew member added below is not.
		a.GetComponent<CrewMember>().isBot = b.GetComponent<CrewMember>().isBot = fixedBot.GetComponent<CrewMember>().isBot = true;
		// BotC can't be removed, so only A and B are candidates to make room.
		fixedBot.GetComponent<CrewMember>().canRemove = false;
		GameObject human = Networked("Crew", typeof(CrewMember));
		Run(0.1f);
		Manager.OnServerAddPlayer(new NetworkConnection(), 0);
		Run(0.1f);
		Assert.Equal(4, NetworkManagerBehavior.crewMembers.Count);
		Manager.OnServerAddPlayer(new NetworkConnection(), 0);
		Run(0.1f);
		// After the second add, B, the newest removable bot, is destroyed, while A and the fixed
		// bot stay, in their original order alongside the human.
		Assert.True(b == null);
		Assert.Equal(new[] { a, fixedBot, human }, NetworkManagerBehavior.crewMembers);
	}

	// Player identity
	[Fact]
	public void LocalPlayerSendsItsIdentityAndState()
	{
		LoadScene("MainMenu");
		RigDrowning(Manager.playerPrefab);
		Run(0.1f);
		PlayerIdentification me = NetworkManagerBehavior.myLocalPlayer.GetComponent<PlayerIdentification>();
		// Identity comes from the local Steam user and persona name.
		Assert.Equal(SteamUser.GetSteamID().ToString(), me.playerSteamId);
		Assert.Equal(SteamFriends.GetPersonaName(), me.playerSteamName);
		// The health sync lags: 0.1 seconds after health drops to 7 the synced value still reads
		// 10, and it reads 7 only after 0.3 seconds more.
		Assert.Equal(10, me.health);
		me.GetComponent<HealthController>().playerHealth = 7;
		GlobalStats.healthBooster = 2;
		Run(0.1f);
		Assert.Equal(10, me.health);
		Run(0.3f);
		Assert.Equal(7, me.health);
		Run(0.3f);
		// 12 is the starting 10 plus the healthBooster of 2.
		Assert.Equal(12, me.maxHealth);
		// The curse set on the drowning script reaches the identification within 0.4 seconds.
		me.drownBehavior.cursed = true;
		Run(0.4f);
		Assert.True(me.cursed);
	}

	[Fact]
	public void OtherPlayersShowTheirAfflictionFaces()
	{
		LoadScene("MainMenu");
		RigDrowning(Manager.playerPrefab);
		Run(0.1f);
		bool[] on = { true, false, true, true, false, false, true, false, true, true, false };
		GameObject[] faces = Manager.playerPrefab.GetComponent<PlayerIdentification>().drownBehavior.afflictionFaces;
		// The prefab's faces are set to the opposite of the wanted pattern, so the remote copy can
		// only match by taking its faces from the synced flags.
		for (int i = 0; i < 11; i++) faces[i].SetActive(!on[i]);
		// Each affliction field is set by name on the remote player before the server adds it.
		GameObject other = AddRemotePlayer(p => { for (int i = 0; i < 11; i++) typeof(PlayerIdentification).GetField(afflictions[i]).SetValue(p, on[i]); });
		Run(0.1f);
		Assert.Equal(on, other.GetComponent<PlayerIdentification>().drownBehavior.afflictionFaces.Select(f => f.activeSelf));
		// Hypothermia, index 1, is off in the pattern; the command turns its face on within 0.02
		// seconds.
		other.GetComponent<PlayerIdentification>().CmdSetHypothermia(true);
		Run(0.02f);
		Assert.True(other.GetComponent<PlayerIdentification>().drownBehavior.afflictionFaces[1].activeSelf);
	}

	[Fact]
	public void OnlineJoinerWithoutThePasswordGoesToTheBrig()
	{
		// Both statics are set before the scene loads, so the host starts as an online game with a
		// password.
		NetworkManagerBehavior.onlineGame = true;
		NetworkManagerBehavior.plainTextLobbyPassForCheck = "kraken";
		LoadScene("MainMenu");
		Run(0.1f);
		Vector3 brig = new Vector3(50, 0, 0);
		new GameObject("BrigPoint").transform.position = brig;
		// Console output is captured so the kick reasons can be checked, and the finally block
		// restores it even if an assert fails.
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try
		{
			// Three remote players: one never sends a password, one sends the right one, and one
			// with a set Steam id sends a wrong one.
			GameObject silent = AddRemotePlayer(), right = AddRemotePlayer(), wrong = AddRemotePlayer(p => p.playerSteamId = "76561197960265729");
			Deliver(right.GetComponent<PlayerIdentification>(), "CmdServerRcvPlaintextLobbyPass", "kraken");
			Deliver(wrong.GetComponent<PlayerIdentification>(), "CmdServerRcvPlaintextLobbyPass", "squid");
			// The wrong password moves that player to the brig point at once, and the reason
			// logged names Steam friendship.
			Assert.Equal(brig, wrong.transform.position);
			Assert.Contains("Auto-kicked: Not Steam friends with host.", log.ToString());
			// A player who sends nothing is left in place until about 15 seconds: still at the
			// origin at 14.8, in the brig by 15.2, with a mismatch reason logged.
			Run(14.8f, 0.1f);
			Assert.Equal(Vector3.zero, silent.transform.position);
			Run(0.4f, 0.1f);
			Assert.Equal(brig, silent.transform.position);
			Assert.Contains("Auto-kicked: Detected a password mismatch", log.ToString());
			Assert.Equal(Vector3.zero, right.transform.position);
			Assert.Equal(Vector3.zero, NetworkManagerBehavior.myLocalPlayer.transform.position);
		}
		finally { Console.SetOut(console); }
	}

	// Network transforms: the server's updates reach the client's copy as the RPCs the server sends.
	[Fact]
	public void ClientCopiesFollowTheServersTransforms()
	{
		// Joins as a client first, so the objects below are client copies and not server objects.
		JoinRemoteHost();
		GameObject body = Networked("Crate", typeof(Rigidbody2D), typeof(Channel4NetworkTransform));
		Channel4NetworkTransform sync = body.GetComponent<Channel4NetworkTransform>();
		Rigidbody2D rb = body.GetComponent<Rigidbody2D>();
		Run(0.1f);
		Assert.True(sync.isClient && !sync.isServer);
		sync.RpcUpdateTransformNoAngular(new Vector3(0.5f, 0, 0), Quaternion.Euler(0, 0, 30), new Vector2(2, 0));
		// With a sent position of 0.5, x is 0.07 right after the RPC, so the copy does not snap to
		// small offsets, while the 30-degree rotation is applied at once.
		Assert.Equal(0.07f, body.transform.position.x, 4);
		Assert.Equal(30f, body.transform.eulerAngles.z, 3);
		Run(1f);
		// One second later x is 2.07: the velocity of 2 has carried it 2 units on from 0.07.
		Assert.Equal(2.07f, body.transform.position.x, 2);
		sync.RpcUpdateTransformNoAngular(new Vector3(10, 0, 0), Quaternion.identity, new Vector2(3, 0));
		// A sent position 10 units away is taken at once, as a snap.
		Assert.Equal(10f, body.transform.position.x);
		Run(5.1f);
		// After 5.1 seconds with no further update the velocity is zeroed, and the position then
		// holds still.
		Assert.Equal(Vector2.zero, rb.velocity);
		float stopped = body.transform.position.x;
		Run(0.5f);
		Assert.Equal(stopped, body.transform.position.x);
		GameObject buoy = Networked("Buoy", typeof(Channel2TransformSync));
		Run(0.05f);
		// The second-channel sync applies the delivered position exactly.
		Deliver(buoy.GetComponent<Channel2TransformSync>(), "RpcUpdatePosition", new Vector3(3, 4, 0));
		Assert.Equal(new Vector3(3, 4, 0), buoy.transform.position);
	}

	// The host's own copy hears its RPCs in place: the inspector's timeSinceLastUpdate shows each send.
	[Fact]
	public void ServerSendsWhileTheBodyMovesAndStopsWhenStill()
	{
		LoadScene("MainMenu");
		Run(0.1f);
		Channel4NetworkTransform sync = Networked("Crate", typeof(Channel4NetworkTransform)).GetComponent<Channel4NetworkTransform>();
		// A private field, read by reflection to see how long ago the server last sent.
		FieldInfo since = typeof(Channel4NetworkTransform).GetField("timeSinceLastUpdate", BindingFlags.Instance | BindingFlags.NonPublic);
		// Thirty steps of 0.1 units, one every 0.02 seconds: 3 units over 0.6 seconds.
		Action move = () => { for (int i = 0; i < 30; i++) { sync.transform.position += Vector3.right * 0.1f; Run(0.02f); } };
		move();
		// Within 0.12 seconds of the last send while the body is moving.
		Assert.True((float)since.GetValue(sync) <= 0.12f);
		Run(3f);
		// After 3 still seconds more than 1.5 seconds have passed since the last send, so sending
		// stopped; moving again brings it back under 0.12.
		Assert.True((float)since.GetValue(sync) > 1.5f);
		move();
		Assert.True((float)since.GetValue(sync) <= 0.12f);
	}
}
