/*
 * Keeps a networked player's Steam identity, ping, health and eleven affliction flags in SyncVars
 * so every peer sees the same values. Each frame, the owning client compares its own
 * HealthController and DrownBehavior readings against the synced copies in Update and sends a
 * Command for any that differ. The server writes the SyncVar, which then reaches the other clients
 * and runs the Show*Face hooks that toggle affliction faces on remote avatars. The shared
 * backOffNoSend flag, cleared by ResetBackOff 0.3 seconds after it is set, limits how often Update
 * may send Commands. In online games the server also waits 15 seconds and calls
 * RpcRequestPlayerToBrig with a kick message unless CmdServerRcvPlaintextLobbyPass has accepted
 * the player by password or Steam friendship.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Steamworks;

public class PlayerIdentification : NetworkBehaviour
{
    //get access to drowning script
    [Header("Rig in inspector")]
    public DrownBehavior drownBehavior;

    private Text playerNameText;
    private HealthController playerHealthController;
    private HandleWeapons playerHandleWeapons;
    /// <summary>
    /// Copied every frame from the child Text label in Update; it is not a SyncVar, so each peer
    /// reads its own label.
    /// </summary>
    public string playerName;
    [SyncVar]
    public string playerSteamName;
    [SyncVar]
    public string playerSteamId;
    /// <summary>
    /// Refreshed every frame from HandleWeapons.GetPlayerLoadout; local to each peer, not synced.
    /// </summary>
    public ItemType item1;
    public ItemType item2;
    /// <summary>
    /// Round-trip time reported by the owning client through GetPing; a host player reports 0.
    /// </summary>
    [SyncVar]
    public int ping;
    /// <summary>
    /// Synced as HealthController.maxHealth plus GlobalStats.healthBooster, as computed on the
    /// owning client.
    /// </summary>
    [SyncVar]
    public int maxHealth = 10;
    [SyncVar]
    public int health;
    public CSteamID mySteamID;
    private bool isMyPlayer;
    /// <summary>
    /// While true, Update sends no health or affliction Commands; set after a send and cleared by
    /// ResetBackOff.
    /// </summary>
    private bool backOffNoSend;
    /// <summary>
    /// Only meaningful on the server: set by CmdServerRcvPlaintextLobbyPass and read by the
    /// 15-second kick coroutine.
    /// </summary>
    private bool passedPlaintextCheck;



    /// <summary>
    /// With a UNet hook the incoming value is handed to the hook instead of being assigned, so
    /// every Show*Face method writes its field first.
    /// </summary>
    [SyncVar(hook = "ShowSeaSickFace")]
    public bool seaSick;
    [SyncVar(hook = "ShowHypothermiaFace")]
    public bool hypothermia;
    [SyncVar(hook = "ShowCursedFace")]
    public bool cursed;
    [SyncVar(hook = "ShowBarnacelFace")]
    public bool barnacleInfected;
    [SyncVar(hook = "ShowBloodSickFace")]
    public bool bloodSick;
    [SyncVar(hook = "ShowOilSickFace")]
    public bool oilSick;
    [SyncVar(hook = "ShowJellySickFace")]
    public bool jellySick;
    [SyncVar(hook = "ShowAncientSickFace")]
    public bool ancientSick;
    [SyncVar(hook = "ShowHeatSickFace")]
    public bool heatSick;
    [SyncVar(hook = "ShowMadnessFace")]
    public bool madness;
    [SyncVar(hook = "ShowTimeSickFace")]
    public bool timeSick;

    // Use this for initialization
    void Start()
    {
        playerNameText = GetComponentInChildren<Text>();
        playerHandleWeapons = GetComponent<HandleWeapons>();
        playerHealthController = GetComponent<HealthController>();
        // Replaces whatever DrownBehavior was rigged in the inspector with the first one found in
        // the children.
        drownBehavior = GetComponentInChildren<DrownBehavior>();
        // Cached once here; Update and RefreshSteamName test this cached value rather than
        // isLocalPlayer.
        isMyPlayer = isLocalPlayer;

        if (isMyPlayer)
        {
            //we found my player, capture steam name and send it to server
            if (SteamManager.Initialized)
            {
                mySteamID = SteamUser.GetSteamID();
                playerSteamId = mySteamID.ToString();
                // The id is set locally and also sent, so the server's SyncVar copy reaches the
                // other clients.
                CmdRefreshSteamId(mySteamID.ToString());
                playerSteamName = SteamFriends.GetFriendPersonaName(mySteamID);
                // Sends the persona name and the id again after a short random delay.
                StartCoroutine(RefreshSteamName());
            }
            if (NetworkManagerBehavior.onlineGame)
            {
                // The server compares this string with its own stored password and accepts or
                // kicks the player.
                CmdServerRcvPlaintextLobbyPass(NetworkManagerBehavior.plainTextLobbyPassForCheck);
            }
            StartCoroutine(GetPing());
        }
    }

    void OnDisable ()
    {
        // Cancels pending ResetBackOff calls and stops the ping, Steam-name and kick coroutines.
        CancelInvoke();
        StopAllCoroutines();
    }

    public override void OnStartClient ()
    {
        base.OnStartClient();
        // Applies the affliction faces for values that were already set when this object spawned
        // on the client.
        StartCoroutine(WaitThenShowAfflictions());
    }

    public override void OnStartServer()
    {
        base.OnStartServer();
        if (NetworkManagerBehavior.onlineGame)
        {
            // Only the server runs the kick timer, and only for online games.
            StartCoroutine(DropConnectionIfPlayerFailsPlaintextPassCheck());
        }
    }

    IEnumerator DropConnectionIfPlayerFailsPlaintextPassCheck()
    {
        yield return new WaitForSeconds(15);
        // Still false after 15 seconds means no CmdServerRcvPlaintextLobbyPass call accepted this
        // player.
        if (!passedPlaintextCheck)
        {
            PlayerNetworking playerNetworking = GetComponent<PlayerNetworking>();
            playerNetworking.RpcRequestPlayerToBrig(gameObject, 10, true, "Auto-kicked: Detected a password mismatch");
        }
    }

    IEnumerator WaitThenShowAfflictions ()
    {
        //give time for ships to sync transforms
        yield return null;
        // Waits two frames before applying faces.
        yield return null;

        //sync afflictions
        ShowSeaSickFace(seaSick);
        ShowHypothermiaFace(hypothermia);
        ShowCursedFace(cursed);
        ShowBarnacelFace(barnacleInfected);
        ShowBloodSickFace(bloodSick);
        ShowOilSickFace(oilSick);
        ShowJellySickFace(jellySick);
        ShowAncientSickFace(ancientSick);
        ShowHeatSickFace(heatSick);
        ShowMadnessFace(madness);
        ShowTimeSickFace(timeSick);

    }

    // Update is called once per frame
    void Update()
    {
        if (playerNameText != null)
            playerName = playerNameText.text;

        if (playerHandleWeapons != null)
        {
            HandleWeapons.LoadoutStruct loadOut = playerHandleWeapons.GetPlayerLoadout();
            item1 = loadOut.itemType1;
            item2 = loadOut.itemType2;
        }

        if (isMyPlayer)
        {
            //server is tracking health through player identification script
            //we need to send health info to server
            if (playerHealthController != null && !backOffNoSend)
            {
                // Compares against the health SyncVar; once the server's value comes back equal,
                // no further Command is sent.
                if (playerHealthController.playerHealthActual != health)
                {
                    CmdSetNetworkedHealth(playerHealthController.playerHealthActual);
                    backOffNoSend = true;
                    // Example: health drops from 10 to 7, so CmdSetNetworkedHealth(7) is sent and
                    // sending stops for 0.3 s; after that, if the SyncVar already reads 7 nothing
                    // is resent, otherwise 7 is sent again.
                    Invoke("ResetBackOff", 0.3f);
                }

                // Example: maxHealth 10 plus a booster of 2 gives 12; a synced maxHealth of 10
                // triggers CmdSetNetworkedMaxHealth(12).
                if (playerHealthController.maxHealth + GlobalStats.healthBooster != maxHealth)
                {
                    CmdSetNetworkedMaxHealth(playerHealthController.maxHealth + GlobalStats.healthBooster);
                    backOffNoSend = true;
                    Invoke("ResetBackOff", 0.3f);
                }
            }

            // The flag is tested only on entering each block. A send in the health block skips
            // every affliction this frame, but inside this block every mismatched flag is still
            // sent in the same frame.
            if (drownBehavior != null && !backOffNoSend)
            {
                //Sea Sickness
                if (drownBehavior.seaSick != seaSick)
                {
                    CmdSetSeaSick(drownBehavior.seaSick);
                    backOffNoSend = true;
                    Invoke("ResetBackOff", 0.3f);
                }
                //Hypothermia
                if (drownBehavior.hypothermia != hypothermia)
                {
                    CmdSetHypothermia(drownBehavior.hypothermia);
                    backOffNoSend = true;
                    Invoke("ResetBackOff", 0.3f);
                }
                //Cursed
                if (drownBehavior.cursed != cursed)
                {
                    CmdSetCursed(drownBehavior.cursed);
                    backOffNoSend = true;
                    Invoke("ResetBackOff", 0.3f);
                }
                //Predator
                if (drownBehavior.barnacleInfected != barnacleInfected)
                {
                    CmdSetBarnacleInfected(drownBehavior.barnacleInfected);
                    backOffNoSend = true;
                    Invoke("ResetBackOff", 0.3f);
                }
                //Blood
                if (drownBehavior.bloodSick != bloodSick)
                {
                    CmdSetBloodSick(drownBehavior.bloodSick);
                    backOffNoSend = true;
                    Invoke("ResetBackOff", 0.3f);
                }
                //Oil
                if (drownBehavior.oilSick != oilSick)
                {
                    CmdSetOilSick(drownBehavior.oilSick);
                    backOffNoSend = true;
                    Invoke("ResetBackOff", 0.3f);
                }
                //Jelly
                if (drownBehavior.jellySick != jellySick)
                {
                    CmdSetJellySick(drownBehavior.jellySick);
                    backOffNoSend = true;
                    Invoke("ResetBackOff", 0.3f);
                }
                //Ancient
                if (drownBehavior.ancientSick != ancientSick)
                {
                    CmdSetAncientSick(drownBehavior.ancientSick);
                    backOffNoSend = true;
                    Invoke("ResetBackOff", 0.3f);
                }
                //Heat
                if (drownBehavior.heatSick != heatSick)
                {
                    CmdSetHeatSick(drownBehavior.heatSick);
                    backOffNoSend = true;
                    Invoke("ResetBackOff", 0.3f);
                }
                //Madness
                if (drownBehavior.madness != madness)
                {
                    CmdSetMadness(drownBehavior.madness);
                    backOffNoSend = true;
                    Invoke("ResetBackOff", 0.3f);
                }
                //Bad Time
                if (drownBehavior.timeSick != timeSick)
                {
                    CmdSetTimeSick(drownBehavior.timeSick);
                    backOffNoSend = true;
                    Invoke("ResetBackOff", 0.3f);
                }
            }
        }
    }

    /// <summary>
    /// Several Invokes may be queued at once; the first one to run clears the flag.
    /// </summary>
    void ResetBackOff()
    {
        backOffNoSend = false;
    }

    IEnumerator RefreshSteamName()
    {
        // Runs once, 1 to 2 seconds after Start, and sends only when a persona name was captured.
        yield return new WaitForSeconds(Random.Range(1.0f, 2.0f));

        if (isMyPlayer && !string.IsNullOrEmpty(playerSteamName))
        {
            CmdRefreshSteamName(playerSteamName);
            //kludge to try to address name and id not shwoing up for some clients
            CmdRefreshSteamId(playerSteamId);
        }
    }

    IEnumerator GetPing()
    {
        yield return new WaitForSeconds(Random.Range(5.0f, 10.0f));
        // The loop ends when this object is no longer the local player.
        while (isLocalPlayer)
        {
            if (!isServer)
            {
                // A remote client reads the round-trip time of the most recent client connection
                // from the transport layer.
                if (NetworkManagerBehavior.mostRecentMultiClientConn != null && NetworkClient.allClients.Count > 0)
                {
                    NetworkConnection conn = NetworkManagerBehavior.mostRecentMultiClientConn;
                    byte error;
                    int _ping = NetworkTransport.GetCurrentRTT(conn.hostId, conn.connectionId, out error);

                    // Readings of zero or less are dropped so they never overwrite the last good
                    // ping.
                    if (_ping > 0)
                        CmdSetPlayerPing(_ping);
                }
                // Samples every 2 seconds.
                yield return new WaitForSeconds(2.0f);
            }
            else
            {
                // A host has no round trip to itself, so it reports 0 once and ends the coroutine.
                CmdSetPlayerPing(0);
                yield break;
            }
        }
    }

    // any time bool sea sick changes on server, ShowSeaSickFace will show on all clients
    void ShowSeaSickFace(bool show)
    {
        seaSick = show;
        // The owner's own avatar never gets the face. Indexes 0 to 10 follow the field order, from
        // seaSick up to timeSick.
        if (!isLocalPlayer && drownBehavior != null)
            drownBehavior.ShowAfflictionFaceObject(0, show);
    }

    void ShowHypothermiaFace(bool show)
    {
        hypothermia = show;
        if (!isLocalPlayer && drownBehavior != null)
            drownBehavior.ShowAfflictionFaceObject(1, show);
    }

    void ShowCursedFace(bool show)
    {
        cursed = show;
        if (!isLocalPlayer && drownBehavior != null)
            drownBehavior.ShowAfflictionFaceObject(2, show);
    }

    void ShowBarnacelFace(bool show)
    {
        barnacleInfected = show;
        if (!isLocalPlayer && drownBehavior != null)
            drownBehavior.ShowAfflictionFaceObject(3, show);
    }

    void ShowBloodSickFace(bool show)
    {
        bloodSick = show;
        if (!isLocalPlayer && drownBehavior != null)
            drownBehavior.ShowAfflictionFaceObject(4, show);
    }

    void ShowOilSickFace(bool show)
    {
        oilSick = show;
        if (!isLocalPlayer && drownBehavior != null)
            drownBehavior.ShowAfflictionFaceObject(5, show);
    }

    void ShowJellySickFace(bool show)
    {
        jellySick = show;
        if (!isLocalPlayer && drownBehavior != null)
            drownBehavior.ShowAfflictionFaceObject(6, show);
    }

    void ShowAncientSickFace(bool show)
    {
        ancientSick = show;
        if (!isLocalPlayer && drownBehavior != null)
            drownBehavior.ShowAfflictionFaceObject(7, show);
    }

    void ShowHeatSickFace(bool show)
    {
        heatSick = show;
        if (!isLocalPlayer && drownBehavior != null)
            drownBehavior.ShowAfflictionFaceObject(8, show);
    }

    void ShowMadnessFace(bool show)
    {
        madness = show;
        if (!isLocalPlayer && drownBehavior != null)
            drownBehavior.ShowAfflictionFaceObject(9, show);
    }

    void ShowTimeSickFace(bool show)
    {
        timeSick = show;
        if (!isLocalPlayer && drownBehavior != null)
            drownBehavior.ShowAfflictionFaceObject(10, show);
    }

    /// <summary>
    /// Commands run on the server, and each assignment there spreads to every client through the
    /// SyncVar.
    /// </summary>
    [Command]
    void CmdSetPlayerPing(int newPing)
    {
        ping = newPing;
    }

    [Command]
    public void CmdSetNetworkedHealth(int newHealth)
    {
        health = newHealth;
    }

    [Command]
    void CmdSetNetworkedMaxHealth(int newMaxHealth)
    {
        maxHealth = newMaxHealth;
    }

    [Command]
    public void CmdRefreshSteamName(string steamName)
    {
        playerSteamName = steamName;
    }

    [Command]
    public void CmdRefreshSteamId(string steamId)
    {
        playerSteamId = steamId;
    }

    [Command]
    public void CmdSetSeaSick(bool ss)
    {
        seaSick = ss;
    }

    [Command]
    public void CmdSetHypothermia(bool ht)
    {
        hypothermia = ht;
    }

    [Command]
    public void CmdSetCursed(bool c)
    {
        cursed = c;
    }

    [Command]
    public void CmdSetBarnacleInfected(bool bi)
    {
        barnacleInfected = bi;
    }

    [Command]
    public void CmdSetBloodSick(bool bs)
    {
        bloodSick = bs;
    }

    [Command]
    public void CmdSetOilSick(bool oi)
    {
        oilSick = oi;
    }

    [Command]
    public void CmdSetJellySick(bool js)
    {
        jellySick = js;
    }

    [Command]
    public void CmdSetAncientSick(bool a)
    {
        ancientSick = a;
    }

    [Command]
    public void CmdSetHeatSick(bool he)
    {
        heatSick = he;
    }

    [Command]
    public void CmdSetMadness(bool md)
    {
        madness = md;
    }

    [Command]
    public void CmdSetTimeSick(bool ts)
    {
        timeSick = ts;
    }

    [Command]
    void CmdServerRcvPlaintextLobbyPass(string plaintext)
    {
        // On the server this static holds the host's password, so a match means the client sent
        // the same value.
        if (plaintext == NetworkManagerBehavior.plainTextLobbyPassForCheck)
        {
            passedPlaintextCheck = true;
            return;
        }
        
        // Otherwise the player is accepted if the host's Steam account counts them as a friend;
        // the id comes from the playerSteamId SyncVar.
        if (ThisPlayerIsMyFriend(new CSteamID(ulong.Parse(playerSteamId))))
        {
            passedPlaintextCheck = true;
            return;
        }

        // we don't match, get outta here
        PlayerNetworking playerNetworking = GetComponent<PlayerNetworking>();
        // This kick happens at once instead of waiting for the 15-second check.
        playerNetworking.RpcRequestPlayerToBrig(gameObject, 10, true, "Auto-kicked: Not Steam friends with host. You must join using the lobby password in the online menu.");
    }

    bool ThisPlayerIsMyFriend (CSteamID steamID)
    {
        // Without Steam initialized this returns false, so only a matching password can let the
        // player stay.
        if (SteamManager.Initialized)
        {
            if (SteamFriends.GetFriendRelationship(steamID) == EFriendRelationship.k_EFriendRelationshipFriend)
                // they are friend
                return true;
            else
                return false;
        }
        // else steam is not initalized
        return false;
    }
}
