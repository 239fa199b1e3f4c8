/*
 * Spawns at most one cave at this point, on the server only, a few frames after the parent chunk
 * reports its scale. FixedUpdate gathers every collider within 30 units, and Update scans those
 * results for a "CaveEntrance"-tagged object while the frame countdown is above 2. LateUpdate runs
 * the countdown and then makes a single spawn attempt through GameControllerBehavior.AIDM, which
 * is skipped if an entrance was found nearby. Start picks the cave type, avoiding the type of the
 * sibling spawn point on the same chunk.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class CaveSpawnPointBehavior : MonoBehaviour {

    private Collider2D[] potentialCaves;
    /// <summary>
    /// Frame countdown shared by the update loops: scanning happens while it is above 2, and the
    /// spawn attempt happens once it reaches 1.
    /// </summary>
    private int framesBeforeMakingCave = 5;
    public bool hasAttemptedToSpawnCave;
    private bool hasSearchedForPreExistingCave;
    private bool hasIteratedForPreExistingCave;
    private bool foundAnotherCave;
    public SpriteRenderer tempSprite;
    public CaveBehavior.CaveType myCaveType = CaveBehavior.CaveType.UNASSIGNED;
    public CaveSpawnPointBehavior otherCaveSpawnPointOnThisChunk;
    private float chunkXScale = 1f;
    private float chunkYScale = 1f;
    public bool receivedParentScale;
    private GameObject previousCaveFound;

    /// <summary>
    /// Gives the spawn rotation corrected for a mirrored chunk. With only the Y scale negative, z =
    /// 30 gives 360 - 30 = 330. With both scales negative, 180 - 30 = 150, then 360 - 150 = 210.
    /// With only X negative the angle is unchanged. A raw 0 with only Y negative comes out as 360.
    /// </summary>
    public float zRotationValue
    {
        get
        {
            float retVal = transform.eulerAngles.z;
            if (chunkYScale < 0)
            {
                if (chunkXScale < 0)
                {
                    retVal = 180 - retVal;
                    if (retVal < 0) { retVal += 360; }
                }
                retVal = 360 - retVal;
                if (retVal < 0) { retVal += 360; }
            }
            return retVal;
        }
    }

    // Use this for initialization
    void Start()
    {
        if (tempSprite != null)
        {
            Destroy(tempSprite);
        }
        if (otherCaveSpawnPointOnThisChunk != null)
        {
            List<CaveBehavior.CaveType> caveTypesToPickFrom = new List<CaveBehavior.CaveType>();
            caveTypesToPickFrom.Add(CaveBehavior.CaveType.CAVE);
            caveTypesToPickFrom.Add(CaveBehavior.CaveType.BOSS);
            caveTypesToPickFrom.Add(CaveBehavior.CaveType.CRABSHACK);
            // If the sibling's Start has not run yet, its type is still UNASSIGNED, Remove finds
            // nothing, and all three types stay candidates.
            caveTypesToPickFrom.Remove(otherCaveSpawnPointOnThisChunk.myCaveType);
            int randomIndex = Random.Range(0, caveTypesToPickFrom.Count);
            myCaveType = caveTypesToPickFrom[randomIndex];
        }
        else
        {
            myCaveType = CaveBehavior.CaveType.CAVE;
        }
    }

    public void ReceiveChunkScale(float chunkX, float chunkY)
    {
        this.receivedParentScale = true;
        this.chunkXScale = chunkX;
        this.chunkYScale = chunkY;
    }

    void LateUpdate()
    {
        if (framesBeforeMakingCave > 1)
        {
            framesBeforeMakingCave--;
            // Undoes the decrement until ReceiveChunkScale has run, so the countdown only advances
            // once the chunk scale that zRotationValue depends on is known.
            if (!receivedParentScale)
            {
                framesBeforeMakingCave++;
            }
        }
        else
        {
            if (!hasAttemptedToSpawnCave && hasIteratedForPreExistingCave)
            {
                // Set before the checks, so a failed check still ends all further attempts.
                hasAttemptedToSpawnCave = true;
                if (GameControllerBehavior.AIDM != null && GameControllerBehavior.AIDM.caveLevels.Contains(GameControllerBehavior.exteriorLevelGenerator.arrayPosition) && receivedParentScale && previousCaveFound == null && NetworkManagerBehavior.myPlayerNetworking != null && NetworkManagerBehavior.myPlayerNetworking.isServer)
                {
                    GameControllerBehavior.AIDM.SpawnCave(this.transform.position, this.zRotationValue, this.myCaveType);
                    Debug.Log("Spawned cave at coordinates: " + this.transform.position + ". Current water type: " + GameControllerBehavior.AIDM.currentWaterType);
                    GameControllerBehavior.AIDM.ResetNeedForCaveSpawn();
                }
            }
        }
    }

    void Update()
    {
        if (NetworkManagerBehavior.myPlayerNetworking != null && NetworkManagerBehavior.myPlayerNetworking.isServer && framesBeforeMakingCave > 2 && !foundAnotherCave)
        {
            if (potentialCaves != null)
            {
                foreach (Collider2D potentialCave in potentialCaves)
                {
                    if (potentialCave != null && potentialCave.gameObject.tag == "CaveEntrance")
                    {
                        previousCaveFound = potentialCave.gameObject;
                        foundAnotherCave = true;
                        break;
                    }
                }
            }
            // Set even when no overlap results exist yet; LateUpdate waits for this flag, so on a
            // non-server instance no attempt is ever made.
            hasIteratedForPreExistingCave = true;
        }
    }

    void FixedUpdate()
    {
        if (framesBeforeMakingCave > 2)
        {
            potentialCaves = Physics2D.OverlapCircleAll(this.transform.position, 30f);
            hasSearchedForPreExistingCave = true;
        }
    }
}
