using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

/// <summary>
/// This class works like NetworkTransform, only less frequently to help routers deal with
/// the UDP sending overhead. This is done by sending to a channel with a much less frequent transmission rate.
/// This is only meant for syncing positions of non-moving objects!
/// This also syncs it globally; you just CAN'T change the postion of the object on the client
/// </summary>
[NetworkSettings(channel = 2, sendInterval = .05f)]
public class Channel2TransformSync : NetworkBehaviour
{
    [Range(.05f, 10f)]
    public float secondsBetweenUpdates = .1f;
    public bool stopUpdatingAfterTimer = false;
    [Range(.05f, 60f)]
    public float stopUpdatingTimer = 5f;

    /// <summary>
    /// Only the server runs the send loop; clients just receive positions.
    /// </summary>
    public override void OnStartServer()
    {
        base.OnStartServer();
        StartCoroutine(SendPositionUpdate());
    }

    private void Update()
    {
        if(stopUpdatingAfterTimer && stopUpdatingTimer > 0)
        {
            stopUpdatingTimer -= Time.deltaTime;
        }
    }

    IEnumerator SendPositionUpdate()
    {
        // With the timer on, sending stops once stopUpdatingTimer reaches zero; otherwise it never
        // stops.
        while (!stopUpdatingAfterTimer || stopUpdatingTimer > 0)
        {
            RpcUpdatePosition(this.transform.position);
            yield return new WaitForSeconds(secondsBetweenUpdates);
        }
    }

    [ClientRpc]
    void RpcUpdatePosition(Vector3 pos)
    {
        // The host is a client too and already holds the true position.
        if(!isServer) //Don't care if it's your own device :D
        {
            this.transform.position = pos;
        }
    }
}
