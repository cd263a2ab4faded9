/*
 * Performs one HTTP request with HttpWebRequest's asynchronous Begin/End calls and collects the
 * whole response body in memory. Request configures the request and starts a chain of callbacks: a
 * POST goes through requestCallback, writeCallback, responseCallback, then readCallback
 * repeatedly, while a GET starts at responseCallback. The callbacks share the instance's fields
 * and return at once once isDone is set, so the first call to done, from an error or from the end
 * of the body, ends the chain. The caller polls IsDone, then reads IsFailed, Text, ResponceBytes,
 * StatusCode and the response cookies.
 */
using System;
using System.Net;
using System.Net.Security;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;

namespace PRIROVEL.Engine
{
	/// <summary>
	/// HTTPリクエストクラス.
	/// </summary>
	public class UrlRequestor
	{   
		// HTTPコンテンツタイプ.
		private const string ContentType = "application/json; charset=utf-8";
	
		// HTTPヘッダバージョン番号参照キー.
		private const string HeaderApplicationVersion = "ma-app-version";
        /// <summary>
        /// Each header below is added only when its value is set: a non-empty string, or an OS type
        /// above zero.
        /// </summary>
        private const string HeaderApplicationKey = "ma-app-key";
        private const string HeaderOsType = "ma-os-type";
        private const string HeaderAssetVersion = "ma-asset-version";
		private const string HeaderRawfileVersion = "ma-rawfile-version";
        private const string HeaderMasterVersion = "ma-master-version";

	    // 通信終了フラグ.
	    private bool isDone;

	    // 通信中に失敗した時のフラグ.
	    private bool isFailed;

	    // プロキシのポート番号
	    private int proxyPort;

	    // フォームのバイト配列.
	    private byte[] form;

	    // リクエスト元プロキシ.
	    private string proxyHost = string.Empty;

	    // リクエスト元
	    private string url = string.Empty;

	    // HTTPリクエストデータ.
	    private HttpWebRequest webRequest;

	    // エラーメッセージ.
	    private string error = string.Empty;

        // ユーザー向けエラーメッセージ。
        private string userError = string.Empty;

		// ステータスコード。
		private string statusCode = string.Empty;

		// ダウンロードしたメッセージ.
	    private string text = string.Empty;
	
	    // リクエスト送信バッファストリーム長.
	    private long totalLength;

	    // リクエスト受信済みバッファストリーム長.
	    private long currentLength;

	    // HTTPリクエストの受信用バッファ.
	    private byte[] bytes;

	    // ダウンロード情報の配列.
	    private byte[] responseBytes;

	    // HTTPリクエストの受信メモリストリーム.
	    private MemoryStream memoryStream;

	    // デバッグ表示フラグ。
	    private bool dispDebugLog;

	    // リクエストパラメータの値。

	    // アプリケーションバージョン番号。
	    private string requestApplicationVersion = string.Empty;
	    
		// アプリケーションキー。
		private string requestApplicationKey = string.Empty;
	    
		// OSタイプ。
	    private int requestOsType;

	    // クライアントアセットバージョン。
	    private string requestAssetVersion = string.Empty;

		// クライアントサブ領域アセットバージョン。
		private string requestRawfileVersion = string.Empty;

	    // マスターバージョン。
	    private string requestMasterVersion = string.Empty;

		// リクエストするクッキー。
		private CookieCollection requestCookieCollection;
	    // レスポンスで受け取ったクッキー。
		private CookieCollection responseCookieCollection;

	    // コンテンツタイプ。
	    private string requestContentType = string.Empty;

