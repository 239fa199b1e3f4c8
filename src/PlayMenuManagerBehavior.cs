/// The play menu controls which UI panels appear for joining or hosting a game.
/// Attached to "PlayMenuManager" in PlayMenu.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using Steamworks;
using UnityEngine.Assertions;

public partial class PlayMenuManagerBehavior : MonoBehaviour
{
    private InputField inputIP; //IP address of the game host to join
    private InputField inputLobbyName; //Name of the (Public/Password) server
    private InputField inputLanLobbyName; //Name of the LAN server
    private InputField inputPassword; //Password of the server
    private Dropdown networkInterfaceDropdown; //Dropdown list to pick the network adapater to bind to
    private Toggle passwordToggle; //Checkbox to enable (Public/Password) and disable (Password) lobby passwords

    /// <summary>
    /// Assigned in the Inspector and played each time the curtains are told to open or close, so it
    /// must not be left empty.
    /// </summary>
    public AudioSource curtainSound;

    /// <summary>
    /// Written by StoreLobbyName and StorePassword and reset to empty by HostButton, JoinButton and
    /// SetUsePassword.
    /// </summary>
    private string storedLobbyName;
    private string storedPassword;
    /// <summary>
    /// Mirrors passwordToggle.isOn through SetUsePassword and starts false, so a hosted online
    /// lobby has no password until the toggle has fired at least once; StartOnlineHost and
    /// HostONLINEFunction both read it.
    /// </summary>
    private bool usePassword;

    /// <summary>
    /// Stays at its default value when Steam was not initialized in Start; JoinONLINE and
    /// HostONLINE pass it to SteamFriends.GetFriendPersonaState.
    /// </summary>
    private CSteamID mySteamID; //needed to check if steam is in an online state or not
    private GameObject curtains;
    private GameObject joinPanel;
    private GameObject hostPanel;
    private GameObject hostOnlineButton;
    private GameObject passwordButton;
    private GameObject PickNetworkInterface;

    //Finds the correct panels, sets them to inactive, and finds the Curtains
    void Start ()
    {
        //Initializes the curtains
        curtains = GameObject.Find("Curtains");
        // The curtains open as soon as the menu loads; every later scene change sets the same
        // "open" flag back to false before loading.
        curtains.GetComponent<Animator>().SetBool("open", true);
        curtainSound.Play();
        
        //Finds the needed panels (starts them as inactive)
        joinPanel = GameObject.Find("Join-OpenPanel");
        // Every lookup here runs before the SetActive(false) calls below, because GameObject.Find
        // only returns active objects; moving the deactivation earlier would leave these fields
        // null and break every later button handler.
        hostPanel = GameObject.Find("Host-OpenPanel");
        hostOnlineButton = GameObject.Find("HostONLINEButton");
        passwordButton = GameObject.Find("HostONLINEPasswordButton");
        PickNetworkInterface = GameObject.Find("PickNetworkInterface");
        
        //Finds input fields and ties button activation functions to the "Enter" key
        inputLanLobbyName = GameObject.Find("HostLanLobbyNameField").GetComponent<InputField>();
        inputLobbyName = GameObject.Find("HostLobbyNameField").GetComponent<InputField>();
        inputPassword = GameObject.Find("HostLobbyPasswordField").GetComponent<InputField>();
        passwordToggle = GameObject.Find("PasswordCheckbox").GetComponent<Toggle>();
        // The dropdown is a child of PickNetworkInterface, so it is fetched here while that parent
        // is still active, just before the parent is hidden.
        networkInterfaceDropdown = PickNetworkInterface.GetComponentInChildren<Dropdown>();
        
        //Sets the panels to inactive by default
        joinPanel.SetActive(false);
        hostPanel.SetActive(false);
        passwordButton.SetActive(false);
        PickNetworkInterface.SetActive(false);

        // The Steam ID is only fetched when the Steam manager is ready; otherwise only a warning
        // is logged and online actions rely on the later onlineReady and Initialized checks.
        if (SteamManager.Initialized)
        {
            mySteamID = SteamUser.GetSteamID();
        }
        else
        {
            Debug.LogWarning("Steam manager is not initalized. PlayMenuManager could not grab Steam ID.");
        }
    }

