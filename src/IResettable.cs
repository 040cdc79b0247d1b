/*
 * Contract for objects that have a parameterless Reset method, as EndZone does.
 */
using UnityEngine;

public interface IResettable 
{
	void Reset();
}
