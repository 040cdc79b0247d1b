using UnityEngine;

// Light-weight class for associating Facebook profile pictures, FIDs, and Names.
public class FacebookFriend {
	public string fbId;
	public string name;
	public Texture2D pic;
}
