/*
 * Throws dynamite for this weapon. The local copy spawns a thrown stick aimed at mousePosition and
 * tells the server through a command. Remote copies replay the throw from the synced netMouseX and
 * netMouseY. It has no interactable objects and uses the aim arm pose.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class DynamiteBehavior : WeaponParent {

    //used to sync input/dir across the network: netMouseX/Y
    public float netMouseX;
    public float netMouseY;

    private HashSet<string> emptySet = new HashSet<string>();

    public override void Action()
    {

        // Remote copies skip the shootReady check and throw whenever Action is called.
        if (shootReady || !isMyPlayer)
        {
            ResetShoot();
            if (dynamiteThrown != null)
            {
                GameObject dynamite = Instantiate(dynamiteThrown, transform.position, Quaternion.identity);
                thrownDynamiteBehavior dBehavior = dynamite.GetComponent<thrownDynamiteBehavior>();
                if (isMyPlayer)
                {
                    dBehavior.myPlayer = NetworkManagerBehavior.myLocalPlayer;
                    dBehavior.isMyPlayer = isMyPlayer;
                    dBehavior.AddForce(mousePosition);
                    NetworkManagerBehavior.myPlayerNetworking.CmdThrowDynamite(NetworkManagerBehavior.myLocalPlayer, mousePosition);
                }
                else
                {
                    dBehavior.AddForce(new Vector2(netMouseX, netMouseY));
                }
            }
        }
    }

    protected override HashSet<string> SetInteractableObjects()
    {
        return emptySet;
    }

    public override ArmInteraction GetArmInteraction()
    {
        return ArmInteraction.aim;
    }
    
}
