using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class DuplicatorModPickupBehavior : UpgradePickupBehavior
{
    public string upgradeTextString;

    // Use this for initialization
    void Start()
    {
        upgradeText = GameObject.Find("UpgradeText");
    }

    public override void PickUpObject(GameObject playerGrabbing)
    {
        //execute parent method
        base.PickUpObject(playerGrabbing);
        // Called from the server pickup path, so every client, including the host, runs the RPC
        // below.
        RpcPickUpUpgrade();
    }

    protected override bool HasUpgrade()
    {
        if (GameControllerBehavior.subStats != null)
        {
            return GameControllerBehavior.subStats.duplicatorMod;
        }
        return false;
    }

    /// <summary>
    /// Runs on every client. The visual changes happen everywhere, while the shared upgrade flag is
    /// only written by the server.
    /// </summary>
    [ClientRpc]
    public void RpcPickUpUpgrade()
    {
        pickedUp = true;

        //invisibility and collider change d
        TurnInvisible();

        //send text to upgradeText in local client
        if (upgradeText != null)
        {
            upgradeText.GetComponent<Text>().text = upgradeTextString;
            upgradeText.GetComponent<Animator>().SetTrigger("Enable");
        }
        else
        {
            Debug.LogError("GameObject upgradeText was null when running MaxFuelUpgradeBehavior.RpcPickupUpgrade()");
        }

        //only for the server, makes sure this is invoked on the right machine
        if (isServer)
        {
            //turn on the upgrade
            if (GameControllerBehavior.subStats != null)
            {
                GameControllerBehavior.subStats.duplicatorMod = true;
            }
            else
            {
                Debug.LogError("GameControllerBehavior.subStats was null when running AcidModPickupBehavior.RpcPickupUpgrade()");
            }
        }

    }
}
