/*
 * A pickup that spins at 30 degrees per second about its y axis. The first PlayerCharacter to
 * enter its trigger hides its children, fires TreasurePickedUp and plays a sound, and Reset shows
 * them again and re-arms it.
 */
using UnityEngine;

public class Treasure : MonoBehaviour, IResettable {
	private bool pickedUp;
	public bool PickedUp {
		get { return pickedUp; }
	}
	
	public void Reset() {
		foreach(Transform child in transform) {
			child.gameObject.active = true;
		}
		pickedUp = false;
	}
	
	public void Update() {
		transform.Rotate(new Vector3(0, -30f * Time.deltaTime, 0));
	}
	
	public void OnTriggerEnter(Collider other) {
		if (pickedUp) return;
		PlayerCharacter p = other.gameObject.GetComponent<PlayerCharacter>();
		if (p == null)
			return;
		
		foreach(Transform child in transform) {
			child.gameObject.active = false;
		}
		pickedUp = true;
		GameManager.Instance.FireEvent(new GMEvent("TreasurePickedUp"));
		
		MusicManager.Instance.PlayEffect("pickup_alt", 0.72f);
		
	}
}
