using UnityEngine;

/**
 * Never, ever set the locations of tiles directly. The Level will move the object position for you.
 * If you want to get at an individual tile, but don't know its location, you can use Level.GetTileLocation(gameObject tile)
 * to get it.
 */
public class Tile : MonoBehaviour
{
	public TileOrientation tileOrientation;
	
	public string tileType = "";
	
	public int x;
	public int y;
	
	public override string ToString()
	{
		return string.Format("[Tile x={0}, y={1}, tileType={2}, tileOrientation={3}]",x,y,tileType,tileOrientation.ToString("G"));
	}
}
