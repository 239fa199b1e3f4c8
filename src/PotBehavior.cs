using UnityEngine;

// Spawnable Pot
public class PotBehavior : WeaponParent
{
    public int damage = 1;
    public Sprite[] growSprites;
    public AudioSource sliceSound;

    /// <summary>
    /// The pot hits only enemies and walls or ground, never players.
    /// </summary>
    protected override System.Collections.Generic.HashSet<string> SetInteractableObjects()
    {
        System.Collections.Generic.HashSet<string> allInteractables = new System.Collections.Generic.HashSet<string>();
        allInteractables.Add("InteriorEnemy");
        allInteractables.Add("InteractableWall");
        allInteractables.Add("InteractableGround");
        return allInteractables;
    }

    protected override void ItemUpdate()
    {
        //check the following when our weapon's collider is enabled:
        // we're an enemy and we don't detect collisions against ourself
        if (IsSwinging())
        {
            foreach (Collider2D collider in collisions)
            {
                //we'd be colliding with our host player in cases, so we gotta skip them
                if (collider != null && collider.gameObject.activeSelf && interactableTags.Contains(collider.gameObject.tag) && !IsAttachedToSelf(collider.gameObject))
                {
                    IDamageable damageObject = collider.gameObject.GetComponent<IDamageable>();
                    if (damageObject == null && collider.gameObject.tag == "InteriorEnemy")
                    {
                        // An enemy's collider may be on a child object, so its damage handler is
                        // looked up on the root.
                        damageObject = collider.transform.root.GetComponent<IDamageable>();
                    }
                    if (damageObject != null)
                    {
                        // Damage is the charged amount truncated, plus the global booster. For
                        // example, 2.5 × 1 = 2.5 becomes 2.
                        damageObject.ApplyDamage(((int)(GetChargeMultiplier() * damage) + GlobalStats.damageBooster), isMyPlayer, upperLeft.transform.position, gameObject, false);
                        if (!sliceSound.isPlaying)
                        {
                            // A random pitch varies repeated hits; the sound is not restarted
                            // while it is still playing.
                            sliceSound.pitch = Random.Range(0.8f, 1.1f);
                            sliceSound.Play();
                        }
                    }
                }
            }
        }
    }

    Collider2D[] collisions = new Collider2D[0];
    public void FixedUpdate()
    {
        //here the program checks what's in contact with both corners. Now we know whether the weapon is touching something
        collisions = Physics2D.OverlapAreaAll(upperLeft.transform.position, lowerRight.transform.position);

    }

    public override ArmInteraction GetArmInteraction()
    {
        return ArmInteraction.swing;
    }

    public void NextImage()
    {
        GetComponent<SpriteRenderer>().sprite = growSprites[0];
    }
    public void Grow()
    {
    }
}