		// *************************************************************************
		// STATIC.RemoteCertificateValidationCallback - サーバ証明書の検証 -
		// *************************************************************************
		private static bool RemoteCertificateValidationCallback(
        System.Object sender,
        X509Certificate certificate,
        X509Chain chain,
        SslPolicyErrors sslPolicyErrors
        )
        {
            // Accepts the server certificate only when the check reported no policy error at all.
            // A name mismatch, a missing certificate or a chain error, alone or combined with
            // others, is rejected.
            bool isOk = false;

            switch(sslPolicyErrors)
            {
            case SslPolicyErrors.None:
                isOk = true;
                break;
            case SslPolicyErrors.RemoteCertificateNameMismatch:
                isOk = false;
                break;
            case SslPolicyErrors.RemoteCertificateNotAvailable:
                isOk = false;
                break;
            case SslPolicyErrors.RemoteCertificateChainErrors:
                isOk = false;
                break;
            default:
                isOk = false;
                break;
            }

            return isOk;
        }

		/// <summary>
        /// User Agent.
		/// </summary>
		private static string userAgent = string.Empty;

	    // *************************************************************************
	    // CONSTRUCTOR.UrlRequestor - コンストラクタ -
	    // *************************************************************************
	    /// <summary>
	    /// Initializes a new instance of the <see cref="PRIROVEL.Engine.UrlRequestor"/> class.
	    /// </summary>
	    /// <param name="_proxyHost">Proxy host.</param>
	    /// <param name="_proxyPort">Proxy port.</param>
	    /// <param name="_url">URL.</param>
	    /// <param name="_form">Form.</param>
	    /// <param name="_dispDebugLog">If set to <c>true</c> _disp debug log.</param>
	    public UrlRequestor( string _proxyHost,int _proxyPort,string _url, byte[] _form, bool _dispDebugLog = false )
	    {
	        // Sets up the read buffer and the memory stream that readCallback fills; nothing is
	        // sent until Request is called.
	        if( _dispDebugLog == true )
	        {
	            Debug.Log( "Url Requestor Constructor. ");
	        }
	
	        try
	        {
	            proxyHost                  = _proxyHost;
	            proxyPort                  = _proxyPort;
	            url                     = _url;
	            form                    = _form;
	            // A single 1024-byte buffer is reused for every read of the response body.
	            bytes                   = new byte[ 1024 ];
	            memoryStream            = new MemoryStream();
	            dispDebugLog            = _dispDebugLog;
	            requestContentType = ContentType;

				error = string.Empty;
                userError = string.Empty;
				statusCode = string.Empty;

                // userAgent is static, so it is fetched once and shared by every later instance;
                // an empty result is fetched again on the next construction.
                if( userAgent == string.Empty )
                {
                    userAgent = Platform.GetUserAgent();
                }
	        }
	        catch( Exception _e )
	        {
	            // A failure here is only logged; done is not called, so IsFailed stays false.
	            DebugViewer.LogWarningForAPI("UrlRequestor open  failed ", url+"\n"+_e.ToString());
	        }
	    }

	    // *************************************************************************
	    // ACCESSER.IsDone - 通信終了フラグを返す - 
	    // *************************************************************************
	    public bool IsDone
	    {
	        // Set by the first call to done and never cleared.
	        get { return isDone; }
	    }

	    // *************************************************************************
	    // ACCESSER.IsFailed - 通信失敗フラグを返す - 
	    // *************************************************************************
	    public bool IsFailed
	    {
	        // True only if done received a non-empty error or user message.
	        get { return isFailed; }
	    }

	    // *************************************************************************
	    // ACCESSER.Error - エラーメッセージを返す - 
	    // *************************************************************************
	    public string Error
	    {
	        get { return error; }
	    }

        // *************************************************************************
        // ACCESSER.UserError - ユーザー向けエラーメッセージを返す - 
        // *************************************************************************
        public string UserError
        {
            get { return userError; }
        }

		// *************************************************************************
		// ACCESSER.StatusCode - ステータスコードを返す - 
		// *************************************************************************
		public string StatusCode
		{
			// Set only by a failing step, to the number of its ConnectionErrorMessage label as
			// text; a successful request leaves it empty.
			get { return statusCode; }
		}

