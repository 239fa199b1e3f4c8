/*
 * Animation-event relay: the attack animation's shoot event ends the parent attack's wind-up
 * through ShootProjectiles, and does nothing when no parent is set.
 */
using UnityEngine;
using UnityEngine.Networking;

public class EphyraAnimatorBehavior : MonoBehaviour
{

    public EphyraAttackBehavior ephyraParentBehavior;

    public void ShootEvent()
    {
        if (ephyraParentBehavior != null)
        {
            ephyraParentBehavior.ShootProjectiles();
        }
    }
}
