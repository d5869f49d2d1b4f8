// Stand-in for the in-app web view plugin (global class WebViewObject): records the URLs it is told to load (with
// their history for going back), its margins and its visibility. There is no browser here, so no page ever loads:
// each load is reported through the error callback.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour {
	private Action<string> _onError;
	public readonly List<string> History = new List<string>();
	public string UserAgent { get; private set; }
	public bool Visible { get; private set; }
	public int[] Margins { get; private set; }

	public string Url {
		get { return History.Count > 0 ? History[History.Count - 1] : null; }
	}

	public void Init(Action<string> cb, Action<string> err, Action<string> ld, bool useMetal, string userAgent) {
		_onError = err;
		UserAgent = userAgent;
	}

	public void LoadURL(string url) {
		History.Add(url);
		if (_onError != null) _onError("no browser in this build, not loaded: " + url);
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
