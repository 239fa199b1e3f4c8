/*
 * Tracks whether the local player's body is in water, drains breath and then a drowning countdown,
 * and when both run out deals damage and may give an affliction that depends on the current water
 * type. FixedUpdate fills collisions from the rectangle between two child point objects. Update
 * reads that array through CheckForSubmerged, advances the timers and refreshes the heart sprite.
 * MainSceneChange, run from Start, binds the HUD overlays, refills both timers and creates the
 * point objects once. Each affliction method sets its flag, overlay, face object and MouthBehavior
 * effect, and CureAllAfflictions undoes them and applies lasting stat changes.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public partial class DrownBehavior : MonoBehaviour, IMainSceneChange {

	private BoxCollider2D myCollider;
    public LayerMask waterLayer;
    public float drownTime; //holds how long the player should be under water to drown
    public float breathHoldingTime; //holds how long the player can hold breath in seconds
    /// <summary>
    /// Seconds of breath left. It counts down while submerged and refills toward breathHoldingTime
    /// plus GlobalStats.breathBooster out of water. It is serialized so it can be watched in the
    /// inspector.
    /// </summary>
    [SerializeField]
    private float breathTimer;
    /// <summary>
    /// Second countdown, used only after breathTimer is spent. Each time it is empty, damage and a
    /// water effect roll happen and it refills to drownTime.
    /// </summary>
    [SerializeField]
    private float drownTimer;
    public int damage; //holds amount of damage the player should take when drowning
    [SerializeField]
    private bool isSubmerged; //is the player submerged?
    /// <summary>
    /// Set when breath runs out and cleared on the first frame out of water; TakeDamage deals
    /// damage only while it is true.
    /// </summary>
    [SerializeField]
    private bool isDrowning; //is the player drowning? hp loss
    /// <summary>
    /// Written in FixedUpdate and read in Update. It stays null until the first FixedUpdate runs
    /// for the local player with its point objects in place.
    /// </summary>
    private Collider2D[] collisions; //represents colliders players body is overlapping
    /// <summary>
    /// MainSceneChange sets this true when the fifth ancestor is the local player. Update,
    /// FixedUpdate and the WaterEffect branches do nothing while it is false.
    /// </summary>
    public bool isMyPlayer;
    /// <summary>
    /// Found in the scene only for the local player. If none is found, SetHeartImage skips its
    /// work.
    /// </summary>
    private HealthImageBehavior heartUI;
    /// <summary>
    /// The fifth ancestor of this transform. Damage and its networking component are taken from
    /// this object.
    /// </summary>
    private GameObject player;
    public GameObject pointCheckerPrefab;
    /// <summary>
    /// Offsets from this object's position for the two corners of the overlap rectangle sampled in
    /// FixedUpdate.
    /// </summary>
    public Vector3 ulPointOffset;
    public Vector3 brPointOffset;
    /// <summary>
    /// Instances of pointCheckerPrefab parented to this transform, so they move with it and their
    /// positions mark out the sampled area on every physics step.
    /// </summary>
    private GameObject ulPointObj;
    private GameObject brPointObj;

    //water effect additions
    public int waterType; //holds the type of water (normal, jellyfish, mummified)
    /// <summary>
    /// TakeDamage plays this only when it is not already playing, so hits close together don't
    /// restart the sound.
    /// </summary>
    public AudioSource drownSound; //audio source for drowning

    //reference to player scripts
    public MouthBehavior mouthScript;
    /// <summary>
    /// Used by CureAllAfflictions to clear speed penalties.
    /// </summary>
    public MoveCharacter moveScript;
   

    //player afflictions
    public bool seaSick;
    /// <summary>
    /// Each affliction flag, seaSick above included, stops its method from applying twice and tells
    /// CureAllAfflictions what to undo.
    /// </summary>
    public bool hypothermia;
    public bool cursed;
    public bool barnacleInfected;
    public bool bloodSick;
    public bool oilSick;
    public bool jellySick;
    public bool ancientSick;
    public bool heatSick;
    public bool madness;
    public bool timeSick;

    //effects UI
    public Image hypothermiaOverlay;
    /// <summary>
    /// Found by name for the local player and hidden at setup; each affliction method shows its own
    /// overlay. A missing scene object leaves the matching field null.
    /// </summary>
    public Image seaSickOverlay;
    public Image curseOverlay;
    public Image barnacleOverlay;
    public Image bloodSickOverlay;
    public Image oilSickOverlay;
    public Image jellySickOverlay;
    public Image ancientSickOverlay;
    public Image heatSickOverlay;
    public Image madnessOverlay;
    public Image timeSickOverlay;
    /// <summary>
    /// Index order is 0 sea sickness, 1 hypothermia, 2 curse, 3 barnacle, 4 blood, 5 oil, 6 jelly,
    /// 7 ancient, 8 heat, 9 madness and 10 time. The array must have no null entries, because setup
    /// and the cure call SetActive on each one.
    /// </summary>
    public GameObject[] afflictionFaces; // at least 11

    //afflicting hud sounds
    public AudioSource afflictionSound;



    /// <summary>
    /// Shares its setup with the scene-change path, so a first spawn and a later scene change go
    /// through the same code.
    /// </summary>
    void Start () {
        MainSceneChange();
	}

    /// <summary>
    /// Rebinds the scene UI, refills both timers and reads the director's water type. It can run
    /// more than once, so creating the point objects is guarded.
    /// </summary>
    public void MainSceneChange()
    {
        //get players DrownBehavior
        player = transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject; //get player object
        // Only the local player's copy binds the HUD. Remote copies leave isMyPlayer as it was and
        // skip all of the UI lookups.
        if (player == NetworkManagerBehavior.myLocalPlayer)
        {
            //get this player's HealthImageBehaviorScript
            isMyPlayer = true;
            // Takes the first HealthImageBehavior found in the scene, or null if there is none.
            heartUI = FindObjectOfType<HealthImageBehavior>();

            // GameObject.Find matches the exact name and returns only active objects, so an
            // overlay that is inactive at this point stays null.
            GameObject hypoOverlay = GameObject.Find("HypothermiaOverlay");
            GameObject seaOverlay = GameObject.Find("SeaSickOverlay");
            GameObject cursedOverlay = GameObject.Find("CursedOverlay");
            GameObject barnacleOverlay = GameObject.Find("BarnacleInfectionOverlay");
            GameObject bloodOverlay = GameObject.Find("BloodSickOverlay");
            GameObject oOverlay = GameObject.Find("OilSickOverlay");
            GameObject jOverlay = GameObject.Find("JellySickOverlay");
            GameObject ancOverlay = GameObject.Find("AncientSickOverlay");
            GameObject hOverlay = GameObject.Find("HeatSickOverlay");
            GameObject mOverlay = GameObject.Find("MadnessOverlay");
            GameObject tOverlay = GameObject.Find("TimeSickOverlay");

            //if the UI image isn't the right component, null
            this.hypothermiaOverlay = (hypoOverlay == null) ? null : hypoOverlay.GetComponent<Image>();
            // Each line checks for null, so a missing object gives a null field here instead of an
            // exception.
            this.seaSickOverlay = (seaOverlay == null) ? null : seaOverlay.GetComponent<Image>();
            this.curseOverlay = (cursedOverlay == null) ? null : cursedOverlay.GetComponent<Image>();
            this.barnacleOverlay = (barnacleOverlay == null) ? null : barnacleOverlay.GetComponent<Image>();
            this.bloodSickOverlay = (bloodOverlay == null) ? null : bloodOverlay.GetComponent<Image>();
            this.oilSickOverlay = (oOverlay == null) ? null : oOverlay.GetComponent<Image>();
            this.jellySickOverlay = (jOverlay == null) ? null : jOverlay.GetComponent<Image>();
            this.ancientSickOverlay = (ancOverlay == null) ? null : ancOverlay.GetComponent<Image>();
            this.heatSickOverlay = (hOverlay == null) ? null : hOverlay.GetComponent<Image>();
            this.madnessOverlay = (mOverlay == null) ? null : mOverlay.GetComponent<Image>();
            this.timeSickOverlay = (tOverlay == null) ? null : tOverlay.GetComponent<Image>();

          
            //set the overlay alphas to zero/disable
            if (this.hypothermiaOverlay != null)
            { this.hypothermiaOverlay.enabled = false; }

            // Every overlay starts hidden, and only its affliction method shows it again.
            if (this.seaSickOverlay != null)
            { this.seaSickOverlay.enabled = false; }

            if (this.curseOverlay != null)
            { this.curseOverlay.enabled = false; }

            if (this.barnacleOverlay != null)
            { this.barnacleOverlay.enabled = false; }

            if (this.bloodSickOverlay != null)
            { this.bloodSickOverlay.enabled = false; }

            if(this.oilSickOverlay != null)
            { this.oilSickOverlay.enabled = false; }

            if (this.jellySickOverlay != null)
            { this.jellySickOverlay.enabled = false; }

            if(this.ancientSickOverlay != null)
            { this.ancientSickOverlay.enabled = false; }

            if(this.heatSickOverlay != null)
            { this.heatSickOverlay.enabled = false; }

            if(this.madnessOverlay != null)
            { this.madnessOverlay.enabled = false; }

            if(this.timeSickOverlay != null)
            { this.timeSickOverlay.enabled = false; }

            //sets all the affliction face UI objects to false in the afflictionFaces array
            foreach (GameObject go in afflictionFaces)
            {
                // Clears any faces left over, so a scene change starts with no affliction shown
                // above the head.
                go.SetActive(false);
            }
        }

        myCollider = GetComponent<BoxCollider2D>();
        // Breath starts full at base holding time plus the global booster, for example 10 + 2 = 12
        // seconds. Update and SetHeartImage add up the same sum each frame, so a booster change
        // moves the refill cap at once.
        breathTimer = breathHoldingTime + GlobalStats.breathBooster;
        // The drowning stage starts full as well.
        drownTimer = drownTime;

        //Instantiate the two point checker objects once; as children they stay with this object
        if (ulPointObj == null)
        {
            // Each corner is placed at the current position plus its offset and then parented so
            // it follows this object. The null check on ulPointObj stops a repeated
            // MainSceneChange from creating extra pairs.
            ulPointObj = Instantiate(pointCheckerPrefab, transform.position + ulPointOffset, Quaternion.identity);
            ulPointObj.transform.parent = transform;
            brPointObj = Instantiate(pointCheckerPrefab, transform.position + brPointOffset, Quaternion.identity);
            brPointObj.transform.parent = transform;
        }


        // With no director, waterType keeps its previous value.
        if (GameControllerBehavior.AIDM != null)
        { waterType = GameControllerBehavior.AIDM.currentWaterType; }
    }
    /// <summary>
    /// Breath state machine for the local player, run each frame. Out of water, both timers refill
    /// toward their caps. In water, breath drains first, then the drowning timer, and when both are
    /// empty a hit and a water effect roll happen and the drowning timer starts over.
    /// </summary>
    void Update () {
        //only run on my own machine
        if(isMyPlayer)
        {
            // Uses the collisions that the most recent FixedUpdate stored.
            CheckForSubmerged();
            //if submerged show heart circle and decrement breathTimer
            if (isSubmerged)
            {
                //if breath timer not empty, decrement until 0
                if (breathTimer > 0)
                {
                    // This can dip just below zero for one frame; the drowning branch then sets it
                    // to 0.
                    breathTimer -= Time.deltaTime;
                }
                //else if drownTimer not empty, decrement until 0
                else if (drownTimer > 0)
                {
                    // Example: with 5 s of breath and a drownTime of 2 s, staying under gives 5 s
                    // of breath, then 2 s of drowning, then a hit about every 2 s plus one frame
                    // for the reset.
                    breathTimer = 0;
                    isDrowning = true;
                    drownTimer -= Time.deltaTime;
                }
                //else if all timers are empty reset and take damage
                else
                {
                    // Refilling here starts the next drownTime cycle, so staying submerged deals
                    // damage once per cycle rather than every frame.
                    drownTimer = drownTime;
                    //apply damage to player health
                    TakeDamage();
                    //apply effect to player if under water is hazardous
                    WaterEffect();

                }

            }
            //if not submerged hide heart circle and reset breathTimer and isDrowning
            else
            {
                // Drowning ends the moment the player leaves water, but both timers refill only
                // one second per second, so diving again soon resumes from a partly drained state.
                isDrowning = false;
                // The cap includes breathBooster. The timer can overshoot the cap by one frame's
                // deltaTime, and SetHeartImage clamps for that.
                if (breathTimer < (breathHoldingTime + GlobalStats.breathBooster))
                {
                    breathTimer += Time.deltaTime;
                }
                if (drownTimer < drownTime)
                {
                    drownTimer += Time.deltaTime;
                }
            }

            // Runs in and out of water, so the heart also shows breath refilling.
            SetHeartImage();
        }
    }
    /// <summary>
    /// Sets isSubmerged when any overlapping collider is tagged Puddle or Water Drop; other
    /// colliders on waterLayer do not count. A null or empty array leaves it false.
    /// </summary>
    void CheckForSubmerged()
    {
        isSubmerged = false;

        if(collisions != null)
        {
            if (collisions.Length > 0)
            {
                foreach (Collider2D col in collisions)
                {
                    // A collider destroyed since the last physics step compares equal to null in
                    // Unity, so it is skipped.
                    if (col != null)
                    {
                        // Returns on the first match, so the rest of the array is not checked.
                        if (col.gameObject.tag == "Puddle" || col.gameObject.tag == "Water Drop")
                        {
                            isSubmerged = true;
                            return;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps breath spent onto the heart sprites: sprite 0 when breath is full and the last sprite
    /// when it is empty. mySprites must have at least one entry.
    /// </summary>
    void SetHeartImage()
    {
        if (heartUI != null)
        {
            //set the value for heart image to display from total breathHoldingTime and current breathTimer
            float currBreathHold = breathHoldingTime + GlobalStats.breathBooster - breathTimer; // normalize between 0 and the boosted breathHoldingTime
            // When breathTimer overshoots the cap, this ratio falls slightly below 0, and the
            // clamp below turns that into sprite 0.
            float normBreathHold = currBreathHold / (breathHoldingTime + GlobalStats.breathBooster); // normalize between 0 and 1
            float breathImageIndex = heartUI.mySprites.Length - 1; // health/damage UI index
            // Example: breathHoldingTime 10, no booster, breathTimer 4, 5 sprites gives (10-4)/10 = 0.6, times
            // 4 = 2.4, which rounds to sprite 2.
            float calcImageIndex = normBreathHold * breathImageIndex; // the ui index to be displayed(float value)
            int roundedImageIndex = (int)Mathf.Round(calcImageIndex); // rounded ui index int value
            roundedImageIndex = Mathf.Clamp(roundedImageIndex, 0, heartUI.mySprites.Length - 1); //keep index value in proper array bounds
            heartUI.myRenderer.sprite = heartUI.mySprites[roundedImageIndex]; //set percent sprite
        }
     
    }
    /// <summary>
    /// Samples water in the physics step, using the world rectangle between the two point objects
    /// and only colliders on waterLayer. OverlapAreaAll returns a new array on each call.
    /// </summary>
    void FixedUpdate () {
        if(isMyPlayer && ulPointObj != null)
        {
            collisions = Physics2D.OverlapAreaAll(ulPointObj.transform.position, brPointObj.transform.position, waterLayer);
            //DEBUG LINE//////
            Debug.DrawLine(ulPointObj.transform.position, brPointObj.transform.position);
            /////////////////
        }
	}

    /// <summary>
    /// Reads the director's current water type again and tries the affliction linked to it. A
    /// branch is skipped if the player already has that affliction, the called method rolls its own
    /// odds, and types outside 1 to 10 do nothing. Unlike MainSceneChange, this needs
    /// GameControllerBehavior.AIDM to be set.
    /// </summary>
    void WaterEffect()
    {
        waterType = GameControllerBehavior.AIDM.currentWaterType;
        switch (waterType)
        {
            case 1:
                //normal
                if (isMyPlayer && !seaSick)
                {
                    // With rollForSick true, sea sickness has a 10% chance here.
                    SeaSick(true);
                }
                break;
            case 2:
                //mummified
                if (isMyPlayer && !hypothermia)
                {
                    Hypothermia();
                }
                break;
            case 3:
                //cursed
                if (isMyPlayer && !cursed)
                {
                    Curse();
                }
                break;
            case 4:
                //Jellyfish water
                if (isMyPlayer && !seaSick)
                {
                    SeaSick(true);
                }
                break;
            case 5:
                //Barnacle Infection
                if (isMyPlayer && !barnacleInfected)
                {
                    BarnacleInfection();
                }
                break;
            case 6:
                //Heat Sickness
                if (isMyPlayer && !heatSick)
                {
                    HeatSick();
                }
                break;
            case 7:
                //Golden Gift
                if (isMyPlayer && !jellySick)
                {
                    JellySick();
                }
                break;
            case 8:
                //Oil Drenched
                if (isMyPlayer && !oilSick)
                {
                    OilSick();
                }
                break;
            case 9:
                //Ancient Flu
                if (isMyPlayer && !ancientSick)
                {
                    AncientSick(true);
                }
                break;
            case 10:
                if (isMyPlayer && !madness)
                {
                    Madness();
                }
                break;
        }


    }
    //this is done in order to break up the drown flag from dealing damage when in jellyfish water type
    void TakeDamage()
    {
        //if in a drowning state and in proper water to drown in
        if (isDrowning && GameControllerBehavior.AIDM.currentWaterType != AIDirectorBehavior.WaterType.Jellyfish)
        {
            // Damage goes through the player's IDamageable, with the player's position and this
            // object as the source. Jellyfish water skips the damage, but Update still calls
            // WaterEffect afterwards.
            PlayerNetworking pNet = player.GetComponent<PlayerNetworking>();
            //apply damage to player health
            player.GetComponent<IDamageable>().ApplyDamage(damage, pNet.isLocalPlayer, player.GetComponent<PlayerNetworking>().gameObject.transform.transform.position, gameObject, false);
            //make sure we are playing a sound
            if (!drownSound.isPlaying)
            {
                //play a drown sound effect (hurting water voice)
                drownSound.Play();
            }
        }
    }
    /// <summary>
    /// Forces the drowning flag. Update clears it on the next frame out of water.
    /// </summary>
    void SetDrowning()
    {
        isDrowning = true;
    }
    /// <summary>
    /// With rollForSick true it applies on a roll of 0.1 or less; with false it always applies
    /// unless the player is already sea sick. Both paths set the same state and show face 0, one
    /// path directly and the other through ShowAfflictionFaceObject.
    /// </summary>
    public void SeaSick(bool rollForSick)
    {
        //calculate the odds of getting disease (10%)
        if (rollForSick)
        {
            // Random.Range with floats includes both ends, so roll <= p gives a chance of about p.
            float roll = Random.Range(0.0f, 1.0f);
            //roll was successful
            if (roll <= 0.1f && !seaSick)
            {
                //initialize effect and UI stuffs
                mouthScript.afflicted = true;
                mouthScript.afflictedUI.GetComponent<Text>().text = "Afflicted: Sea Sickness";
                mouthScript.afflictedUI.GetComponent<Animator>().SetTrigger("Enable");
                mouthScript.afflictedHeart.GetComponent<Image>().enabled = true;
                mouthScript.Puke();
                seaSick = true;
                seaSickOverlay.enabled = true;
                afflictionFaces[0].gameObject.SetActive(true);

                //affliction jingle
                afflictionSound.Play();
            }
        }
        //roll for sick was false, sickness is a sure thing
        else if (!rollForSick && !seaSick)
        {
            //initialize effect and UI stuffs
            mouthScript.afflicted = true;
            mouthScript.afflictedUI.GetComponent<Text>().text = "Afflicted: Sea Sickness";
            mouthScript.afflictedUI.GetComponent<Animator>().SetTrigger("Enable");
            mouthScript.afflictedHeart.GetComponent<Image>().enabled = true;
            mouthScript.Puke();
            seaSick = true;
            seaSickOverlay.enabled = true;
            ShowAfflictionFaceObject(0, true);

            //affliction jingle
            afflictionSound.Play();
        }
    }

    /// <summary>
    /// 10% chance. Starts MouthBehavior's hypothermia effect and shows face 1. Like the other
    /// affliction methods, it uses mouthScript, its overlay and afflictionFaces, and
    /// MainSceneChange binds overlays and faces only for the local player.
    /// </summary>
    public void Hypothermia()
    {
        float roll = Random.Range(0.0f, 1.0f);
        if (roll <= 0.1f && !hypothermia)
        {
            mouthScript.afflicted = true;
            mouthScript.afflictedUI.GetComponent<Text>().text = "Afflicted: Hypothermia";
            mouthScript.afflictedUI.GetComponent<Animator>().SetTrigger("Enable");
            mouthScript.afflictedHeart.GetComponent<Image>().enabled = true;
            mouthScript.HypothermiaEffect();
            hypothermia = true;
            hypothermiaOverlay.enabled = true;
            ShowAfflictionFaceObject(1, true);

            //affliction jingle
            afflictionSound.Play();
        }
    }

    /// <summary>
    /// 10% chance. Shows face 2. CureAllAfflictions later gives back one point of max health and
    /// clears the health controller's cursed flag.
    /// </summary>
    public void Curse()
    {
        float roll = Random.Range(0.0f, 1.0f);
        if (roll <= 0.1f && !cursed)
        {
            mouthScript.afflicted = true;
            mouthScript.afflictedUI.GetComponent<Text>().text = "Afflicted: Curse";
            mouthScript.afflictedUI.GetComponent<Animator>().SetTrigger("Enable");
            mouthScript.afflictedHeart.GetComponent<Image>().enabled = true;
            mouthScript.Curse();
            cursed = true;
            curseOverlay.enabled = true;
            ShowAfflictionFaceObject(2, true);

            //affliction jingle
            afflictionSound.Play();
        }
    }

    /// <summary>
    /// 40% chance. The cure cancels the repeated BarnacleSpawn calls on mouthScript.
    /// </summary>
    public void BarnacleInfection()
    {
        float roll = Random.Range(0.0f, 1.0f);
        if (roll <= 0.4f && !barnacleInfected)
        {
            mouthScript.afflicted = true;
            mouthScript.afflictedUI.GetComponent<Text>().text = "Afflicted: Barnacle Infection";
            mouthScript.afflictedUI.GetComponent<Animator>().SetTrigger("Enable");
            mouthScript.afflictedHeart.GetComponent<Image>().enabled = true;
            mouthScript.BarnacleSpawn();
            barnacleInfected = true;
            barnacleOverlay.enabled = true;
            ShowAfflictionFaceObject(3, true);

            //affliction jingle
            afflictionSound.Play();
        }
    }

    /// <summary>
    /// There is no roll, so a call always infects a player who is not already blood sick. The cure
    /// adds mouthScript.bloodLoss back to max health.
    /// </summary>
    public void BloodSickness()
    {
        if (!bloodSick)
        {
            mouthScript.afflicted = true;
            mouthScript.afflictedUI.GetComponent<Text>().text = "Afflicted: Blood Sickness";
            mouthScript.afflictedUI.GetComponent<Animator>().SetTrigger("Enable");
            mouthScript.afflictedHeart.GetComponent<Image>().enabled = true;
            mouthScript.BloodSick();
            bloodSick = true;
            bloodSickOverlay.enabled = true;
            ShowAfflictionFaceObject(4, true);

            //affliction jingle
            afflictionSound.Play();
        }
    }

    /// <summary>
    /// 50% chance. The cure raises the global damage booster by 5 and the repair booster by 3.
    /// </summary>
    public void OilSick()
    {
        float roll = Random.Range(0.0f, 1.0f);
        if (roll <= 0.5f && !oilSick)
        {
            mouthScript.afflicted = true;
            mouthScript.afflictedUI.GetComponent<Text>().text = "Afflicted: Oil Drenched";
            mouthScript.afflictedUI.GetComponent<Animator>().SetTrigger("Enable");
            mouthScript.afflictedHeart.GetComponent<Image>().enabled = true;
            mouthScript.OilSick();
            oilSick = true;
            oilSickOverlay.enabled = true;
            ShowAfflictionFaceObject(5, true);

            //affliction jingle
            afflictionSound.Play();
        }
    }

    /// <summary>
    /// 10% chance, shown as Golden Gift. The cure lowers max health by 2 and raises the damage,
    /// repair and breath boosters by 2 each.
    /// </summary>
    public void JellySick()
    {
        float roll = Random.Range(0.0f, 1.0f);
        if (roll <= 0.1f && !jellySick)
        {
            mouthScript.afflicted = true;
            mouthScript.afflictedUI.GetComponent<Text>().text = "Afflicted: Golden Gift";
            mouthScript.afflictedUI.GetComponent<Animator>().SetTrigger("Enable");
            mouthScript.afflictedHeart.GetComponent<Image>().enabled = true;
            mouthScript.JellySick();
            jellySick = true;
            jellySickOverlay.enabled = true;
            ShowAfflictionFaceObject(6, true);

            //affliction jingle
            afflictionSound.Play();
        }
    }

    /// <summary>
    /// The rolled path is a 30% chance labelled Ancient Flu; the unrolled path always applies and
    /// is labelled Ancient Sickness. Both call the same mouth effect and show face 7.
    /// </summary>
    public void AncientSick(bool rollForSick)
    {
        //ancient flu, 30% chance of contracting
        if(rollForSick)
        {
            float roll = Random.Range(0.0f, 1.0f);

            if (roll <= 0.3f && !ancientSick)
            {
                mouthScript.afflicted = true;
                mouthScript.afflictedUI.GetComponent<Text>().text = "Afflicted: Ancient Flu";
                mouthScript.afflictedUI.GetComponent<Animator>().SetTrigger("Enable");
                mouthScript.afflictedHeart.GetComponent<Image>().enabled = true;
                mouthScript.AncientSick();
                ancientSick = true;
                ancientSickOverlay.enabled = true;
                ShowAfflictionFaceObject(7, true);

                //affliction jingle
                afflictionSound.Play();
            }
        }
        //ancient sickness, 100% chance of contracting
        else if(!rollForSick && !ancientSick)
        {
            mouthScript.afflicted = true;
            mouthScript.afflictedUI.GetComponent<Text>().text = "Afflicted: Ancient Sickness";
            mouthScript.afflictedUI.GetComponent<Animator>().SetTrigger("Enable");
            mouthScript.afflictedHeart.GetComponent<Image>().enabled = true;
            mouthScript.AncientSick();
            ancientSick = true;
            ancientSickOverlay.enabled = true;
            ShowAfflictionFaceObject(7, true);

            //affliction jingle
            afflictionSound.Play();
        }
    }

    /// <summary>
    /// 20% chance. The cure adds 5 seconds to the global breath booster.
    /// </summary>
    public void HeatSick()
    {
        float roll = Random.Range(0.0f, 1.0f);
        if (roll <= 0.2f && !heatSick)
        {
            mouthScript.afflicted = true;
            mouthScript.afflictedUI.GetComponent<Text>().text = "Afflicted: Heat Stroke";
            mouthScript.afflictedUI.GetComponent<Animator>().SetTrigger("Enable");
            mouthScript.afflictedHeart.GetComponent<Image>().enabled = true;
            mouthScript.HeatSick();
            heatSick = true;
            heatSickOverlay.enabled = true;
            ShowAfflictionFaceObject(8, true);

            //affliction jingle
            afflictionSound.Play();
        }
    }

    /// <summary>
    /// 50% chance. The cure cancels repeated Madness calls on mouthScript.
    /// </summary>
    public void Madness()
    {
        float roll = Random.Range(0.0f, 1.0f);
        if (roll <= 0.5f && !madness)
        {
            mouthScript.afflicted = true;
            mouthScript.afflictedUI.GetComponent<Text>().text = "Afflicted: Madness";
            mouthScript.afflictedUI.GetComponent<Animator>().SetTrigger("Enable");
            mouthScript.afflictedHeart.GetComponent<Image>().enabled = true;
            mouthScript.Madness();
            madness = true;
            madnessOverlay.enabled = true;
            ShowAfflictionFaceObject(9, true);

            //affliction jingle
            afflictionSound.Play();
        }
    }

    /// <summary>
    /// 70% chance, face 10. The cure cancels repeated TimeSick calls on mouthScript.
    /// </summary>
    public void TimeSick()
    {
        float roll = Random.Range(0.0f, 1.0f);
        if (roll <= 0.7f && !timeSick)
        {
            mouthScript.afflicted = true;
            mouthScript.afflictedUI.GetComponent<Text>().text = "Afflicted: Time Plague";
            mouthScript.afflictedUI.GetComponent<Animator>().SetTrigger("Enable");
            mouthScript.afflictedHeart.GetComponent<Image>().enabled = true;
            mouthScript.TimeSick();
            timeSick = true;
            timeSickOverlay.enabled = true;
            ShowAfflictionFaceObject(10, true);

            //affliction jingle
            afflictionSound.Play();
        }
    }

    //sets which effect to show above the player's head in game
    public void ShowAfflictionFaceObject(int arrayIndex, bool show)
    {
        // arrayIndex must be inside afflictionFaces; the callers here use 0 to 10.
        afflictionFaces[arrayIndex].gameObject.SetActive(show);
    }
    /// <summary>
    /// Undoes each active affliction: it clears the flag, hides the overlay and cancels or reverses
    /// the MouthBehavior effect, and some cures make lasting stat changes. Max health is adjusted
    /// before the optional heal reads it, so that order must stay.
    /// </summary>
    public void CureAllAfflictions(bool healToMax)
    {
        //send affliction curing events
        if (hypothermia)
        {
            hypothermia = false;
            hypothermiaOverlay.enabled = false;
        }
        if (seaSick)
        {
            // CancelInvoke finds scheduled calls on mouthScript by method name, so the string must
            // match the Puke method's name exactly.
            mouthScript.CancelInvoke("Puke");
            seaSick = false;
            seaSickOverlay.enabled = false;
        }
        if (cursed)
        {
            // Gives back one point of max health.
            mouthScript.myHealthController.maxHealth++;
            cursed = false;
            curseOverlay.enabled = false;
            mouthScript.myHealthController.cursed = false;

        }
        if (barnacleInfected)
        {
            mouthScript.CancelInvoke("BarnacleSpawn");
            barnacleInfected = false;
            barnacleOverlay.enabled = false;
        }
        if (bloodSick)
        {
            bloodSick = false;
            bloodSickOverlay.enabled = false;
            mouthScript.myHealthController.maxHealth += mouthScript.bloodLoss;
        }
        if (oilSick)
        {
            oilSick = false;
            oilSickOverlay.enabled = false;
            // GlobalStats fields are static, so these booster gains last beyond this player
            // object.
            GlobalStats.damageBooster += 5;
            GlobalStats.repairBooster += 3;
        }
        if (jellySick)
        {
            jellySick = false;
            jellySickOverlay.enabled = false;
            // Example: a max health of 10 becomes 8, while the damage, repair and breath boosters
            // each rise by 2.
            mouthScript.myHealthController.maxHealth -= 2;
            GlobalStats.damageBooster += 2;
            GlobalStats.repairBooster += 2;
            GlobalStats.breathBooster += 2;
        }
        if (ancientSick)
        {
            ancientSick = false;
            ancientSickOverlay.enabled = false;
            mouthScript.CancelInvoke("AncientSick");
        }
        if (heatSick)
        {
            heatSick = false;
            heatSickOverlay.enabled = false;
            // Raises the breath cap used in every later breath calculation.
            GlobalStats.breathBooster += 5;
        }
        if (madness)
        {
            madness = false;
            madnessOverlay.enabled = false;
            mouthScript.CancelInvoke("Madness");
        }
        if (timeSick)
        {
            timeSick = false;
            timeSickOverlay.enabled = false;
            mouthScript.CancelInvoke("TimeSick");
        }

        //increase health to max if requested, once the cures above have set max health
        if (healToMax)
        {
            // Heals to max health plus healthBooster; for example, a max of 8 after a jelly cure
            // plus a booster of 1 gives 9.
            mouthScript.myHealthController.playerHealth = mouthScript.myHealthController.maxHealth + GlobalStats.healthBooster;
        }

        //remove all negative speed effects
        moveScript.RemoveAllNegativeSpeedEffects();

        //turns off affliction face objects
        for (int x = 0; x < afflictionFaces.Length; x++)
        {
            // Hides every face, not only those of afflictions that were active.
            ShowAfflictionFaceObject(x, false);
        }

        //turn off the cheevo for Pox-Free Diet
        GameControllerBehavior.canEarnDiseaseCheevo = false;
    }
}