	    // *************************************************************************
	    // ACCESSER.Text - 通信結果を返す - 
	    // *************************************************************************
	    public string Text
	    {
	        // Empty until the whole body has been read.
	        get { return text; }
	    }

	    // *************************************************************************
	    // ACCESSER.ResponceBytes - 応答値を返す - 
	    // *************************************************************************
	    public byte[] ResponceBytes
	    {
	        // Null until the whole body has been read.
	        get { return responseBytes; }
	    }

	    // *************************************************************************
	    // ACCESSER.Progress - ダウンロード率を返す - 
	    // *************************************************************************
	    public float Progress
	    {
	        // totalLength comes from the response ContentLength, which is -1 when the server sends
	        // no length, so Progress stays 0 then and before any response arrives. Example: 512
	        // bytes read of 2048 gives 0.25.
	        get
	        {
	            float progress = 0f;
	
	            if( totalLength > 0 )
	            {
	                progress = (float)currentLength / (float)totalLength;
	            }
	
	            return progress;
	        }
	    }

	    // *************************************************************************
	    // ACCESSER.RequestApplicationVersion - アプリケーションバージョン番号 -
	    // *************************************************************************
	    public string RequestApplicationVersion
	    {
	        set { requestApplicationVersion = value; }
	        get { return requestApplicationVersion; }
	    }

		// *************************************************************************
		// ACCESSER.RequestApplicationKey - アプリケーションキー -
		// *************************************************************************
		public string RequestApplicationKey
        {
			set { requestApplicationKey = value; }
			get { return requestApplicationKey; }
        }

		// *************************************************************************
		// ACCESSER.RequestOsType - OSタイプ -
		// *************************************************************************
		public int RequestOsType
        {
			set { requestOsType = value; }
			get { return requestOsType; }
        }

	    // *************************************************************************
	    // ACCESSER.RequestAssetVersion - クライアントアセットバージョン -
	    // *************************************************************************
	    public string RequestAssetVersion
	    {
	        set { requestAssetVersion = value; }
	        get { return requestAssetVersion; }
	    }

		// *************************************************************************
		// ACCESSER.RequestRawfileVersion - クライアントサブ領域アセットバージョン -
		// *************************************************************************
		public string RequestRawfileVersion
		{
			set { requestRawfileVersion = value; }
			get { return requestRawfileVersion; }
		}

	    // *************************************************************************
	    // ACCESSER.RequestMasterVersion - クライアントマスターバージョン -
	    // *************************************************************************
	    public string RequestMasterVersion
	    {
	        set { requestMasterVersion = value; }
	        get { return requestMasterVersion; }
	    }

		// *************************************************************************
		// ACCESSER.RequestCookieCollection - requestするクッキー -
		// *************************************************************************
		public CookieCollection RequestCookieCollection
		{
			set { this.requestCookieCollection = value; }
			get {return this.requestCookieCollection;}
		}

		// *************************************************************************
		// ACCESSER.ResponseCookieCollection - response受けたクッキー -
		// *************************************************************************
		public CookieCollection ResponseCookieCollection
		{
			// セッターはない
			get {return this.responseCookieCollection;}
		}

	    // *************************************************************************
	    // ACCESSER.RequestContentType - コンテンツタイプ -
	    // *************************************************************************
	    public string RequestContentType
	    {
	        set { requestContentType = value; }
	        get { return requestContentType; }
	    }

	    // *************************************************************************
	    // USERMETHOD.`done` - 通信終了時の処理 -
	    // *************************************************************************
	    private void done( string _error = "",
                        string _userError = "",
	                        string _statusCode = "" )
	    {
	        // Called with no arguments, done only sets isDone, which marks success. A non-empty
	        // error or user message also sets isFailed, and an empty argument keeps the earlier
	        // value of its field. Example: done("e") sets error and isFailed and leaves userError
	        // and statusCode unchanged.
	        if( _error.Length > 0 )
	        {
	            error = _error;
				isFailed = true;
	        }
	        
	        if( _userError.Length > 0 )
	        {
	            userError = _userError;
	            isFailed = true;
	        }
	
			if( _statusCode.Length > 0 )
			{
				statusCode = _statusCode;
			}
	
	        // Set last; every callback checks it first, so once it is set no later callback does
	        // any more work.
	        isDone = true;
	    }
	
