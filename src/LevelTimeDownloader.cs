/*
 * Fetches a level's best times for the player and their friends from a web service, turns the XML
 * reply into a list sorted fastest first, and announces it with a game event.
 * DownloadHighScoreList swaps in a fresh downloader component on the given object and posts the
 * player id, level hash and a comma-separated id list. Update polls the request each frame. When
 * it is done, DownloadFinished parses the reply, fires "LevelTimesDownloaded" with the downloader
 * as argument, and disables itself. While parsing, the local player's entry is merged with the
 * current run's win time, keeping the lower time, or added if the server had none. Callers read
 * the result through GetHighScoreCount and GetHighScoreEntry after the event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// Entries order by seconds ascending, so List.Sort puts the fastest time first; for example 31.2,
/// 29.8 and 40.0 sort to 29.8, 31.2, 40.0.
/// </summary>
public class HighScoreEntry : IComparable<HighScoreEntry>
{
    public string fbId;
    public string name;
    public float seconds;
	
	public int CompareTo(HighScoreEntry other)
	{
		return seconds.CompareTo(other.seconds);
	}
}

public class LevelTimeDownloader : MonoBehaviour
{
    /// <summary>
    /// Stays null until a request is posted, so Update does nothing until then.
    /// </summary>
    private WWW listDownloader;
    private List<HighScoreEntry> highScoreEntries;
    private int downloadedNames;
    private string levelHash;

    public string LevelHash
    {
        get
        {
            return this.levelHash;
        }
    }


    /// <summary>
    /// Any earlier downloader on the object is destroyed so that only the new one's result is
    /// reported. Destroy takes effect at the end of the frame, so both components exist briefly.
    /// </summary>
    public static LevelTimeDownloader DownloadHighScoreList(string levelHash, string playerId, GameObject parent)
    {
        LevelTimeDownloader downloader = parent.GetComponent<LevelTimeDownloader>();
        if (downloader != null)
        {
            Destroy(downloader);
        }

        downloader = parent.AddComponent<LevelTimeDownloader>();
        downloader._DownloadHighScoreList(levelHash, playerId);
        return downloader;
    }


    private void _DownloadHighScoreList(string levelHash, string playerId)
    {
        string friendsList = ConstructFriendsListString();
        // ConstructFriendsListString always appends the player's own id, so this branch is reached
        // only when there are no friends and the id is empty or null. No request is made and no
        // event fires.
        if (friendsList == null || friendsList.Length == 0)
        {
            Debug.Log("LevelTimeDownloader: No friends lsit content to download high scores.");
            return;
        }


        WWWForm form = new WWWForm();
        form.AddField("form_facebookId", playerId);
        form.AddField("form_levelId", levelHash);
        form.AddField("form_friendList", friendsList);
        this.listDownloader = new WWW("http://www.dalvotra.com/masterthief/webservices/fetch_high_scores.php", form);

        // The hash is recorded only once a request has been started.
        this.levelHash = levelHash;
    }


    public void Awake()
    {
        // AddComponent runs Awake immediately, so the list exists before the download starts and
        // before the getters are called.
        this.highScoreEntries = new List<HighScoreEntry>();
    }


    private string ConstructFriendsListString()
    {
        string result = string.Empty;

        int length = UCFacebook.Instance.FriendCount;
        for (int i = 0; i < length; ++i)
        {
            // Each friend id is followed by a comma and the player's id ends the string; friends
            // "11" and "22" with player "99" give "11,22,99".
            result += UCFacebook.Instance.GetFriend(i).fbId + ",";
        }

        result += UCFacebook.Instance.Id;

        return result;
    }


    public void Update()
    {
        if (this.listDownloader != null && listDownloader.isDone)
        {
            DownloadFinished();
        }
    }


	public void DownloadFinished()
	{
		this.GenerateListFromXML(listDownloader.text);
		GameManager.Instance.FireEvent(new GMEvent("LevelTimesDownloaded", this));
		// The finished request stays done, so disabling the component stops Update from parsing
		// again and refiring the event every frame.
		this.enabled = false;
	}


    private void GenerateListFromXML(string xml)
    {
        try
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities in the reply are not fetched.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xml);
            XmlNode rootNode = xmlDoc.DocumentElement;
            bool user_found = false;
        
            // The expected reply is a high_score_data root holding score elements with facebook_id
            // and level_time attributes; other children are skipped.
            if (rootNode.Name == "high_score_data")
            {
                foreach (XmlNode child in rootNode.ChildNodes)
                {
                    if (child.Name == "score")
                    {
                        HighScoreEntry newEntry = new HighScoreEntry();

                        if (child.Attributes["facebook_id"] != null)
                        {
                            newEntry.fbId = child.Attributes["facebook_id"].Value.ToString();
                            newEntry.name = UCFacebook.Instance.GetNameFromID(newEntry.fbId);
                        }

                        if (child.Attributes["level_time"] != null)
                        {
                            string str = child.Attributes["level_time"].Value.ToString();
                            // A missing or unparsable level_time leaves seconds at 0, and that
                            // entry then sorts to the top.
                            float.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out newEntry.seconds);
                        }

                        // The server's record for the local player is compared with this run's
                        // time only while a level player is active.
                        if (newEntry.fbId == UCFacebook.Instance.Id
                             && GameManager.Instance.ActiveLevelPlayer != null)
                        {
                            user_found = true;
                            newEntry = this.CheckAndReplacePlayerScore(newEntry);
                        }
						highScoreEntries.Add(newEntry);
                    }
                }

                // If the server returned no row for the player, this run's win time is added so
                // the player still appears in the list.
                if (user_found == false
                    && GameManager.Instance.ActiveLevelPlayer != null)
                {
                    HighScoreEntry entry = new HighScoreEntry();
                    entry.fbId = UCFacebook.Instance.Id;
                    entry.seconds = GameManager.Instance.ActiveLevelPlayer.WinTime;
                    entry.name = UCFacebook.Instance.Name;

                    this.highScoreEntries.Add(entry);
                }
				
				this.highScoreEntries.Sort();
            }
            else
            {
                Debug.Log("LevelHighScoreDownloader: Server response does not seem to contain a high score list.");
            }
        }
        catch (Exception e)
        {
            // Entries added before the exception stay in the list, and DownloadFinished still
            // fires the event afterwards.
            Debug.Log("LevelTimeDownloader: GenerateListFromXML exception: " + e.Message);
        }
    }


    /// <summary>
    /// The entry is changed in place and keeps the smaller time; a recorded 42.5 and a current 38.1
    /// leave 38.1, while a current 45.0 leaves 42.5.
    /// </summary>
    private HighScoreEntry CheckAndReplacePlayerScore(HighScoreEntry entry)
    {
        float currentTime = GameManager.Instance.ActiveLevelPlayer.WinTime;
        float recordedTime = entry.seconds;

        if (currentTime < recordedTime)
        {
            entry.seconds = currentTime;
        }

        return entry;
    }


    public int GetHighScoreCount()
    {
        return (this.highScoreEntries != null) ? this.highScoreEntries.Count : 0;
    }


    public HighScoreEntry GetHighScoreEntry(int idx)
    {
        // Out-of-range indexes return null instead of throwing.
        if (this.highScoreEntries == null || idx < 0 || idx >= this.highScoreEntries.Count)
        {
            return null;
        }

        return this.highScoreEntries[idx];
    }
}
