/*
 * Awake destroys the object unless a roll from 0 to 1 is at most chanceToSpawnPrefab, and Start
 * removes any SpriteRenderer on the object.
 */
using UnityEngine;

public class CivilizationRigger : MonoBehaviour {

	public bool randomChanceToSpawn;
    [Range(0, 1)]
    public  float chanceToSpawnPrefab = 0.5f;
	public GameObject myPrefab;

	// Use this for initialization
	public virtual void Awake () {
		if (randomChanceToSpawn)
		{
			bool spawnMe = Random.Range(0f,1f) <= chanceToSpawnPrefab;
			if (spawnMe == false)
			{
				Destroy(gameObject);
			}
		}
	}

	public virtual void Start ()
    {
		SpriteRenderer flagSprite = GetComponent<SpriteRenderer>();
		if (flagSprite != null)
		{
			Destroy(flagSprite);
		}
	}
}