    //Closes the curtains and resets the scene
    public void BackButton()
    {
        // Each curtain button follows the same two steps: close the curtains and play the sound
        // now, then run a matching ...Function method one second later through Invoke.
        curtains.GetComponent<Animator>().SetBool("open", false);
        curtainSound.Play();
        // Invoke looks the method up by its string name, so renaming BackButtonFunction without
        // changing this string silently stops the Back button from doing anything.
        Invoke("BackButtonFunction", 1f);
    }

    //Resets the active scene
    public void BackButtonFunction()
    {
        // Returning to the main menu goes through NetworkManagerBehavior.CallFireOnGameEnd with
        // the scene name rather than a direct SceneManager load.
        NetworkManager.singleton.GetComponent<NetworkManagerBehavior>().CallFireOnGameEnd("MainMenu");
    }

    //Closes the curtains and opens the catalog
    public void CatalogButton()
    {
        curtains.GetComponent<Animator>().SetBool("open", false);
        curtainSound.Play();
        Invoke("CatalogButtonFunction", 1f);
    }

    public void CatalogButtonFunction()
    {
        SceneManager.LoadScene("Catalog");
    }

    //Closes the curtains and opens the customization menu
    public void CustomizationButton()
    {
        curtains.GetComponent<Animator>().SetBool("open", false);
        curtainSound.Play();
        Invoke("CustomizationButtonFunction", 1f);
    }

    public void CustomizationButtonFunction()
    {
        SceneManager.LoadScene("CustomizationScene");
    }

    //Closes the curtains and opens the relic menu
    public void RelicButton()
    {
        curtains.GetComponent<Animator>().SetBool("open", false);
        curtainSound.Play();
        Invoke("RelicButtonFunction", 1f);
    }

    public void RelicButtonFunction()
    {
        SceneManager.LoadScene("RelicMenu");
    }


    /* Host functions
     * Sets panels active based on which server type is being hosted
     */

    //Enables host options
    public void HostButton()
    {
        // Opening the host panel resets online hosting to its first step: the host-online button
        // is shown and the password step is hidden again.
        joinPanel.SetActive(false);
        hostPanel.SetActive(true);
        passwordButton.SetActive(false);
        hostOnlineButton.SetActive(true);

        //Clears the stored name and password
        storedLobbyName = string.Empty;
        // The hosting values held from an earlier visit to either panel are dropped whenever the
        // player switches panels.
        storedPassword = string.Empty;
    }

    //Enables join options
    public void JoinButton()
    {
        joinPanel.SetActive(true);
        hostPanel.SetActive(false);
        passwordButton.SetActive(false);

        //Clears the stored name and password
        storedLobbyName = string.Empty;
        storedPassword = string.Empty;

        // Joining undoes any server bind address chosen in HostLAN or PickedNetworkInterface, so a
        // client session does not keep a host-side binding.
        PickNetworkInterface.SetActive(false);
        NetworkManager.singleton.serverBindToIP = false;
        NetworkManager.singleton.serverBindAddress = null;
    }

    /* LAN Functions
     * Handles which scenes are loaded, the server IP, and server title
     */
    public void JoinLAN()
    {
        curtains.GetComponent<Animator>().SetBool("open", false);
        curtainSound.Play();
        Invoke("JoinLANFunction", 1f);
    }

    private void JoinLANFunction() 
    {
        // These static flags are read by NetworkManagerBehavior after the scene change; here they
        // mark a LAN client rather than a LAN host.
        NetworkManagerBehavior.LANGame = true;
        NetworkManagerBehavior.isLANHost = false;

        // Listening for LAN broadcasts starts before OnlineMenu loads, so hosts on the local
        // network can be discovered from that scene.
        NetworkManager.singleton.GetComponent<NetworkManagerBehavior>().StartListeningForLANBroadcasts();

        // With offlineScene empty, the UNET NetworkManager has no scene to switch to on its own
        // when the network session stops.
        NetworkManager.singleton.offlineScene = string.Empty;
        SceneManager.LoadSceneAsync("OnlineMenu");
    }

