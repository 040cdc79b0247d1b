/*
 * Posts one level completion time to a web service and cleans up after itself. UploadHighScore
 * creates a dedicated object that survives scene loads, attaches the uploader and starts the
 * request. Update then polls until the request is done, destroys the object and fires
 * "LevelTimeUploaded".
 */
using UnityEngine;
using System.Globalization;

public class LevelTimeUploader : MonoBehaviour
{
    private WWW uploader;
    private bool uploadStarted = false;


    public void Awake()
    {
        // Kept disabled until a request exists; otherwise the first Update would find a null
        // request and destroy the object.
        this.enabled = false;
    }


    public static void UploadHighScore(string levelHash, string playerId, float seconds)
    {
        GameObject levelTimeObject = new GameObject("_HighScoreUploader");
        DontDestroyOnLoad(levelTimeObject);
        LevelTimeUploader uploader = levelTimeObject.AddComponent<LevelTimeUploader>();
        uploader._UploadHighScore(levelHash, playerId, seconds);
    }


    private void _UploadHighScore(string levelHash, string playerId, float seconds)
    {
        Debug.Log("LevelTimeUploader: Hash: " + levelHash + " Player ID: " + playerId + " Seconds" + seconds.ToString("#.###"));

        WWWForm form = new WWWForm();
        form.AddField("form_facebookId", playerId);
        form.AddField("form_levelId", levelHash);
        // Invariant culture gives a dot separator and "0.###" keeps up to three decimals, so
        // 12.34567 is sent as "12.346" and 0.5 as "0.5".
        form.AddField("form_levelTime", seconds.ToString("0.###", CultureInfo.InvariantCulture));

        uploader = new WWW("http://www.dalvotra.com/masterthief/webservices/send_level_time.php", form);
        this.enabled = true;

        Debug.Log("LevelTimeUploader: Upload beginning [" + playerId + ", " + levelHash + ", " + seconds + "]");
    }


    public void Update()
    {
        if (this.uploader == null)
        {
            Debug.LogWarning("LevelTimeUploader: WWW object should not be null.");
            Destroy(this.gameObject);
        }
        else if (uploader.isDone)
        {
            // Destroy is deferred to the end of the frame, so the log and the event below still
            // run.
            Destroy(this.gameObject);
            Debug.Log("LevelTimeUploader: Level time uploaded. " + uploader.text);
            GameManager.Instance.FireEvent(new GMEvent("LevelTimeUploaded"));

            this.enabled = false;
        }
    }
}
