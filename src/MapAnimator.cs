/*
 * Scrolls each map piece left at 0.1 units per second. Once a piece is more than its own width
 * left of x 0, it jumps right by width times piece count, looping the strip.
 */
using UnityEngine;

public class MapAnimator : MonoBehaviour
{
	public GameObject[] mapPieces;
	
	void Update()
	{
		for (int i = 0; i < mapPieces.Length; i++)
		{
			mapPieces[i].transform.position += new Vector3(-0.1f * Time.deltaTime, 0, 0);
			
			if (mapPieces[i].transform.position.x < -mapPieces[i].transform.lossyScale.x)
			{
				mapPieces[i].transform.position += new Vector3(mapPieces[i].transform.lossyScale.x * mapPieces.Length, 0, 0);
			}
		}
	}
}
