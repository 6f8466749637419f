/*
 * Scene component that copies the bound sprite's world bounds into a Rect once, on Awake, and
 * returns spawn positions by index.
 */
using UnityEngine;

public class MapInfo : MonoBehaviour
{
	public Transform[] spawnPositions;
	public SpriteRenderer boundSprite;

	public Rect bounds { get; private set; }

	void Awake()
	{
		bounds = new Rect(
			new Vector2(boundSprite.bounds.min.x, boundSprite.bounds.min.y),
			new Vector2(boundSprite.bounds.size.x, boundSprite.bounds.size.y)
		);
	}

	public Vector3 GetSpawnPosition(int spawnPos)
	{
		// An index out of range falls back to spawn 0. For example, 5 with three spawns returns
		// the first one; an empty array still throws.
		if (spawnPos >= 0 && spawnPos < spawnPositions.Length)
			return spawnPositions[spawnPos].position;
		return spawnPositions[0].position;
	}
}
