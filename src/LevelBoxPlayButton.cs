/*
 * At Start, walks up from its own transform to the nearest LevelBox, then starts that box's level
 * on click.
 */
using UnityEngine;

public class LevelBoxPlayButton : MonoBehaviour
{
	private LevelBox levelBox;
	
	void Start()
	{
		Transform trans = transform;
		while (trans != null)
		{
			LevelBox box = trans.GetComponent<LevelBox>();
			if (box != null)
			{
				levelBox = box;
				return;
			}
			
			trans = trans.parent;
		}
	}
	
	void OnClick()
	{
		levelBox.StartLoadLevel();
	}
}
