/*
 * Copies the first message from the shared fetcher into the title, text and link button. It keeps
 * doing so every frame until an update time is recorded, then waits until the fetcher's fetch time
 * is no earlier than that time.
 */
using System;

using UnityEngine;

/// <summary>
/// Download the Message Of The Day from the server
/// and display it using NGUI.
/// </summary>
public class MOTDDisplay : MonoBehaviour
{
    public UILabel titleLabel;
    public UILabel textLabel;
    public UIButton linkButton;
    public MOTDLinkButtonPressEvent linkButtonScript;

    private DateTime updateTime = DateTime.MinValue;

    private void Update()
    {
        MOTDFetcher fetcher = MOTDFetcher.Instance;

        // updateTime starts at MinValue, so the first frame that has a message always applies it.
        if (fetcher.FetchTime < updateTime)
            return;

        if (fetcher.GetMessageCount() <= 0)
            return;

        MOTD msg = fetcher.GetMessage(0);
        
        if (msg == null)
            return;

        if (titleLabel != null)
            titleLabel.text = msg.title;

        if (textLabel != null)
            textLabel.text = msg.text;

        if (linkButton != null && linkButtonScript != null)
        {
            if (msg.link != null)
            {
                linkButton.gameObject.SetActiveRecursively(true);
                linkButtonScript.url = msg.link;
            }
            else
            {
                linkButton.gameObject.SetActiveRecursively(false);
            }

            // The time is recorded only when both link references are set. Without them, the
            // labels are rewritten every frame.
            updateTime = DateTime.Now;
        }
    }
}
