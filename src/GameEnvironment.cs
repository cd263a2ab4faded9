/*
 * Serializable connection and transfer settings: the API URL and key, the master and asset bundle
 * switches, the proxy, request and download timeouts and retry counts, and a nested list of
 * WebView page URLs. Every string starts empty and has to be filled in by whoever sets up the
 * environment.
 */
using System;

/// <summary>
/// 接続先や通信の設定。ApplicationInfomation が持つ。
/// 接続先 (RequestUrl) は起動側が設定する。
/// </summary>
[Serializable]
public class GameEnvironment
{
	/// <summary>
	/// WebView で開くページのURL。
	/// </summary>
	[Serializable]
	public class WebViewUrlList
	{
		public string Application = string.Empty;
		public string Payment = string.Empty;
		public string Settlement = string.Empty;
		public string Commercial = string.Empty;
		public string Osl = string.Empty;
		public string Ads = string.Empty;
		public string Help = string.Empty;
		public string TitleSupport = string.Empty;
		public string Official = string.Empty;
		public string SupportModel = string.Empty;
		public string PvpNormal = string.Empty;
		public string PvpEvent = string.Empty;
		public string Download = string.Empty;
		public string Support = string.Empty;
	}

	// 課金の公開鍵。
	public static string PublicKey = string.Empty;

	// APIサーバのURL（末尾は "/"）。
	public string RequestUrl = string.Empty;
	// アプリケーションキー（ヘッダで送る）。
	public string ApplicationKey = string.Empty;

	// マスターデータをサーバから取得するか。
	public bool DownloadMaster = true;
	// アセットバンドルを使うか。
	public bool UseAssetBundle = false;

	// プロキシ。
	public string ProxyHost = string.Empty;
	public int ProxyPort = 0;

	// API通信のタイムアウト秒と再試行回数。
	public float NetworkTimeout = 30f;
	public int NetworkRetry = 1;

	// リソースダウンロードの再試行回数、タイムアウト秒、再試行までの待ち秒。
	public int ResourceRetry = 3;
	public float ResourceTimeout = 30f;
	public float ResourceWait = 1f;

	/// <summary>
	/// Created together with the object, so WebViewUrls is never null even when no URLs are set.
	/// </summary>
	public WebViewUrlList WebViewUrls = new WebViewUrlList();
}
