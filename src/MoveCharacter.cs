using UnityEngine;

// The player's movement speed; afflictions lower speedMultiplier.
public class MoveCharacter : MonoBehaviour
{
	public float speedMultiplier = 1f;

	public void RemoveAllNegativeSpeedEffects()
	{
		speedMultiplier = Mathf.Max(speedMultiplier, 1f);
	}
}
