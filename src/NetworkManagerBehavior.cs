/*
 * Runs the game's network session on a NAT-traversal network manager. It finds the machine's
 * public and private addresses at startup, hosts or joins games over LAN, Steam lobby data or
 * Unity matchmaking, and follows each player through the loading stages so it can fire static
 * level events. Start launches coroutines that fetch IPv4 and IPv6 over HTTP, fall back to a TCP
 * address source, read the local interfaces and wait for the NAT helper; their results feed
 * onlineReady, the join calls and the LAN broadcast text. On the server, Update and several
 * polling coroutines compare per-stage player lists with allPlayersInGame and fire events such as
 * OnAllPlayersLoadoutReady, LeaveCave and game over. Ending a game goes through CallFireOnGameEnd,
 * which fires the end events, saves stats, clears statics and connections, then hands off to
 * MasterRestarterBehavior. Most state is static, is read by other scripts, and is reset by
 * ResetAllStatics when this object is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.Networking.Types;
using NATTraversal;
using UnityEngine.SceneManagement;

public partial class NetworkManagerBehavior : NATTraversal.NetworkManager {

    /// <summary>
    /// Every level event below uses this parameterless signature. The events are static, so their
    /// subscribers survive scene loads until AllEventsNull sets them all back to null.
    /// </summary>
    public delegate void NetworkLevelEvents();

    //Events
    public static event NetworkLevelEvents OnAllPlayersLoadedCave;
    public static event NetworkLevelEvents LeaveCave;
    public static event NetworkLevelEvents OnAllPlayersLoadoutReady;
    public static event NetworkLevelEvents OnStartGame;
    public static event NetworkLevelEvents OnGameOver;
    public static event NetworkLevelEvents OnStartLoadout;
    public static event NetworkLevelEvents OnGameEndEarly;
    public static event NetworkLevelEvents OnGameEnd;
    public static event NetworkLevelEvents OnGameEndLate;

    //The local NAT utility
    public NATHelper myNATHelper;
    // The alternate public-address source (a TCP service that answers the caller's address).
    public string alternateIPSourceAddress = "203.0.113.10";
    public int alternateIPSourcePort = 61112;
    // The web public-address sources (each answers the caller's IPv4 / IPv6 address over HTTP).
    public string webIPv4SourceAddress = "http://ipv4.icanhazip.com";
    public string webIPv6SourceAddress = "http://ipv6.icanhazip.com";

    //Post my playerNetworking once my player spawns in
    public static short myPlayerControllerID;
    /// <summary>
    /// Null until the local player spawns. Update and the server checks skip their work while it is
    /// null, and its isServer flag decides whether this process runs the host-only coroutines.
    /// </summary>
    public static PlayerNetworking myPlayerNetworking;
    public static PlayerNetworkingChannel4 myChannel4Networking;
    public static GameObject myLocalPlayer;
    public static GameObject myPlayerListingButton;

    public static NetworkInstanceId myPlayerID;

    //Keep a record of players as they load the main game scene
    public static int numPlayersLoadedGame = 0;
    public static int numPlayersLoadedCave = 0;
    /// <summary>
    /// Recomputed every frame on the server by CalculateNumReadyPlayers from playersLoadoutReady;
    /// CheckForLoadoutReady compares it with allPlayersInGame.Count to start the game.
    /// </summary>
    public static int numPlayersLoadoutReady = 0;
    /// <summary>
    /// Compared with crewMembers.Count in CheckGameOverConditions, so reaching the crew size (for
    /// example 4 of 4) ends the game.
    /// </summary>
    public static int numPlayersDead = 0;
    public static bool gameStarted = false;
    public static bool firedOnStartLoadout = false;
    /// <summary>
    /// Keeps FireOnGameOver to a single run per session. Together with firedOnGameEndEvent it also
    /// ends the UpdateBroadcastData loop.
    /// </summary>
    public static bool gameOverFired = false;
    public static bool firedOnGameEndEvent = false;

    /// <summary>
    /// Written every frame by Update. On clients it is always forced to false, so only the server
    /// can report the lobby as ready.
    /// </summary>
    public static bool allLobbyPlayersReady = false;
    public static bool loadedMainGameScene = false;
    public static bool isLANHost = false, LANGame = false, onlineGame = false, failedToConnectToFacilitator = false;

    /// <summary>
    /// Set by OnMultiClientConnect and OnClientConnect.
    /// CheckForMiscellaneousOnlineConnectionTimeout treats it still being false after 20 seconds as
    /// a failed connection.
    /// </summary>
    public static bool ranMultiClientConnect = false;

    //IP checking stuff
    public static bool firstIPCheckerFailed = false, secondIPCheckerFailed = false, checkedMatchmakerStability = false;
    /// <summary>
    /// GetPublicIP waits until all three are false. The two primary flags start true and are
    /// cleared when their web requests finish. gettingSecondaryIP is true only while the TCP
    /// fallback runs.
    /// </summary>
    public static bool gettingPrimaryIPv4 = true, gettingPrimaryIPv6 = true, gettingSecondaryIP = false;
    public static bool readyToCreateSubInterior = false;
    public static bool allPlayersLoadedStableMainScene = false;
    public static bool getAllAdaptersFailed = false;

    //Steam and matchmaker interactions
    public static int numSteamPlayers = 1;
    public static int maxPlayersBetweenSteamAndUNet = 1;
    public static int numTimesToListenForTimeout = 5;

    /// <summary>
    /// Copied from the facilitator callback in OnDoneConnectingToFacilitator; zero means no GUID
    /// has been reported yet.
    /// </summary>
    public static ulong natHelperGUID = 0;
    public static string publicIP;
    public static string publicIPv6;
    /// <summary>
    /// After GetPrivateIP finishes, each private field holds either a parsable address or the
    /// marker "Nil". The same marker is used for a missing public IPv6, and ConnectWithoutRelay
    /// turns it into an empty string before joining.
    /// </summary>
    public static string privateIP;
    public static string privateIPv6;

    /// <summary>
    /// Both scene strings go into the LAN discovery broadcast, so listeners can see which scene and
    /// which submarine the host is on.
    /// </summary>
    public static string currentScene = "unset";
    public static string submarineScene = "unselected";

    public static string plainTextLobbyPassForCheck = "Nil";

    /// <summary>
    /// Gets one entry for each interface that is up and has at least one usable address, in the
    /// order GetAllNetworkInterfaces returns them.
    /// </summary>
    public static List<IPNamePair> allPrivateIPs = new List<IPNamePair>();

    /// <summary>
    /// Address pair of one network interface. Either ip or ipv6 may be null when the interface has
    /// only the other family; GetPrivateIP never adds a pair with both null.
    /// </summary>
    public class IPNamePair {
        public string ip, ipv6, name;
        public NetworkInterfaceType interfaceType;

        public IPNamePair(string inIP, string inIPv6, string inName, NetworkInterfaceType inInterfaceType) {
            this.ip = inIP;
            this.ipv6 = inIPv6;
            this.name = inName;
            this.interfaceType = inInterfaceType;
        }
    }

    /// <summary>
    /// The host fields are read by the join paths (StartClientFromLANLobby, OnMatchList,
    /// ConnectWithoutRelay). A hostGUID of 0 never matches in OnMatchList, and OnClientConnect
    /// clears all of these on machines that are not the LAN host.
    /// </summary>
    public static ulong hostGUID = 0;
    public static string hostPublicIP = null;
    public static string hostPublicIPv6 = null;
    public static string hostPrivateIP = null;
    public static string hostPrivateIPv6 = null;

    public static string hostLobbyName = null;
    public static string hostLobbyPassword = null;
    public static string LANLobbyName = null;

    /// <summary>
    /// Set by OnMatchList to the listed match whose parsed GUID equals hostGUID; a non-null value
    /// makes the client join through that match.
    /// </summary>
    public static MatchInfoSnapshot clientMatchInfo = null;

    /// <summary>
    /// This property is checked when online connections are attempted
    /// </summary>
    public bool onlineReady {
        // All four conditions must hold: internet seen, matchmaker checked, a public address, and
        // Steam initialized. An IPv6 address alone counts only once the IPv4 request has finished.
        // For example, publicIP empty, publicIPv6 set and gettingPrimaryIPv4 still true gives
        // false until the IPv4 request returns.
        get {
            if (hasInternetConnection && checkedMatchmakerStability &&
                (!String.IsNullOrEmpty(publicIP) //if we have a public IP
                || (!String.IsNullOrEmpty(publicIPv6) && !gettingPrimaryIPv4)) //if we have a public IPv6 and are not getting IPv4
                && SteamManager.Initialized) {      //and Steamworks is initialized

                return true;
            }
            return false;
        }
    }

    //Our local players
    public static List<GameObject> allPlayersInGame = new List<GameObject>();
    //Our local crew
    public static List<GameObject> crewMembers = new List<GameObject>();

    public static List<SkeletonBehavior> deadBodies = new List<SkeletonBehavior>();

    //Players that have reached each loading stage
    public List<GameObject> playersLoadedGame = new List<GameObject>();
    /// <summary>
    /// Unlike the static lists above, these per-stage lists belong to the instance. Server code
    /// adds each player GameObject when it reaches a stage, and the polling coroutines compare
    /// their counts with allPlayersInGame.Count.
    /// </summary>
    public List<GameObject> playersLoadoutReady = new List<GameObject>();
    public List<GameObject> playersLoadedSubInterior = new List<GameObject>();
    public List<GameObject> playersLoadedStableMainScene = new List<GameObject>();
    public List<GameObject> playersLoadedCave = new List<GameObject>();

    //The network discovery object
    private NetworkDiscovery myNetworkDiscovery;

    //Whether the broadcast is visible
    private bool m_ShowServer;

    //Did we find any matches online
    private bool foundMatches = false;

    //Which NetworkConnection are we actually using for the client? Only set when OnMultiClientConnectInternal gets called for the first time.
    private NetworkConnection clientConnectionActuallyUsed = null;

    //IP Fetcher stuff
    //---------------------------------
    TcpClient IPFetcher;
    WebClient IPv4Fetcher;
    WebClient IPv6Fetcher;

    //Read Stuff
    NetworkStream stream;

    NetworkStream streamv4;

    NetworkStream streamv6;

    //Publics
    public bool hasInternetConnection = false;
    /// <summary>
    /// Starts true and is cleared by EnableAll. FireOnGameEnd runs only while it is false and sets
    /// it again, so each enabled manager ends a game at most once.
    /// </summary>
    public bool hasDisabled = true;
    /// <summary>
    /// Cleared only by GetNatHelperGUID once the NAT helper reports a GUID;
    /// WaitForInternetConnection blocks until then.
    /// </summary>
    bool stillCheckingForInternet = true;

    /// <summary>
    /// Most recent connection from OnMultiClientConnect
    /// </summary>
    public static NetworkConnection mostRecentMultiClientConn;

    /// <summary>
    /// Per instance and never reset here, so the successful-connect insight is sent once for the
    /// life of this object.
    /// </summary>
    bool loggedConnected = false;
    public bool leftSteamLobby = false;

    /// <summary>
    /// Handle of the UpdateBroadcastData coroutine. StartDiscoveryBroadcast starts it only while it
    /// is null, and Update stops it when a started game does not allow mid-game joining.
    /// </summary>
    private Coroutine BroadcastUpdateRoutine;


    /// <summary>
    /// Sets up connection tuning, scene-change handling and discovery, then starts the address
    /// coroutines. They run in parallel and talk to each other through the static getting* flags
    /// rather than through call order.
    /// </summary>
    public override void Start() {
        base.Start();

        // These connection settings are applied after base.Start and before the StartHost call at
        // the end of this method.
        connectionConfig.NetworkDropThreshold = 85;
        connectionConfig.AcksType = ConnectionAcksType.Acks128;
        connectionConfig.MaxSentMessageQueueSize = 150;
        connectionConfig.MaxCombinedReliableMessageCount = 15;
        connectionConfig.MaxCombinedReliableMessageSize = 150;
        connectionConfig.FragmentSize = 600;

        //Call an event
        SceneManager.sceneLoaded += CallSceneChanged;

        //Now setup the network discovery
        myNetworkDiscovery = GetComponent<NetworkDiscovery>();

        //Find the nat helper object
        StartCoroutine(GetNatHelperGUID());

        //Now get the public IP
        StartCoroutine(GetPublicIP());

        //Next, get private IP address
        StartCoroutine(GetPrivateIP());

        //FIRST call this, is suppose to always yield public IPV4
        StartCoroutine(GetIPv4Address());

        //SECOND call this, its suppose to always yield public IPV6
        StartCoroutine(GetIPv6Address());

        //If its the mainmenu and we're not already a host, call StartHost()
        if (SceneManager.GetActiveScene().name == "MainMenu" && !NetworkServer.active) {
            // CallSceneChanged does the same for MainMenu and CustomizationScene on later loads,
            // so a host is active in those scenes either way.
            StartHost();
        }
    }

    /// <summary>
    /// Re-subscribes the instance handlers each time the component is enabled; OnDisable removes
    /// the same handlers.
    /// </summary>
    void OnEnable() {
        EnableAll();
    }

    public void EnableAll() {
        // An enabled manager can end its game once (FireOnGameEnd sets hasDisabled again).
        hasDisabled = false;

        // AllEventsNull wipes this subscription too, so after a game ends it exists again only
        // once EnableAll runs.
        OnAllPlayersLoadoutReady += ChangeToGameScene;

        //Subscribe to the matchmaking event
        TeldavikSteamLobbyAttempt.OnMatchDataReady += StartClientFromSteamLobby;

        //Register for an event so we can stop the discovery broadcast as soon as the game is over
        OnGameEndEarly += StopDiscoveryBroadcast;
    }

    /// <summary>
    /// Drops every subscriber of every level event, including the handlers EnableAll added here and
    /// those of other scripts. Run it only after the events that must still fire have fired.
    /// </summary>
    public void AllEventsNull() {
        OnAllPlayersLoadedCave = null;
        LeaveCave = null;
        OnAllPlayersLoadoutReady = null;
        OnStartGame = null;
        OnGameOver = null;
        OnStartLoadout = null;
        OnGameEndEarly = null;
        OnGameEnd = null;
        OnGameEndLate = null;
        Debug.Log("AllEventsNull ran on NetworkManagerBehavior.");
    }

    /// <summary>
    /// Checks whether or not OnStartLoadout is null
    /// </summary>
    /// <returns>True if OnStartLoadout is NOT null</returns>
    public static bool CheckOnStartLoadout() {
        // Other scripts use this to check whether any handler is subscribed to OnStartLoadout
        // before relying on FireOnStartLoadout.
        return (OnStartLoadout != null);
    }

    /// <summary>
    /// Clears events before statics and stops pending Invoke calls and coroutines, so no polling
    /// loop runs against the reset state.
    /// </summary>
    void OnDestroy() {
        AllEventsNull();
        ResetAllStatics();
        CancelInvoke();
        StopAllCoroutines();
    }

    /// <summary>
    /// Removes the same handlers EnableAll added, plus the sceneLoaded handler that Start added.
    /// </summary>
    void OnDisable() {
        SceneManager.sceneLoaded -= CallSceneChanged;

        OnAllPlayersLoadoutReady -= ChangeToGameScene;

        TeldavikSteamLobbyAttempt.OnMatchDataReady -= StartClientFromSteamLobby;

        OnGameEndEarly -= StopDiscoveryBroadcast;
    }

    /// <summary>
    /// Returns the session statics to their field initial values and empties the player lists,
    /// including this instance's per-stage lists. The public and private address fields and
    /// checkedMatchmakerStability are not touched, so they carry over. It also empties the base
    /// manager's scene names.
    /// </summary>
    private void ResetAllStatics() {
        myPlayerControllerID = 0;
        myPlayerNetworking = null;
        myChannel4Networking = null;
        myLocalPlayer = null;
        myPlayerID = NetworkInstanceId.Invalid;
        myPlayerListingButton = null;

        numPlayersLoadedGame = 0;
        numPlayersLoadedCave = 0;
        numPlayersLoadoutReady = 0;
        numPlayersDead = 0;
        gameStarted = false;
        firedOnStartLoadout = false;
        gameOverFired = false;
        firedOnGameEndEvent = false;

        allLobbyPlayersReady = false;
        loadedMainGameScene = false;
        isLANHost = false;
        LANGame = false;
        onlineGame = false;
        failedToConnectToFacilitator = false;

        ranMultiClientConnect = false;

        firstIPCheckerFailed = false;
        secondIPCheckerFailed = false;
        gettingPrimaryIPv4 = true;
        gettingPrimaryIPv6 = true;
        gettingSecondaryIP = false;

        readyToCreateSubInterior = false;

        allPlayersLoadedStableMainScene = false;

        getAllAdaptersFailed = false;

        numSteamPlayers = 1;
        maxPlayersBetweenSteamAndUNet = 1;
        numTimesToListenForTimeout = 5;

        natHelperGUID = 0;

        currentScene = "unset";
        submarineScene = "unselected";

        plainTextLobbyPassForCheck = "Nil";

        if (allPrivateIPs != null) {
            allPrivateIPs.Clear();
        } else {
            Debug.LogError("NetworkManagerBehavior.allPrivateIPs as null when attempting to clear.");
        }

        hostGUID = 0;
        hostPublicIP = null;
        hostPublicIPv6 = null;
        hostPrivateIP = null;
        hostPrivateIPv6 = null;

        hostLobbyName = null;
        hostLobbyPassword = null;
        LANLobbyName = null;

        clientMatchInfo = null;

        if (allPlayersInGame != null) {
            allPlayersInGame.Clear();
        } else {
            Debug.LogError("NetworkManagerBehavior.allPlayersInGame as null when attempting to clear.");
        }
        if (playersLoadedSubInterior != null) {
            playersLoadedSubInterior.Clear();
        } else {
            Debug.LogError("NetworkManagerBehavior.playersLoadedSubInterior as null when attempting to clear.");
        }
        if (playersLoadedStableMainScene != null) {
            playersLoadedStableMainScene.Clear();
        } else {
            Debug.LogError("NetworkManagerBehavior.playersLoadedStableMainScene as null when attempting to clear.");
        }
        if (playersLoadoutReady != null) {
            playersLoadoutReady.Clear();
        } else {
            Debug.LogError("NetworkManagerBehavior.playersLoadoutReady as null when attempting to clear.");
        }
        if (playersLoadedCave != null) {
            playersLoadedCave.Clear();
        } else {
            Debug.LogError("NetworkManagerBehavior.playersLoadedCave as null when attempting to clear.");
        }
        if (crewMembers != null) {
            crewMembers.Clear();
        } else {
            Debug.LogError("NetworkManagerBehavior.crewMembers as null when attempting to clear.");
        }
        if (deadBodies != null) {
            deadBodies.Clear();
        } else {
            Debug.LogError("NetworkManagerBehavior.deadBodies as null when attempting to clear.");
        }

        mostRecentMultiClientConn = null;

        // Empty scene names stop the base manager from changing scenes by itself when it starts or
        // stops.
        onlineScene = string.Empty;
        offlineScene = string.Empty;
        networkSceneName = string.Empty;
    }

    /// <summary>
    /// Runs on every scene load and defers the real handling to the next frame.
    /// </summary>
    private void CallSceneChanged(Scene newScene, LoadSceneMode mode) {
        Debug.Log("Scene changed. New scene is " + newScene.name);
        StartCoroutine(WaitOneFrameThenRunCallSceneChanged(newScene));
    }

    private IEnumerator WaitOneFrameThenRunCallSceneChanged(Scene newScene) {
        // The one-frame delay lets the new scene's objects finish their own startup before they
        // are looked up or the host is started or stopped.
        yield return null;
        if (newScene.name == "StableMainScene") {
            TechLogCanvasBehavior.SetDisplayString(string.Empty);

            //Do everything in one shot
            IList<IMainSceneChange> objs = InterfaceHelper.FindObjects<IMainSceneChange>();
            foreach (var obj in objs) {
                obj.MainSceneChange();
            }
        } else if (newScene.name == "CustomizationScene" || newScene.name == "MainMenu") {
            // Entering these menus ensures a local host exists; the guard avoids starting a second
            // server.
            if (!NetworkServer.active) {
                StartHost();
            }
        } else if (newScene.name == "PlayMenu") {
            // Entering the play menu tears down any host still running from before. An exception
            // is logged instead of stopping the scene load.
            if (NetworkServer.active) {
                try {
                    StopHost();
                } catch (Exception e) {
                    Debug.LogError("Threw error stopping host when entering play menu with active NetworkServer. Error: " + e.Message);
                }
            }
        }
    }

    /// <summary>
    /// Called when entering a lobby from mid-game. Stops other lobby players from logging into a mid-game match.
    /// It will wait until the new game is created before we create any communication port to join, thereby preventing anyone else from joining
    /// it if it is not ready
    /// </summary>
    /// <param name="steamJoin">Either started from Steam (true) or LAN (false).</param>
    private IEnumerator DeferStartingClientForMidGameJoining(bool steamJoin) {
        // Polls every frame. It stops when the host has signalled ready or when the mid-game
        // handler no longer exists.
        while (MidGameJoiningHandler.singleton != null && !MidGameJoiningHandler.readyToJoin) {
            yield return null;
        }
        if (steamJoin) {
            // Passing false makes StartClientFromSteamLobby connect now instead of deferring
            // again.
            StartClientFromSteamLobby(false);
        } else {
            StartClientFromLANLobby();
        }
    }

    //LAN CODE
    public void StartLANHost() {
        // A LAN game uses only direct connections, so relay, punchthrough and matchmaking are all
        // switched off before hosting.
        connectRelay = false;
        connectPunchthrough = false;
        useUnityMatchmaking = false;

        StartHostFromLANLobby();
        StartDiscoveryBroadcast();
    }

    private void StartHostFromLANLobby() {
        // Hosts on the private address and port 7777, the same port literal the LAN and no-relay
        // clients connect to.
        StartHostAll(privateIP,
            4,
            false,
            string.Empty,
            0,
            0,
            7777
            );
    }

    public void StartClientFromLANLobby() {
        // A normal join, or a mid-game join once the host has signalled ready, connects now.
        // Otherwise it is deferred, so nobody joins a match that is not ready. With no mid-game
        // handler it connects now.
        if (MidGameJoiningHandler.singleton == null || !MidGameJoiningHandler.singleton.joiningMidgame || MidGameJoiningHandler.readyToJoin) {
            // Started by name; the 20-second timeout ends the game if no connect callback has set
            // ranMultiClientConnect by then.
            StartCoroutine("CheckForMiscellaneousOnlineConnectionTimeout");
            networkAddress = hostPrivateIP;
            connectRelay = false;
            connectPunchthrough = false;
            useUnityMatchmaking = false;
            Debug.Log("Starting LAN Client. Host Private IP: " + hostPrivateIP);
            Debug.Log("Starting LAN Client. Host Private IPv6: " + hostPrivateIPv6);
            // Both the public and the private slot get the host's private address, because on a
            // LAN the host is reached directly.
            StartClientAll(hostPrivateIP, hostPrivateIP, 7777, 0, NetworkID.Invalid, hostPrivateIPv6, hostPrivateIPv6, null, string.Empty, 0, 0);
        } else {
            //if we are joining midgame and we haven't recieved a "ready" packet from the host, we should wait to attempt to join to avoid "cold joining".
            StartCoroutine(DeferStartingClientForMidGameJoining(false));
        }
    }

    // Joins the host the Steam lobby left in the host fields: by its match (OnMatchList) when
    // matchmaking is on, else without relay. True first waits for a mid-game join's ready.
    public void StartClientFromSteamLobby(bool waitForMidGameReady) {
        // Defers only when the caller asks and a mid-game join is still waiting for the host's
        // ready signal; otherwise it connects now.
        if (waitForMidGameReady && MidGameJoiningHandler.singleton != null && MidGameJoiningHandler.singleton.joiningMidgame && !MidGameJoiningHandler.readyToJoin) {
            StartCoroutine(DeferStartingClientForMidGameJoining(true));
            return;
        }
        Debug.Log("Starting Steam lobby client. Host GUID: " + hostGUID);
        if (useUnityMatchmaking) {
            if (matchMaker == null) {
                matchMaker = gameObject.AddComponent<NetworkMatch>();
            }
            // Lists up to 20 matches; OnMatchList then looks for the host's GUID among them, and
            // falls back to a no-relay connection.
            matchMaker.ListMatches(0, 20, string.Empty, false, 0, 0, OnMatchList);
        } else {
            ConnectWithoutRelay();
        }
    }

    /// <summary>
    /// Each frame it drops destroyed players from the lists, detects arrival in the main game
    /// scene, recomputes lobby readiness on the server, and leaves the LAN lobby once a game
    /// without mid-game joining starts.
    /// </summary>
    public override void Update() {
        //Update base first
        base.Update();

        //Every frame, remove all "null" values from allPlayersInGame, playersLoadedSubInterior, and playersLoadedGame
        if (allPlayersInGame != null) {
            // Destroyed Unity objects compare equal to null, so this drops players that left. It
            // replaces the list object each frame, so another script's saved reference to the old
            // list no longer sees updates.
            allPlayersInGame = allPlayersInGame.Where(item => item != null).ToList();
        }
        if (playersLoadedSubInterior != null) {
            playersLoadedSubInterior = playersLoadedSubInterior.Where(item => item != null).ToList();
        }
        if (playersLoadedGame != null) {
            playersLoadedGame = playersLoadedGame.Where(item => item != null).ToList();
        }
        if (crewMembers != null) {
            crewMembers = crewMembers.Where(item => item != null).ToList();
        }
        if (playersLoadedCave != null) {
            playersLoadedCave = playersLoadedCave.Where(item => item != null).ToList();
        }

        // Look for the LoadedMainGameScene trigger
        if (!loadedMainGameScene && myPlayerNetworking != null) {
            // Detection needs both the local player and the game scene. The flag makes the setup
            // below run once per arrival.
            if (SceneManager.GetActiveScene().name == "StableMainScene") {
                
                loadedMainGameScene = true;
                TechLogCanvasBehavior.SetDisplayString("Loading adventure...");
                //Check for scene objects
                Invoke("InitializeScene", 0.5f);

                // Only the server polls for loadout readiness and game over; clients wait for the
                // events those checks fire.
                if (myPlayerNetworking.isServer) {
                    StartCheckForLoadoutReady();
                    StartCoroutine(CheckGameOverConditions());
                }
            } else {
                // Being outside the game scene keeps the trigger armed for the next time the main
                // scene loads.
                loadedMainGameScene = false;
            }
        }

        //Look for the allLobbyPlayersReady global trigger
        //--Only server should be able to change this
        if (myPlayerNetworking != null && myPlayerNetworking.isServer) {
            // The target is the larger of the Steam lobby size and the connected player count. For
            // example, with 3 Steam players and 2 connected, 3 must have loaded.
            CalculateNumReadyPlayers();
            allLobbyPlayersReady = (numPlayersLoadedGame >= Mathf.Max(numSteamPlayers, numPlayers));
        } else {
            allLobbyPlayersReady = false;
        }

        // Mirrors the NAT helper's facilitator failure into a static other scripts can read.
        failedToConnectToFacilitator = myNATHelper.hasFailedToConnectToFacilitator;

        if (!leftSteamLobby) {
            if (myPlayerNetworking != null && GameControllerBehavior.gameSessionOptions != null && SubmarineInteriorLoaderBehavior.singleton != null &&
                !GameControllerBehavior.gameSessionOptions.allowMidGameJoining && SubmarineInteriorLoaderBehavior.singleton.hostHitStart) {

                // Set before the teardown so it runs once even if stopping throws. After that, no
                // LAN listener sees a game that cannot be joined.
                leftSteamLobby = true;
                try {
                    if (BroadcastUpdateRoutine != null) {
                        StopCoroutine(BroadcastUpdateRoutine);
                    }
                    if (myNetworkDiscovery.running) {
                        myNetworkDiscovery.StopBroadcast();
                    }
                } catch (Exception e) {
                    Debug.LogError("Threw exception leaving Steam lobby on a game which did not allow midgame joining. Lobby may still be alive: " + e.Message);
                }
            }
        }
    }

    /// <summary>
    /// Runs 0.5 s after the main scene is detected. It spawns this client's scene objects,
    /// initializes particles, then sends this player's info to the others.
    /// </summary>
    private void InitializeScene() {
        //Spawn the client objects
        GameObject sceneSpawnerObj = GameObject.Find("obj_SceneSpawner");
        if (sceneSpawnerObj != null) {
            SceneSpawnerBehavior sceneSpawner = sceneSpawnerObj.GetComponent<SceneSpawnerBehavior>();
            if (sceneSpawner != null) {
                //Spawn this clients objects (cmds)
                sceneSpawner.SpawnObjects();
            }
        } else {
            Debug.LogWarning("WARNING: Could not find the scene spawner!");
        }

        // Initialized before the player info goes out, so effects are ready for anything that
        // follows.
        ParticleFactory.Initialize();

        //Now send my player's info to all the other players
        myPlayerNetworking.SendInfoAboutMyPlayerToNewPlayers();
    }

    //Server only method
    private void CalculateNumReadyPlayers() {
        // Server-only. It prunes destroyed entries from four stage lists, then counts two of them.
        // The game-loaded and loadout-ready counts feed allLobbyPlayersReady and
        // CheckForLoadoutReady.
        playersLoadedGame = playersLoadedGame.Where(item => item != null).ToList();
        playersLoadoutReady = playersLoadoutReady.Where(item => item != null).ToList();
        playersLoadedStableMainScene = playersLoadedStableMainScene.Where(item => item != null).ToList();
        playersLoadedSubInterior = playersLoadedSubInterior.Where(item => item != null).ToList();

        numPlayersLoadedGame = playersLoadedGame.Count;
        numPlayersLoadoutReady = playersLoadoutReady.Count;
    }

    //At start on the main menu, get our NAT Helper GUID
    private IEnumerator GetNatHelperGUID() {
        // The NAT helper's GUID turning nonzero is the only signal of internet access here. If it
        // never changes, this waits forever and hasInternetConnection stays false.
        while (myNATHelper.guid == 0) {
            yield return null;
        }
        // Unblocks WaitForInternetConnection and supplies the first condition of onlineReady.
        stillCheckingForInternet = false;
        hasInternetConnection = true;
        //Since they have internet now, check matchmaker stability
        CheckMatchmakerStability();
    }


    //Call the base method, then run our class
    public override void OnDoneConnectingToFacilitator(ulong guid) {
        // Stores the facilitator GUID in a static so other scripts can read it.
        base.OnDoneConnectingToFacilitator(guid);
        natHelperGUID = guid;
    }

    //Run on the server only from the matchmaker lobby behavior script
    //This is requiring a coroutine because the matchmaker object needs to be destroyed first.
    public void StartSpawnSubInteriorCoroutine() {
        // Started from a method so other scripts can begin the wait without running coroutines
        // themselves.
        StartCoroutine(SpawnSubInterior());
    }

    /// <summary>
    /// Waits until every player has loaded the sub interior, the interior root exists and
    /// readyToCreateSubInterior is set. Then it records the next scene for lobby members and moves
    /// all clients to the main scene.
    /// </summary>
    IEnumerator SpawnSubInterior() {
        //Wait for all the other players to connect
        while (playersLoadedSubInterior.Count < allPlayersInGame.Count || (GameControllerBehavior.subInteriorRoot == null) || !readyToCreateSubInterior) {
            yield return null;
        }
        Debug.Log("All players loaded sub interior!");
        if (SubmarineInteriorLoaderBehavior.singleton != null) {
            // The scene name is written to the loader and the Steam lobby before the change, so
            // lobby data already names the game scene when clients switch.
            SubmarineInteriorLoaderBehavior.singleton.NetworkHostCurrentSceneSynced = "StableMainScene";
            if (TeldavikSteamLobbyAttempt.singleton != null) {
                TeldavikSteamLobbyAttempt.singleton.HostWriteCurrentScenes();
            }
        }

        // One extra frame passes between writing the lobby scenes and the scene change.
        yield return null;

        // The server-driven change moves every connected client to StableMainScene.
        ServerChangeScene("StableMainScene");
    }

    public void StartCheckAllPlayersLoadedStableMainScene() {
        StartCoroutine(CheckAllPlayersLoadedStableMainScene());
    }

    IEnumerator CheckAllPlayersLoadedStableMainScene() {
        // Compares counts only, so it finishes as soon as the list is as long as allPlayersInGame,
        // whichever players those entries are.
        while (playersLoadedStableMainScene.Count < allPlayersInGame.Count) {
            yield return null;
        }
        allPlayersLoadedStableMainScene = true;
        Debug.Log("All players loaded stable main scene!");
    }

    //Run the whole extraction
    IEnumerator GetPublicIP() {
        //Get the external IP
        while (gettingPrimaryIPv4 || gettingPrimaryIPv6 || gettingSecondaryIP) {
            // Waits for the IPv4 and IPv6 web requests and any TCP fallback. A failed IPv4 request
            // sets gettingSecondaryIP in the same call that clears gettingPrimaryIPv4, so this
            // loop never sees all three false in between.
            yield return null;
        }

        // && binds before ||, so the base fields are copied when either family holds a value other
        // than null or "0". Both fields are copied together, including an empty or "Nil" one.
        if (externalIP != null && externalIP != "0" || externalIPv6 != null && externalIPv6 != "0") {
            Debug.Log("External IPV6: " + externalIPv6);
            Debug.Log("External IPV4: " + externalIP);
            publicIP = externalIP;
            publicIPv6 = externalIPv6;
        }
    }

    /// <summary>
    /// Starts the TCP fallback only after the NAT helper check has decided whether there is
    /// internet; otherwise it shows an error for two minutes.
    /// </summary>
    private IEnumerator WaitForInternetConnection() {
        while (stillCheckingForInternet) {
            yield return null;
        }
        if (hasInternetConnection) {
            FetchAlternateExternalIP();
        } else {
            TechLogCanvasBehavior.SetDisplayString("No internet connection.", 120);
            Debug.LogError("Cannot obtain alternate public IP because there is no internet connection.");
        }
    }

    /// <summary>
    /// Fills privateIP, privateIPv6 and allPrivateIPs from the interfaces that are up. It falls
    /// back to DNS for IPv6 and finally replaces anything unparsable with "Nil".
    /// </summary>
    private IEnumerator GetPrivateIP() {
        //give plenty of time for external IPs to be checked
        yield return null;
        // Three frames pass before the interfaces are read.
        yield return null;
        yield return null;

        //Now find the private ip
        NetworkInterface[] allInterfaces = new NetworkInterface[0];
        try {
            // If this throws, the array stays empty, so the else branch below also runs and sets
            // the same failure flag.
            allInterfaces = NetworkInterface.GetAllNetworkInterfaces();
        } catch (Exception e) {
            Debug.LogError("GetPrivateIP coroutine threw an exception when trying to get all network interfaces. " + e.Message);
            getAllAdaptersFailed = true;
            privateIP = "Nil";
        }

        // Within an interface the last IPv4 and the last non-link-local IPv6 address win. Across
        // interfaces the statics keep the last interface that had one, so on a machine with two
        // adapters the later one is used.
        if (allInterfaces.Length > 0) {
            foreach (var netIface in allInterfaces) {
                if (netIface != null) {
                    if (netIface.OperationalStatus == OperationalStatus.Up) {
                        string privIP = null;
                        string privIPv6 = null;

                        if (netIface.GetIPProperties() != null) {
                            foreach (var ip in netIface.GetIPProperties().UnicastAddresses) {
                                if (ip != null) {
                                    if (ip.Address.AddressFamily == AddressFamily.InterNetwork) {
                                        privIP = ip.Address.ToString();
                                        if (!String.IsNullOrEmpty(privIP)) {
                                            // Only non-empty strings overwrite the static, so a
                                            // bad entry cannot erase an address found earlier.
                                            privateIP = privIP;
                                        } else {
                                            Debug.LogError("NetworkManager attempted to assign a null or empty string to the privateIP field. This was blocked. privateIP currently reads as: " + privateIP);
                                        }

                                    } else if (ip.Address.AddressFamily == AddressFamily.InterNetworkV6 && !ip.Address.IsIPv6LinkLocal) {
                                        // Link-local IPv6 addresses are skipped because the
                                        // condition above rules them out.
                                        privIPv6 = ip.Address.ToString();
                                        if (!String.IsNullOrEmpty(privIPv6)) {
                                            privateIPv6 = privIPv6;
                                        } else {
                                            Debug.LogError("NetworkManager attempted to assign a null or empty string to the privateIPv6 field. This was blocked. privateIP currently reads as: " + privateIPv6);
                                        }
                                    }
                                } else {
                                    Debug.LogError("UnicastIPAddressInformation ip was null when running GetPrivateIP Coroutine.");
                                }
                            }
                            //Try to add a new pair
                            if (!String.IsNullOrEmpty(privIP) || !String.IsNullOrEmpty(privIPv6)) {
                                // Each pair holds this interface's own last addresses, separate
                                // from the statics that span all interfaces.
                                allPrivateIPs.Add(new IPNamePair(privIP, privIPv6, netIface.Name, netIface.NetworkInterfaceType));
                                Debug.Log("Added new private IP Name:" + netIface.Name + "; v4: " + privIP + "; v6: " + privIPv6);

                                // The upper-cased name is matched against fixed fragments, so any
                                // interface whose name contains one of them, whatever its case,
                                // triggers the two-minute warning.
                                string nameToCheck = netIface.Name.ToUpper();
                                //Warn if the interface looks like a VPN
                                if (nameToCheck.Contains("EVOLV") || nameToCheck.Contains("HAMACH") || nameToCheck.Contains("VPN") || nameToCheck.Contains("TUNNG") || nameToCheck.Contains("VIRTUAL")) {
                                    TechLogCanvasBehavior.SetDisplayString("Warning: VPN network interface " + netIface.Name + " was detected. Joining online games may not work until the VPN is fully disabled.", 120);
                                }
                            }
                        } else {
                            Debug.LogError("Couldn't get IP properties of network interface in GetPrivateIP Coroutine.");
                        }
                    }
                } else {
                    Debug.LogError("Network interface item was null in GetPrivateIP Coroutine.");
                }
            }
        } else {
            Debug.LogError("Network interface count was not greater than zero when running GetPrivateIP() coroutine!");
            getAllAdaptersFailed = true;
            privateIP = "Nil";
        }

        // DNS is only a fallback when no interface gave a usable IPv6; its exceptions are caught
        // here.
        if (String.IsNullOrEmpty(privateIPv6)) {
            //Try again..
            try {
                privateIPv6 = getLocalIPv6();
            } catch (Exception e) {
                Debug.LogError("Threw an exception when trying to getLocalIPv6 in GetPrivateIP() coroutine!" + e.Message);
            }
        }

        IPAddress v4Test;
        // Checked last, so later code sees either a parsable address or "Nil", never an empty or
        // null value.
        if (!string.IsNullOrEmpty(privateIP) && IPAddress.TryParse(privateIP, out v4Test)) {
            Debug.Log("Private IPv4 is valid. Reads as " + privateIP);
        } else {
            Debug.LogError("Private IPv4 is invalid. Reads as " + privateIP);
            Debug.Log("Changing private IPv4 to 'Nil'");
            privateIP = "Nil";
        }

        IPAddress v6Test;
        if (!string.IsNullOrEmpty(privateIPv6) && IPAddress.TryParse(privateIPv6, out v6Test)) {
            Debug.Log("Private IPv6 is valid. Reads as " + privateIPv6);
        } else {
            Debug.LogError("Private IPv6 is invalid. Reads as " + privateIPv6);

            Debug.Log("Changing Private IPv6 to 'Nil'");
            privateIPv6 = "Nil";
        }
    }

    private string ObfuscateIP(string initial) {
        char[] IPReadOut = initial.ToCharArray();
        for (int i = 4; i <= IPReadOut.Length; i++) {
            if (i < IPReadOut.Length) {
                IPReadOut[i] = '*';
            }
        }
        return new string(IPReadOut);
    }

    /// <summary>
    /// Returns the first non-link-local IPv6 address the host name resolves to, or null if there is
    /// none. Dns lookup exceptions reach the caller.
    /// </summary>
    private string getLocalIPv6() {
        foreach (IPAddress address in Dns.GetHostEntry(Dns.GetHostName()).AddressList) {
            if (address.AddressFamily == AddressFamily.InterNetworkV6 && !address.IsIPv6LinkLocal) {
                return address.ToString();
            }
        }
        return null;
    }

    private IEnumerator CheckForMiscellaneousOnlineConnectionTimeout() {
        int numTimesIteratorWasRun = 0;
        // Waits once for 20 seconds, so the counter logged below always reads 1.
        yield return new WaitForSeconds(20f);
        numTimesIteratorWasRun++;
        Debug.Log("Finished waiting for miscellaneous connection timeout " + numTimesIteratorWasRun + "time(s).");
        // A connect callback that ran before the 20 seconds are up has set the flag, which cancels
        // the failure.
        if (!ranMultiClientConnect) {
            MiscellaneousConnectionTimeout();
        }
    }

    /// <summary>
    /// Handles a connection attempt that timed out and ends the game.
    /// </summary>
    private void MiscellaneousConnectionTimeout() {
        // A missing Steam initialization gets its own message before the general failure is logged
        // and the game is ended.
        if (!SteamManager.Initialized) {
            TechLogCanvasBehavior.SetDisplayString("Failed to connect due to timeout. SteamManager not initialized.", 120);
            Debug.Log("SteamManager was not initialized when we timed out. Probably the cause of your problems");
        }
        InsightsLogger.SendFailedToConnect("Failed to connect", LANGame);
        Debug.LogError("Failed to connect.");
        TechLogCanvasBehavior.SetDisplayString("Failed to connect.", 120);
        // Clearing the offline scene keeps the base manager from loading its own scene on stop, so
        // the scene choice stays with CallFireOnGameEnd and the master restart.
        offlineScene = string.Empty;
        CallFireOnGameEnd();
    }


    //ABOVE, IP Checking Stuff
    //-------------------------------------------------------------


    //When the sub is constructed and the cave chunk is spawned, run this
    public IEnumerator CheckForAllPlayersLoadedCave() {
        // Compares counts only, then fires OnAllPlayersLoadedCave once; a null event is logged
        // rather than treated as an error.
        while (playersLoadedCave.Count < allPlayersInGame.Count) {
            yield return null;
        }
        Debug.Log("FIRING ON CAVE LOADED EVENT");
        if (OnAllPlayersLoadedCave != null) {
            OnAllPlayersLoadedCave();
        } else {
            Debug.LogError("NetworkManagerBehavior.OnAllPlayersLoadedCave() was null");
        }
    }

    /// <summary>
    /// Entry point for other scripts, which cannot run this instance's coroutine by themselves.
    /// </summary>
    public void StartCheckAllPlayersLoadedCave() {
        StartCoroutine(CheckForAllPlayersLoadedCave());
    }

    public void StartCheckForLeaveCave() {
        //Give a second to see if we're leaving the cave because
        //of a cave gen disconnect
        Invoke("CheckForLeaveCaveCoroutineStart", 1.0f);
    }

    /// <summary>
    /// Target of the delayed Invoke by name in StartCheckForLeaveCave, which starts the poll one
    /// second later.
    /// </summary>
    void CheckForLeaveCaveCoroutineStart() {
        StartCoroutine(CheckForLeaveCave());
    }

    public IEnumerator CheckForLeaveCave() {
        // Polls every 0.1 s while the AI director says the cave is active. Work is done only on
        // the server while the sub engine has power, and at most once, because the loop breaks
        // after handling.
        while (AIDirectorBehavior.inCave) {
            if (myPlayerNetworking != null && myPlayerNetworking.isServer && GameControllerBehavior.subStats != null &&
                GameControllerBehavior.subStats.subEnginePower > 0) {

                //Hax, check to see if none of the players think they are still in a cave
                bool noPlayersInCave = true;
                // Any one player whose HandleCaves still reports the cave blocks the exit; players
                // without the component do not count.
                foreach (var pl in allPlayersInGame) {
                    var handleCaves = pl.GetComponent<HandleCaves>();
                    if (handleCaves != null && handleCaves.inCave) {
                        noPlayersInCave = false;
                        break;
                    }
                }
                if (noPlayersInCave) {

                    //Move all bots that are not in a cave and alive to the petard chamber area where the sub is
                    Debug.Log("Moving bots to sub");
                    // Every NPC that is not known to be outside the cave is moved to the hatch
                    // position so it travels with the sub. Dead single-life NPCs are skipped, and
                    // for reusable dead ones their skeleton is moved instead.
                    var monsters = FindObjectsOfType<NPC_Module_AI>();
                    foreach (var m in monsters) {
                        var health = m.GetComponent<NPC_Module_Health>();
                        var handleCaves = m.GetComponent<HandleCaves>();

                        //Skip over this monster if we are certain it is in the cave.
                        if (handleCaves != null && !handleCaves.inCave) {
                            // Only an NPC whose HandleCaves exists and reports outside the cave is
                            // skipped; an NPC without the component is moved.
                            continue;
                        }

                        var bodyToMove = m.gameObject;
                        // Reads health without a null check, so every NPC_Module_AI here is
                        // assumed to carry NPC_Module_Health.
                        if (health.dead) {
                            if (health.livesOnce) {
                                //This guy is dead; skip it.
                                continue;
                            } else {
                                //This is the skeleton object. Use this instead of the main object, since it is going to be the visible "body".
                                bodyToMove = health.skeletonInstance;
                            }
                        }

                        //Yes, we use the interior hatch position because that is where the subroot, petard chamber etc are because
                        //we changed locations in the 'seamless' transition. HatchBehavior is now the ladder position exactly below the dock.
                        bodyToMove.transform.position = GameControllerBehavior.hatchBehavior.gameObject.transform.position;
                    }

                    //Tell everyone to go back to the sub
                    Debug.Log("Firing OnLeaveCave()");
                    if (LeaveCave != null) {
                        try {
                            LeaveCave();
                        } catch (Exception e) {
                            Debug.LogError("NetworkManagerBehavior.LeaveCave() threw exception: " + e);
                        }
                    } else {
                        Debug.LogError("NetworkManagerBehavior.LeaveCave() was null");
                    }

                    // Resetting the cave counters lets the next cave visit count its loaded
                    // players from zero.
                    numPlayersLoadedCave = 0;

                    playersLoadedCave.Clear();
                    break;
                }
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Must run on the server, since NetworkServer.Spawn makes the new object exist on every
    /// client. The instance is returned for further setup.
    /// </summary>
    public GameObject MakeCaveEnemy(GameObject enemyPrefab, Vector3 pos) {
        GameObject enemy = Instantiate(enemyPrefab, pos, Quaternion.identity);
        NetworkServer.Spawn(enemy);
        return enemy;
    }

    public GameObject MakeCaveTreasure(GameObject treasurePrefab, Vector3 pos) {
        GameObject treasure = Instantiate(treasurePrefab, pos, Quaternion.identity);
        NetworkServer.Spawn(treasure);
        return treasure;
    }

    //The server runs this Coroutine
    public void StartCheckForLoadoutReady() {
        StartCoroutine(CheckForLoadoutReady());
    }

    //Run this at the start to check to make sure all the players are ready now; if they are ready, start the game
    IEnumerator CheckForLoadoutReady() {
        Debug.Log("Entering CheckForLoadoutReady");
        while (true) {
            // Needs at least one connected player, then waits until the ready count reaches the
            // player count. With 3 players it fires when 3 are ready; it fires once and the loop
            // ends.
            if (numPlayersLoadoutReady >= allPlayersInGame.Count && numPlayers >= 1) {
                gameStarted = true;
                Debug.Log("Firing OnAllPlayersLoadoutRead()");
                if (OnAllPlayersLoadoutReady != null) {
                    OnAllPlayersLoadoutReady();
                } else {
                    Debug.LogError("NetworkManagerBehavior.OnAllPlayersLoadoutRead() was null.");
                }

                break;
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    //Run when the host is ready to load the game
    public void ChangeToGameScene() {
    }

    //Call from the host to start the game
    public void StartGame() {
        if (OnStartGame != null) {
            Debug.Log("Starting game");
            OnStartGame();
        } else {
            Debug.LogError("NetworkManagerBehavior.OnStartGame() was null");
        }
    }

    IEnumerator CheckGameOverConditions() {
        while (true) {
            // The crewMembers.Count > 0 guard keeps an empty crew from meeting the 0 >= 0 death
            // condition below on the first frame.
            bool shouldCheckGameOver = (crewMembers.Count > 0 && GameControllerBehavior.subStats != null && myPlayerNetworking != null && myPlayerNetworking.isServer);

            if (shouldCheckGameOver) {
                // The game ends when the sub has no health and its explode countdown has run out,
                // or when every crew member is dead, for example 4 deaths with a crew of 4.
                if ((GameControllerBehavior.subStats.subHealth <= 0 && GameControllerBehavior.subStats.explodeCountdownTimer <= 0.0f)
                    || numPlayersDead >= crewMembers.Count) {

                    //Tell everyone to call fire game over
                    myPlayerNetworking.CallCmdSendGameOver();
                    Debug.Log("Send message to fire game over");
                    break;
                }
            }

            yield return null;
        }
    }

    //Call this from the host at the show stats overlay
    public void FireOnStartLoadout() {

        // Set before firing so the flag is recorded even if a handler throws.
        firedOnStartLoadout = true;

        try {

            if (OnStartLoadout != null) {
                OnStartLoadout();
                Debug.Log("OnStartLoadout fired");
            } else {
                Debug.LogError("NetworkManagerBehavior.OnStartLoadout() was null");
            }

        } catch (Exception) {
            Debug.LogError("Threw an exception running OnStartLoadout() from NetworkManagerBehavior.cs");
        }

    }

    //Call from the host to show the stats overlay
    public void FireOnGameOver() {
        Debug.Log("FireOnGameOver called");

        // The latch makes repeated calls, for example from several clients' messages, log and fire
        // OnGameOver only once.
        if (!gameOverFired) {
            gameOverFired = true;

            //Calculate Insights data
            try {
                // Only the server sends the game-ended insight. Any failure finding the level
                // generator is swallowed so the event still fires.
                if (myPlayerNetworking.isServer) {
                    GameObject extLevelGen = GameObject.Find("obj_ExteriorLevelGenerator");
                    ExteriorLevelGeneratorBehavior levelGen = extLevelGen.GetComponent<ExteriorLevelGeneratorBehavior>();
                    string waterType = ((GlobalStats.WaterType)levelGen.waterType).ToString();
                    InsightsLogger.SendGameEnded(waterType, GlobalStats.globalDepth, NetworkManagerBehavior.crewMembers.Count);
                }
            } catch (Exception) {

            }

            Debug.Log("Firing OnGameOver()");
            if (OnGameOver != null) {
                OnGameOver();
            } else {
                Debug.LogError("NetworkManagerBehavior.OnGameOver() was null");
            }
        }
    }

    /// <summary>
    /// A cheap early check; FireOnGameEnd keeps its own guard, because a call can arrive before the
    /// flag is set.
    /// </summary>
    public void CallFireOnGameEnd(string finalSceneName = "PlayMenu") {
        if (!firedOnGameEndEvent) {
            StartCoroutine(FireOnGameEnd(finalSceneName));
        }
    }

    //Call from the host or a client when they are finished with the stats overlay and the game is complete
    //--Needs to be called by the server, or call its own event which would call a user command
    private IEnumerator FireOnGameEnd(string finalSceneName) {
        // Tears the session down in a fixed order. It releases consoles, stops readiness and
        // matchmaking, fires the end events, saves stats, clears game statics and events, then
        // closes connections and resets the NAT fields before the restart. Each step has its own
        // try so one failure does not skip the rest.
        Debug.Log("Starting FireOnGameEnd.");
        // hasDisabled is cleared when the manager is enabled and set true here, so each manager
        // ends its game once. It is skipped while the application is quitting.
        if (!hasDisabled && !GlobalStats.applicationIsQuitting) {
            // Set before any work so a second CallFireOnGameEnd in the meantime is refused.
            firedOnGameEndEvent = true;



            hasDisabled = true;
            Debug.Log("NetworkManagerBehavior set 'hasDisabled' to true in FireOnGameEnd()");

            try {
                // Consoles are released while the local player still exists and commands can still
                // be sent.
                RemoveSubAndCannonAuthority();
            } catch (Exception) {
                Debug.LogError("Threw an exception when trying to remove sub and cannon authority.");
            }

            // Keeps the base manager from loading its own offline scene when the host or client
            // stops below, leaving the scene to BeginMasterRestart.
            offlineScene = string.Empty;

            // Marking all clients not ready on the server pauses state traffic to them before they
            // are disconnected.
            if (NetworkServer.active) {
                try {
                    NetworkServer.SetAllClientsNotReady();
                } catch (Exception) {
                    Debug.LogError("Threw an exception when running NetworkServer.SetAllClientsNotReady()");
                }
            }
            // Stops any matchmaker left from joining or the stability check before the events run.
            if (matchMaker != null) {
                try {
                    StopMatchMaker();
                } catch (Exception) {
                    Debug.LogError("Threw an exception when stopping matchmaker in FireOnGameEnd()");
                }
            }

            // The three end events fire in order, early, normal, then late, so handlers can rely
            // on that sequence. StopDiscoveryBroadcast is subscribed to the early one.
            try {
                if (OnGameEndEarly != null) {
                    OnGameEndEarly();
                }
            } catch (Exception e) {
                Debug.LogError("OnGameEndEarly threw exception: " + e.Message);
            }

            try {
                if (OnGameEnd != null) {
                    OnGameEnd();
                }
            } catch (Exception e) {
                Debug.LogError("OnGameEnd threw exception: " + e.Message);
            }

            try {
                if (OnGameEndLate != null) {
                    OnGameEndLate();
                }
            } catch (Exception e) {
                Debug.LogError("OnGameEndLate threw exception: " + e.Message);
            }

            //Try to save the data before the statics are cleaned up
            if (!CheatCheckerBehavior.cheatedOrCustomGame) {
                // Saved before RunSpecialCasesCleanup, which resets GlobalStats game statics and
                // calls CheatCheckerBehavior's after-save clear.
                try {
                    GlobalStats.SaveStatData();
                    GlobalStats.SaveRank();
                } catch (Exception e) {
                    Debug.LogError("Failed to save stat data in FireOnGameEnd routine: " + e.Message);
                }
            }

            try {
                // Runs after the events and the save, since those may still read the statics it
                // clears.
                RunSpecialCasesCleanup();
            } catch (Exception e) {
                Debug.LogError("Threw error when running NetworkManagerBehavior.RunSpecialCasesCleanup(): " + e.Message);
            }

            try {
                // Events are cleared only after all three have fired, so no subscriber is lost
                // before its turn.
                AllEventsNull();
            } catch (Exception e) {
                Debug.LogError("Threw exception when running NetworkManagerBehavior.AllEventsNull(): " + e.Message);
            }

            // Runs alongside this coroutine. Its own 0.1 s wait before StopHost or StopClient
            // normally passes within the 0.16 s wait below.
            StartCoroutine(CleanupConnectionsPrirenoMethod());

            // Gives the disconnects and the stop time to run before the NAT fields they may still
            // use are reset.
            yield return new WaitForSeconds(0.16f);

            try {
                // Reset last, after connections have stopped.
                CleanUpNATTraversalShit();
            } catch (Exception e) {
                Debug.LogError("Threw exception when running NetworkManagerBehavior.CleanUpNATTraveraslShit(): " + e.Message);
            }

            // Loads finalSceneName, by default "PlayMenu", through the master restarter, which
            // ends this teardown.
            MasterRestarterBehavior.singleton.BeginMasterRestart(finalSceneName);

        } else {
            Debug.LogError("Tried to run FireOnGameEnd but hasDisabled was true in NetworkManagerBehavior.");
        }
    }

    /// <summary>
    /// Runs all statics cleanup for game-specific statics. Should not be truly necessary, but done to guarantee stability.
    /// </summary>
    private void RunSpecialCasesCleanup() {
        // Each call resets another script's statics; the cheat checker's clear comes after the
        // stats save in FireOnGameEnd.
        LobbyManagerBehavior.ClearAllStatics();
        OnlineMenuBehavior.ClearAllStatics();
        GlobalStats.ResetAllGameSpecificStatics();
        ExteriorEnemyHealth.ClearAllStatics();
        CaveGenerationAdvisorBehavior.ClearAllStatics();
        CaveSceneBehavior.ClearAllStatics();
        CaveChunkBehavior.ClearAllStatics();
        GoldControllerBehavior.ClearAllStatics();
        CheatCheckerBehavior.ClearAllStaticsAfterSave();
        LoadoutPlayerPanelBehavior.ClearAllStatics();
        ChatTextColorPicker.ClearAllStatics();
        ReferenceAssociator.ClearAllStatics();
        Relic_InGameBehavior.ClearAllStatics();
        CannonBehaviour.ClearAllStatics();
        ChatBoxSwitch.ClearAllStatics();
        GameSessionOptions.ClearAllStatics();
        LoadoutBehavior.ClearAllStatics();
        MoveSubmarine.ClearAllStatics();
        TopChunkLoadTriggerBehavior.ClearAllStatics();
        BottomChunkLoadTriggerBehavior.ClearAllStatics();
        SetSortingLayer.ClearAllStatics();
        ShopCaseBehavior.ClearAllStatics();
        SubmarineHatchBehavior.ClearAllStatics();
        WeaponsFactory.ClearAllStatics();
    }

    private void CleanUpNATTraversalShit() {
        // Puts the base manager's connection, address and match fields back to their empty state.
        // The done-fetching flags become false and handlers and servers get fresh collections, so
        // the next session starts clean.
        clientMsgHandlers = new Dictionary<short, NetworkMessageDelegate>();
        deferredConnections = new List<NetworkConnection>();
        directClient = null;
        externalIP = null;
        externalIPSource = null;
        externalIPv6 = null;
        externalIPv6Source = null;
        hasEverConnected = false;
        hostExternalIP = null;
        hostExternalIPv6 = null;
        hostInternalIP = null;
        hostInternalIPv6 = null;
        isDoneFetchingExternalIPv4 = false;
        isDoneFetchingExternalIPv6 = false;
        matchID = NetworkID.Invalid;
        matchmakingNodeID = default(NodeID);
        natHelper = null;
        natServers = new List<ExternalServer>();
        punchthroughClient = null;
        relayClient = null;
        topo = null;
    }

    /// <summary>
    /// Gives up the navigation or weapons console if the local player is using it, by asking the
    /// server through a command with false. Failures are only logged.
    /// </summary>
    private void RemoveSubAndCannonAuthority() {
        //Try to take control away from the cannon and the sub
        try {
            if (GameControllerBehavior.submarine != null) {
                var navControl = FindObjectOfType<NavigationConsoleBehavior>();
                if (navControl.playerUsing == myLocalPlayer) {
                    myPlayerNetworking.CallCmdRequestConsoleAccess(navControl.gameObject, myLocalPlayer, false);
                }
            }
            if (GameControllerBehavior.cannon != null) {
                var cannonControl = FindObjectOfType<WeaponsConsoleBehavior>();
                if (cannonControl.playerUsing == myLocalPlayer) {
                    myPlayerNetworking.CallCmdRequestConsoleAccess(cannonControl.gameObject, myLocalPlayer, false);
                }
            }
        } catch (Exception) {
            Debug.LogError("RemoveSubAndCannonAuthority() threw an exception.");
        }
    }

    private IEnumerator CleanupConnectionsPrirenoMethod() {
        if (NetworkServer.active) {
            // NetworkServer.connections can contain null slots, hence the null and isConnected
            // checks. Each disconnect has its own try so one bad connection does not stop the
            // rest.
            foreach (var connection in NetworkServer.connections) {
                try {
                    if (connection != null && connection.isConnected) {
                        connection.Disconnect();
                    }
                } catch (Exception e) {
                    Debug.LogError("Caught exception running CleanupConnectionsPrirenoMethod for each connection in NetworkServer.connections: " + e.Message);
                }
            }
            // A short pause lets the disconnects go out before the host stops.
            yield return new WaitForSeconds(0.1f);
            try {
                StopHost();
            } catch (Exception e) {
                Debug.LogError("Caught exception running StopHost(): " + e.Message);
            }
        } else {
            try {
                // A client may hold a direct, a punchthrough or a relay connection. Each is closed
                // separately before StopClient.
                if (directCon != null && directCon.isConnected) {
                    directCon.Disconnect();
                }
            } catch (Exception e) {
                Debug.LogError("Caught exception disconecting directCon: " + e.Message);
            }
            try {
                if (punchthroughCon != null && punchthroughCon.isConnected) {
                    punchthroughCon.Disconnect();
                }
            } catch (Exception e) {
                Debug.LogError("Caught exception disconecting punchthroughCon: " + e.Message);
            }
            try {
                if (relayCon != null && relayCon.isConnected) {
                    relayCon.Disconnect();
                }
            } catch (Exception e) {
                Debug.LogError("Caught exception disconnecting relayCon: " + e.Message);
            }

            yield return new WaitForSeconds(0.1f);
            try {
                StopClient();
            } catch (Exception e) {
                Debug.LogError("Caught exception running StopClient(): " + e.Message);
            }
        }
    }

    /// <summary>
    /// Stops the host when this process is or acts as the server. Otherwise it shuts down the
    /// client and destroys the local copies of every player, its own last.
    /// </summary>
    private void BreakAllNetworkConnections() {
        if (NetworkServer.active || (myPlayerNetworking != null && myPlayerNetworking.isServer)) {
            try {
                StopHost();
            } catch (Exception) {
                Debug.LogError("StopHost() threw an exception.");
            }
        } else if (NetworkClient.active || (myPlayerNetworking != null && myPlayerNetworking.isClient)) {
            try {
                NetworkClient.ShutdownAll();
                StopClient();

                // Remote player objects are destroyed first; the local player is destroyed
                // separately after the loop.
                foreach (var playerGO in allPlayersInGame) {
                    if (playerGO != null && playerGO != myLocalPlayer) {
                        Destroy(playerGO);
                    }
                }
                if (myLocalPlayer != null) {
                    Destroy(myLocalPlayer);
                }

            } catch (Exception) {
                Debug.LogError("StopClient() threw an exception.");
            }

        }
        clientConnectionActuallyUsed = null;
    }

    //Broadcast stuff---------------------------------------------
    //------------------------------------------------------------
    private void StartDiscoveryBroadcast() {
        //If there's no lanLobbyname or if our private ip is not yet known, try again.
        if (!string.IsNullOrEmpty(privateIP) && !string.IsNullOrEmpty(LANLobbyName)) {
            // Initialize runs only when discovery is not already running, and StartAsServer below
            // is guarded the same way, so repeated calls only refresh the broadcast text.
            if (!myNetworkDiscovery.running) {
                myNetworkDiscovery.Initialize();
            }
            currentScene = SceneManager.GetActiveScene().name;
            myNetworkDiscovery.broadcastData = privateIP + "|" +
                privateIPv6 + "|" +
                LANLobbyName + "|" +
                Mathf.Max(crewMembers.Count, numSteamPlayers) + "|" +
                currentScene + "|" +
                submarineScene;
            // The 250 interval matches the 0.25 s step of UpdateBroadcastData.
            myNetworkDiscovery.broadcastInterval = 250;
            if (!myNetworkDiscovery.running) {
                myNetworkDiscovery.StartAsServer();
                // Only one refresh coroutine is started for the life of the handle.
                if (BroadcastUpdateRoutine == null) {
                    BroadcastUpdateRoutine = StartCoroutine(UpdateBroadcastData());
                }
                Debug.Log("Network Discovery broadcasting started as server");
            }

        } else {
            //Invoke tells this function to run again to attempt the broadcast start again. Repeat as needed.
            Invoke("StartDiscoveryBroadcast", 0.25f);
        }
    }

    /// <summary>
    /// Alternates each 0.25 s between stopping a running broadcast and restarting it with fresh
    /// data, so the text changes about every 0.5 s. It runs until game over or game end, then stops
    /// the broadcast.
    /// </summary>
    private IEnumerator UpdateBroadcastData() {
        while (!gameOverFired && !firedOnGameEndEvent) {
            // Stop and restart happen on separate passes; the broadcast data is rebuilt only on
            // the restart pass.
            if (myNetworkDiscovery.running) {
                myNetworkDiscovery.StopBroadcast();
            } else {
                myNetworkDiscovery.Initialize();
                if (!string.IsNullOrEmpty(SubmarineInteriorLoaderBehavior.selectedSubmarineScene)) {
                    submarineScene = SubmarineInteriorLoaderBehavior.selectedSubmarineScene;
                }
                currentScene = SceneManager.GetActiveScene().name;

                // When players replace bots the count uses actual players, otherwise the crew
                // (bots included). Either way it is at least the Steam lobby size; for example 2
                // crew and 3 Steam players give 3.
                int playerCount = 1;
                if (GameSessionOptions.staticPlayersReplaceBots) {
                    playerCount = Mathf.Max(allPlayersInGame.Count, numSteamPlayers);
                } else {
                    playerCount = Mathf.Max(crewMembers.Count, numSteamPlayers);
                }

                myNetworkDiscovery.broadcastData = privateIP + "|" +
                    privateIPv6 + "|" +
                    LANLobbyName + "|" +
                    playerCount + "|" +
                    currentScene + "|" +
                    submarineScene + "|";
                myNetworkDiscovery.broadcastInterval = 250;
                myNetworkDiscovery.StartAsServer();
            }
            yield return new WaitForSeconds(0.25f);
        }
        if (myNetworkDiscovery != null) {
            try {
                myNetworkDiscovery.StopBroadcast();
            } catch (Exception e) {
                Debug.LogError("Ran into error stopping network discovery broadcast: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Subscribed to OnGameEndEarly, so the broadcast stops as soon as a game starts ending.
    /// </summary>
    private void StopDiscoveryBroadcast() {
        if (myNetworkDiscovery.running) {
            try {
                myNetworkDiscovery.StopBroadcast();
                Debug.Log("Discovery broadcasting/listening stopped");
            } catch (Exception) {
                Debug.LogError("Threw an exception stopping discovery broadcast.");
            }
        }
    }

    /// <summary>
    /// Client mode only listens for host broadcasts; it has no retry and no data of its own.
    /// </summary>
    public void StartListeningForLANBroadcasts() {
        myNetworkDiscovery.Initialize();
        myNetworkDiscovery.StartAsClient();
        Debug.Log("Network Discovery broadcast listening started as client");
    }

    //Obtain the IPv4 address and run the appropriate methods leading from that.
    private IEnumerator GetIPv4Address() {
        // A failed request or an unparsable body both clear the IPv4 fields and start the TCP
        // fallback.
        UnityWebRequest web = UnityWebRequest.Get(webIPv4SourceAddress);
        yield return web.Send();

        // Cleared before the fallback starts, which sets gettingSecondaryIP in the same frame, so
        // GetPublicIP keeps waiting.
        gettingPrimaryIPv4 = false;
        if (web.isNetworkError) {
            Debug.LogError("Invalid IPv4 address output. Fetching alternate external IP");
            externalIP = string.Empty;
            publicIP = string.Empty;
            firstIPCheckerFailed = true;
            FetchAlternateExternalIP();
        } else {
            byte[] data = web.downloadHandler.data;
            string ipv4String = Encoding.UTF8.GetString(data);
            ipv4String = ipv4String.Replace("\r", string.Empty);
            ipv4String = ipv4String.Replace("\n", string.Empty);
            Debug.Log("GetIPv4 Address returned: " + ipv4String);

            //Validate the IP;
            IPAddress ipv4Address;
            // Both the base externalIP and the static publicIP get the same value, so readers of
            // either agree.
            if (!string.IsNullOrEmpty(ipv4String) && IPAddress.TryParse(ipv4String, out ipv4Address)) {
                Debug.Log("Valid IPv4 address");
                externalIP = ipv4String;
                publicIP = ipv4String;
            } else {
                Debug.LogError("Invalid IPv4 address output. Fetching alternate external IP");
                externalIP = string.Empty;
                publicIP = string.Empty;
                firstIPCheckerFailed = true;
                FetchAlternateExternalIP();
            }
        }
    }

    //Obtain the IPv6 address as a preference that stands over the other source.
    //This needs to remain separate from the IPv4 method to avoid Coroutine termination.
    private IEnumerator GetIPv6Address() {
        // Runs as its own coroutine so a slow or failed IPv6 request does not hold up the IPv4
        // result.
        UnityWebRequest web = UnityWebRequest.Get(webIPv6SourceAddress);
        yield return web.Send();

        // On a network error the IPv6 fields are left as they were; only an unparsable reply sets
        // them to "Nil".
        gettingPrimaryIPv6 = false;
        if (web.isNetworkError) {
            Debug.LogError("Couldn't get IPv6 address from " + webIPv6SourceAddress);
        } else {
            byte[] data = web.downloadHandler.data;
            string ipv6String = Encoding.UTF8.GetString(data);
            Debug.Log("GetIPv6 Address returned: " + ipv6String);

            ipv6String = ipv6String.Replace("\r", string.Empty);
            ipv6String = ipv6String.Replace("\n", string.Empty);

            IPAddress ipv6Address;
            if (!String.IsNullOrEmpty(ipv6String) && IPAddress.TryParse(ipv6String, out ipv6Address)) {
                Debug.Log("Valid IPv6 address");
                externalIPv6 = ipv6String;
                publicIPv6 = ipv6String;
            } else {
                Debug.LogError("Invalid IPv6 address output");
                externalIPv6 = "Nil";
                publicIPv6 = "Nil";
            }
        }
    }

    /// <summary>
    /// Sets gettingSecondaryIP before connecting, so GetPublicIP keeps waiting until ReadExternalIP
    /// clears it, or the connect callback does when the connection fails.
    /// </summary>
    private void FetchAlternateExternalIP() { //This checks for an alternate IP on top of what was validated from ICanHazIP's api.
        //This method is for players behind carrier grade NATs.
        gettingSecondaryIP = true;
        TechLogCanvasBehavior.SetDisplayString("First attempt to get public IP failed. Trying alternate source now...", 120);
        // A new TcpClient for each attempt. BeginConnect returns at once and
        // ReadAlternateExternalIP runs when the connect completes or fails.
        IPFetcher = new TcpClient();
        IPFetcher.BeginConnect(alternateIPSourceAddress, alternateIPSourcePort, new AsyncCallback(ReadAlternateExternalIP), null);
        Debug.Log("Beginning external IP connection.");
    }


    /// <summary>
    /// Completes the connect. On failure it marks the fallback failed and clears gettingSecondaryIP
    /// so GetPublicIP can finish; otherwise it reads the reply now or polls until the stream can be
    /// read.
    /// </summary>
    void ReadAlternateExternalIP(IAsyncResult results) {
        //Reads the address that the alternate source feeds back to our client stream.
        try {
            // EndConnect throws when the connect failed, which is what routes failure into the
            // catch.
            IPFetcher.EndConnect(results);
        } catch (Exception e) {
            Debug.LogError("Alternate public IP source could not be reached: " + e.Message);
            secondIPCheckerFailed = true;
            IPFetcher.Close();
            gettingSecondaryIP = false;
            return;
        }
        stream = IPFetcher.GetStream();
        if (stream.CanRead) {
            ReadExternalIP();
            Debug.Log("Stream can be read");
        } else {
            WaitForResponse();
            Debug.Log("Waiting for response.");
        }
    }

    /// <summary>
    /// Reads the whole reply as ASCII, strips line breaks, parses it, and stores it as the public
    /// address on success. It always closes the client and clears gettingSecondaryIP at the end, so
    /// GetPublicIP is released either way.
    /// </summary>
    void ReadExternalIP() {
        byte[] buffer = new byte[1024];
        StringBuilder strBuild = new StringBuilder();
        int readVal = 0;
        do {
            // The first Read blocks until data arrives or the connection closes; the loop goes on
            // only while more bytes are already buffered.
            readVal = stream.Read(buffer, 0, buffer.Length);
            strBuild.AppendFormat("{0}", Encoding.ASCII.GetString(buffer, 0, readVal));
        } while (stream.DataAvailable);

        Debug.Log("Amazon external IP message: " + strBuild.ToString());
        string convertedString = strBuild.ToString();
        convertedString = convertedString.Replace("\r", string.Empty);
        convertedString = convertedString.Replace("\n", string.Empty);
        // Starting from IPAddress.None means an empty reply counts as failure without parsing.
        // TryParse sets the value to null on a bad string, which the check below also rejects.
        IPAddress addressToTest = IPAddress.None;
        if (!String.IsNullOrEmpty(convertedString)) {
            IPAddress.TryParse(convertedString, out addressToTest);
        }

        if (addressToTest != null && addressToTest != IPAddress.None) {
            Debug.Log("Successfully parsed new address from Amazon!");
            TechLogCanvasBehavior.SetDisplayString("Alternate public IP source succeeded!", 120);

            externalIP = convertedString;
            publicIP = convertedString;

            // Only a link-local, multicast or site-local IPv6 reply is copied to the IPv6 fields.
            // Any other address, including every IPv4 reply, sets IPv6 to "Nil" and marks the
            // second checker failed.
            bool testIP6 = addressToTest.IsIPv6LinkLocal || addressToTest.IsIPv6Multicast || addressToTest.IsIPv6SiteLocal;
            if (testIP6) {
                externalIPv6 = convertedString;
                publicIPv6 = convertedString;
                TechLogCanvasBehavior.SetDisplayString("Warning: You have an IPv6 address. Other players will have trouble joining your online games. Try joining instead while devs fix the issue.", 500);
            } else {
                externalIPv6 = "Nil";
                publicIPv6 = "Nil";
                secondIPCheckerFailed = true;
            }
        } else {
            secondIPCheckerFailed = true;
            Debug.LogError("Data returned from Amazon was an invalid IP address!");
            TechLogCanvasBehavior.SetDisplayString("Alternate public IP source failed to return IP", 120);
        }
        IPFetcher.Close();
        gettingSecondaryIP = false;

    }

    void WaitForResponse() {
        if (stream.CanRead) {
            ReadExternalIP();
        } else {
            // Retries about once a frame through Invoke until the stream can be read.
            Invoke("WaitForResponse", Time.deltaTime);
        }
    }

    /// <summary>
    /// Runs once the NAT helper reports a GUID. It lists up to 5 matches only to find out whether
    /// matchmaking answers; TestMatchListing acts on the result.
    /// </summary>
    private void CheckMatchmakerStability() {

        Debug.Log("Testing for matchmaker stability...");
        if (matchMaker == null) {
            matchMaker = gameObject.AddComponent<NetworkMatch>();
        }

        matchMaker.ListMatches(0, 5, string.Empty, false, 0, 0, TestMatchListing);
    }

    /// <summary>
    /// Marks the check done, which onlineReady requires. Relay and matchmaking are switched on or
    /// off together depending on whether the listing worked, and then the matchmaker is stopped.
    /// </summary>
    private void TestMatchListing(bool success, string extendedInfo, List<MatchInfoSnapshot> matchList) {
        checkedMatchmakerStability = true;

        if (!success) {
            Debug.LogWarning("Unity matchmaking is not stable. Disabling relay and matchmaking.");
            connectRelay = false;
            useUnityMatchmaking = false;
        } else {
            Debug.Log("Unity matchmaking is currently stable. Allowing relay and matchmaking.");
            connectRelay = true;
            useUnityMatchmaking = true;
        }

        // The matchmaker is stopped right after the test; StartClientFromSteamLobby adds a new one
        // when it needs to list matches.
        if (matchMaker != null) {
            //Now destroy the matchmaker
            StopMatchMaker();
            Debug.Log("Destroying matchmaker object after stability check.");
        }
    }

    //Remove a bot if we have 4 or more players
    private void RemoveBotIfNewPlayerJoins() {
        // Server-only. It counts removable bots plus players; at 4 or more it asks the server to
        // destroy the last removable bot in crewMembers. For example 2 players and 2 removable
        // bots give 4, so one bot goes.
        if (myPlayerNetworking != null && myPlayerNetworking.isServer) {
            //First, count the number of bots
            int numBots = 0;

            foreach (var gO in crewMembers) {
                var c = gO.GetComponent<CrewMember>();
                if (c != null && c.isBot && c.canRemove) {
                    numBots++;
                }
            }

            // Non-removable bots are not counted, so they never push the total over the limit.
            int numTotalPlayers = numBots + allPlayersInGame.Count;

            //If we have 4 or more crew members, then delete a bot
            if (numTotalPlayers >= 4) {
                //Loop through objects backwards until we find a bot.
                Debug.Log("More than 4 crew members have been found. Looking for bot to remove from game...");
                // Scans backwards so the most recently listed removable bot is chosen, and only
                // one is removed per call.
                for (int i = crewMembers.Count - 1; i >= 0; i--) {
                    var go = crewMembers[i];
                    if (go != null) {
                        CrewMember c = go.GetComponent<CrewMember>();
                        if (c != null && c.isBot && c.canRemove) {
                            Debug.Log("Requesting destruction of bot " + go.name);
                            myPlayerNetworking.CallCmdRequestDestroyObject(go);
                            return;
                        }
                    }
                }
                Debug.LogError("Failed to find a bot to remove from game.");
            }
        }
    }

    /// <summary>
    /// Marks the connection as made, which cancels the pending timeout. The first success also
    /// sends the insight, marked online unless this is a LAN game.
    /// </summary>
    public override void OnMultiClientConnect(NetworkConnection conn) {
        base.OnMultiClientConnect(conn);
        try {
            // The insight call is wrapped so a logging failure cannot keep ranMultiClientConnect
            // from being set.
            if (!loggedConnected) {
                InsightsLogger.SendSuccessfulConnect(!LANGame);
                loggedConnected = true;
            }
        } catch (Exception) {

        }

        Debug.Log("Ran OnMultiClientConnect");
        ranMultiClientConnect = true;
    }

    /// <summary>
    /// Called on the client when it disconnects from the server. You do not need to call the base method in a derived class.
    /// </summary>
    /// <param name="conn">Connection that disconnect.</param>
    /// 
    public override void OnClientDisconnect(NetworkConnection conn) {
        //Call base first
        base.OnClientDisconnect(conn);

        // Any client disconnect ends the game and returns to the default scene; non-LAN games also
        // report it.
        TechLogCanvasBehavior.SetDisplayString("Disconnected.", 120);
        Debug.LogWarning("OnClientDisconnect was called");

        // Cleared so the base manager does not load its own offline scene before CallFireOnGameEnd
        // takes over.
        offlineScene = string.Empty;

        try {
            if (!LANGame) {
                InsightsLogger.SendDisconnected();
            }
        } catch (Exception e) {
            Debug.LogError(e.Message);
        }
        CallFireOnGameEnd();
    }

    public override void OnMultiClientDisconnect(NetworkConnection conn) {
        base.OnMultiClientDisconnect(conn);
        Debug.Log("OnMultiClientDisconnect ran.");
    }

    public override void OnHolePunchedClient(int natListenPort, int natConnectPort, bool success) {
        base.OnHolePunchedClient(natListenPort, natConnectPort, success);

        if(!success) {
            Debug.LogError("Client Punchthrough failed.");
        }
    }

    public override void OnHolePunchedServer(int natListenPort, ulong clientGUID) {
        base.OnHolePunchedServer(natListenPort, clientGUID);
        Debug.Log("Hole punched on server. Listen port: " + natListenPort + " with GUID: " + clientGUID);
    }

    protected override void OnMultiClientConnectInternal(NetworkConnection conn) {
        //Call the base method which will call OnMultiClientConnect as well
        //If you don't call the base method, you won't be registered as
        //a valid connection and you'll get kicked
        base.OnMultiClientConnectInternal(conn);
        Debug.Log("Success! MultiClientConnectInternal ran!");
        // Every call updates the most recent connection, while clientConnectionActuallyUsed keeps
        // the first one until BreakAllNetworkConnections clears it.
        mostRecentMultiClientConn = conn;

        // Only the first connection shows the loading message; later ones are just logged.
        if (clientConnectionActuallyUsed == null) {
            clientConnectionActuallyUsed = conn;
            TechLogCanvasBehavior.SetDisplayString("Connected! Loading adventure...", 9999);
            Debug.Log("OnMultiClientConnectInternal was called for the first time with client: " + conn.connectionId);
        } else {
            Debug.Log("OnMultiClientConnectInternal was called again with connection: " + conn.connectionId);
        }

    }

    public override void OnClientSceneChanged(NetworkConnection conn) {
        base.OnClientSceneChanged(conn);
        if (SceneManager.GetActiveScene().name == "StableMainScene") {
            Debug.Log("OnClientSceneChanged ran on game scene.");
            Debug.Log("ID of connection: " + conn.connectionId);
        } else {
            Debug.LogWarning("OnClientSceneChanged ran when outside the game scene.");
        }
    }

    public override void OnClientConnect(NetworkConnection conn) {
        base.OnClientConnect(conn);
        ranMultiClientConnect = true;
        // Once connected, the lobby's host details are no longer needed, so clients clear them;
        // the LAN host keeps its own.
        if (!isLANHost) {
            hostGUID = 0;
            hostPublicIP = null;
            hostPublicIPv6 = null;
            hostPrivateIP = null;
            hostPrivateIPv6 = null;
            hostLobbyName = null;
            hostLobbyPassword = null;
        }
    }

    public override void OnServerReady(NetworkConnection conn) {
        base.OnServerReady(conn);
        Debug.Log("OnServerReady ran");
    }

    /// <summary>
    /// Parses each match name into addresses, port and GUID, and joins the match whose GUID equals
    /// hostGUID. An empty list, a failed listing or no match all fall back to ConnectWithoutRelay.
    /// </summary>
    public override void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matchList) {
        base.OnMatchList(success, extendedInfo, matchList);

        if (success) {
            int numMatches = matchList.Count;
            if (numMatches > 0) {

                string extIP, intIP, extIPv6, intIPv6;
                int dcPort;
                ulong thisGuid;
                foreach (var match in matchList) {
                    Debug.Log("Match name: " + match.name);
                    // Fills the out values from the match name; only thisGuid is used to choose
                    // the match, the rest is logged.
                    ParseConnectionInfoFromMatchName(match.name, out extIP, out intIP, out extIPv6, out intIPv6, out dcPort, out thisGuid);
                    Debug.Log("extIP: " + extIP);
                    Debug.Log("intIP: " + intIP);
                    Debug.Log("extIPv6: " + extIPv6);
                    Debug.Log("intIPv6 " + intIPv6);
                    Debug.Log("dcPort: " + dcPort);
                    Debug.Log("thisGuid: " + thisGuid);

                    string displayExternalIP = extIP.Replace(" ", string.Empty);
                    string displayExternalIPv6 = extIPv6.Replace(" ", string.Empty);
                    string displayHostExternalIP = hostPublicIP.Replace(" ", string.Empty);
                    string displayHostExternalIPv6 = hostPublicIPv6.Replace(" ", string.Empty);

                    // A hostGUID of 0 never matches, so a missing host GUID always leads to the
                    // no-relay fallback.
                    if (thisGuid == hostGUID && hostGUID != 0) {
                        clientMatchInfo = match;
                        break;
                    }
                }

                if (clientMatchInfo != null) {
                    Debug.Log("Starting a game from matchmaker info!");
                    StartCoroutine(CheckForMiscellaneousOnlineConnectionTimeout());
                    // Starts the timeout first, so a join through the match that never connects
                    // also ends the game after 20 seconds.
                    StartClientAll(clientMatchInfo, null, string.Empty, 0, 0);
                } else {
                    Debug.LogError("Client Match Info was null.");
                    ConnectWithoutRelay();
                }
            } else {
                Debug.LogError("Match Count was 0.");
                ConnectWithoutRelay();
            }
        } else {
            Debug.LogError("OnMatchList was unsuccessful.");
            ConnectWithoutRelay();
        }
    }

    /// <summary>
    /// Turns relay off and joins the host directly on port 7777 using its public and private
    /// addresses and GUID, with the 20-second timeout armed.
    /// </summary>
    private void ConnectWithoutRelay() {
        Debug.LogWarning("Attempting to make connection without relay.");
        connectRelay = false;

        // "Nil" marks an address that could not be found; it becomes empty so the join does not
        // treat it as an address.
        if (hostPublicIP == "Nil") {
            hostPublicIP = string.Empty;
        }
        if (hostPublicIPv6 == "Nil") {
            hostPublicIPv6 = string.Empty;
        }
        if (hostPrivateIP == "Nil") {
            hostPrivateIP = string.Empty;
        }
        if (hostPrivateIPv6 == "Nil") {
            hostPrivateIPv6 = string.Empty;
        }

        StartCoroutine(CheckForMiscellaneousOnlineConnectionTimeout());
        // Passes IPv4 and IPv6, public and private, so the base manager can try each of them.
        StartClientAll(hostPublicIP, hostPrivateIP, 7777, hostGUID, NetworkID.Invalid, hostPublicIPv6, hostPrivateIPv6, null, string.Empty, 0, 0);
    }

    /// <summary>
    /// After the base adds the player, a bot may be removed to stay under four crew members.
    /// </summary>
    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId) {
        base.OnServerAddPlayer(conn, playerControllerId);

        //If this player is a player, see if we need to remove a bot
        RemoveBotIfNewPlayerJoins();
    }
}
