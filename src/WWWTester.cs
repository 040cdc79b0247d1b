/*
 * Checks that the game server can be reached: on Start, and again on each TryAgain, it requests the
 * message of the day file and watches the request every frame. Passed() answers below 0 when the
 * last request failed, 0 while one is pending (or none was sent yet) and above 0 once a request
 * succeeded; a later failed retry does not take a success back.
 */
using UnityEngine;

public class WWWTester : MonoBehaviour {

	public string testUrl = "http://www.game-news.example/masterthief/webassets/mtfree-motd.xml";

	private WWW request;
	private int result = 0;
	private bool succeeded = false;

	void Start() {
		SendRequest();
	}

	void Update() {
		if (request == null || !request.isDone)
			return;

		if (string.IsNullOrEmpty(request.error)) {
			succeeded = true;
			result = 1;
		}
		else {
			Debug.Log("WWWTester: No connection to the game server: " + request.error);
			result = succeeded ? 1 : -1;
		}
		request = null;
	}

	public void TryAgain() {
		if (request != null)
			return;
		SendRequest();
	}

	public int Passed() {
		return result;
	}

	private void SendRequest() {
		request = new WWW(testUrl);
		if (!succeeded)
			result = 0;
	}
}