	    // *************************************************************************
	    // USERMETHOD.`request` - リクエスト -
	    // *************************************************************************
	    /// <summary>
	    /// Request this instance.
	    /// </summary>
	    public void Request()
	    {
	        // Neither early return calls done, so a repeated call after completion and a call with
	        // an empty URL both leave IsDone as it was.
	        if( isDone ==true )
	        {
	            return;
	        }
	
	        if( url.Length <= 0 )
	        {
	            return;
	        }
	
	        if( dispDebugLog == true )
	        {
	            Debug.Log( "Url Requestor Request.");
	        }
	
	        try
	        {
	            // The callback is assigned to the static ServicePointManager, so it applies to
	            // every later HttpWebRequest in the process, not only this one.
	            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(RemoteCertificateValidationCallback);

	            // A URL the framework cannot parse or has no handler for throws here, and the
	            // catch at the end of Request reports it.
	            webRequest = (HttpWebRequest)WebRequest.Create( url );
	
	            if( webRequest == null )
	            {
                    ConnectionErrorMessage.Label label = ConnectionErrorMessage.Label.UnConnectionError;
                    string message = ConnectionErrorMessage.Get( label );
	
                    done( "UrlRequestor: WebRequest.Create(" + url + ") failed.",
                            message,
							((int)label) + string.Empty );
	                return;
	            }
				DebugViewer.LogForAPI( "WebRequest.Create("+url+")",
										"UrlRequestor" );
				// HttpWebResponse.Cookies is filled only when the request has a CookieContainer,
				// so this fresh container is what lets responseCallback capture cookies; the only
				// cookies sent are those added from requestCookieCollection.
				webRequest.UserAgent = userAgent;
				webRequest.CookieContainer = new CookieContainer();
	
	            // Null turns off any default proxy; an explicit proxy is used only when proxyHost
	            // is non-empty.
	            webRequest.Proxy = null;
	            
	            if( proxyHost.Length > 0 )
	            {
	                WebProxy proxy = new WebProxy( proxyHost, proxyPort );
	                webRequest.Proxy = proxy;
	            }
	
	            // Headers are added before any Begin call, since they cannot change once the
	            // request has started.
	            if( requestApplicationVersion.Length > 0 )
	            {
	                webRequest.Headers.Add( HeaderApplicationVersion, requestApplicationVersion );
	            }

				if (this.requestCookieCollection != null)
				{
	            	webRequest.CookieContainer.Add ( this.requestCookieCollection );
				}

                if( requestApplicationKey.Length > 0 )
                {
                    webRequest.Headers.Add( HeaderApplicationKey, requestApplicationKey );
                }

                // An OS type of zero or below sends no header.
                if( requestOsType > 0 )
                {
                    webRequest.Headers.Add( HeaderOsType, requestOsType + string.Empty );
                }

	            if( requestAssetVersion.Length > 0 )
	            {
	                webRequest.Headers.Add( HeaderAssetVersion, requestAssetVersion );
	            }

				if( requestRawfileVersion.Length > 0 )
				{
					webRequest.Headers.Add( HeaderRawfileVersion, requestRawfileVersion );
				}

	            if( requestMasterVersion.Length > 0 )
	            {
	                webRequest.Headers.Add( HeaderMasterVersion, requestMasterVersion );
	            }

	            // A form body selects POST, whose body is written in requestCallback before the
	            // response is requested; without one the request goes straight to BeginGetResponse
	            // as a GET.
	            if( form != null )
	            {
	                webRequest.Method = "POST";
	                // POST uses the settable RequestContentType, while the GET branch always uses
	                // the constant ContentType.
	                webRequest.ContentType = requestContentType;
	                // ContentLength must equal the number of bytes requestCallback writes, which
	                // is the whole form.
	                webRequest.ContentLength = form.Length;
	                // The request is passed as state so that requestCallback can end the call on
	                // it.
	                IAsyncResult iar = webRequest.BeginGetRequestStream( new AsyncCallback( requestCallback ),webRequest );
	
	                if( iar == null )
	                {
                        ConnectionErrorMessage.Label label = ConnectionErrorMessage.Label.ConnectionBeginError;
                        string message = ConnectionErrorMessage.Get( label );
	                    done( "request: WebRequest.BeginGetRequest() failed.", message, ((int)label) + string.Empty );
	                    return;
	                }
	            }
	            else
	            {
	                webRequest.Method          = "GET";
	                webRequest.ContentType     = ContentType;
	                webRequest.SendChunked     = false;
	
	                IAsyncResult iar = webRequest.BeginGetResponse( new AsyncCallback( responseCallback ), webRequest );
	
	                if( iar == null )
	                {
                        ConnectionErrorMessage.Label label = ConnectionErrorMessage.Label.ConnectionBeginError;
                        string message = ConnectionErrorMessage.Get( label );
	                    done( "request: WebRequest.BeginGetRequest() failed.", message, ((int)label) + string.Empty );
	                    return;
	                }
	            }
	        }
	        catch( Exception _e )
	        {
                // Any exception while setting up, including one from WebRequest.Create or a
                // rejected header, becomes a failed result instead of escaping to the caller.
                ConnectionErrorMessage.Label label = ConnectionErrorMessage.Label.ConnectionBeginErrorException;
                string message = ConnectionErrorMessage.Get( label );
	            done( "UrlRequestor: Request: " + _e.ToString(), message, ((int)label) + string.Empty );
	        }
	    }
	
