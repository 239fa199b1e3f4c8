/*
 * Makes a civilization NPC hostile when a shop case breaks, and on the server moves it into the
 * player's submarine once it has chased its target down there. OnEnable and OnDisable hook
 * AggroSelf to the static OnShopBroken event. Update makes the shop-case-destroyed call itself
 * once this NPC drops to half its starting health. AggroSelf flags whichever movement behaviour is
 * rigged, starts FollowPlayersIntoSub once and clears the sub loader's diplomat flag. The
 * coroutine polls every frame until the NPC is close enough to the sub to be moved inside.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public partial class CivilizationAggro : NetworkBehaviour
{
    public InteriorEnemyDamageController damageController;
    [Header("Rig one of the two")]
    public InteriorEnemyWalkerBehavior walkerBehavior;
    public InteriorEnemySwimBehavior swimBehavior;

    /// <summary>
    /// Captured in Start. Update compares current health against half of this, so it has to be read
    /// before any damage lands.
    /// </summary>
    private int origHealth;
    private bool firedEvent;

    private Coroutine FollowPlayerRoutine;
    private GameObject interactableSub;

    // Use this for initialization
    void Start()
    {
       if (damageController != null)
       {
            origHealth = damageController.health;
       }
    }

    void OnEnable()
    {
       ShopCaseBehavior.OnShopBroken += AggroSelf;
    }

    void OnDisable()
    {
       ShopCaseBehavior.OnShopBroken -= AggroSelf;
    }

    void AggroSelf()
    {
       if (walkerBehavior != null)
       {
            walkerBehavior.Networkaggroed = true;
       }
       if (swimBehavior != null)
       {
            swimBehavior.Networkaggroed = true;
       }

       // Only the server runs the follow loop. The null check stops repeated shop-broken events
       // from starting a second copy.
       if (FollowPlayerRoutine == null && isServer)
       {
            FollowPlayerRoutine = StartCoroutine(FollowPlayersIntoSub());
       }

       SubmarineInteriorLoaderBehavior subInterior = FindObjectOfType<SubmarineInteriorLoaderBehavior>();
       if (subInterior != null)
       {
            subInterior.NetworkcanEarnDiplomatCheevo = false;
       }
    }

    IEnumerator FollowPlayersIntoSub()
    {
       bool playerEnteredSub = false;
       while (!playerEnteredSub)
       {
            GameObject myTarget = null;
            // When both behaviours are rigged and both have a target, the swimmer's target is
            // used.
            if (swimBehavior != null && swimBehavior.myTarget != null)
            {
               myTarget = swimBehavior.myTarget;
            }
            else if (walkerBehavior != null && walkerBehavior.myTarget != null)
            {
               myTarget = walkerBehavior.myTarget;
            }

            if (interactableSub == null)
            {
               interactableSub = GameObject.Find("InteractableSub");
            }

            // An NPC that targets itself is pointed at the sub instead. The local still holds this
            // object for the rest of this pass, so the chase test below sees the new target from
            // the next frame.
            if (myTarget == gameObject)
            {
               if (swimBehavior != null)
               {
                    swimBehavior.myTarget = interactableSub;
               }
               if (walkerBehavior != null)
               {
                    walkerBehavior.myTarget = interactableSub;
               }
            }

            // Chasing starts only when a sub is found and the target is below y = 50 or already is
            // the sub.
            if (interactableSub != null && ((myTarget != null && myTarget.transform.position.y < 50) ||
                myTarget == interactableSub))
            {
               // This is a squared distance, so below 5 means within about 2.24 units of the sub.
               float dist = (transform.position - interactableSub.transform.position).sqrMagnitude;
               if (dist < 5 && GameControllerBehavior.hatchBehavior != null)
               {
                    playerEnteredSub = true;
                    // The NPC is placed 1.5 units below the hatch. The out-of-bounds deleter is
                    // then removed and the cleanup flag set, so the NPC stays alive once it is
                    // inside.
                    transform.position = new Vector2(GameControllerBehavior.hatchBehavior.transform.position.x, GameControllerBehavior.hatchBehavior.transform.position.y - 1.5f);
                    DeleteOutOfBoundsInteriorObject checkComponent = GetComponent<DeleteOutOfBoundsInteriorObject>();
                    if (checkComponent != null)
                    {
                        Destroy(checkComponent);
                    }
                    DontDeleteOnCaveCleanup dontDelete = GetComponent<DontDeleteOnCaveCleanup>();
                    if (dontDelete != null)
                    {
                        dontDelete.dontDelete = true;
                    }
               }
            }

            yield return null;
       }
    }

    // Update is called once per frame
    void Update()
    {
       if (damageController != null)
       {
            // Dividing by 2f keeps the half exact. With origHealth 9 the threshold is 4.5, so
            // health 4 trips it. firedEvent makes this fire only once.
            if (damageController.health <= (origHealth / 2f) && !firedEvent)
            {
               firedEvent = true;
               ShopCaseBehavior.CallShopCaseDestroyed();
            }
       }
    }

    private void UNetVersion()
    {
    }
    /// <summary>
    /// No state is synced, so nothing is written and false reports nothing dirty.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
       bool dirty = false;
       return dirty;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
    }
}
