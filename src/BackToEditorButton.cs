/*
 * Removes its own GameObject unless the "editor_preview" preference is non-zero; otherwise a click
 * loads the LevelEditor scene.
 */
using UnityEngine;

public class BackToEditorButton : MonoBehaviour
{
	void Start ()
    {
        if (PlayerPrefs.GetInt("editor_preview", 0) == 0)
        {
            Destroy(gameObject);
        }
	}
	
	void OnClick()
    {
        Application.LoadLevel("LevelEditor");
	}
}