    public void StoreHostIP()
    {
    }

    /* ONLINE Functions
     * Handles loading scenes directly or connecting to the facilitator before loading the scnes
     */
    public void JoinONLINE()
    {
        // The checks run in a fixed order: onlineReady first, then the Steam persona state. The
        // curtains close and the scene changes only when both pass; otherwise a message is shown
        // and the player stays on this menu.
        if (NetworkManager.singleton.GetComponent<NetworkManagerBehavior>().onlineReady)
        {
            if (SteamFriends.GetFriendPersonaState(mySteamID) == EPersonaState.k_EPersonaStateOffline)
            {
                TechLogCanvasBehavior.SetDisplayString("Steam is offline. Make sure you're set to 'Online' in Steam.", 120);
            }
            else
            {
                curtains.GetComponent<Animator>().SetBool("open", false);
                curtainSound.Play();
                Invoke("JoinONLINEFunction", 1f);
            }
        }
        else
        {
            ReportOnlineReadyError();
        }
    }

    /// <summary>
    /// Shows the first online-readiness stage that is still unmet, in this order: internet
    /// connection, Steam initialized, matchmaker check finished, facilitator not failed,
    /// natHelperGUID set, first public IP source, second source. Example: with internet and Steam
    /// ready, the matchmaker check done, the facilitator not failed and natHelperGUID equal to 0,
    /// the player sees "Still connecting to punchthrough facilitator...".
    /// </summary>
    private void ReportOnlineReadyError()
    {
        if (NetworkManager.singleton.GetComponent<NetworkManagerBehavior>().hasInternetConnection)
        {
            if (SteamManager.Initialized)
            {
                if (!NetworkManagerBehavior.checkedMatchmakerStability)
                {
                    TechLogCanvasBehavior.SetDisplayString("Checking for matchmaker connection...", 120);
                }
                else
                {
                    if (NetworkManagerBehavior.failedToConnectToFacilitator)
                    {
                        TechLogCanvasBehavior.SetDisplayString("Failed to connect to punchthrough facilitator", 120);
                    }
                    else
                    {
                        if (NetworkManagerBehavior.natHelperGUID != 0)
                        {
                            // The IP-source messages are only reached once natHelperGUID is
                            // non-zero. When the first checker has failed, the player sees the
                            // waiting message until the second checker has also failed.
                            if (NetworkManagerBehavior.firstIPCheckerFailed)
                            {
                                if (NetworkManagerBehavior.secondIPCheckerFailed)
                                {
                                    TechLogCanvasBehavior.SetDisplayString("All public IP sources failed to return a public IP. Is a firewall or ISP in the way?", 120);
                                }
                                else
                                {
                                    TechLogCanvasBehavior.SetDisplayString("Waiting for alternate public IP source...", 120);
                                }
                            }
                            else
                            {
                                TechLogCanvasBehavior.SetDisplayString("Waiting for primary public IP source...", 120);
                            }
                        }
                        else
                        {
                            TechLogCanvasBehavior.SetDisplayString("Still connecting to punchthrough facilitator...", 120);
                        }
                    }
                }
            }
            else
            {
                TechLogCanvasBehavior.SetDisplayString("Steam integration not initialized", 120);
            }
        }
        else
        {
            TechLogCanvasBehavior.SetDisplayString("An unkown error has occurred preventing online play. Please contact the devs for help.", 120);
        }
    }

    

