/*
 * Moves a staff projectile a fixed step each physics update, spins it, steers it toward a target
 * and destroys it on its first tagged hit or when its lifetime ends. Only the peer whose player id
 * matches playerId applies damage and picks targets; other peers move and destroy their own copy.
 * When the owner picks a target it sends it, with myId, through
 * CallCmdSetEldritchStaffProjectileTarget; GetStaffProjectileWithId finds a projectile by that id,
 * and SetTarget assigns the target. FixedUpdate fills the overlap arrays that Update reads on the
 * following frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public partial class eldritchStaffProjectileBehavior : MonoBehaviour
{
    [Header("Radius to track targets")]
    public float targetRadius = 1f;

    [Header("How quickly the direction of the projectile can change")]
    public float maxDirectionChange = .1f;

    [Header("The GUID used to identify this projectile. Viewable in editor for debug purposes")]
    public String myId;


    public bool initialized;
    public float radius = .25f;
    public int damage;
    public float velocity;
    public float lifetime = 3;
    public float rotationalVelocity_min;
    public float rotationVelocity_max;
    public float rotationalVelocity;

    private Collider2D[] colls;
    private Collider2D[] targetColls;
    private NetworkInstanceId playerId;
    private GameObject target;
    private Vector3 direction;

    /// <summary>
    /// Tags that stop the projectile; InteriorEnemy is both a hit tag and the only tag that
    /// targeting looks for.
    /// </summary>
    private HashSet<string> interactableObjects = new HashSet<string> {"InteractableWall", "InteractableGround", "Ground", "Wall", "GroundAngle", "InteriorEnemy" };

    // Use this for initialization
    void Start()
    {
        // Spin in degrees per physics step, picked once between the two limits: with limits of 5
        // and 15 and a random value of 0.4 it is 9.
        rotationalVelocity = rotationalVelocity_min + UnityEngine.Random.value * (rotationVelocity_max - rotationalVelocity_min);

        // The projectile removes itself after lifetime seconds even if it never hits anything.
        Invoke("DeleteSelf", lifetime);
    }

    void DeleteSelf()
    {
        Destroy(gameObject);
    }

    public void SetTarget(GameObject targ)
    {
        target = targ;
    }

    /// <summary>
    /// Must be given a non-zero direction, since FixedUpdate divides by the sum of its absolute
    /// components.
    /// </summary>
    public void Initialize(Vector3 direction, int damage, NetworkInstanceId playerId, String id)
    {
        this.direction = direction;
        this.damage = damage;
        this.playerId = playerId;
        myId = id;

        initialized = true;
    }

    public static eldritchStaffProjectileBehavior GetStaffProjectileWithId(string projectileId)
    {
        GameObject[] eldritchObjects = GameObject.FindGameObjectsWithTag("EldritchStaffProjectile");
        foreach (GameObject eldritchObject in eldritchObjects)
        {
            eldritchStaffProjectileBehavior behavior = eldritchObject.GetComponent<eldritchStaffProjectileBehavior>();
            // Returns the first projectile tagged EldritchStaffProjectile whose id matches, or
            // null when none matches.
            if (behavior != null && behavior.myId.Equals(projectileId))
            {
                return behavior;
            }
        }

        // Nothing found if we can't find it
        return null;
    }

    void Update()
    {
        if (colls != null)
        {
            foreach (Collider2D coll in colls)
            {
                // The first active collider with a listed tag ends the projectile; every peer
                // destroys its copy, but only the owner deals damage.
                if (coll.gameObject.activeSelf && interactableObjects.Contains(coll.gameObject.tag))
                {
                    if (playerId == NetworkManagerBehavior.myPlayerID)
                    {
                        IDamageable damageable = coll.GetComponent<IDamageable>();

                        // An interior enemy may carry IDamageable on its root instead of on the
                        // collider that was hit.
                        if (damageable == null && coll.tag == "InteriorEnemy")
                        {
                                    damageable = coll.transform.root.GetComponent<IDamageable>();
                        }
                        // Objects whose name contains "door" stop the projectile without taking
                        // damage.
                        if(damageable != null && !coll.name.Contains("door"))
                        {
                            damageable.ApplyDamage(damage + GlobalStats.damageBooster, true, transform.position, gameObject, false);
                        }

                    }

                    Destroy(gameObject);
                    break;
                }
            }
        }

        if (target != null)
        {
            // Turns direction toward the target by at most maxDirectionChange per frame and never
            // past it, so the turn rate follows the frame rate.
            Vector3 targetDirection = (target.transform.position - transform.position).normalized;
            float vectorDif = Mathf.Min(maxDirectionChange, Mathf.Abs(Vector3.Angle(targetDirection, direction)));
            direction = Vector3.RotateTowards(direction, targetDirection, vectorDif, float.MaxValue);
        }

        // Target acquisition
        if(playerId == NetworkManagerBehavior.myPlayerID && target == null) {
            GameObject closestEnemy = null;
            float closestDist = float.MaxValue;

            if(targetColls != null)
            {
                foreach(Collider2D coll in targetColls)
                {
                    // If we've got a networked interior enemy
                    if (coll.gameObject.GetComponent<NetworkIdentity>() != null && coll.tag.Equals("InteriorEnemy")) {
                        float dist = Vector2.Distance(transform.position, coll.transform.position);
                        if (dist < closestDist)
                        {
                            closestDist = dist;
                            closestEnemy = coll.gameObject;
                        }
                    }
                }

                if(closestEnemy != null)
                {
                    target = closestEnemy;
                    NetworkManagerBehavior.myPlayerNetworking.CallCmdSetEldritchStaffProjectileTarget(target, myId);
                }

            }
        }
    }

    private void FixedUpdate()
    {
        colls = Physics2D.OverlapCircleAll(transform.position, radius);

        if (playerId == NetworkManagerBehavior.myPlayerID)
        {
            // Only the owner needs the wider search circle used for targeting.
            targetColls = Physics2D.OverlapCircleAll(transform.position, targetRadius);
        }

        // Dividing by the sum of absolute components instead of the length makes the step depend
        // on heading: a direction of (3, 4) moves 3/7 and 4/7 of velocity, about 0.71 of velocity
        // in distance, while a heading along an axis moves the full velocity.
        float xDir = direction.x / (Mathf.Abs(direction.x) + Mathf.Abs(direction.y));
        float yDir = direction.y / (Mathf.Abs(direction.x) + Mathf.Abs(direction.y));
        transform.position = new Vector2(transform.position.x + xDir * velocity, transform.position.y + yDir * velocity);
        // Neither step is scaled by time, so speed and spin are per physics step.
        transform.rotation = Quaternion.Euler(0f, 0f, transform.rotation.eulerAngles.z + rotationalVelocity);
    }
}
