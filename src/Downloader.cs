/*
 * Wraps a single WWW request and reports its outcome through GameManager events. StartDownload
 * takes one of three paths. It reuses an asset bundle from a dictionary shared by all instances.
 * Or it makes a plain request when no custom form is set, the access level is zero and no login is
 * in progress. Otherwise it posts the custom form, or the login manager's username and password.
 * Update then polls the request, retries timeouts, stores bundles by URL, and fires
 * "xmlDownloadComplete" or "xmlDownloadError" once before disabling itself. SetCustomForm only
 * matters before StartDownload.
 */
using UnityEngine;
using System.Collections.Generic;

public class Downloader : MonoBehaviour
{
    private DownloadState state;
    public DownloadState State {get {return state;}}
    
    private WWW downloader;
    
    /// <summary>
    /// Before any request, these return defaults; text then returns "&lt;not_downloaded /&gt;".
    /// </summary>
    public float progress {get {return downloader == null ? 0.0f : downloader.progress;}}
    public string text {get {return downloader == null ? "<not_downloaded />" : downloader.text;}}
    public Texture2D texture {get { return downloader == null ? null : downloader.texture; }}
    /// <summary>
    /// Looked up by this instance's url in the shared cache, so this is null for downloads that
    /// were not stored as bundles.
    /// </summary>
    public AssetBundle assetBundle {get { return downloadedBundles == null ? null : (downloadedBundles.ContainsKey(url) ? downloadedBundles[url] : null); }}
    bool cached = false;
    
    private bool completionMessageFired = false;
    
    private int timeouts = 0;
    
    /// <summary>
    /// Static, so it is shared by every Downloader and keeps bundles for the rest of the
    /// application's run.
    /// </summary>
    static Dictionary<string, AssetBundle> downloadedBundles = null;

    private string url;

    public string downloadUrl {get{return url;}}

    private WWWForm customForm = null;

    public void StartDownload(string _url)
    {
        // A call while a request exists only logs. The timeout retry clears downloader first so
        // that it can come back in here.
        if (downloader == null)
        {
            url = _url;
            
            if (downloadedBundles != null && downloadedBundles.ContainsKey(url))
            {
                Debug.Log("Asset is cached, skipping to completed state.");
                state = DownloadState.Completed;
                // The cached flag lets Update reach the Completed branch, even though no request
                // object exists.
                cached = true;
            }
            else if (customForm == null && LoginManager.Instance.LoginAccessLevel == 0 && !LoginManager.Instance.IsLoggingIn)
            {
                downloader = new WWW(url);    

                state = DownloadState.Downloading;
            }
            else
            {
                WWWForm form;
                if(customForm != null)
                {
                    form = customForm;
                }
                else
                {
                    form = new WWWForm();
                    form.AddField("form_username", LoginManager.Instance.Username);
                    form.AddField("form_password", LoginManager.Instance.Password);
                }
                downloader = new WWW(url, form);

                state = DownloadState.Downloading;
            }
            
            // Turns polling back on; each final branch in Update switches it off again.
            enabled = true;
        }
        else
        {
            Debug.Log("Download already started.");
        }
    }

    public void SetCustomForm(WWWForm form)
    {
        customForm = form;
    }

    void Update()
    {
        if (downloader == null && !cached)
        {
            return;
        }
        
        switch (state)
        {
        
            case DownloadState.Downloading:
                if (downloader.error != null)
                {
                    // A timeout counts as an error, so up to five restarts are made. After five
                    // restarts, the next failure of any kind moves the state to Error.
                    if (downloader.error.Contains("timed out") && timeouts < 5)
                    {
                        downloader.Dispose();
                        downloader = null;
                        // The restart reuses the same url and customForm, and puts the state back
                        // to Downloading.
                        StartDownload(url);
                        timeouts++;
                        print("Downloader timed out, trying again. Attempts: " + timeouts);
                    }
                    else
                    {
                        state = DownloadState.Error;
                    }
                }
                else if (downloader.isDone)
                {
                    // Only URLs containing these bundle suffixes are stored in the shared cache.
                    if(url.Contains(".unity3d.PC") || url.Contains(".unity3d.iOS"))
                    {
                        if(downloadedBundles == null)
                        {
                            downloadedBundles = new Dictionary<string, AssetBundle>();
                        }

                        downloadedBundles[url] = downloader.assetBundle;   
                    }

                    state = DownloadState.Completed;
                }
                break;
                
            // Logs the request's error and URL, then fires the error event only once.
            case DownloadState.Error:
                if (!completionMessageFired)
                {
                    state = DownloadState.Error;
                    print(downloader.error);
                    print(downloader.url);
                    GameManager.Instance.FireEvent(new GMEvent("xmlDownloadError", this));
                    completionMessageFired = true;  
                    enabled = false;
                }
                break;
                
            case DownloadState.Completed:
            	if (!completionMessageFired)
                {
                    GameManager.Instance.FireEvent(new GMEvent("xmlDownloadComplete", this));
                    completionMessageFired = true; 
                    enabled = false;
                }
                break;
                
            // A downloader that was never started just switches itself off.
            case DownloadState.NotStarted:
                enabled = false;
                break;
        }
    }
}
