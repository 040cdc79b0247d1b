/*
 * Prints the touch tracker's pinch position, distance and rotation every frame while a pinch is
 * active, with the pinch flag switched by the GameManager pinch started and ended events.
 */
using UnityEngine;

public class PinchEventTester : MonoBehaviour, IGMEventListener 
{
	bool isPinching;

	void Start () 
	{
		isPinching = false;
		// Paired with the deregistration in OnDestroy, so events reach EventFired only while this
		// component exists.
		GameManager.Instance.RegisterIGMEventListener(this);
	}

	void OnDestroy()
	{
		GameManager.DeregisterIGMEventListener(this);
	}

	void Update()
	{
		if(isPinching)
		{
			print("Pinching! " +TouchTracker.Instance.PinchPosition()+ ", " +TouchTracker.Instance.PinchDistance()+ ", " +TouchTracker.Instance.PinchRotation());
		}
	}

	#region Implementation of IGMEventListener

	/// <summary>
	/// Any other event type leaves isPinching unchanged.
	/// </summary>
	public void EventFired (GMEvent e)
	{
		if(e.EventType.Equals("touchTrackerPinchStarted"))
		{
			print("SET PINCHING TO TRUE" +Time.deltaTime);
			isPinching = true;
		}
		else if(e.EventType.Equals("touchTrackerPinchEnded"))
		{
			print("SET PINCHING TO FALSE" +Time.deltaTime);
			isPinching = false;
		}
	}
	#endregion
}
