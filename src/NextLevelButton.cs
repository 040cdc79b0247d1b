/*
 * Moves from the win screen to the next level in the same pack. It removes itself when no next
 * level is flagged. On click it fades panels out, finds the level after the selected one, writes
 * that level's name, ids, data path and next-level flag to PlayerPrefs, and loads the level player
 * after one second. When the selection is negative or no next level exists, it loads the menu
 * scene instead.
 */
using UnityEngine;


public class NextLevelButton : MonoBehaviour
{
    void Start()
    {
        if (PlayerPrefs.GetInt("next_level_available", 0) <= 0)
        {
            Destroy(gameObject);
        }
    }

	void OnClick()
	{
        GameManager.Instance.FireEventWithName("UIPanel_FadeOut", "WinPanel");
        GameManager.Instance.FireEventWithName("UIPanel_FadeOut", "MOTDDisplay");
        GameManager.Instance.FireEvent(new GMEvent("FacebookWidgetClose"));

        // The default here is 0, so missing keys read as 0 and pass the check below; only stored
        // negative values take the error path.
        int selectedPack = PlayerPrefs.GetInt("selected_pack");
        int selectedLevel = PlayerPrefs.GetInt("selected_level");
        if (selectedPack < 0 || selectedLevel < 0)
        {
            Debug.LogError("NextLevelButton: Can not identify next level because selected_pack or selected_level not set.");
            RealTimeActionTimer.AttachActionTimerWithAction("_Managers", 1.0f, () =>
            {
                Application.LoadLevel("MenuExperiment");
            });
            return;
        }

        LevelCollection levelCollection = LevelCollection.LoadCollectionDataFromFile("Levels/LevelCollection", true);

        // p and i are array positions, so the stored selection is matched by position, while the
        // values written below are the found entries' Id fields.
        for (int p = 0; p < levelCollection.Packs.Length; p++)
        {
            for (int i = 0; i < levelCollection.Packs[p].Levels.Length; i++)
            {
                // For example, pack 0 with level 2 selected picks Packs[0].Levels[3].
                if (p == selectedPack && i == selectedLevel + 1)
                {
                    PlayerPrefs.SetString("gui_level_name", levelCollection.Packs[p].Levels[i].Name);
                    PlayerPrefs.SetInt("selected_level", levelCollection.Packs[p].Levels[i].Id);
                    PlayerPrefs.SetInt("selected_pack", levelCollection.Packs[p].Id);
                    PlayerPrefs.SetString("selected_level_data_path", levelCollection.Packs[p].Levels[i].DataPath);
                    PlayerPrefs.SetInt("last_level_won", 0); // Let's not confuse the GUI, shall we?
                    // Set to 1 when another level follows in the same pack: in a 5-level pack, i =
                    // 3 gives 1 and i = 4 gives 0.
                    PlayerPrefs.SetInt(
                            "next_level_available",
                            (i < levelCollection.Packs[p].Levels.Length - 1) ? 1 : 0);

                    RealTimeActionTimer.AttachActionTimerWithAction("_Managers", 1.0f, () =>
                    {
                        Application.LoadLevel("LevelPlayer_Promo");
                    });

                    return;
                }
            }
        }

        Debug.LogError("NextLevelButton: Could not find a next level in the level collection.");
        RealTimeActionTimer.AttachActionTimerWithAction("_Managers", 1.0f, () =>
        {
            Application.LoadLevel("MenuExperiment");
        });
	}
}
