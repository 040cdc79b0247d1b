/*
 * Contract for objects that receive GMEvent instances through EventFired.
 */
using UnityEngine;

public interface IGMEventListener 
{
	void EventFired(GMEvent e);
}