	    // *************************************************************************
	    // EVENT.RequestCallback - リクエスト受付通知 -
	    // *************************************************************************
	    private void requestCallback( IAsyncResult _ar )
	    {
	        // form is non-null here, because only the POST branch of Request registers this
	        // callback. The whole form is written in one call, and the stream is passed as state
	        // so that writeCallback can finish and close it.
	        Stream putStream = null;
	        
	        try
	        {
	            if( isDone == true )
	            {
	                return;
	            }
	
	            HttpWebRequest webRequest = (HttpWebRequest)_ar.AsyncState;
	            if( webRequest == null )
	            {
                    ConnectionErrorMessage.Label label = ConnectionErrorMessage.Label.ConnectionFailedError;
                    string message = ConnectionErrorMessage.Get( label );
	                done("requestCallback: IAsyncResult.AsyncState empty.", message, ((int)label) + string.Empty );
	                return;
	            }
	
	            // EndGetRequestStream throws if the connection could not be opened, and the catch
	            // below then reports ConnectionFailedErrorException.
	            putStream = webRequest.EndGetRequestStream( _ar );
	            putStream.BeginWrite( form, 0, form.Length, new AsyncCallback( writeCallback ), putStream );
	        }
	        catch( Exception _e )
	        {
	            // Closes the stream only if it was obtained, so a failure in EndGetRequestStream
	            // has nothing to close.
	            if( null != putStream )
	            {
	                putStream.Close();
	                putStream = null;
	            }
                ConnectionErrorMessage.Label label = ConnectionErrorMessage.Label.ConnectionFailedErrorException;
                string message = ConnectionErrorMessage.Get( label );
	            done("RequestCallback: exception. " + _e.ToString(), message, ((int)label) + string.Empty );
	        }
	    }
	
