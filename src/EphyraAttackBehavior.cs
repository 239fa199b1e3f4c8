/*
 * Runs this enemy's attacks on the server. Awake starts ChooseAttack only when the local player is
 * the server. That loop waits for a delay scaled by health and picks one of three attack
 * coroutines at random. Each attack sends the attack-animation RPC, waits for the wind-up, spawns
 * projectiles through CreateProjectile and NetworkServer.Spawn, then clears isAttacking so the
 * loop can choose again. The shoot event from the animation, relayed into ShootProjectiles, ends
 * the wind-up early; otherwise the wind-up times out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public partial class EphyraAttackBehavior : NetworkBehaviour
{
    [Header("Needs to be Rigged")]
    public Transform[] electricitySpawnPoints;
    public ExteriorEnemyHealth healthScript;
    public Animator animator;
    public AudioSource growlSound;
    public Rigidbody2D myRB;
    public LooseFollowBehavior myFollowBehavior;
    public GameObject projectileDamage;
    public GameObject projectileShortout;

    [Header("Control Options")]
    public float rotationTimeBetweenEnergySpawns = 1f;
    public float spinAcceleration = 1f;
    public float maxAngularVelocity = 1f;
        public float baseTimeRadialAttack = 2f;
    public float baseTimeQuadrantAttack = 2f;
    public float baseProjectileSpeed = 20;
        /// <summary>
        /// The wait before an attack shrinks with health, from baseTimeBetweenAttacks at full
        /// health toward minTimeBetweenAttacks near zero.
        /// </summary>
        public float baseTimeBetweenAttacks = 4;
        public float minTimeBetweenAttacks = .5f;
        /// <summary>
        /// These are checked in order against one random value: radial below radialAttackChance,
        /// all-spawn below the sum of the first two, and spin otherwise, so with the defaults spin
        /// gets the remaining 0.34.
        /// </summary>
        public float radialAttackChance = .33f;
        public float spinAttackChance = .33f;
        public float allSpawnAttackChance = .33f;
        public float projectileDamageChance = .25f;
    public float waitTimeForAnimation = .6f;

    [Header("Debugging")]
    public bool radialAttack = false;
    public bool allSpawnAttack = false;
    public bool spinAttack = false;
    public float angularVelocity;

    private bool playerIsServer;
    private float startingHealth;
    private bool isAttacking;
    private bool shootEventFired;

    private static int kRpcRpcStartAttackAnimation;

    private void Awake()
    {
        // Read in Awake, so the local player's networking object must already exist when this
        // enemy appears.
        playerIsServer = NetworkManagerBehavior.myPlayerNetworking.isServer;
        // Baseline for the health ratio that scales the delay between attacks.
        startingHealth = healthScript.health;

        if (playerIsServer)
        {
            StartCoroutine(ChooseAttack());
        }
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
        CancelInvoke();
    }

    // Update is called once per frame
    void Update () {
        // These flags start attacks without checking isAttacking, so they can overlap the
        // scheduled loop; each flag is cleared so that it fires once.
        if (playerIsServer)
        {
            if (radialAttack)
            {
                StartCoroutine(RadialAttack());
                radialAttack = false;
            }
            else if (allSpawnAttack)
            {
                StartCoroutine(AllSpawnAttack());
                allSpawnAttack = false;
            }
            else if (spinAttack)
            {
                StartCoroutine(SpinAttack());
                spinAttack = false;
            }
        }
	}

    IEnumerator ChooseAttack()
    {
        if (playerIsServer)
        {
            while (true)
            {
                // isAttacking is set before the wait so this loop does not choose twice; the
                // attack coroutine clears it, and until then the loop checks again every frame.
                if (!isAttacking)
                {
                    // Randomly choose an attack type
                    float healthRatio = healthScript.health / startingHealth;
                    float timeDif = baseTimeBetweenAttacks - minTimeBetweenAttacks;
                    isAttacking = true;

                    // With the defaults and half health, the wait is 0.5 + 3.5 × 0.5 = 2.25
                    // seconds.
                    yield return new WaitForSeconds(minTimeBetweenAttacks + timeDif * healthRatio);

                    float rand = Random.value;
                    if (rand < radialAttackChance)
                    {
                        StartCoroutine(RadialAttack());
                    }
                    else if (rand < radialAttackChance + allSpawnAttackChance)
                    {
                        StartCoroutine(AllSpawnAttack());
                    }
                    else
                    {
                        StartCoroutine(SpinAttack());
                    }
                }
                yield return null;
            }
        }
    }

    /// <summary>
    /// The attack animation's shoot event (EphyraAnimatorBehavior.ShootEvent): ends the current
    /// attack's wind-up, so that attack spawns its projectiles now, once; otherwise it does nothing.
    /// </summary>
    public void ShootProjectiles()
    {
        shootEventFired = true;
    }

    // The wind-up lasts until the shoot event, or waitTimeForAnimation if the event never comes.
    IEnumerator WaitForWindUp()
    {
        // Reset first so a shoot event from an earlier attack does not end this wind-up. The
        // animation plays only where the RPC runs, on a peer with an active client, so on a server
        // without one the wind-up always lasts waitTimeForAnimation.
        shootEventFired = false;
        float endTime = Time.time + waitTimeForAnimation;
        while (!shootEventFired && Time.time < endTime)
        {
            yield return null;
        }
    }

    IEnumerator RadialAttack()
    {
        CallRpcStartAttackAnimation();
        yield return StartCoroutine(WaitForWindUp());

        // Loop through our list of electricity spawn points to spawn
        foreach (Transform spawnPoint in electricitySpawnPoints)
        {
            GameObject projectile = CreateProjectile(spawnPoint);
            NetworkServer.Spawn(projectile);
            // One projectile per spawn point in order, with a pause after each one, the last
            // included: four points at the default 2 seconds keep isAttacking set for 8 seconds.
            yield return new WaitForSeconds(baseTimeRadialAttack);
        }

        isAttacking = false;
    }

    IEnumerator AllSpawnAttack()
    {
        List<GameObject> projectiles = new List<GameObject>();
        CallRpcStartAttackAnimation();

        yield return StartCoroutine(WaitForWindUp());

        // All projectiles are created first and spawned in a second pass, so they all go out in
        // the same frame.
        foreach (Transform spawnPoint in electricitySpawnPoints)
        {
            GameObject projectile = CreateProjectile(spawnPoint);
            projectiles.Add(projectile);
        }

        foreach (GameObject projectile in projectiles)
        {
            NetworkServer.Spawn(projectile);
        }

        isAttacking = false;
        yield break;
    }

    IEnumerator SpinAttack()
    {
        CallRpcStartAttackAnimation();

        yield return StartCoroutine(WaitForWindUp());

        // Oscillation is paused for the spin and turned back on at the end.
        myFollowBehavior.oscillate = false;

        // Twenty rounds: torque is added only while angular velocity is below maxAngularVelocity,
        // and each round fires from every spawn point, so with the default 1 second between rounds
        // the attack lasts about 20 seconds.
        for (int i = 0; i < 20; i++)
        {
            angularVelocity = myRB.angularVelocity;

            if (angularVelocity < maxAngularVelocity)
            {
                myRB.AddTorque(spinAcceleration);
            }

            foreach (Transform spawnPoint in electricitySpawnPoints)
            {
                GameObject projectile = CreateProjectile(spawnPoint);
                NetworkServer.Spawn(projectile);
            }

            yield return new WaitForSeconds(rotationTimeBetweenEnergySpawns);
        }

        isAttacking = false;
        myFollowBehavior.oscillate = true;
    }

        GameObject CreateProjectile(Transform spawnPoint)
        {
            GameObject projectile;
            // With the default of 0.25, about one projectile in four is the damaging kind and the
            // rest are the shortout kind.
            if (Random.value < projectileDamageChance)
            {
                projectile = Instantiate(projectileDamage);
            }
            else
            {
                projectile = Instantiate(projectileShortout);
            }
        projectile.transform.position = spawnPoint.transform.position;
        Rigidbody2D projectileRb = projectile.GetComponent<Rigidbody2D>();
        // Projectiles fly outward along the line from this object's centre through the spawn
        // point, at baseProjectileSpeed; a spawn point at the centre gives a zero direction and so
        // a projectile that does not move.
        Vector3 direction = (spawnPoint.transform.position - transform.position).normalized;
        Vector3 velocity = direction * baseProjectileSpeed;
        projectileRb.velocity = velocity;

        return projectile;
    }

    [ClientRpc]
    public void RpcStartAttackAnimation()
    {
        // Runs on clients: triggers the Attack animation, whose shoot event ends the wind-up on a
        // peer that is also the server, and plays the growl; missing references are logged.
        if (animator != null)
        {
            animator.SetTrigger("Attack");
            if (growlSound != null)
            {
                growlSound.Play();
            }
            else
            {
                Debug.LogError("AudioSource growlSound was null when running EphyraAttackBehavior.RpcStartAttackAnimation()");
            }
        }
        else
        {
            Debug.LogError("Animator animator was null when running EphyraAttackBehavior.RpcStartAttackAnimation()");
        }
    }


    private void UNetVersion()
    {
    }

    protected static void InvokeRpcRpcStartAttackAnimation(NetworkBehaviour obj, NetworkReader reader)
    {
        // Drops the call where no client is active.
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcStartAttackAnimation called on server.");
            return;
        }
        ((EphyraAttackBehavior)obj).RpcStartAttackAnimation();
    }

    public void CallRpcStartAttackAnimation()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcStartAttackAnimation called on client.");
            return;
        }
        // The message holds two header values, the packed RPC id and this object's netId; it goes
        // out on channel 0.
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcStartAttackAnimation);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(networkWriter, 0, "RpcStartAttackAnimation");
    }

    static EphyraAttackBehavior()
    {
        // Registers InvokeRpcRpcStartAttackAnimation under this id for this type so incoming calls
        // reach it.
        kRpcRpcStartAttackAnimation = 694879733;
        RegisterRpcDelegate(typeof(EphyraAttackBehavior), kRpcRpcStartAttackAnimation, new CmdDelegate(InvokeRpcRpcStartAttackAnimation));
        NetworkCRC.RegisterBehaviour("EphyraAttackBehavior", 0);
    }

    /// <summary>
    /// This component synchronizes no fields; only the RPC and the spawned projectiles cross the
    /// network.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        return false;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
    }
}
