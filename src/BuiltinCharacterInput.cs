/*
 * Reads the Horizontal and Vertical axes and scales longer pairs down to length 1, so (1, 1)
 * becomes about (0.71, 0.71).
 */
using UnityEngine;

public class BuiltinCharacterInput : CharacterInput {
	
	public override Vector2 Axes {
		get {
			Vector2 axes = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
			if (axes.sqrMagnitude > 1.0f) {
				float m = axes.magnitude;
				axes.x /= m;
				axes.y /= m;
			}
			
			return axes;
		}
	}
	
}
