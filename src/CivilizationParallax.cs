using UnityEngine;

public partial class CivilizationParallax : MonoBehaviour
{

    [Header("Control Options")]
    [Range(-10, 10)]
    public float parallaxLayer;
    private GameObject interiorCamera;
    private Vector3 initialCameraPosition;
    private Vector3 initialPosition;

    public void Awake()
    {
       interiorCamera = GameObject.Find("InteriorCamera");
    }

    private void LateUpdate()
    {
       // An x of 0 means not yet captured. Capture waits until the camera is above y = 70, so the
       // reference point is taken once the interior view is in place.
       if (initialCameraPosition.x == 0)
       {
	        if (interiorCamera.transform.position.y > 70)
	        {
	            initialCameraPosition = interiorCamera.transform.position;
	            initialPosition = transform.position;
	        }
       }
       else if (parallaxLayer != 0)
       {
	       // A larger parallaxLayer means less movement, e.g. 2 moves at half the camera's speed.
	       // A value of 0 leaves the object where it is.
	       transform.position = initialPosition + ((interiorCamera.transform.position - initialCameraPosition) / parallaxLayer);
       }
    }
}
