/*
 * Sends one API request as a coroutine and keeps the outcome in public fields. Request builds the
 * body once; each attempt then creates a UrlRequestor, copies the header values into it, blocks
 * until it finishes or the timeout passes, yields one frame and copies the result back. A failed
 * attempt is repeated after RetryWait seconds until Retry extra attempts are used up.
 */
using UnityEngine;
using System.Collections;
using System.Net;
using System.Text;

namespace PRIROVEL.Engine
{
	/// <summary>
	/// HTTPメソッド。
	/// </summary>
	public enum MethodTypes
	{
		GET,
		POST
	}

	/// <summary>
	/// 応答の扱い。
	/// </summary>
	public enum ResponseTypes
	{
		TEXT
	}

	/// <summary>
	/// APIサーバへの1回のリクエスト。UrlRequestor で通信し、RequestManager のコルーチンから回す。
	/// パラメータは JSON にして POST する（パラメータが無ければ GET）。
	/// </summary>
	public class RequestCoroutine
	{
		private string url = string.Empty;
		private Hashtable parameter;

		public string ProxyHost = string.Empty;
		public int ProxyPort;
		// タイムアウト秒（0以下で無し）。
		public float Timeout;
		// 失敗時の再試行回数。
		public int Retry;
		// 再試行までの待ち秒。
		public float RetryWait;
		public MethodTypes MethodType = MethodTypes.POST;
		public ResponseTypes ResponceType = ResponseTypes.TEXT;
		public bool UseRandomKey;
		public bool DispDebugLog;

		public string RequestApplicationVersion = string.Empty;
		public string RequestApplicationKey = string.Empty;
		public int RequestOsType;
		public string RequestAssetVersion = string.Empty;
		public string RequestRawfileVersion = string.Empty;
		public string RequestMasterVersion = string.Empty;
		public CookieCollection RequestCookieCollection;

		public bool IsFailed;
		public bool IsTimeout;
		public string Error = string.Empty;
		public string UserError = string.Empty;
		public string StatusCode = string.Empty;
		public string ResponseText = string.Empty;
		public byte[] ResponseByte;
		public CookieCollection ResponseCookieCollection;

		public RequestCoroutine( string _url, Hashtable _parameter )
		{
			this.url = _url;
			this.parameter = _parameter;
		}

		/// <summary>
		/// リクエストする。終了時に IsFailed, ResponseText などが設定されている。
		/// </summary>
		public IEnumerator Request()
		{
			byte[] form = null;
			if( this.MethodType == MethodTypes.POST )
			{
				// A null parameter table is sent as an empty JSON object, so a POST always has a
				// body; with GET, form stays null.
				string json = this.parameter != null ? MiniJSON.Json.Serialize( this.parameter ) : "{}";
				form = Encoding.UTF8.GetBytes( json );
			}

			// count is the number of retries so far: with Retry 2 there are at most 3 attempts,
			// and with Retry 0 exactly one.
			int count = 0;
			while( true )
			{
				// A new requestor for every attempt; null header strings are passed on as empty
				// strings.
				UrlRequestor requestor = new UrlRequestor( this.ProxyHost == null ? string.Empty : this.ProxyHost, this.ProxyPort, this.url, form, this.DispDebugLog );
				requestor.RequestApplicationVersion = this.RequestApplicationVersion == null ? string.Empty : this.RequestApplicationVersion;
				requestor.RequestApplicationKey = this.RequestApplicationKey == null ? string.Empty : this.RequestApplicationKey;
				requestor.RequestOsType = this.RequestOsType;
				requestor.RequestAssetVersion = this.RequestAssetVersion == null ? string.Empty : this.RequestAssetVersion;
				requestor.RequestRawfileVersion = this.RequestRawfileVersion == null ? string.Empty : this.RequestRawfileVersion;
				requestor.RequestMasterVersion = this.RequestMasterVersion == null ? string.Empty : this.RequestMasterVersion;
				requestor.RequestCookieCollection = this.RequestCookieCollection;
				requestor.Request();

				// 通信はスレッドで進むので、ここでは実時間で終了を待つ。
				// 待っている間はフレームを進めないので、応答は常に次のフレームで処理され、実行結果が通信速度に左右されない。
				System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
				// Reset for every attempt, so a timeout in an earlier try does not mark a later
				// one.
				this.IsTimeout = false;
				while( requestor.IsDone == false )
				{
					// With Timeout 0 or below, this loop waits as long as the requestor takes.
					if( this.Timeout > 0 && watch.Elapsed.TotalSeconds >= this.Timeout )
					{
						this.IsTimeout = true;
						break;
					}
					System.Threading.Thread.Sleep( 1 );
				}
				yield return null;

				// Response fields are copied on every attempt, timed-out ones included; after a
				// timeout StatusCode is overwritten below.
				this.ResponseText = requestor.Text;
				this.ResponseByte = requestor.ResponceBytes;
				this.ResponseCookieCollection = requestor.ResponseCookieCollection;
				this.StatusCode = requestor.StatusCode;

				if( this.IsTimeout == true )
				{
					ConnectionErrorMessage.Label label = ConnectionErrorMessage.Label.UnConnectionError;
					this.IsFailed = true;
					this.Error = "RequestCoroutine: timeout. " + this.url;
					this.UserError = ConnectionErrorMessage.Get( label );
					// A timeout reports label 600, so StatusCode is "600" and UserError is the
					// "could not communicate" text ending in "(600)".
					this.StatusCode = ((int)label) + string.Empty;
				}
				else
				{
					this.IsFailed = requestor.IsFailed;
					this.Error = requestor.Error;
					this.UserError = requestor.UserError;
				}

				// Ends on success or when retries are spent; the fields then hold the last
				// attempt's result.
				if( this.IsFailed == false || count >= this.Retry )
				{
					break;
				}

				count++;
				if( this.DispDebugLog == true )
				{
					DebugViewer.LogWarningForAPI( "RequestCoroutine retry.(" + count + ")", this.url );
				}
				yield return new WaitForSeconds( this.RetryWait );
			}
		}
	}
}