    /// <summary>
    /// This marks the session as an online client (LANGame false, onlineGame true) before
    /// OnlineMenu loads.
    /// </summary>
    private void JoinONLINEFunction()
    {       
        NetworkManagerBehavior.LANGame = false;
        NetworkManagerBehavior.isLANHost = false;
        NetworkManagerBehavior.onlineGame = true;

        NetworkManager.singleton.offlineScene = string.Empty;

        // This clears the static lobby name that HostONLINEFunction sets, so a name from an
        // earlier hosting attempt in this session is not carried into a join.
        TeldavikSteamLobbyAttempt.lobbyName = null;

        SceneManager.LoadSceneAsync("OnlineMenu");
    }


    /* Host functions
     * Like the join functions, but handles whether this is a LAN server or online server and then loads all needed info
     */

    public void HostLAN()
    {
        // Pressing host LAN puts the online host controls back at their first step, whether or not
        // the name check below passes.
        hostOnlineButton.SetActive(true);
        passwordButton.SetActive(false);

        // Only an exactly empty string is rejected; a name made only of spaces passes.
        if (inputLanLobbyName.text != string.Empty)
        {
            PickNetworkInterface.SetActive(true);
            // The options are cleared before they are rebuilt, so pressing the button again does
            // not duplicate entries. Each dropdown index then equals the matching index in
            // allPrivateIPs, which PickedNetworkInterface relies on.
            networkInterfaceDropdown.options.Clear();
            var interfaceListMenu = new List<string>();
            foreach (var ipPair in NetworkManagerBehavior.allPrivateIPs)
            {
                interfaceListMenu.Add(ipPair.name);
            }
            networkInterfaceDropdown.AddOptions(interfaceListMenu);

            //automatically picks one to select to avoid more clicking
            // The first adapter is bound at once so the player can confirm without touching the
            // dropdown; with no private IP nothing is bound.
            if (NetworkManagerBehavior.allPrivateIPs.Count > 0)
            {
                NetworkManager.singleton.serverBindToIP = true;
                // Only the ip field is used for this default choice; an entry that has just an
                // IPv6 address is bound only when the player picks it in PickedNetworkInterface.
                NetworkManager.singleton.serverBindAddress = NetworkManagerBehavior.allPrivateIPs[0].ip;
                Debug.Log("Network manager server bound to IP " + NetworkManager.singleton.serverBindAddress + " whose interface name is " + NetworkManagerBehavior.allPrivateIPs[0].name);
            }
        }
        else
        {
            Debug.LogError("INVALID LOBBY NAME! ENTER SOMETHING!");

            TechLogCanvasBehavior.SetDisplayString("You have to name your game!", 120);

            curtains.GetComponent<Animator>().SetBool("open", true);
        }
    }

    /// <summary>
    /// Runs one second after ConfirmedNetworkInterface through Invoke, and checks the LAN lobby
    /// name again at the moment it runs.
    /// </summary>
    private void HostLANFunction()
    {
        if (inputLanLobbyName.text != string.Empty)
        {
            // The argument is false for a LAN game; StartOnlineHost passes true for an online
            // game.
            InsightsLogger.SendCreatedGame(false);

            // LANLobbyName holds the lobby name for both hosting paths; HostONLINEFunction writes
            // the online name into the same field.
            NetworkManagerBehavior.LANLobbyName = inputLanLobbyName.text;
            NetworkManagerBehavior.LANGame = true;
            NetworkManagerBehavior.isLANHost = true;

            SceneManager.LoadSceneAsync("OnlineMenu");
        }
        else
        {
            Debug.LogError("INVALID LOBBY NAME! ENTER SOMETHING!");

            TechLogCanvasBehavior.SetDisplayString("You have to name your game!", 120);

            // On this path the curtains have already been closed by ConfirmedNetworkInterface, so
            // they are opened again to return the player to the menu.
            curtains.GetComponent<Animator>().SetBool("open", true);
        }
    }

