/*
 * Searches the ground layers within one unit for an "InteractableWall"-tagged collider, asks its
 * StraightSpineBehavior to destroy itself, and then removes this object. If none turns up within
 * timeBeforeSelfDestruct seconds, it logs a warning and destroys itself instead. FixedUpdate
 * refreshes the overlap results that Update scans, so a hit is acted on up to one physics step
 * late.
 */
using UnityEngine;

public class CaveSpineDestroyerBehavior : MonoBehaviour {

    private Collider2D[] potentialCaveSpines;
    public LayerMask layerMaskForGround;
    public float timeBeforeSelfDestruct = 5f;

	// Use this for initialization
	void Awake () {
        // Starts empty so Update has nothing to scan before the first FixedUpdate.
        potentialCaveSpines = new Collider2D[0];
    }

    void Start()
    {
        this.Invoke("SelfDestruct", timeBeforeSelfDestruct);
    }

    void OnDisable()
    {
        CancelInvoke();
    }

    // Update is called once per frame
    void Update () {
        if (potentialCaveSpines != null && potentialCaveSpines.Length > 0)
        {
            foreach (Collider2D spine in potentialCaveSpines)
            {
                if (spine.gameObject != null && spine.gameObject.tag == "InteractableWall") //Actually deletes the cave spine, not the cave!
                {
                    spine.gameObject.GetComponent<StraightSpineBehavior>().DestroyStraightSpine();
                    Destroy(this.gameObject);
                    break;
                }
            }
        }
    }

    void FixedUpdate()
    {
        potentialCaveSpines = Physics2D.OverlapCircleAll(this.transform.position, 1f, layerMaskForGround);
    }

    void SelfDestruct()
    {
        Debug.LogWarning("CaveSpineDestroyer failed to find a cave spine within " + timeBeforeSelfDestruct + " seconds and destroyed itself");
        Destroy(this.gameObject);
    }
}
