using UnityEngine;

/// <summary>
/// Begin level time download and update the Level Info GUI Widget
/// when a level is selected.
/// </summary>
public class LevelInfoGUI : MonoBehaviour, IGMEventListener
{
    public UITexture levelUITexture;
    public UILabel levelDescriptionLabel;
    public UILabel levelTitleLabel;
    public UILabel levelScoreLabel;
    public UILabel levelCountLabel;

    /// <summary>
    /// This script is the central point for requesting level times.
    /// </summary>
    private LevelTimeDownloader levelTimeDownloader;

    public GameObject[] levelButtons;

    private void Start()
    {
        GameManager.Instance.RegisterIGMEventListener(this);
        UpdateLevelCountLabel();

        // Initialise level select if needed
        int selectedLevel = PlayerPrefs.GetInt("selected_level", -1);
        if (selectedLevel < 0)
        {
            PlayerPrefs.SetInt("selected_level", 1);
        }

        // Tell the rest of the gui to update
        GameManager.Instance.FireEvent(new GMEvent("level_selected"));
    }

    private void OnDestroy()
    {
        GameManager.DeregisterIGMEventListener(this);
    }

    #region IGMEventListener Members

    public void EventFired(GMEvent e)
    {
        if (e.EventType == "level_selected")
        {
            int selectedLevel = PlayerPrefs.GetInt("selected_level", -1);
            if (selectedLevel >= 0)
            {
                PopulateGUIForLevelID(selectedLevel);
                BeginDownloadLevelTimes(selectedLevel);
            }
            else
            {
                Debug.LogError("LevelInfoGUI: Received invalid level select event.");
            }
        }
        else if (e.EventType == "FacebookFriendsListUpdated")
        {
            Debug.Log("LevelInfoGUI: FacebookFriendsListUpdated");

            // Actually, the list needs updating as though we just selected a level.
            int selectedLevel = PlayerPrefs.GetInt("selected_level", -1);
            if (selectedLevel >= 0)
            {
                BeginDownloadLevelTimes(selectedLevel);
            }
        }
    }

    #endregion

    private void PopulateGUIForLevelID(int id)
    {
        // Load the level description and put it in the label.
        TextAsset levelDescription = Resources.Load("igr_levels/TalvoLia" + id + "_description") as TextAsset;
        if (levelDescription != null)
        {
            levelDescriptionLabel.text = levelDescription.text;
        }

        // Load the level image and put it in the texture element.
        Texture2D levelImage = Resources.Load("igr_levels/TalvoLia" + id + "_img") as Texture2D;
        if (levelImage != null)
        {
            levelUITexture.mainTexture = levelImage;
        }

        // Fill in names
        if (PlayerPrefs.HasKey("gui_level_name"))
        {
            string levelname = PlayerPrefs.GetString("gui_level_name");
            levelTitleLabel.text = levelname;
            levelScoreLabel.text = "Best times for\n" + levelname;
        }
        else
        {
            levelTitleLabel.text = "Level " + id;
            levelScoreLabel.text = "Friends' best time for\n" + id;
        }        
    }

    private void BeginDownloadLevelTimes(int id)
    {
        if (UCFacebook.Instance.LoggedIn)
        {
            // Broadcast event (to reset GUI).
            GameManager.Instance.FireEventWithName("LevelTimesRequested");

            Debug.Log("LevelInfoGUI: Selected level is " + id);

            // Load hash key for the selected level.
            string playerID = UCFacebook.Instance.Id;
            TextAsset levelHash = Resources.Load("igr_levels/TalvoLia" + id + "_hash") as TextAsset;
            if (levelHash == null)
            {
                Debug.LogError("LevelInfoGUI: Unable to generate level hash for high scores.");
                return;
            }

            // Cancel the previous query.
            if (levelTimeDownloader != null)
            {
                GameObject.Destroy(levelTimeDownloader);
            }

            // Begin new query.
            this.levelTimeDownloader = LevelTimeDownloader.DownloadHighScoreList(levelHash.text, playerID, this.gameObject);
        }
    }

    private void UpdateLevelCountLabel()
    {
        int levelsUnlocked = PlayerPrefs.GetInt("highest_level_completed", 0) + 1;
        if (levelsUnlocked > 10)
        {
            levelsUnlocked = 10;
        }
        levelCountLabel.text = levelsUnlocked.ToString() + " / 10 levels unlocked";   
    }
}
