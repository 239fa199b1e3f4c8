/*
 * Fires projectiles over the network from an enemy's mouth collider, but only on the server side
 * and only while that collider is enabled. Each shot picks a left or right direction vector from
 * the sign of the parent's x scale; reverseDirection swaps that mapping. After a shot, firing
 * stays blocked for the walker's stall time, and a self-rescheduling timer copies the walker's
 * current target.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public partial class InteriorEnemyShootingBehavior : MonoBehaviour {

    public InteriorEnemyWalkerBehavior myWalkerBehavior;
    private InteriorEnemyProjectileBehavior myProjectileBehavior;
    public Animator myAnimator;
    public CircleCollider2D myMouth;
    public bool reverseDirection;
    public GameObject myParent;
    public GameObject projectile;
    private GameObject myTarget;
    private Vector3 projectileLeft;
    private Vector3 projectileRight;

    public bool canShoot = true;

    private float targetUpdateTime;

    private void Start()
    {
        myAnimator = GetComponentInParent<Animator>();

        // The first call starts the loop, because TargetUpdate schedules itself again at this
        // interval until OnDisable cancels it.
        targetUpdateTime = myWalkerBehavior.targetUpdateTime;
        TargetUpdate();

        projectileLeft = new Vector3(-1, 1, 1);
        projectileRight = new Vector3(1, 1, 1);
    }

    private void OnDisable()
    {
        // Cancels both the repeating TargetUpdate and any pending ResetCanShoot.
        CancelInvoke();
    }

    private void Update()
    {
        if(myMouth.enabled && canShoot && myParent.GetComponent<InteriorEnemyDamageController>().isServer)
        {
            // This default is kept only when the parent's x scale is exactly 0; it equals
            // projectileRight.
            Vector3 projectileVector = new Vector3(1f, 1f, 1f);
            if(myParent.transform.localScale.x < 0f) //Facing Right
            {
                projectileVector = projectileRight;
            }
            if(myParent.transform.localScale.x > 0f) //Facing Left
            {
                projectileVector = projectileLeft;
            }

            // Here a positive scale gives projectileRight instead of projectileLeft, and a
            // negative scale the reverse.
            if (reverseDirection) //For flying enemies that have been reversed to face a different direction (no need to mirror the animations, we can just use this)
            {

                if (myParent.transform.localScale.x > 0f) //Facing Right
                {
                    projectileVector = projectileRight;
                }
                if (myParent.transform.localScale.x < 0f) //Facing Left
                {
                    projectileVector = projectileLeft;
                }
            }

            NetworkManagerBehavior.myPlayerNetworking.CallCmdMakeInteriorEnemyProjectile(projectile, myMouth.bounds.center, projectileVector, Quaternion.identity);
            // Together with the Invoke, this is the cooldown: with a stallTime of 2, at most one
            // shot fires every 2 seconds.
            canShoot = false;
            Invoke("ResetCanShoot", myWalkerBehavior.stallTime);
        }
    }

    private void ResetCanShoot()
    {
        canShoot = true;
    }

    private void TargetUpdate()
    {
        myTarget = myWalkerBehavior.myTarget;
        Invoke("TargetUpdate", targetUpdateTime);
    }
}
