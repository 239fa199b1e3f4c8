/*
 * Drives a swimming enemy that periodically targets the nearest crew member within sight, or the
 * cave submarine as a fallback. Every frame it flips its x scale to face that target. In physics
 * steps, a raycast that sees a valid target while aggroed starts a timed chase toward a point
 * offset from the target. Trigger contacts start an attack that stalls movement and can deal area
 * damage on a cooldown. Touching the submarine makes the server spawn a break object and a linked
 * tentacle, then destroy this enemy; speed, chase and aggroed are synced from the server.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Networking;

public partial class InteriorEnemySwimBehavior : NetworkBehaviour {

    public Animator myAnimator;
    public string targetTag;
    private Rigidbody2D myRigidBody;
    public bool attackDoors;
    public bool targetSub;

    public bool dealContactDamage;
    public Transform contactDamagePoint;
    public float contactDamageRadius;
    public int contactDamage = 2;
    public float contactDamageAttackTime = 1.5f;
    private bool readyToAttack = true;

    private float targetX;
    public float swimSpeed;
    [SyncVar]
    public float speed;
    public float sightDistance;
    public LayerMask myLayerMask;
    public float stallTime;
    private bool facingLeft;
    private bool facingRight;
    [SyncVar]
    public bool aggroed; //For some enemies, they will not attack until an alarm has been triggered.
    public float desiredYOffset = 0.5f;

    [HeaderAttribute("Optional")]
    public float desiredXOffset;

    private float myXScale;
    private float myYScale;

    public AudioSource growl;
    private bool hasGrowled;

    public float targetUpdateTime;

    [SyncVar]
    public bool chase;
    public float chaseTime;
    private float randomTimeAdjust;
    [SyncVar]
    private float randomSpeedAdjust;
    private float randomConfusedTarget;

    private bool reverseFlip;

    /// <summary>
    /// Guards Inject so the injection sequence starts at most once on the server.
    /// </summary>
    private bool injected;
    public GameObject myTarget;
    private Vector3 targetLocation;
    private Vector3 rightXScale;
    private Vector3 leftXScale;
    private Vector3 inverseRightXScale;
    private Vector3 inverseLeftXScale;
    public GameObject breakObj;
    public GameObject targetSubTentacle;

    private void Awake()
    {
        if(myAnimator == null)
        {
            myAnimator = GetComponentInChildren<Animator>();
        }
        myRigidBody = GetComponent<Rigidbody2D>();
        myXScale = transform.localScale.x;
        myYScale = transform.localScale.y;

        // A negative starting x scale marks the sprite as authored facing the other way, so Update
        // uses the inverse scales instead.
        if (myXScale < 0f) //Facing left
        {
            reverseFlip = true;
        }
        // For a starting x scale of 1.2: rightXScale is (-1.2, y) and leftXScale is (1.2, y). For
        // -1.2: inverseRightXScale is (1.2, y) and inverseLeftXScale is (-1.2, y).
        rightXScale = new Vector3(-myXScale, myYScale, 1f);
        leftXScale = new Vector3(myXScale, myYScale, 1f);
        inverseRightXScale = new Vector3(Mathf.Abs(myXScale), myYScale, 1f);
        inverseLeftXScale = new Vector3(myXScale, myYScale, 1f);
        facingLeft = true;
        // Rolled per instance, but speed is only assigned on the server: a swimSpeed of 3 gives a
        // speed between 2.7 and 3.3.
        randomSpeedAdjust = Random.Range(-0.3f, 0.3f);
        randomTimeAdjust = Random.Range(1f, 5f);
        randomConfusedTarget = Random.Range(-5f, 5f);
    }

    // Use this for initialization
    void Start () {
        // The first target search waits one second; TargetUpdate then keeps rescheduling itself.
        Invoke("TargetUpdate", 1f);
        StartCoroutine(WaitForNetworkSpawn());
    }

    private void OnDisable()
    {
        CancelInvoke();
        StopAllCoroutines();
    }

    //Ensures we don't function until network object is instantiated
    private IEnumerator WaitForNetworkSpawn()
    {
        // Yields one frame at a time until the network identity reports itself as server or
        // client.
        while (!isServer && !isClient)
        {
            yield return null;
        }

        if(isServer)
        {
            ServerSetup();
        }
    }

    private void ServerSetup()
    {
        speed = swimSpeed + randomSpeedAdjust;
    }

    // Update is called once per frame
    void Update () {
        if(myTarget == null)
        {
            // With itself as target, targetX equals its own x, so no flip branch runs and the
            // raycast points nowhere useful.
            myTarget = gameObject;
        }

        targetLocation = myTarget.transform.position;

        targetX = targetLocation.x;

        if (targetX > transform.position.x) //Check our scale
        {
            // For non-reversed sprites, a target to the right gets the negated starting scale.
            if(transform.localScale.x != -1f && !reverseFlip) //Facing right
            {
                transform.localScale = rightXScale;
                facingRight = true;
                facingLeft = false;
            }
        }

        if (targetX < transform.position.x)
        {
            if (transform.localScale.x != 1f && !reverseFlip) //Facing left
            {
                transform.localScale = leftXScale;
                facingLeft = true;
                facingRight = false;
            }
        }

        //Testing reverse flip condition
        if (targetX > transform.position.x)
        {
            // The reversed-sprite branches set facingLeft and facingRight the opposite way from
            // the unreversed ones.
            if (transform.localScale.x != Mathf.Abs(myXScale) && reverseFlip) //Facing right
            {
                transform.localScale = inverseRightXScale;
                facingLeft = true;
                facingRight = false;
            }
        }

        if (targetX < transform.position.x)
        {
            if (transform.localScale.x != myXScale && reverseFlip) //Facing left
            {
                transform.localScale = inverseLeftXScale;
                facingRight = true;
                facingLeft = false;
            }
        }
    }

    private void FixedUpdate()
    {
        if (myTarget != null)
        {
            // Aims at the position cached in Update. If nothing on myLayerMask is hit within
            // sightDistance, this step changes neither chase nor the Idle flag.
            RaycastHit2D hit = Physics2D.Raycast(transform.position, targetLocation - transform.position, sightDistance, myLayerMask);

            if (hit.collider == null)
            {
                return;
            }
            if (hit.transform.tag == targetTag || hit.transform.tag == "NPCPlayer" || hit.transform.gameObject.name.Contains("InteractableSub"))
            {
                if(aggroed) //Once aggroed, it stays on, this is for things like the high pressure gas worker that will not attack until a valve is raised
                {
                    chase = true;
                    // Each step that sees the target adds another pending ChaseEnd. Chase
                    // therefore drops chaseTime after the first sighting and comes back on the
                    // next step that still sees the target.
                    Invoke("ChaseEnd", chaseTime);
                }
            }

            if (chase && myTarget != null)
            {
                if (targetX < transform.position.x + desiredXOffset || targetX > transform.position.x - desiredXOffset)
                {
                    myAnimator.SetBool("Idle", false);
                    float calcOffset;
                    // The goal sits on this enemy's side of the target: with target x 10, own x 12
                    // and an offset of 1, the goal x is 11.
                    if (targetX < transform.position.x)
                    {
                        calcOffset = desiredXOffset;
                    }
                    else
                    {
                        calcOffset = -desiredXOffset;
                    }
                    // Moves the transform directly; Time.deltaTime inside FixedUpdate returns the
                    // fixed timestep, so the step is speed times that.
                    transform.position = Vector3.MoveTowards(transform.position, new Vector3(targetX + calcOffset, myTarget.transform.position.y + desiredYOffset, transform.position.z), speed * Time.deltaTime);

                    // Plays at most once per chase, since hasGrowled is only cleared when the
                    // enemy goes idle.
                    if (growl != null && !hasGrowled && !growl.isPlaying)
                    {
                        growl.Play();
                        hasGrowled = true;
                    }
                }
            }
            else
            {
                myAnimator.SetBool("Idle", true);

                hasGrowled = false;
            }
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        // Qualifying contacts are the target tag, NPCPlayer, door damage colliders when
        // attackDoors is set, or the cave submarine when targetSub is set.
        if (col.gameObject.tag == targetTag || col.gameObject.tag == "NPCPlayer" || (col.gameObject.name.Contains("DamageCollider") && attackDoors) || (targetSub && col.gameObject == GameControllerBehavior.caveSubmarine.gameObject))
        {
            if (aggroed)
            {
                myAnimator.SetTrigger("Attack");
                // A speed of zero freezes the MoveTowards chase until SwimSpeedReset restores the
                // randomized speed after stallTime.
                speed = 0f;
                Invoke("SwimSpeedReset", stallTime);

                if(col.gameObject == GameControllerBehavior.caveSubmarine.gameObject && targetSub)
                {
                    Inject();
                }

                if (dealContactDamage && readyToAttack)
                {
                    readyToAttack = false;
                    Invoke("ResetAttack", contactDamageAttackTime);

                    // Damages every collider on myLayerMask in the circle that has an IDamageable,
                    // not only the one that triggered the attack.
                    Collider2D[] contacts = Physics2D.OverlapCircleAll(contactDamagePoint.position, contactDamageRadius, myLayerMask);

                    foreach(Collider2D hit in contacts)
                    {
                        IDamageable iDam = hit.gameObject.GetComponent<IDamageable>();
                        if(iDam != null)
                        {
                            iDam.ApplyDamage(contactDamage, true, contactDamagePoint.position, gameObject, false);
                        }
                    }
                }
            }
        }
    }

    private void ResetAttack()
    {
        readyToAttack = true;
    }

    private void SwimSpeedReset()
    {
        speed = swimSpeed + randomSpeedAdjust;
        myAnimator.ResetTrigger("Attack");
    }

    private void ChaseEnd()
    {
        chase = false;
    }

    private GameObject FindClosestPlayer()
    {
        GameObject[] gos;
        gos = NetworkManagerBehavior.crewMembers.ToArray();
        GameObject closest = null;
        // Starts at sightDistance squared, so only crew strictly inside sight can win. Squared
        // distances avoid a square root: with a sightDistance of 10 the limit is 100, and a player
        // 6 away (36) qualifies.
        float distance = sightDistance*sightDistance;
        Vector3 position = transform.position;
        foreach (GameObject go in gos)
        {
            Vector3 diff = go.transform.position - position;
            float curDistance = diff.sqrMagnitude;
            if (curDistance < distance)
            {
                closest = go;
                distance = curDistance;
            }
        }

        if(targetSub && closest == null)
        {
            closest = GameControllerBehavior.caveSubmarine.gameObject;
        }

        return closest;
    }

    private void TargetUpdate()
    {
        myTarget = FindClosestPlayer();
        // Adds 0 to 0.2 seconds of jitter, so enemies sharing an interval spread their searches.
        Invoke("TargetUpdate", targetUpdateTime + Random.Range(0f, 0.2f));
    }

    public void Inject()
    {
        if (!injected)
        {
            injected = false;
            // On a client this returns with injected still false, so only the server ever marks
            // injection done.
            if (isServer)
            {
                StartCoroutine(CreateBreaksAndInjectionPrefab());
            }
            else
                return;

            injected = true;
        }
    }

    IEnumerator CreateBreaksAndInjectionPrefab()
    {
        // Shifts Unity's global random seed, which affects every later Random call in the game.
        UnityEngine.Random.seed += 12345;
        GameObject breakFix = CreateObject(breakObj);
        BreakBehavior myBreakFix = breakFix.GetComponent<BreakBehavior>();
        // Break health is 60 × (1 + numLoops), capped at 240: numLoops 2 gives 180, and numLoops 5
        // gives 360, capped to 240.
        int health = 60;
        if (GameControllerBehavior.xpHandler != null)
        {
            health = health + (health * GameControllerBehavior.xpHandler.numLoops);
            if (health > 60 * 4)
            {
                health = 60 * 4;
            }
        }
        myBreakFix.health = health;

        // The tentacle spawns at the break's position; the break itself uses its prefab's own
        // placement.
        GameObject injectedObject = SpawnInjectedObject(targetSubTentacle, breakFix.transform.position);
        if(targetSubTentacle != null)
        {
            myBreakFix.hasTentacle = true; //Ensures no speed debuff only 1 frame after instantiating the object
        }
        injectedObject.GetComponent<InjectedObjectBehavior>().myBreak = breakFix.GetComponent<BreakBehavior>();
        // Waits a third of a second before the server removes this enemy from all clients.
        yield return new WaitForSeconds(.333f);
        if(isServer)
        {
            NetworkServer.Destroy(gameObject);
        }
    }

    public GameObject CreateObject(GameObject prefab)
    {
        // On clients this returns null, so callers must only use it on the server.
        if (isServer)
        {
            GameObject myObjectCopy = Instantiate(prefab);
            NetworkServer.Spawn(myObjectCopy);
            return myObjectCopy;
        }
        return null;
    }

    public GameObject SpawnInjectedObject(GameObject tentaclePrefab, Vector3 position)
    {
        if (isServer)
        {
            GameObject objectCopy = CreateObject(tentaclePrefab, position);
            InjectedObjectBehavior myInjectedObject = objectCopy.GetComponent<InjectedObjectBehavior>();
            // Links the tentacle back to this enemy's GameObject.
            myInjectedObject.myBody = gameObject;
            return objectCopy;
        }
        return null;
    }

    public GameObject CreateObject(GameObject prefab, Vector3 position)
    {
        if (isServer)
        {
            GameObject myObjectCopy = Instantiate(prefab, position, Quaternion.identity);
            NetworkServer.Spawn(myObjectCopy);
            return myObjectCopy;
        }
        return null;
    }

    private void UNetVersion() { }
    /// <summary>
    /// Assigning through this property routes the value through SetSyncVar with dirty bit 2, which
    /// is how aggroed changes get sent to clients.
    /// </summary>
    public bool Networkaggroed { get { return aggroed; } set { SetSyncVar(value, ref aggroed, 2u); } }
}
