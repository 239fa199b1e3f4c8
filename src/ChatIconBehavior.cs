/*
 * Keeps the icon's x scale at its starting magnitude each frame, flipped to match the sign of the
 * player's x scale, with zero counting as negative.
 */
using UnityEngine;

public partial class ChatIconBehavior : MonoBehaviour {
    public Transform playerTransform;
    private float xScale;
    private Vector3 myLocalScale;
	
	void Awake () {
        myLocalScale = transform.localScale;
        xScale = Mathf.Abs(myLocalScale.x);
	}

    void Update()
    {
        if (playerTransform != null)
        {
            myLocalScale.x = playerTransform.localScale.x > 0 ? xScale : -xScale;
        }
        transform.localScale = myLocalScale;
    }
}
