/*
 * Pliers weapon: while it swings, it repairs, damages or heals whatever overlaps the box between
 * its upperLeft and lowerRight corners. FixedUpdate refreshes the overlap array each physics step,
 * and the ItemUpdate override reads it. A target's tag, checked against the set from
 * SetInteractableObjects, decides the effect. Healing is rolled by chance and limited by the
 * canHeal cooldown.
 */
using UnityEngine;
using UnityEngine.Networking;

// Spawnable pliers
public class PliersBehavior : WeaponParent
{
    public AudioSource healSound1;
    public AudioSource healSound2;
    public AudioSource healSound3;
    public AudioSource damageSound;
    

    /// <summary>
    /// Overlapping colliders whose tag is not in this set are ignored in ItemUpdate.
    /// </summary>
    protected override System.Collections.Generic.HashSet<string> SetInteractableObjects()
    {
        System.Collections.Generic.HashSet<string> allInteractables = new System.Collections.Generic.HashSet<string>();
        allInteractables.Add("InteriorEnemy");
        allInteractables.Add("InteractableWall");
        allInteractables.Add("InteractableGround");
        allInteractables.Add("Player");
        allInteractables.Add("NPCPlayer");
        allInteractables.Add("Break");
        allInteractables.Add("Dent");

        return allInteractables;
    }
    protected override void ItemUpdate()
    {
        //check the following when our weapon's collider is enabled:
        // we're in contact with a damageable entity (enemy)
        // we're in contact with someone of our team and not ourself
        if (IsSwinging())
        {
            foreach (Collider2D collider in collisions)
            {
                if (collider != null && collider.gameObject.activeSelf && interactableTags.Contains(collider.gameObject.tag))
                {
                    if(collider.gameObject.tag == "Break")
                    {
                        // Example: a charge multiplier of 1.5 with repair 1 gives (int)1.5 = 1,
                        // plus GlobalStats.repairBooster.
                        collider.gameObject.GetComponent<IDamageable>().ApplyDamage(((int)(GetChargeMultiplier() * repair) + GlobalStats.repairBooster), isMyPlayer, upperLeft.transform.position, gameObject, false);
                    }
                    if (collider.gameObject.tag == "Dent")
                    {
                        collider.gameObject.GetComponent<IDamageable>().ApplyDamage(((int)(GetChargeMultiplier() * repair) + GlobalStats.repairBooster), isMyPlayer, upperLeft.transform.position, gameObject, false);
                    }
                    // Break and Dent targets also satisfy this test, so they reach the damage call
                    // below as well as the repair call above.
                    if (collider.gameObject.tag != "Player" && collider.gameObject.tag != "NPCPlayer" && !IsAttachedToSelf(collider.gameObject))
                    {
                        IDamageable damageObject = collider.gameObject.GetComponent<IDamageable>();
                        // For an InteriorEnemy collider with no IDamageable of its own, the lookup
                        // falls back to the root of its hierarchy.
                        if (damageObject == null && collider.gameObject.tag == "InteriorEnemy")
                        {
                            damageObject = collider.transform.root.GetComponent<IDamageable>();
                        }
                        if (damageObject != null)
                        {
                            damageObject.ApplyDamage(((int)(GetChargeMultiplier() * damage) + GlobalStats.damageBooster), isMyPlayer, upperLeft.transform.position, gameObject, false);

                            if (!damageSound.isPlaying)
                            {
                                damageSound.Play();
                            }
                        }
                    }
                    else if (collider.gameObject != myPlayer || collider.gameObject.tag == "NPCPlayer")
                    {
                        if (canHeal && collider.gameObject.GetComponent<NetworkIdentity>() != null)
                        {
                            NetworkInstanceId id = collider.gameObject.GetComponent<NetworkIdentity>().netId;
                            //the normal case, we swing and just negate the damage we do
                            if (isMyPlayer)
                            {
                                // With healChance 70, a roll below 70 heals (a negative damage
                                // amount), and a roll above 70 deals twice the healing value as
                                // damage. Example: with multiplier 1 and healing 1, a roll of 42
                                // sends -1 and a roll of 85 sends 2.
                                float healroll = Random.Range(0f, 100f);
                                if (healroll < healChance)
                                {
                                    NetworkManagerBehavior.myPlayerNetworking.CallCmdRequestApplyDamagePlayer(collider.gameObject, (int)(GetChargeMultiplier() * -1f * healing), false, false);

                                    
                                }     
                                if (healroll > healChance)
                                {
                                    NetworkManagerBehavior.myPlayerNetworking.CallCmdRequestApplyDamagePlayer(collider.gameObject, (int)(GetChargeMultiplier() * healing * 2f), false, false);

                                    
                                }

                                // Healing is locked for 0.7 seconds through ResetCanHeal, so a
                                // single swing does not heal on every frame.
                                canHeal = false;

                                Invoke("ResetCanHeal", 0.7f);

                                if (!healSound1.isPlaying)
                                {
                                    healSound1.Play();
                                }
                            }

                        }
                    }
                }
            }
        }
    }

    public int damage = 1;
    public int healing = 1;
    public int repair = 1;
    public float healChance = 70f;
    public ArmInteraction armAction = ArmInteraction.swing;
    
    bool canHeal = true;
    

    /// <summary>
    /// Starts as an empty array, so any ItemUpdate call before the first FixedUpdate loops over
    /// nothing.
    /// </summary>
    Collider2D[] collisions = new Collider2D[0];

    public void FixedUpdate()
    {
        //here the program checks what's in contact with both corners. Now we know whether the weapon is touching something
        collisions = Physics2D.OverlapAreaAll(upperLeft.transform.position, lowerRight.transform.position);
    }

    public override ArmInteraction GetArmInteraction()
    {
        return armAction;
    }

    private void ResetCanHeal()
    {
        canHeal = true;
    }
}
