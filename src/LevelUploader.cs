/*
 * Serializes a level XmlDocument to UTF-8 and posts it as a file, together with the logged-in
 * credentials and a title, then tracks the request. StartUpload sets the state to Uploading and
 * enables the component. Update moves the state to Error or Completed. On the following frame it
 * fires "xmlUploadError" or "xmlUploadComplete" once, with the uploader as argument, and disables
 * itself. OnGUI shows the upload percentage. Credentials come from LoginManager, so a login should
 * precede the upload.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Text;


// Script attached to object, handles level uploading and progress reporting
public class LevelUploader : MonoBehaviour
{
	UploadState state;
    WWW uploader;
	/// <summary>
	/// Guards the completion event so it fires at most once per upload.
	/// </summary>
	bool completionMessageFired;
	
	public UploadState State { get { return state; } }
	
	/// <summary>
	/// Reports 0 before any upload has started.
	/// </summary>
	public float progress { get { return uploader == null ? 0.0f : uploader.progress; } }
	
	// Begin upload
	public void StartUpload(string url, string title, bool publish, System.Xml.XmlDocument xml)
	{
		var stringWriter = new System.IO.StringWriter();
		XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter);
		xml.WriteTo(xmlWriter);
		
		// Byte array for network transit
		UTF8Encoding encoding = new UTF8Encoding();
		byte[] output = encoding.GetBytes(stringWriter.ToString());
		
		print(output);
		
		WWWForm form = new WWWForm();
		form.AddField("form_username", LoginManager.Instance.Username);
		form.AddField("form_password", LoginManager.Instance.Password);
		form.AddField("form_levelTitle", title);
		// The published field is sent only when publishing; an unpublished upload simply omits it.
		if(publish) form.AddField("form_levelPublished", "Yes");
		form.AddBinaryData("form_levelFile", output, "levelXml.level", "text/xml"); 
		uploader = new WWW("https://www.dalvotra.com/masterthief/webservices/upload_level.php", form);
		
		state = UploadState.Uploading;
		this.enabled = true;
		print(uploader.url);
	}
	
	// If upload is underway, check for updates
	void Update()
	{
		if(uploader == null) return;
		
		switch(state)
		{
			case UploadState.Uploading:
				// A failed request also finishes as done, so checking error first keeps a failure
				// from being reported as completed.
				if(uploader.error != null) {
					state = UploadState.Error;
				}
				else if(uploader.isDone) {
					state = UploadState.Completed;
				}
				break;
			
			case UploadState.Error:
				// Only fire the message once so don't flood the log
				if(!completionMessageFired) {
					state = UploadState.Error;
					print(uploader.error);
					GameManager.Instance.FireEvent(new GMEvent("xmlUploadError", this));
					completionMessageFired = true;
					this.enabled = false;
				}
				break;
			
			case UploadState.Completed:
				if(!completionMessageFired) { 
					GameManager.Instance.FireEvent(new GMEvent("xmlUploadComplete", this));
					
					completionMessageFired = true;
					this.enabled = false;
				}
				break;
				
			// With no upload started there is nothing to poll, so the component switches itself
			// off.
			case UploadState.NotStarted:
				this.enabled = false;
				break;
		}
	}
	
	void OnGUI()
	{
		// Shows the percentage without formatting, so progress 0.5 is displayed as "50". The label
		// is 40 by 25 pixels, centred horizontally, 100 pixels above the bottom of the screen.
		GUI.Label(new Rect(Screen.width / 2 - 20, Screen.height - 100, 40, 25), 
			(progress * 100).ToString());
							
	}
}