    /// <summary>
    /// First step of online hosting: a valid name only swaps in the password step through
    /// ShowPasswordButton. The lobby is actually started later by StartOnlineHost.
    /// </summary>
    public void HostONLINE()
    {
        if (NetworkManager.singleton.GetComponent<NetworkManagerBehavior>().onlineReady)
        {
            // Unlike JoinONLINE, this also checks SteamManager.Initialized, so an uninitialized
            // Steam shows the "offline" message here.
            if (SteamManager.Initialized && SteamFriends.GetFriendPersonaState(mySteamID) != EPersonaState.k_EPersonaStateOffline)
            {
                if (inputLobbyName.text != string.Empty)
                {
                    ShowPasswordButton();
                }
                else
                {
                    Debug.LogError("INVALID LOBBY NAME! ENTER SOMETHING!");
                    TechLogCanvasBehavior.SetDisplayString("You have to name your game!", 120);
                    curtains.GetComponent<Animator>().SetBool("open", true);
                }
            }
            else
            {
                TechLogCanvasBehavior.SetDisplayString("Steam is offline. Make sure you're set to 'Online' in Steam.", 120);
            }
        }
        else
        {
            ReportOnlineReadyError();
        }
    }

    

    /// <summary>
    /// Runs one second after StartOnlineHost through Invoke, and writes the lobby settings into
    /// static fields that are read once OnlineMenu has loaded.
    /// </summary>
    private void HostONLINEFunction()
    {
        if (inputLobbyName.text != string.Empty)
        {
            //Sets the host game type and lobby name
            Debug.Log("Host Online Game Button successfully pressed!");
            TeldavikSteamLobbyAttempt.lobbyName = inputLobbyName.text;
            if (usePassword)
            {
                // The password is copied only when the checkbox is on; with it off, these fields
                // are cleared so an earlier lobby's password does not carry over.
                TeldavikSteamLobbyAttempt.lobbyPassword = inputPassword.text;
                NetworkManagerBehavior.plainTextLobbyPassForCheck = inputPassword.text;
            }
            else
            {
                TeldavikSteamLobbyAttempt.lobbyPassword = string.Empty;
                // With no password, the check value becomes the literal string "Nil" rather than
                // an empty string.
                NetworkManagerBehavior.plainTextLobbyPassForCheck = "Nil";
            }
            NetworkManagerBehavior.LANLobbyName = inputLobbyName.text;
            // These flags mark an online host: isLANHost is true while LANGame is false.
            NetworkManagerBehavior.LANGame = false;
            NetworkManagerBehavior.isLANHost = true;
            NetworkManagerBehavior.onlineGame = true;

            

            NetworkManager.singleton.offlineScene = string.Empty;

            // The network adapter is chosen before OnlineMenu loads, so the server bind address is
            // already set when hosting starts there.
            BindBestNetworkAdapter();

            Debug.Log("Lobby name: " + inputLobbyName.text);
            Debug.Log("Lobby password set: " + !string.IsNullOrEmpty(inputPassword.text));
            // This path loads OnlineMenu synchronously, while the LAN and join paths use
            // LoadSceneAsync.
            SceneManager.LoadScene("OnlineMenu");
        }
        else
        {
            Debug.LogError("INVALID LOBBY NAME! ENTER SOMETHING!");
            TechLogCanvasBehavior.SetDisplayString("You have to name your game!", 120);
            curtains.GetComponent<Animator>().SetBool("open", true);
        }
    }

