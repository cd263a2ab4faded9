// Stand-in for the web view plugin component (WebView): nothing is rendered. It holds the page URL,
// the margins and the visibility; "javascript:" loads are scripts run in the page, not a new page.
// An http(s) page is fetched (Html); when it has come, the page's load listener that calls back into
// the game (a script with Unity.call('loaded')) reports "loaded" to the callback.
using System;
using System.Net.Http;
using System.Threading.Tasks;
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
	public string Html;

	static readonly HttpClient client = new HttpClient();
	Task<string> fetch;
	bool loadedListener;

	public void Init(Action<string> _callback)
	{
		this.callback = _callback;
	}

	public void LoadUrl(string _url)
	{
		if (_url != null && _url.StartsWith("javascript:"))
		{
			this.loadedListener |= _url.Contains("Unity.call('loaded')");
			return;
		}
		this.Url = _url;
		this.Loading = true;
		this.Html = null;
		this.loadedListener = false;
		this.fetch = (_url != null && _url.StartsWith("http")) ? client.GetStringAsync(_url) : null;
	}

	void Update()
	{
		if (this.fetch == null || !this.fetch.IsCompleted)
		{
			return;
		}
		this.Html = this.fetch.Status == TaskStatus.RanToCompletion ? this.fetch.Result : null;
		this.fetch = null;
		this.Loading = false;
		if (this.Html != null && this.loadedListener && this.callback != null)
		{
			this.callback("loaded");
		}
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
		this.fetch = null;
	}
}
