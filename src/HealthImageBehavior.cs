using UnityEngine;

// The HUD heart: DrownBehavior shows one of mySprites by breath left.
public class HealthImageBehavior : MonoBehaviour
{
	public SpriteRenderer myRenderer;
	public Sprite[] mySprites;
}
