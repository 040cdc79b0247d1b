/*
 * Base component exposing a two-axis movement vector that subclasses supply.
 */
using UnityEngine;

public abstract class CharacterInput : MonoBehaviour {
	
	public abstract Vector2 Axes { get; }
	
}
