using UnityEngine;

/*
 * c{3 numbers for building id}_propeller
 * animator for propeller
 */
public class PropellerBehavior : MonoBehaviour
{
	private Animator myAnim;
	// Use this for initialization
	void Start ()
    {
		myAnim = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update ()
    {
		// Any positive engine power starts the spin. The animator is written only when stopping
		// changes its state, so the running flag is not reset every frame.
		if(GameControllerBehavior.subStats.subEnginePower>0)
        {
            myAnim.SetBool("EngineRunning", true);
        }
        else if(myAnim.GetBool("EngineRunning"))
        {
            myAnim.SetBool("EngineRunning", false);
        }
    }
}
