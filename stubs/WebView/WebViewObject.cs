// Stand-in for the in-app web view plugin (global class WebViewObject): fetches each URL it is told to load (a real
// HTTP(S) GET through WWW, which takes the stand-in server's self-signed certificate) and reports the load, or the error
// when the fetch fails, through the callbacks it was given, on the frame loop. It records the URLs (with their history for
// going back), the text of the last page loaded, its margins and its visibility. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour {
	private Action<string> _onError;
	private Action<string> _onLoaded;
	public readonly List<string> History = new List<string>();
	public string UserAgent { get; private set; }
	public bool Visible { get; private set; }
	public int[] Margins { get; private set; }
	public string Page { get; private set; }

	public string Url {
		get { return History.Count > 0 ? History[History.Count - 1] : null; }
	}

	public void Init(Action<string> cb, Action<string> err, Action<string> ld, bool useMetal, string userAgent) {
		_onError = err;
		_onLoaded = ld;
		UserAgent = userAgent;
	}

	public void LoadURL(string url) {
		History.Add(url);
		StartCoroutine(Fetch(url));
	}

	private IEnumerator Fetch(string url) {
		var www = new WWW(url);
		yield return www;
		if (www.error != null) {
			if (_onError != null) _onError(www.error);
		} else {
			Page = www.text;
			if (_onLoaded != null) _onLoaded(url);
		}
	}

	public bool CanGoBack() {
		return History.Count > 1;
	}

	public void GoBack() {
		if (CanGoBack()) History.RemoveAt(History.Count - 1);
	}

	public void SetMargins(int left, int top, int right, int bottom) {
		Margins = new[] { left, top, right, bottom };
	}

	public void SetVisibility(bool visibility) {
		Visible = visibility;
	}
}
