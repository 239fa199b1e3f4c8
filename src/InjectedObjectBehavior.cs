using UnityEngine;
using UnityEngine.Networking;

// What an enemy injects into the sub (a tentacle) at a break; the server removes it once the break is repaired.
public class InjectedObjectBehavior : MonoBehaviour
{
	public GameObject myBody;
	public BreakBehavior myBreak;

	void Update()
	{
		// myBreak is set on the server only; a destroyed break compares equal to null.
		if (!ReferenceEquals(myBreak, null) && myBreak == null)
		{
			NetworkServer.Destroy(gameObject);
		}
	}
}