    /// <summary>
    /// Filters allPrivateIPs in list order and binds the server to the first entry that survives.
    /// It skips tunnel-type interfaces, names containing any of the listed fragments (matched
    /// case-insensitively through ToUpper), and entries whose ip is null. Example: for [a tunnel,
    /// "Ethernet", "Wi-Fi"], the tunnel is skipped, Ethernet and Wi-Fi are kept, and Ethernet is
    /// bound with the "MULTIPLE" warning.
    /// </summary>
    private void BindBestNetworkAdapter()
    {
        var perferredInterfaces = new List<NetworkManagerBehavior.IPNamePair>();
        if (NetworkManagerBehavior.allPrivateIPs.Count > 0)
        {
            for (var index = 0; index < NetworkManagerBehavior.allPrivateIPs.Count; ++index)
            {
                //try to find an interface that isn't a LAN or VPN, ideally
                if (NetworkManagerBehavior.allPrivateIPs[index].interfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Tunnel)
                {
                    Debug.LogWarning("Possible host network interface skipped due to being a tunnel: " + NetworkManagerBehavior.allPrivateIPs[index].name);
                    continue;
                }
                var toUpperName = NetworkManagerBehavior.allPrivateIPs[index].name.ToUpper();
                if (toUpperName.Contains("EVOLV") || toUpperName.Contains("HAMACH") || toUpperName.Contains("VIRTUALBOX") || toUpperName.Contains("VMWARE") || toUpperName.Contains("VPN") || toUpperName.Contains("TUNNG"))
                {
                    Debug.LogWarning("PlayMenuManagerBehavior excluded the following network device when attempting to bind host to IP: " + toUpperName + " whose type is: " + NetworkManagerBehavior.allPrivateIPs[index].interfaceType);
                    continue;
                }
                   
                if (NetworkManagerBehavior.allPrivateIPs[index].ip != null)
                {
                    Debug.Log("PlayMenuManagerBehavior added the following network device to the host bind IP list: " + toUpperName + " whose type is: " + NetworkManagerBehavior.allPrivateIPs[index].interfaceType);
                    perferredInterfaces.Add(NetworkManagerBehavior.allPrivateIPs[index]);
                }
            }

            if (perferredInterfaces.Count > 0)
            {
                if (perferredInterfaces.Count == 1)
                {
                    Debug.Log("Found ONE optimal IP to bind to for host! IP used is: " + perferredInterfaces[0].ip + " whose interface name is: " + perferredInterfaces[0].name);
                }
                else
                {
                    Debug.LogWarning("Found MULTIPLE optimal IPs to bind to for host! IP used is: " + perferredInterfaces[0].ip + " whose interface name is: " + perferredInterfaces[0].name);
                }
                NetworkManager.singleton.serverBindToIP = true;
                NetworkManager.singleton.serverBindAddress = perferredInterfaces[0].ip;
                // After the bind address is chosen from the ip field, any previously picked IPv6
                // address is cleared.
                NetworkManagerBehavior.privateIPv6 = string.Empty;
            }
            
        }
        else
        {
            // With no adapters at all, the method returns early and leaves serverBindToIP and
            // serverBindAddress as they were, for example from an earlier HostLAN press.
            Debug.LogError("NetworkManager list of network adapters was empty! Server was not bound to an IP!");
            return;
        }

        if (perferredInterfaces.Count <= 0)
        {
            // This is reached only when adapters exist but every one was filtered out; the
            // existing binding is then left unchanged.
            Debug.LogError("Failed to find an optimal network adapter for host! Other players may not be able to join.");
        }
    }    

    public void HostPickedNetworkInterface()
    {
    }

    /// <summary>
    /// The new state is read from passwordToggle.isOn. Either way, the field and storedPassword are
    /// emptied, so toggling always discards a typed password.
    /// </summary>
    public void SetUsePassword(bool newValue)
    {
        usePassword = passwordToggle.isOn;
        if (usePassword)
        {
            inputPassword.interactable = true;
            inputPassword.placeholder.GetComponent<Text>().text = "TYPE PASSWORD HERE";
            inputPassword.text = string.Empty;
            storedPassword = string.Empty;
            StorePassword();
        }
        else
        {
            inputPassword.interactable = false;
            inputPassword.placeholder.GetComponent<Text>().text = "PASSWORD DISABLED";
            inputPassword.text = string.Empty;
            storedPassword = string.Empty;
            StorePassword();
        }
    }

    //Shows the password input options
    public void ShowPasswordButton()
    {
        // The lobby name is captured at the moment the player moves from the name step to the
        // password step.
        StoreLobbyName();
        hostOnlineButton.SetActive(false);
        passwordButton.SetActive(true);
    }

