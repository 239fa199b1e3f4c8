/*
 * Replicates a server object's position, rotation and, optionally, rigidbody velocities to clients
 * over ClientRpc calls on network channel 4. Start polls DetermineIfServer every 0.1 s until a
 * network role is known. On the server, a coroutine then sends every sendRate seconds, pausing
 * while the object has stood still for 60 or more Update frames. Clients extrapolate the received
 * position, then snap or ease toward it. FixedUpdate reapplies the synced velocities until no
 * packet has arrived for sendTimeout seconds, after which Update zeroes the rigidbody.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This class works like NetworkTransform, only less frequently to help routers deal with
/// the UDP sending overhead. This is done by sending to a channel with a much less frequent transmission rate.
/// </summary>
[NetworkSettings(channel = 4, sendInterval = .05f)]
public partial class Channel4NetworkTransform : NetworkBehaviour
{
    [Header("Adjustable settings")]
    public float snapDistance = 1f;
    [Range(.05f, 5f)]
    public float sendRate = .1f;
    [Range(1f, 10f)]
    public float sendTimeout = 5f; //The amount of seconds until the client rigidbody resets; Helpful for delayed sage updates
    public bool lerpPhysicsSettings = false;
    public bool updateAngularVelocity = false;
    public bool ignoreRigidbody = false;
    /// <summary>
    /// Fraction of the remaining distance covered per received update when easing; it also scales
    /// angular velocity smoothing.
    /// </summary>
    private float lerpValue = .1f;
    /// <summary>
    /// Seconds since the last packet. It is passed into each update for extrapolation and compared
    /// against sendTimeout.
    /// </summary>
    [SerializeField][Header("Properties to watch for debugging")]private float timeSinceLastUpdate;

    public Rigidbody2D rigidBody;
    /// <summary>
    /// Update frames the server has seen without movement, capped at 100 so it cannot grow without
    /// bound.
    /// </summary>
    private int framesInSamePos;

    [SerializeField] private float syncAngularVel;
    [SerializeField] private Vector2 syncVel;
    private Vector3 previousPos;


    void Start()
    {
        rigidBody = this.GetComponent<Rigidbody2D>();
        DetermineIfServer();
        previousPos = this.transform.position;
    }

    private void DetermineIfServer()
    {
        if(!isServer && !isClient)
        {
            this.Invoke("DetermineIfServer", .1f);
        }
        else if(isServer)
        {
            StartCoroutine(ServerUpdatePosition());
        }
    }

    void OnDisable()
    {
        StopAllCoroutines();
        CancelInvoke();
    }

    void Update()
    {
        timeSinceLastUpdate += Time.deltaTime;
        if(isServer)
        {
            if(previousPos != this.transform.position)
            {
                framesInSamePos = 0;
            }
            else
            {
                framesInSamePos++;
                if (framesInSamePos > 100) { framesInSamePos = 100; }
            }
        }
        else if (rigidBody != null && !ignoreRigidbody && timeSinceLastUpdate > sendTimeout)
        {
            // Client only: once no packet has arrived for sendTimeout seconds, the object is
            // stopped rather than left coasting on a stale velocity.
            rigidBody.velocity = Vector2.zero;
            rigidBody.angularVelocity = 0;
        }
        previousPos = this.transform.position;
    }

    IEnumerator ServerUpdatePosition()
    {
        while(isServer)
        {
            // Any movement resets the counter to 0, so sends resume on the next loop after the
            // object moves.
            if(framesInSamePos < 60)
            {
                if (rigidBody != null && !ignoreRigidbody)
                {
                    if (updateAngularVelocity)
                    {
                        RpcUpdateTransformAngular(this.transform.position, this.transform.rotation, rigidBody.velocity, rigidBody.angularVelocity);
                    }
                    else
                    {
                        RpcUpdateTransformNoAngular(this.transform.position, this.transform.rotation, rigidBody.velocity);
                    }
                }
                else
                {
                    RpcUpdateTransformNoPhysics(this.transform.position, this.transform.rotation);
                }
            }
            yield return new WaitForSeconds(sendRate);
        }
    }

    [ClientRpc]
    public void RpcUpdateTransformNoPhysics(Vector3 pos, Quaternion rotation)
    {
        // The elapsed time is captured before the reset, so the position can be extrapolated over
        // it.
        UpdateTransformLocal(pos, rotation, Vector2.zero, 0f, timeSinceLastUpdate);
        timeSinceLastUpdate = 0;
    }

    [ClientRpc]
    public void RpcUpdateTransformNoAngular(Vector3 pos, Quaternion rotation, Vector2 velocity)
    {
        UpdateTransformLocal(pos, rotation, velocity, 0f, timeSinceLastUpdate );
        timeSinceLastUpdate = 0;
    }

    [ClientRpc]
    public void RpcUpdateTransformAngular(Vector3 pos, Quaternion rotation, Vector2 velocity, float angularVel)
    {
        UpdateTransformLocal(pos, rotation, velocity, angularVel, timeSinceLastUpdate);
        timeSinceLastUpdate = 0;
    }

    private void UpdateTransformLocal(Vector3 pos, Quaternion rotation, Vector2 velocity, float angularVel, float timeSinceUpdate)
    {
        if (!isServer)
        {
            Vector3 updatePos = pos;
            if (rigidBody != null && !ignoreRigidbody)
            {
                if(timeSinceLastUpdate < 2f) //If they paused or lagged and it's been more than 2 seconds, it's more effective to just snap to the pos and update the velocity
                {
                    // Extrapolates each axis only when the local and received velocities share a
                    // sign, and Mathf.Sign counts 0 as positive. For example, pos.x = 10,
                    // velocity.x = 4 and 0.1 s elapsed with a positive local vx give a target x of
                    // 10.4; with a negative local vx the target stays 10.
                    float xSignVel = Mathf.Sign(rigidBody.velocity.x);
                    float ySignVel = Mathf.Sign(rigidBody.velocity.y);
                    float xPosOffset = pos.x;
                    float yPosOffset = pos.y;
                    if (xSignVel == Mathf.Sign(velocity.x))
                    {
                        xPosOffset += velocity.x * timeSinceUpdate;
                    }
                    if (ySignVel == Mathf.Sign(velocity.y))
                    {
                        yPosOffset += velocity.y * timeSinceUpdate;
                    }
                    updatePos = new Vector3(xPosOffset, yPosOffset, 0f);
                    rigidBody.velocity = velocity;
                    float lerpedAngularVel = angularVel;
                    if(lerpPhysicsSettings)
                    {
                        // At 60 fps the factor is 0.1, so angular velocity moves a tenth of the
                        // way per update. The result is applied only when updateAngularVelocity is
                        // set.
                        lerpedAngularVel = Mathf.Lerp(rigidBody.angularVelocity, angularVel, (lerpValue * (Time.deltaTime * 60)));
                    }
                    if (updateAngularVelocity)
                    {
                        rigidBody.angularVelocity = lerpedAngularVel;
                    }
                }
                else
                {
                    rigidBody.velocity = velocity;
                    if (updateAngularVelocity)
                    {
                        rigidBody.angularVelocity = angularVel;
                    }
                }
                // Stored so FixedUpdate can keep the rigidbody at these values between packets.
                syncVel = rigidBody.velocity;
                syncAngularVel = rigidBody.angularVelocity;
            }
            float dist = Vector3.SqrMagnitude(updatePos - this.transform.position); //Get the delta and use the square magnitude to conserve expenses
            float snapDist = snapDistance * snapDistance; //Need to square it since we are comparing it to the square magnitude of the vector
            bool overSnapDist = (dist) > snapDist ? true : false;
            // For example, with snapDistance 1, an offset of 0.8 squares to 0.64 and is eased by
            // 10%, about 0.08 units. An offset of 1.2 squares to 1.44 and snaps.
            if (overSnapDist)
            {
                // Snaps to the received position itself, not the extrapolated target.
                this.transform.position = pos;
            }
            else //Lerp it for a more smooth transfer of position that will be less immediately noticeable
            {
                this.transform.position = Vector3.Lerp(this.transform.position, updatePos, (lerpValue));
            }
            this.transform.rotation = rotation;
        }
    }

	void FixedUpdate () {
        // Pins the client's velocity to the synced values each physics step so local forces cannot
        // drift it between packets; this stops once sendTimeout passes.
        if (!isServer && rigidBody != null && !ignoreRigidbody && timeSinceLastUpdate < sendTimeout)
        {
            rigidBody.velocity = syncVel;
            rigidBody.angularVelocity = syncAngularVel;
        }
	}
}
