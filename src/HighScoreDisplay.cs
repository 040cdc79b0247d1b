/*
 * Expands a score panel to show downloaded level high scores. The "LevelTimesDownloaded" event
 * fills the name and time labels and marks the panel as expanded. Each frame, Update moves an
 * animation time toward expandDuration or zero, and SetValuesToLerp maps that progress onto the
 * background height, the player-score position and the score labels' alpha. After a won level with
 * no download requested yet, "FacebookFriendsListUpdated" starts the high-score download.
 */
using UnityEngine;

/// <summary>
/// A widget used to display the local high scores for a level.
/// </summary>
public class HighScoreDisplay : MonoBehaviour, IGMEventListener
{
    public GameObject background;
    public GameObject playerScoreGroup;
    public GameObject playerScoreCompactPosition;
    public GameObject playerScoreExpandedPosition;

    public GameObject highScoresGroup;
    
    public UILabel headingLabel;
    public UILabel[] numberLabels;
    public UILabel[] nameLabels;
    public UILabel[] timeLabels;
    
    public float backgroundCompactHeight = 220;
    public float backgroundExpandedHeight = 340;

    public float expandDuration = 0.5f;
    
    /// <summary>
    /// Seconds into the expand animation, kept within 0 and expandDuration; it rises while expanded
    /// and falls otherwise.
    /// </summary>
    float aniTime;
    bool expanded;

    public Color highScorePlayerNameColour = Color.yellow;
    public Color highScoreOtherNameColour = Color.green;
    
    float scoresAlpha = 0.0f;

    // Use this for initialization
    void Start ()
    {
        // Registered in Start, so events fired before this object's first frame do not reach it.
        GameManager.Instance.RegisterIGMEventListener(this);
	
        SetValuesToLerp(0.0f);
	}
    
    void OnEnable()
    {
        SetValuesToLerp(0.0f);
    }
    
    void OnDestroy()
    {
        GameManager.DeregisterIGMEventListener(this);
    }
    
    // Update is called once per frame
    void Update ()
    {
	    aniTime += expanded ? Time.deltaTime : -Time.deltaTime;
        aniTime = Mathf.Clamp(aniTime, 0.0f, expandDuration);

        // Example: with expandDuration 0.5 and aniTime 0.2, the progress is 0.4.
        float aniLerp = aniTime > 0.0f ? (aniTime / expandDuration) : 0.0f;

        SetValuesToLerp(aniLerp);
    }
    
    void SetValuesToLerp(float aniLerp)
    {
        // Two phases: the background and player score move during the first half, then the scores
        // fade in during the second half. Example: 0.4 gives bgLerp 0.8 and scoreLerp 0 (clamped
        // from -0.2); 0.75 gives 1 and 0.5.
        float bgLerp = Mathf.Clamp01(aniLerp * 2.0f);
        float scoreLerp = Mathf.Clamp01(aniLerp * 2.0f - 1.0f);

        Vector3 newScale = background.transform.localScale;
        newScale.y = Mathf.SmoothStep(backgroundCompactHeight, backgroundExpandedHeight, bgLerp);
        background.transform.localScale = newScale;
        
        // The world-space y moves between the y positions of the two marker objects; x and z are
        // left unchanged.
        Vector3 newPos = playerScoreGroup.transform.position;
        newPos.y = Mathf.SmoothStep(playerScoreCompactPosition.transform.position.y,
                                    playerScoreExpandedPosition.transform.position.y, bgLerp);
        playerScoreGroup.transform.position = newPos;
        
        headingLabel.alpha = scoreLerp;
        // Each label array is looped over separately, so their lengths may differ here.
        for (int i = 0; i < numberLabels.Length; i++)
        {
            numberLabels[i].alpha = scoreLerp;
        }
        for (int i = 0; i < nameLabels.Length; i++)
        {
            nameLabels[i].alpha = scoreLerp;
        }
        for (int i = 0; i < timeLabels.Length; i++)
        {
            timeLabels[i].alpha = scoreLerp;
        }
    }
    
    /// <summary>
    /// Handles all messages sent to this handler.
    /// </summary>
    /// <param name='e'>
    /// The event sent to this handler.
    /// </param>
    public void EventFired (GMEvent e)
    {   
        if (e.EventType == "LevelTimesDownloaded")
        {
            // The labels are filled only when the single argument is a LevelTimeDownloader, but
            // the panel expands in either case.
            if (e.EventArgs.Length == 1 && e.EventArgs[0] is LevelTimeDownloader)
            {
                PopulateLabels(e.EventArgs[0] as LevelTimeDownloader);
            }
            expanded = true;
        }
        
        if ((e.EventType == "FacebookFriendsListUpdated")
            && !GameManager.Instance.ActiveLevelPlayer.HasRequestedLevelTimeDownload
            && GameManager.Instance.ActiveLevelPlayer.CurrentLevelState == LevelState.Won)
        {
            // Passes the level's hash, the Facebook id and this GameObject to the download.
            LevelTimeDownloader.DownloadHighScoreList(
                GameManager.Instance.ActiveLevelPlayer.TiledLevel.LevelHash,
                UCFacebook.Instance.Id,
                gameObject);
        }
    }
    
    void PopulateLabels(LevelTimeDownloader ltd)
    {
        if (ltd == null)
        {
            Debug.Log("HighScoreDisplay: Null downloader passed to PopulateLabels.");
            return;
        }
        
        // Rows follow nameLabels, so timeLabels needs at least as many entries. Rows past the
        // downloaded count are blanked.
        for (int i = 0; i < nameLabels.Length; i++)
        {
            if (i < ltd.GetHighScoreCount())
            {
                HighScoreEntry entry = ltd.GetHighScoreEntry(i);
                nameLabels[i].text = entry.name;
                // Example: 83.456 shows as "83.46", and 90 shows as "90".
                timeLabels[i].text = entry.seconds.ToString("#####.##");
                // The local player's entries are picked out by matching the Facebook id, and
                // coloured with highScorePlayerNameColour.
                bool isLocalPlayer = entry.fbId == UCFacebook.Instance.Id;
                nameLabels[i].color = (isLocalPlayer) ? highScorePlayerNameColour : highScoreOtherNameColour;
                timeLabels[i].color = (isLocalPlayer) ? highScorePlayerNameColour : highScoreOtherNameColour;
            }
            else
            {
                nameLabels[i].text = string.Empty;
                timeLabels[i].text = string.Empty;
            }
        }
        
        Debug.Log("HighScoreDisplay: Labels populated.");
    }
}
