/*
 * Pickup that grants the EMP recharge upgrade. On the server, PickUpObject runs the base pickup
 * and then sends RpcPickUpUpgrade, which on each client marks the pickup taken, hides it and plays
 * the upgrade banner text. Only a peer that is both server and client also sets
 * NetworkEMPRechargeUpgrade on the shared sub stats; HasUpgrade reports EMPRechargeUpgrade.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class EMPRechargeUpgradeBehavior : UpgradePickupBehavior
{
    public string upgradeTextString;

    private static int kRpcRpcPickUpUpgrade;

    // Use this for initialization
    void Start () {
        // Looked up by name once; if no object is named UpgradeText, the RPC logs an error instead
        // of showing the text.
        upgradeText = GameObject.Find("UpgradeText");
	}


    public override void PickUpObject(GameObject playerGrabbing)
    {
        base.PickUpObject(playerGrabbing);

        CallRpcPickUpUpgrade();
    }

    [ClientRpc]
    public void RpcPickUpUpgrade()
    {
        pickedUp = true;
        TurnInvisible();

        if (upgradeText != null)
        {
            upgradeText.GetComponent<Text>().text = upgradeTextString;
            upgradeText.GetComponent<Animator>().SetTrigger("Enable");
        }
        else
        {
            Debug.LogError("GameObject upgradeText was null when running UpgradeEMPBehavior.RpcPickUpUpgrade()");
        }

        // The invoke wrapper drops this call where no client is active, so this branch runs only
        // on a peer that is both server and client.
        if (isServer)
        {
            if (GameControllerBehavior.subStats != null)
            {
                GameControllerBehavior.subStats.NetworkEMPRechargeUpgrade = true;
            }
            else
            {
                Debug.LogError("GameControllerBehavor.subStats was null when running UpgradeEMPBehavior.RpcPickUpUpgrade()");
            }
        }
    }

    protected override bool HasUpgrade()
    {
        bool hasUpgrade = false;

        // When there are no sub stats yet, this counts as not having the upgrade.
        if (GameControllerBehavior.subStats != null && GameControllerBehavior.subStats.EMPRechargeUpgrade)
        {
            hasUpgrade = true;
        }

        return hasUpgrade;
    }



    private void UNetVersion()
    {
    }

    /// <summary>
    /// Handler registered under the RPC id; it runs the RPC body only where a client is active.
    /// </summary>
    protected static void InvokeRpcRpcPickUpUpgrade(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcPickUpUpgrade called on server.");
            return;
        }
        ((EMPRechargeUpgradeBehavior)obj).RpcPickUpUpgrade();
    }

    public void CallRpcPickUpUpgrade()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcPickUpUpgrade called on client.");
            return;
        }
        // The message holds two header values, the packed RPC id and this object's netId, which
        // the receiving side uses to find the object and its registered handler; it goes out on
        // channel 0.
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcPickUpUpgrade);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(networkWriter, 0, "RpcPickUpUpgrade");
    }

    static EMPRechargeUpgradeBehavior()
    {
        // Binds the id to InvokeRpcRpcPickUpUpgrade for this type before any instance exists, so
        // incoming calls can be dispatched.
        kRpcRpcPickUpUpgrade = -143432021;
        RegisterRpcDelegate(typeof(EMPRechargeUpgradeBehavior), kRpcRpcPickUpUpgrade, new CmdDelegate(InvokeRpcRpcPickUpUpgrade));
        NetworkCRC.RegisterBehaviour("EMPRechargeUpgradeBehavior", 0);
    }
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        return base.OnSerialize(writer, forceAll);
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }
}
