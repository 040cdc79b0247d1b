/*
 * Base for level security objects that can be reset and react to a caught player.
 */
using UnityEngine;

public abstract class Security : MonoBehaviour, IResettable
{
	public abstract void Reset();
	public abstract void OnCaughtPlayer();
}
