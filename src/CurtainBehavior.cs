/*
 * Each frame, once a client is connected and the lobby is not starting a game, sets the curtain
 * animator open (or closed while mid-game joining holds it) and hides the online menu canvas.
 */
using UnityEngine;
using UnityEngine.Networking;

public partial class CurtainBehavior : MonoBehaviour {
    Animator anim;
    GameObject onlineMenuCanvas;

    // Start is called before the first frame update
    void Start() {
        anim = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update() {
        if (!LobbyManagerBehavior.gameStarting && NetworkManager.singleton != null && NetworkManager.singleton.GetComponent<NetworkManagerBehavior>().IsClientConnected()) {
            if (!MidGameJoiningHandler.keepCurtainsClosed) {
                anim.SetBool("open", true);
            } else {
                anim.SetBool("open", false);
            }
            // The canvas is searched for by name only while unset, and the tech log text is
            // cleared at that same moment.
            if (onlineMenuCanvas == null) {
                onlineMenuCanvas = GameObject.Find("OnlineMenuCanvas");
                TechLogCanvasBehavior.SetDisplayString(string.Empty);
            }
            onlineMenuCanvas.SetActive(false);
        }
    }
}
