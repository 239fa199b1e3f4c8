/*
 * Expanding EMP pulse. While it grows, it damages exterior enemies inside its radius, and when
 * targetSubmarine is set it cuts the submarine's power once; after that it fades out and the
 * server destroys it. FixedUpdate, on the server only, refreshes the overlap list that Update
 * reads, so damage always uses the colliders from the latest physics step. Growing, fading and
 * following the submarine run on every peer, while damage, the power cut and destruction run only
 * on the server.
 */
using UnityEngine;
using UnityEngine.Networking;

public partial class EMPExteriorBehavior : NetworkBehaviour
{
    public int damagePerHit = 5;
    public float growSpeed = 1f;
    public float fadeSpeed = 1f;
    /// <summary>
    /// Cooldown in seconds between damage rounds; one round hits every qualifying collider in the
    /// current list, then the timer restarts.
    /// </summary>
    public float timeBetweenDamage = 0.3f;
    public bool followSubmarine = true;
    public Vector3 minScale;
    public Vector3 maxScale;
    public GameObject radiusObj;

    private float damageTimer;
    private bool reachedMaxSize;
    private bool disabledSubElectronics;
    public bool targetSubmarine;

    /// <summary>
    /// Server-only overlap results, refreshed each physics step until the pulse reaches its maximum
    /// size.
    /// </summary>
    private Collider2D[] collisions;

    private SpriteRenderer[] allChildRenderers;

    private void Start()
    {
        transform.localScale = minScale;
        allChildRenderers = GetComponentsInChildren<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // So that it follows the submarine...
        if (GameControllerBehavior.submarine != null && followSubmarine)
        {
            transform.position = GameControllerBehavior.submarine.transform.position;
        }

        if (damageTimer > 0)
        {
            damageTimer -= Time.deltaTime;
        }

        // Lerp approaches maxScale without reaching it, so growth ends at 93% of the target width:
        // with maxScale.x of 10 it stops once x reaches 9.3, and damage stops with it.
        if (!reachedMaxSize)
        {
            if (transform.localScale.x < maxScale.x * 0.93f)
            {
                transform.localScale = Vector3.Lerp(transform.localScale, maxScale, Time.deltaTime * growSpeed);
            }
            else
            {
                reachedMaxSize = true;
            }

            if (isServer)
            {
                if (collisions != null && collisions.Length > 0 && damageTimer <= 0)
                {
                    foreach (Collider2D coll in collisions)
                    {

                        ExteriorEnemyHealth exteriorHealth = coll != null ? coll.transform.root.GetComponent<ExteriorEnemyHealth>() : null;

                        if (coll != null && exteriorHealth != null && !exteriorHealth.ignoreEMP)
                        {
                            // Each EMP damage upgrade adds one point, and a boss takes half,
                            // rounded: 5 + 1 = 6 becomes 3.
                            int damage = damagePerHit + GameControllerBehavior.subStats.numEMPDamageUpgrades;
                            if (exteriorHealth.isBoss)
                            {
                                damage = Mathf.RoundToInt(damage * 0.5f);
                            }
                            exteriorHealth.ApplyDamage(damage, isServer, coll.transform.position, gameObject, false);
                            damageTimer = timeBetweenDamage;
                        }
                        else if (targetSubmarine && coll != null && coll.gameObject.tag == "Submarine" && !disabledSubElectronics)
                        {
                            disabledSubElectronics = true;


                            MainPowerConsoleSwitchBehavior powerConsole = FindObjectOfType<MainPowerConsoleSwitchBehavior>();
                            if (powerConsole != null)
                            {
                                powerConsole.CallRpcEMP(false);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // We've reached our max size and we want to fade away.
            foreach (SpriteRenderer renderer in allChildRenderers)
            {
                Color desiredColor = renderer.color;
                desiredColor.a = Mathf.Lerp(desiredColor.a, 0, Time.deltaTime * fadeSpeed);
                renderer.color = desiredColor;
            }

            if (isServer)
            {
                // All renderers fade at the same rate, so the first one stands for all of them;
                // GetComponentsInChildren must find at least one SpriteRenderer for this index to
                // exist.
                if (allChildRenderers[0].color.a < .01f)
                {
                    NetworkServer.Destroy(gameObject);
                }
            }

        }
    }

    private void FixedUpdate()
    {
        if (isServer && !reachedMaxSize)
        {
            // The radius is the horizontal offset of radiusObj from the pulse's centre.
            float radius = radiusObj.transform.position.x - transform.position.x;
            collisions = Physics2D.OverlapCircleAll(new Vector2(transform.position.x, transform.position.y), radius);
        }
    }


    private void UNetVersion()
    {
    }

    /// <summary>
    /// Returning false sends no state; each peer grows and fades its own copy from the same fields.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        return false;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
    }
}