	    // *************************************************************************
	    // EVENT.WriteCallback - 書込み通知 -
	    // *************************************************************************
	    private void writeCallback( IAsyncResult _ar )
	    {
	        // The state here is the upload stream, so the response is requested through the
	        // webRequest field instead.
	        Stream putStream = (Stream)_ar.AsyncState;
	        
	        try
	        {
	            if( isDone == true )
	            {
	                return;
	            }
	
	            putStream.EndWrite( _ar );
	            // Closing the request stream completes the body before the response is requested.
	            putStream.Close();
	
	            IAsyncResult iar= webRequest.BeginGetResponse( new AsyncCallback( responseCallback ), webRequest );
	
	            if( iar == null )
	            {
                    ConnectionErrorMessage.Label label = ConnectionErrorMessage.Label.ResponseBegineError;
                    string message = ConnectionErrorMessage.Get( label );
	                done("request: WebRequest.BeginGetResponse() failed.", message, ((int)label) + string.Empty );
	                return;
	            }
	        }
	        catch( WebException _e )
	        {
	            // A WebException gets its own label, distinct from other exceptions, and both
	            // catches close the stream.
	            if( null != putStream )
	            {
	                putStream.Close();
	            }
                ConnectionErrorMessage.Label label = ConnectionErrorMessage.Label.ResponseBegineErrorWebException;
                string message = ConnectionErrorMessage.Get( label );
	            done("WriteCb : http Web error! msg[" + _e.Message + "] type[" + _e.GetType() + "] source [" + _e.Source + "]", message, ((int)label) + string.Empty );
	        }
	        catch( Exception _e )
	        {
                ConnectionErrorMessage.Label label = ConnectionErrorMessage.Label.ResponseBegineErrorException;
                string message = ConnectionErrorMessage.Get( label );
	            done("WriteCb : http error! msg[" + _e.Message + "] type[" + _e.GetType() + "] source [" + _e.Source + "]", message, ((int)label) + string.Empty );
	            if( null != putStream )
	            {
	                putStream.Close();
	            }
	        }
	    }
	
	    // *************************************************************************
	    // EVENT.ResponseCallback - 応答受付通知 -
	    // *************************************************************************
	    private void responseCallback( IAsyncResult _ar )
	    {
	        // Reached from Request for a GET or from writeCallback for a POST. It takes the
	        // response headers and cookies and starts the first read of the body.
	        Stream getStream = null;
	        
	        try
	        {
	            if( isDone == true )
	            {
	                return;
	            }
	
	            HttpWebRequest request = (HttpWebRequest)_ar.AsyncState;
	
	            // Each null check gives the same ResponseFailed label with a different error text,
	            // so Error tells the cases apart.
	            if (request == null)
	            {
                    ConnectionErrorMessage.Label label = ConnectionErrorMessage.Label.ResponseFailed;
                    string message = ConnectionErrorMessage.Get( label );
	                done("ResponseCallback: IAsyncResult.AsyncState empty.", message, ((int)label) + string.Empty );
	                return;
	            }
	
	            // EndGetResponse throws a WebException for HTTP error statuses such as 404 or 500,
	            // so those responses end in the catch below instead of being read.
	            HttpWebResponse response = (HttpWebResponse)request.EndGetResponse( _ar );

	            if (response == null)
	            {
                    ConnectionErrorMessage.Label label = ConnectionErrorMessage.Label.ResponseFailed;
                    string message = ConnectionErrorMessage.Get( label );
	                done("ResponseCallback: HttpWebRequest.EndGetResponse empty.", message, ((int)label) + string.Empty );
	                return;
	            }

				if ( response.Cookies != null )
				{
					// Captured before the body is read, so the cookies are kept even if reading
					// fails later.
					this.responseCookieCollection = response.Cookies;
				}

	            // Stored only for Progress; the body is read to its end whatever this value is.
	            totalLength = response.ContentLength;
	            getStream = response.GetResponseStream();

	            if( getStream == null )
	            {
                    ConnectionErrorMessage.Label label = ConnectionErrorMessage.Label.ResponseFailed;
                    string message = ConnectionErrorMessage.Get( label );
	                done("ResponseCallback: HttpWebResponse.GetResponseStream empty.", message, ((int)label) + string.Empty );
	                return;
	            }
	
	            // readCallback copies each chunk out of the shared buffer before it starts the
	            // next read, so two reads never use the buffer at once.
	            getStream.BeginRead( bytes, 0, bytes.Length, new AsyncCallback( readCallback ), getStream );
	        }
	        catch( Exception _e )
	        {
	            if( null != getStream )
	            {
	                getStream.Close();
	                getStream = null;
	            }
	            // Closing the response held by a WebException releases its connection; that body
	            // is not read, and only the exception text goes into error.
	            WebException webException = _e as WebException;
	            if( webException != null && webException.Response != null )
	            {
	                webException.Response.Close();
	            }
                ConnectionErrorMessage.Label label = ConnectionErrorMessage.Label.ResponseFailedException;
                string message = ConnectionErrorMessage.Get( label );
	            done("ResponseCallback: exception. " + _e.ToString(), message, ((int)label) + string.Empty );
	        }
	    }
	
