/*
 * Highlights the object by swapping its renderer material while the pointer hovers.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
	public Material normalMaterial;
	public Material hoverMaterial;
	
	void OnMouseEnter()
	{
		renderer.material = hoverMaterial;
	}
	
	void OnMouseExit()
	{
		renderer.material = normalMaterial;
	}
}
