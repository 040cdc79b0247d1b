/*
 * Shows one of three states for the selected level's scores: logged out, fetching, or a scoreboard
 * filled from a downloader. Events keep the scoresDownloading flag current, and OnEnable uses it
 * together with the login state to choose which group to show. Results are applied only when their
 * level hash matches the level box's, so replies for other levels are dropped. Events are ignored
 * while the object is inactive.
 */
using System;
using UnityEngine;

/// <summary>
/// Update the high score gui for the main menu.
/// </summary>
public class MainMenuHighScoreList : MonoBehaviour, IGMEventListener
{
    public UILabel titleLabel;
    public UILabel[] numberLabels;
    public UILabel[] nameLabels;
    public UILabel[] timeLabels;
    public GameObject loggedInObjects;
    public GameObject loggedOutObjects;
    public GameObject fetchingObjects;
    public LevelBox levelBox;
    public Color highScorePlayerNameColour = Color.yellow;
    public Color highScoreOtherNameColour = Color.white;

    /// <summary>
    /// Starts true, so the first enabling shows the fetching state. Events are ignored while
    /// hidden, so a download that finishes then leaves this flag unchanged.
    /// </summary>
    bool scoresDownloading = true;

    private void Start()
    {
        GameManager.Instance.RegisterIGMEventListener(this);
        // Registration comes first, so the listener stays registered while inactive, but
        // EventFired returns early until the object is shown.
        gameObject.SetActiveRecursively(false);
    }

    private void OnDestroy()
    {
        GameManager.DeregisterIGMEventListener(this);
    }

    private void OnEnable()
    {
        titleLabel.gameObject.active = true;
        
        if (!UCFacebook.Instance.LoggedIn)
        {
            ShowLoggedOutMessage();
        }
        else
        {
            if (scoresDownloading)
            {
                ShowFetchingMessage();
            }
            else
            {
                ShowScoreboard();
            }
        }
    }

    #region IGMEventListener Members

    public void EventFired(GMEvent e)
    {
        // Do nothing if we're inactive.
        if (!gameObject.active)
            return;

        if (e.EventType == "LevelTimesDownloaded")
        {
            if (e.EventArgs.Length == 1 && e.EventArgs[0] is LevelTimeDownloader)
            {
                LevelTimeDownloader ltd = e.EventArgs[0] as LevelTimeDownloader;
                // Only results for the level currently shown in the level box are applied.
                if (ltd.LevelHash == levelBox.LevelHash)
                {
                    PopulateLabels(e.EventArgs[0] as LevelTimeDownloader);
                    ShowScoreboard();
                    scoresDownloading = false;
                }
            }
        }
        else if (e.EventType == "LevelTimesRequested")
        {
            ShowFetchingMessage();
            scoresDownloading = true;
        }
        else if (e.EventType == "FacebookLoggedOut")
        {
            ShowLoggedOutMessage();
        }
    }

    #endregion

    private void PopulateLabels(LevelTimeDownloader ltd)
    {
        if (ltd == null)
        {
            Debug.Log("HighScoreDisplay: Null downloader passed to PopulateLabels.");
            return;
        }
        
        // Rows follow nameLabels, and timeLabels is indexed alongside it. Rows past the downloaded
        // count are blanked: with 5 labels and 3 entries, rows 0 to 2 are filled and rows 3 and 4
        // are cleared.
        for (int i = 0; i < nameLabels.Length; i++)
        {
            if (i < ltd.GetHighScoreCount())
            {
                HighScoreEntry hse = ltd.GetHighScoreEntry(i);
                nameLabels[i].text = hse.name;
                // The "#####.##" format drops trailing zeros and a leading zero: 12.50 shows as
                // "12.5" and 0.25 as ".25".
                timeLabels[i].text = hse.seconds.ToString("#####.##");

                // Colour only our name.
                bool nameIsPlayer = hse.fbId == UCFacebook.Instance.Id;
                nameLabels[i].color = nameIsPlayer ? highScorePlayerNameColour : highScoreOtherNameColour;
                timeLabels[i].color = nameIsPlayer ? highScorePlayerNameColour : highScoreOtherNameColour;
            }
            else
            {
                nameLabels[i].text = string.Empty;
                timeLabels[i].text = string.Empty;
            }
        }
    }

    private void ShowFetchingMessage()
    {
        // loggedInObjects is left as it is here.
        fetchingObjects.SetActiveRecursively(true);
        loggedOutObjects.SetActiveRecursively(false);
    }

    private void ShowScoreboard()
    {
        loggedInObjects.SetActiveRecursively(true);
        fetchingObjects.SetActiveRecursively(false);
        loggedOutObjects.SetActiveRecursively(false);
    }

    private void ShowLoggedOutMessage()
    {
        loggedInObjects.SetActiveRecursively(false);
        fetchingObjects.SetActiveRecursively(false);
        loggedOutObjects.SetActiveRecursively(true);
    }
}
