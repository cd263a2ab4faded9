// Stand-in for the web view plugin component (WebView): nothing is rendered. It holds the page URL,
// the margins and the visibility; "javascript:" loads are scripts run in the page, not a new page.
using System;
using UnityEngine;

public class WebView : MonoBehaviour
{
	Action<string> callback;

	public string Url = string.Empty;
	public int MarginLeft;
	public int MarginTop;
	public int MarginRight;
	public int MarginBottom;
	public bool Loading;
	public bool Visible;

	public void Init(Action<string> _callback)
	{
		this.callback = _callback;
	}

	public void LoadUrl(string _url)
	{
		if (_url != null && _url.StartsWith("javascript:"))
		{
			return;
		}
		this.Url = _url;
		this.Loading = true;
	}

	public void SetMargins(int _left, int _top, int _right, int _bottom)
	{
		this.MarginLeft = _left;
		this.MarginTop = _top;
		this.MarginRight = _right;
		this.MarginBottom = _bottom;
	}

	public void StopLoading()
	{
		this.Loading = false;
	}
}
