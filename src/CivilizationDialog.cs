/*
 * Runs a civilization NPC's spoken interaction: name, proximity highlight, ordered dialogue lines
 * and one aggro taunt. In Start the server picks a random chat sequence and name, and the name
 * reaches clients through the myName sync var. A coroutine scans for nearby players every few
 * seconds and sets foundMyPlayer. Update uses that flag to fade the interact highlight and to send
 * a continue-chat command when Interact is pressed. The server answers with
 * ServerSendNextDialoguePiece, which broadcasts one line at a time. Dirty bits 1 and 2 carry
 * myName and noMoreChat through OnSerialize and OnDeserialize, which must read and write in the
 * same order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

public partial class CivilizationDialog : NetworkBehaviour
{
    public bool doctor;

    [Header("Rig one of the two")]
    public InteriorEnemyWalkerBehavior myWalkerBehavior;
    public InteriorEnemySwimBehavior mySwimmerBehavior;

    [Header("Rig these babies up")]
    public CivilizationNameTextBehavior nameText;
    public Transform centerOfChatCheckPoint;
    public SpriteRenderer highlightSpriteTop;
    public SpriteRenderer highlightSpriteBottom;
    public AudioSource dialogueSound;

    [Header("Dialog")]
    public List<ChatSequence> possibleChatSequences;
    public string[] possibleNames;
    public string[] possibleAggroMessages;

    [Header("Properties to watch for debugging")]
    [SyncVar]
    public string myName;
    [SerializeField]
    private ChatSequence myChatSequence;
    [SerializeField]
    private bool saidAggroMessage;
    /// <summary>
    /// Set in Awake from the local player's networking object. The server-only steps in Start and
    /// in the aggro message check use this rather than isServer.
    /// </summary>
    private bool isServerOrig;
    [SyncVar]
    public bool noMoreChat;
    [SerializeField]
    private bool foundMyPlayer;
    /// <summary>
    /// Players inside chatCheckRange on the most recent scan. It is rebuilt on every pass of the
    /// coroutine.
    /// </summary>
    private List<GameObject> foundPlayers;

    [Header("Adjustable Settings")]
    public PlayerNetworking.ChatMessageType myMessageType = PlayerNetworking.ChatMessageType.ATLANTEAN;
    [Range(0.1f, 30)]
    public float avgTimeBeforeTalking = 3f;
    [Range(0.0001f, 30)]
    public float chatCheckRange = 2.5f;
    public float highlightFadeSpeed = 2;
    /// <summary>
    /// Starting highlight colours cached in Start. Update fades back toward these while the local
    /// player is in range.
    /// </summary>
    private Color highlightSpriteTopColor;
    private Color highlightSpriteBottomColor;
    private static int kRpcRpcPlayDialogueSound;

    void Awake()
    {
	    isServerOrig = NetworkManagerBehavior.myPlayerNetworking != null && NetworkManagerBehavior.myPlayerNetworking.isServer;
    }

    // Use this for initialization
    void Start()
    {
       // highlightSpriteTop and highlightSpriteBottom have to be assigned. Update skips its
       // highlight work if the top one is null, but this line does not.
       highlightSpriteTopColor = highlightSpriteTop.color;
       highlightSpriteBottomColor = highlightSpriteBottom.color;

       if (isServerOrig && possibleChatSequences.Count > 0)
       {
	        // Random.Range with ints excludes the upper bound, so with 3 sequences the pick is 0,
	        // 1 or 2. The chosen ChatSequence is the same instance held in the list, so advancing
	        // it changes that entry.
	        int orderedDialoguePick = Random.Range(0, possibleChatSequences.Count);
            myChatSequence = possibleChatSequences[orderedDialoguePick];

            if (possibleNames.Length > 0)
            {
               int namePick = Random.Range(0, possibleNames.Length);
               NetworkmyName = possibleNames[namePick];
            }
       }

       StartCoroutine(ChatWhenPlayersAreClose());
    }

    // Update is called once per frame
    void Update()
    {
        bool isAggro = (myWalkerBehavior != null && myWalkerBehavior.aggroed) ||
                        (mySwimmerBehavior != null && mySwimmerBehavior.aggroed);

        if (highlightSpriteTop != null)
        {
	        if (foundMyPlayer && !isAggro && !noMoreChat)
	        {
	            if (hardInput.GetKeyDown("Interact"))
	            {
		            // Cleared at once so a held or repeated press cannot send another command
		            // before the next proximity scan sets it again.
		            foundMyPlayer = false;
		            NetworkManagerBehavior.myPlayerNetworking.CallCmdContinueCivChat(gameObject);
                    if (doctor)
                    {
                        CureMyPlayer();
                    }
	            }
	            highlightSpriteTop.color = Color.Lerp(highlightSpriteTop.color, highlightSpriteTopColor, Time.deltaTime * highlightFadeSpeed);
	            highlightSpriteBottom.color = Color.Lerp(highlightSpriteBottom.color, highlightSpriteBottomColor, Time.deltaTime * highlightFadeSpeed);
	        }
	        else if (!isAggro)
	        {
	            // Without the local player in range, both sprites fade toward transparent white at
	            // highlightFadeSpeed per second.
	            Color desiredColor = new Color(1, 1, 1, 0);
	            highlightSpriteTop.color = Color.Lerp(highlightSpriteTop.color, desiredColor, Time.deltaTime * highlightFadeSpeed);
	            highlightSpriteBottom.color = Color.Lerp(highlightSpriteBottom.color, desiredColor, Time.deltaTime * highlightFadeSpeed);
	        }
	        else if (highlightSpriteTop != null)
	        {
	            // Once aggroed the highlight object is destroyed. Unity then treats the reference
	            // as null, so the outer check skips this block on later frames.
	            Destroy(highlightSpriteTop.gameObject);
	        }
        }
    }

    IEnumerator ChatWhenPlayersAreClose()
    {
        while (true)
        {
            if (foundPlayers == null)
            {
	            foundPlayers = new List<GameObject>();
            }
            foundPlayers.Clear();
            foundMyPlayer = false;
            // Only the Player layer is queried, and the tag check below filters the hits further.
            int playerLayerMask = 1 << LayerMask.NameToLayer("Player");
            Collider2D[] myChatArea = Physics2D.OverlapCircleAll(transform.position, chatCheckRange, playerLayerMask);
            if (myChatArea != null && myChatArea.Length > 0)
            {
	            foreach (Collider2D coll in myChatArea)
	            {
	                if (coll.gameObject.tag == "Player")
	                {
	                    foundPlayers.Add(coll.gameObject);
		                if (NetworkManagerBehavior.myLocalPlayer != null &&
		                    coll.gameObject == NetworkManagerBehavior.myLocalPlayer)
		                {
		                    foundMyPlayer = true;
		                }
	                }
	            }
            }

            bool isAggro = (myWalkerBehavior != null && myWalkerBehavior.aggroed) ||
                            (mySwimmerBehavior != null && mySwimmerBehavior.aggroed);
            // The taunt goes out once, only on the server and only while some player is in range.
            if (isServerOrig && isAggro && !saidAggroMessage &&
                foundPlayers.Count > 0 && possibleAggroMessages.Length > 0)
            {
                int aggroPick = Random.Range(0, possibleAggroMessages.Length);
                SendChatMessage(possibleAggroMessages[aggroPick]);
                saidAggroMessage = true;
            }

            // Scans are jittered by ±10%, so with avgTimeBeforeTalking 3 the wait is 2.7 to 3.3
            // seconds.
            float t = Random.Range(avgTimeBeforeTalking * 0.9f, avgTimeBeforeTalking * 1.1f);
            yield return new WaitForSeconds(t);
        }
    }

    void SendChatMessage(string input)
    {
        // A '|' in a line splits it into separate chat messages, each prefixed with the name.
        // "Hi|Go away" sends "name: Hi" and then "name: Go away".
        string[] splitString = input.Split('|');
        foreach (string s in splitString)
        {
            string full = myName + ": " + s;
            NetworkManagerBehavior.myPlayerNetworking.CallRpcSetMessageParameters(full, (int)myMessageType, gameObject.GetInstanceID());
        }
    }

    public void ServerSendNextDialoguePiece()
    {
        if (myChatSequence != null && myChatSequence.currentIndex < myChatSequence.orderedDialog.Count)
        {
            // The dialogue sound plays only with the first line of the sequence, at a pitch picked
            // between 0.9 and 1.1.
            if (myChatSequence.currentIndex == 0)
            {
                float randPitch = Random.Range(0.9f, 1.1f);
                CallRpcPlayDialogueSound(randPitch);
            }
            SendChatMessage(myChatSequence.orderedDialog[myChatSequence.currentIndex]);
            myChatSequence.currentIndex += 1;
            // With 3 lines the index runs 0, 1, 2, and after the third it is 3, which sets
            // noMoreChat. A doctor never sets it, so its Interact prompt stays and later presses
            // still cure, while extra calls here send nothing.
            if (myChatSequence.currentIndex >= myChatSequence.orderedDialog.Count && doctor == false)
            {
                NetworknoMoreChat = true;
            }
        }
    }

    [ClientRpc]
    void RpcPlayDialogueSound(float pitchMultiplier)
    {
        if (dialogueSound != null)
        {
            // The pitch is multiplied, not assigned, so it builds up across plays: 1.0 times 1.05
            // and then 0.95 leaves 0.9975.
            dialogueSound.pitch *= pitchMultiplier;
            dialogueSound.Play();
        }
        else
        {
            Debug.LogError("AudioSource dialogueSound was null when running CivilizationDialog.RpcPlayerDialogueSound()");
        }
    }

    private void CureMyPlayer()
    { 
        // Acts only on the local player's components. It runs on whichever client pressed
        // Interact.
        DrownBehavior myDrown = NetworkManagerBehavior.myLocalPlayer.GetComponentInChildren<DrownBehavior>();
        MouthBehavior myMouth = NetworkManagerBehavior.myLocalPlayer.GetComponentInChildren<MouthBehavior>();

        if (myMouth.afflicted)
        {
            myMouth.afflicted = false;                
            myMouth.afflictedUI.GetComponent<UnityEngine.UI.Text>().text = "Afflictions Cured!";
            myMouth.afflictedUI.GetComponent<Animator>().SetTrigger("Enable");
            myMouth.afflictedHeart.GetComponent<UnityEngine.UI.Image>().enabled = false;
            foreach (GameObject face in myDrown.afflictionFaces)
                face.SetActive(false);
        }                
        // Runs whether or not the mouth was afflicted. The block above only adds the UI feedback.
        myDrown.CureAllAfflictions(true);
    }

    private void UNetVersion()
    {
    }
    public string NetworkmyName
    {
        get
        {
            return myName;
        }
        [param: In]
        set
        {
            // Dirty bit 1 marks myName for the next delta in OnSerialize.
            SetSyncVar(value, ref myName, 1u);
        }
    }
    public bool NetworknoMoreChat
    {
        get
        {
            return noMoreChat;
        }
        [param: In]
        set
        {
            // Dirty bit 2 marks noMoreChat.
            SetSyncVar(value, ref noMoreChat, 2u);
        }
    }
    /// <summary>
    /// Client-side entry for the dialogue-sound RPC. It reads back the single float that
    /// CallRpcPlayDialogueSound wrote.
    /// </summary>
    protected static void InvokeRpcRpcPlayDialogueSound(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcPlayDialogueSound called on server.");
            return;
        }
        ((CivilizationDialog)obj).RpcPlayDialogueSound(reader.ReadSingle());
    }
    public void CallRpcPlayDialogueSound(float pitchMultiplier)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcPlayDialogueSound called on client.");
            return;
        }
        // The header shorts, RPC hash, netId and argument are written in the order the receiver
        // reads them.
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcPlayDialogueSound);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(pitchMultiplier);
        SendRPCInternal(networkWriter, 0, "RpcPlayDialogueSound");
    }
    static CivilizationDialog()
    {
        kRpcRpcPlayDialogueSound = 1946184468;
        // Registers the client handler under the same hash that CallRpcPlayDialogueSound writes,
        // which is how incoming messages find InvokeRpcRpcPlayDialogueSound.
        RegisterRpcDelegate(typeof(CivilizationDialog), kRpcRpcPlayDialogueSound, new CmdDelegate(InvokeRpcRpcPlayDialogueSound));
        NetworkCRC.RegisterBehaviour("CivilizationDialog", 0);
    }
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        // Initial state sends both fields with no mask. OnDeserialize's initialState branch reads
        // them in the same order.
        if (forceAll)
        {
            writer.Write(myName);
            writer.Write(noMoreChat);
            return true;
        }
        bool wroteDirtyBits = false;
        if ((base.syncVarDirtyBits & 1u) != 0u)
        {
            if (!wroteDirtyBits)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                wroteDirtyBits = true;
            }
            writer.Write(myName);
        }
        if ((base.syncVarDirtyBits & 2u) != 0u)
        {
            if (!wroteDirtyBits)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                wroteDirtyBits = true;
            }
            writer.Write(noMoreChat);
        }
        // A mask is written even when it is zero, so the reader can always read one. If only
        // noMoreChat changed, the output is mask 2 followed by one bool.
        if (!wroteDirtyBits)
        {
            writer.WritePackedUInt32(base.syncVarDirtyBits);
        }
        return wroteDirtyBits;
    }
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        if (initialState)
        {
            myName = reader.ReadString();
            noMoreChat = reader.ReadBoolean();
            return;
        }
        int dirtyBits = (int)reader.ReadPackedUInt32();
        if ((dirtyBits & 1) != 0)
        {
            myName = reader.ReadString();
        }
        if ((dirtyBits & 2) != 0)
        {
            noMoreChat = reader.ReadBoolean();
        }
    }

    [System.Serializable]
    public class ChatSequence
    {
        /// <summary>
        /// The index of the next line to send. It is serialized, so it can be inspected while
        /// debugging.
        /// </summary>
        public int currentIndex;
        public List<string> orderedDialog = new List<string>();
    }
}