	    // *************************************************************************
	    // EVENT.ReadCallback - 受取り通知 -
	    // *************************************************************************
	    private void readCallback( IAsyncResult _ar )
	    {
	        // Runs once per finished read: a positive length appends the chunk and starts the next
	        // read, and a length of zero marks the end of the body. Example: a 2500-byte body may
	        // arrive as 1024, 1024 and 452 bytes, then a read of 0 ends it with currentLength at
	        // 2500.
	        Stream getStream = null;
	        
	        try
	        {
	            if( isDone ==true )
	            {
	                return;
	            }
	            
	            // This is the response stream passed as state by responseCallback or by the
	            // previous read.
	            getStream = (Stream)_ar.AsyncState;
	
	            if( getStream == null )
	            {
                    ConnectionErrorMessage.Label label = ConnectionErrorMessage.Label.ResponseOutFailed;
                    string message = ConnectionErrorMessage.Get( label );
	                done("ReadCallback: IAsyncResult.AsyncState empty.", message, ((int)label) + string.Empty );
	                return;
	            }
	
	            // EndRead returns 0 only at the end of the stream, which is the sole way this loop
	            // finishes without an error.
	            int length = getStream.EndRead( _ar );
	
	            if( length > 0 )
	            {
	                // Copies only the bytes actually read, since a read can return fewer than the
	                // buffer holds.
	                memoryStream.Write( bytes, 0, length );
	                currentLength += length;
	
	                getStream.BeginRead( bytes, 0, bytes.Length, new AsyncCallback( readCallback ), getStream );
	            }
	            else
	            {
	                // Bytes and text are set before done, so a caller that sees IsDone reads the
	                // complete body. The text is always decoded as UTF-8, whatever charset the
	                // response declares.
	                responseBytes = memoryStream.ToArray();
	                text = Encoding.UTF8.GetString( responseBytes );
					done();
	
	                getStream.Close();
	                getStream = null;
	
	                // The memory stream is closed and cleared, so this instance cannot collect
	                // another body; a later Request call returns at once because isDone is set.
	                memoryStream.Close();
	                memoryStream = null;
	            }
	        }
	        catch( Exception _e )
	        {
	            if( null != getStream )
	            {
	                getStream.Close();
	                getStream = null;
	            }
                // Any read error, including an exception from EndRead, reports the same
                // ResponseOutFailed label as a missing stream state.
                ConnectionErrorMessage.Label label = ConnectionErrorMessage.Label.ResponseOutFailed;
                string message = ConnectionErrorMessage.Get( label );
	            done("ReadCallback: exception. " + _e.ToString(), message, ((int)label) + string.Empty );
	        }
	    }
	}
}
