/*
 * Downloads a message-of-the-day XML feed once on Start, parses each message element into an MOTD,
 * and exposes the results by index. Start registers with GameManager for events and begins the
 * download, and a matching "xmlDownloadComplete" event triggers UnpackXML. The message count stays
 * zero until parsing succeeds.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System;

public class MOTDFetcher : MonoBehaviour, IGMEventListener
{
	Downloader xmlDownloader;
	Downloader imageDownloader;
	List<MOTD> messages;
	DateTime fetchTime = DateTime.Now;

	public DateTime FetchTime
	{
		get { return fetchTime; }
	}

	static MOTDFetcher instance = null;
	/// <summary>
	/// Lazy singleton that reuses a component already in the scene or else creates a new GameObject
	/// for it that is kept across scene loads.
	/// </summary>
	public static MOTDFetcher Instance
	{
		get
		{
			if (instance == null)
			{
				MOTDFetcher motd = GameObject.FindObjectOfType(typeof(MOTDFetcher)) as MOTDFetcher;
				if (motd != null)
				{
					instance = motd;
				}
				else
				{
					GameObject go = new GameObject("_MOTDFetcher");
					instance = go.AddComponent<MOTDFetcher>();
					DontDestroyOnLoad(instance);
				}
			}
			return instance;
		}
	}

	// Use this for initialization
	void Start ()
	{
		messages = new List<MOTD>();
		GameManager.Instance.RegisterIGMEventListener(this);

		xmlDownloader = gameObject.AddComponent<Downloader>();
		xmlDownloader.StartDownload("http://www.game-news.example/masterthief/webassets/mtfree-motd.xml");
	}

	void OnDestroy()
	{
		GameManager.DeregisterIGMEventListener(this);	
	}

	public void EventFired(GMEvent e)
	{
		if ("xmlDownloadComplete" == e.EventType)
		{
			// Only this fetcher's own XML download is handled, so completion events from other
			// downloaders are ignored.
			if(e.EventArgs[0] == xmlDownloader)
			{
				UnpackXML();
			}
		}
	}

	void UnpackXML()
	{
		XmlDocument doc = new XmlDocument();
		// With a null resolver, external DTDs or entities are not fetched while loading.
		doc.XmlResolver = null;
		try
		{
			doc.LoadXml(xmlDownloader.text);
			XmlNode messagesNode = doc.DocumentElement;
			if (messagesNode == null)
				return;

			foreach (XmlNode messageNode in messagesNode.ChildNodes)
			{
				if (messageNode.Name == "message")
				{
					MOTD message = new MOTD();
					// The message is added before its fields are read, so one with no recognised
					// children still appears with default values.
					messages.Add(message);

					foreach (XmlNode node in messageNode.ChildNodes)
					{
						if (node.Name == "publish-date")
						{
							bool success = DateTime.TryParse(node.InnerText, out message.publishDate);
							if (!success)
							{
								// An unparseable date falls back to the parse time.
								message.publishDate = DateTime.Now;
							}
						}
						else if (node.Name == "title")
						{
							message.title = node.InnerText;
						}
						else if (node.Name == "text")
						{
							message.text = node.InnerText;
						}
						else if (node.Name == "link")
						{
							message.link = node.InnerText;
						}
						else if (node.Name == "imageurl")
						{
							message.imageUrl = node.InnerText;
						}
					}
				}
			}
			xmlDownloader = null;
			fetchTime = DateTime.Now;
		}
		catch (Exception e)
		{
			Debug.Log("Error unpacking MOTD: " + e.ToString());
			// Any exception discards every message, including those parsed before the error, and
			// fetchTime is left unchanged.
			messages.Clear();
		}
	}

	public MOTD GetMessage(int i)
	{
		if (messages == null)
			return null;

		if (i < 0 || i >= messages.Count)
			return null;

		return messages[i];
	}

	public int GetMessageCount()
	{
		return (messages == null) ? 0 : messages.Count;
	}
}

public class MOTD
{
	public string title;
	public string text;
	public DateTime publishDate;
	public string link;
		
	public string imageUrl;
	public Texture2D image;
}