    //Starts the server host only after the password button is clicked
    public void StartOnlineHost()
    {
        // When the checkbox is on, an empty password blocks hosting. When it is off, any text is
        // ignored and HostONLINEFunction sets an empty lobby password.
        if (usePassword && string.IsNullOrEmpty(inputPassword.text))
        {
            TechLogCanvasBehavior.SetDisplayString("No password set", 120);
            Debug.LogError("INVALID PASSWORD! ENTER SOMETHING!");
        }
        else
        {
            InsightsLogger.SendCreatedGame(true);

            // The password field is locked while the delayed HostONLINEFunction is pending.
            inputPassword.interactable = false;
            curtains.GetComponent<Animator>().SetBool("open", false);
            curtainSound.Play();
            TechLogCanvasBehavior.SetDisplayString("Loading adventure...", 99999);
            Invoke("HostONLINEFunction", 1f);
        }
    }

    //Stores the public host server name
    public void StoreLobbyName()
    {
        storedLobbyName = inputLobbyName.text;
    }

    //Stores the public host server password
    public void StorePassword()
    {
        storedPassword = inputPassword.text;
    }

    //Checks for registering "Enter" to activate host/join buttons
    public void EnterCheckHostLAN()
    {
        // Input.GetKeyDown is only true during the frame in which the key went down, so these
        // Enter checks act only when called in that same frame.
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            HostLAN();
        }
    }

    //Checks for registering "Enter" to activate host/join buttons
    public void EnterCheckHostOnline()
    {
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            HostONLINE();
        }
    }

    //Checks for registering "Enter" to activate host/join buttons
    public void EnterCheckPassword()
    {
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            StartOnlineHost();
        }

    }

    /// <summary>
    /// listPosition indexes allPrivateIPs directly; this matches the dropdown only because HostLAN
    /// builds the options in the same order. An index past the list end throws.
    /// </summary>
    public void PickedNetworkInterface(int listPosition)
    {
        Debug.Log("Picked list position " + listPosition + " which corresponds to interface " + NetworkManagerBehavior.allPrivateIPs[listPosition].name);
        NetworkManager.singleton.serverBindToIP = true;
        //doesn't matter which is set, as it's just set in the global IP adapter thing to whichever was picked, but we have to know if it was ipv4 or ipv6
        if (!string.IsNullOrEmpty(NetworkManagerBehavior.allPrivateIPs[listPosition].ip))
        {
            // With a non-empty ip field, both the bind address and
            // NetworkManagerBehavior.privateIP take the ip value.
            NetworkManager.singleton.serverBindAddress = NetworkManagerBehavior.allPrivateIPs[listPosition].ip;
            NetworkManagerBehavior.privateIP = NetworkManagerBehavior.allPrivateIPs[listPosition].ip;
            Debug.Log("Network manager server bound to IP " + NetworkManager.singleton.serverBindAddress + " whose interface name is " + NetworkManagerBehavior.allPrivateIPs[listPosition].name);
        }
        else
        {
            // Example: an entry whose ip is empty but has an ipv6 value binds the server to that
            // ipv6 address and also stores it in privateIPv6.
            NetworkManager.singleton.serverBindAddress = NetworkManagerBehavior.allPrivateIPs[listPosition].ipv6;
            NetworkManagerBehavior.privateIPv6 = NetworkManagerBehavior.allPrivateIPs[listPosition].ipv6;
            Debug.Log("Network manager server bound to IP " + NetworkManager.singleton.serverBindAddress + " whose interface name is " + NetworkManagerBehavior.allPrivateIPs[listPosition].name);
        }
    }

    /// <summary>
    /// Final LAN hosting step: the picker is hidden and the curtains close, then HostLANFunction
    /// runs one second later using the binding chosen earlier.
    /// </summary>
    public void ConfirmedNetworkInterface()
    {
        PickNetworkInterface.SetActive(false);
        curtains.GetComponent<Animator>().SetBool("open", false);
        curtainSound.Play();
        TechLogCanvasBehavior.SetDisplayString("Loading adventure...", 99999);
        Invoke("HostLANFunction", 1f);
    }
}
