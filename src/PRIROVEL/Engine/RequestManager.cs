/*
 * Runs API calls through two queues on a Unity singleton. PushRequest queues a RequestParameter,
 * and each frame Update starts at most one queued response and one queued request while each
 * running count is under its limit. requestCoroutine does the HTTP call and ends a failed or empty
 * request itself, handing any other to the response queue. responseCoroutine then parses the JSON
 * body and passes it to the overridable ResponseHandling. Both coroutines finish by calling Done
 * on the parameter and lowering their counter, and the stored login cookie is shared state that
 * responseCoroutine sets and every later request sends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;

namespace PRIROVEL.Engine
{
    /// <summary>
    /// Subclasses pass their own type as T and supply response rules by overriding
    /// ResponseHandling; the queues, counters and cookie live in this base.
    /// </summary>
    public class RequestManager< T > : SingletonBehaviour< T > where T : SingletonBehaviour< T >
    {
        //通信最大並列数。
        public int MaxParallelRequestCount = 1;
        //応答処理最大並列数。
        public int MaxParallelResponseCount = 1;
        //並列数実行カウンタ。
        private int nowParallelRequestCount;
        private int nowParallelResponseCount;
        //リトライ対象エラーメッセージ。
        private List< string > retryLabelList;
        //認証クッキー。
        protected CookieCollection cookieCollection;
        // 通信キュー。
        private Queue< RequestParameter > requestQueue;
        // 応答キュー。
        private Queue< RequestParameter > responseQueue;
        
        [SerializeField]
        private bool dispDebugLog;
        [SerializeField]
        private bool forceMovingError;
		public bool ForceMovingError
        {
            get { return this.forceMovingError; }
        }
        /// <summary>
        /// Remembers whether Show was already called, so Update calls Show and Hide once per change
        /// between busy and idle instead of every frame.
        /// </summary>
        private bool isIndicator;

        // *************************************************************************
        // USERMETHOD.Logged - ログインしているかどうか - 
        // *************************************************************************
        public bool IsLogged()
        {
            bool isLogged = false;

            // Only presence is checked, not what the cookie collection holds.
            if( this.cookieCollection != null )
            {//Cookieがあればログイン済み。
                isLogged = true;
            }

            return isLogged;
        }
        
        protected override void initialize()
        {
            // The queues are created here, so PushRequest must not be called before initialize has
            // run; resetting the cookie also makes IsLogged false again.
            base.initialize();
            
            this.requestQueue = new Queue< RequestParameter >();
            this.responseQueue = new Queue< RequestParameter >();

            this.nowParallelRequestCount = 0;
            this.nowParallelResponseCount = 0;

            this.cookieCollection = null;
            
            this.retryLabelList = new List< string >();
            // Adding string.Empty turns the number into text, so the list ends up holding "600"
            // through "614", fifteen entries.
            this.retryLabelList.Add( 600 + string.Empty );
            this.retryLabelList.Add( 601 + string.Empty );
            this.retryLabelList.Add( 602 + string.Empty );
            this.retryLabelList.Add( 603 + string.Empty );
            this.retryLabelList.Add( 604 + string.Empty );
            this.retryLabelList.Add( 605 + string.Empty );
            this.retryLabelList.Add( 606 + string.Empty );
            this.retryLabelList.Add( 607 + string.Empty );
            this.retryLabelList.Add( 608 + string.Empty );
            this.retryLabelList.Add( 609 + string.Empty );
            this.retryLabelList.Add( 610 + string.Empty );
            this.retryLabelList.Add( 611 + string.Empty );
            this.retryLabelList.Add( 612 + string.Empty );
            this.retryLabelList.Add( 613 + string.Empty );
            this.retryLabelList.Add( 614 + string.Empty );
        }

        /// <summary>
        /// Only queues the request; it starts on a later Update once a request slot is free. A null
        /// parameter is dropped without notice.
        /// </summary>
        public void PushRequest( RequestParameter _parameter )
        {
            if( _parameter == null )
            {
                return;
            }
            
            requestQueue.Enqueue( _parameter );
        }

        /// <summary>
        /// Returns null on an empty queue instead of letting Dequeue throw.
        /// </summary>
        private RequestParameter popRequest()
        {
            RequestParameter parameter = null;

            if( requestQueue.Count <= 0 )
            {//残ってない場合は空で返す。
                return parameter;
            }
            
            parameter = requestQueue.Dequeue();
        
            return parameter;
        }
        
        /// <summary>
        /// Called by requestCoroutine for each request that neither failed nor returned an empty
        /// body.
        /// </summary>
        private void pushResponse( RequestParameter _parameter )
        {
            if( _parameter == null )
            {
                return;
            }
            
            responseQueue.Enqueue( _parameter );
        }

        private RequestParameter popResponse()
        {
            RequestParameter parameter = null;

            if( responseQueue.Count <= 0 )
            {
	            return parameter;
            }
            
            parameter = responseQueue.Dequeue();
        
            return parameter;
        }

        // *************************************************************************
        // USERMETHOD.requestCoroutine - APIサーバへリクエストするコルーチン -
        // *************************************************************************
        // IN : _parameter リクエスト情報。
        // RETURN : IEnumerator
        private IEnumerator requestCoroutine( RequestParameter _parameter )
        {
            // Settings are read from the environment when this request starts, so later changes
            // affect only later requests.
            GameEnvironment env = SingletonBehaviour< ApplicationInfomation >.Instance.Environment;

            bool isDone = false;
            bool isFailed = false;
            string error = string.Empty;
            string userError = string.Empty;
            string statusCode = string.Empty;

            _parameter.Begin( dispDebugLog );
            
            string url = _parameter.Url;
            Hashtable hash = _parameter.Parameter;

            string requestAssetVersion = string.Empty;
            string requestRawfileVersion = string.Empty;
            string requestMasterVersion = string.Empty;

            // Each version string stays empty unless its environment flag is set, and it is then
            // passed on as empty.
            if( env.UseAssetBundle == true )
            {// マニフェストファイルの取得を行なう場合。
                requestAssetVersion = PlayerSave.GetManifestFileVersion();
            }

            if( env.UseAssetBundle == true )
            {// raw manifestファイルの取得を行なう場合。
                requestRawfileVersion = PlayerSave.GetRawManifestFileVersion();
            }

            if( env.DownloadMaster == true )
            {// マスターデータの取得を行なう場合。
                requestMasterVersion = PlayerSave.GetMasterVersion();
            }

            RequestCoroutine requestCoroutine = new RequestCoroutine( url, hash );
            requestCoroutine.ProxyHost = env.ProxyHost;
            requestCoroutine.ProxyPort = env.ProxyPort;
            requestCoroutine.Timeout = env.NetworkTimeout;
            requestCoroutine.Retry = env.NetworkRetry;
            requestCoroutine.RetryWait = env.NetworkRetry;
            // A null Parameter table selects GET; any table, even an empty one, selects POST.
            requestCoroutine.MethodType = hash == null ? MethodTypes.GET : MethodTypes.POST;
            requestCoroutine.ResponceType = ResponseTypes.TEXT;
            
            // Only NORMAL requests turn on UseRandomKey.
            requestCoroutine.UseRandomKey = ( _parameter.requestType == RequestType.NORMAL ? true : false );
            requestCoroutine.RequestApplicationVersion = SingletonBehaviour< ApplicationInfomation >.Instance.ApplicationVersion;
            requestCoroutine.RequestApplicationKey = env.ApplicationKey;
            requestCoroutine.RequestOsType = Platform.GetRequestNo();
            // Still null before the first cookie arrives, so the earliest requests go out without
            // one.
            requestCoroutine.RequestCookieCollection = this.cookieCollection;
            requestCoroutine.RequestAssetVersion = requestAssetVersion;
            requestCoroutine.RequestRawfileVersion = requestRawfileVersion;
            requestCoroutine.RequestMasterVersion = requestMasterVersion;
            requestCoroutine.DispDebugLog = this.dispDebugLog;

            // Suspends this coroutine until the nested request coroutine has finished.
            yield return StartCoroutine( requestCoroutine.Request() );

			// Both failure branches end the request here and skip the response queue. The
			// empty-body branch replaces the request's user message with the ResponseEmpty
			// message.
			if( requestCoroutine.IsFailed == true )
            {//通信失敗。
                isDone = true;
                isFailed = true;
                error = "request failed. \n client error " + requestCoroutine.Error;
                userError = requestCoroutine.UserError;  
                statusCode = requestCoroutine.StatusCode;
            }
            else if( requestCoroutine.ResponseText.Length <= 0 )
            {//応答値が無い場合 。
                isDone = true;
                isFailed = true;
                error = "response empty. \n client error " + requestCoroutine.Error;
                userError = ConnectionErrorMessage.Get( ConnectionErrorMessage.Label.ResponseEmpty );
                statusCode = requestCoroutine.StatusCode;
            }
			
			// Results are copied onto the parameter before Done or the handoff, so both the
			// callback and responseCoroutine read them from there.
			_parameter.IsTimeout = requestCoroutine.IsTimeout;
			_parameter.ResponseText = requestCoroutine.ResponseText;
            _parameter.ResponseByte = requestCoroutine.ResponseByte;
			_parameter.CookieCollection = requestCoroutine.ResponseCookieCollection; 
			
            // Checked on success and on failure, and before Done, so the callback already sees the
            // flag. For example, a status of "603" sets it, while "615" leaves it as it was.
            if( retryLabelList.Contains( requestCoroutine.StatusCode ) == true )
            {//リトライ対象エラーメッセージ。
                _parameter.EnableRetry = true;
            }

            // Cleared so that responseCoroutine starts with no parsed response.
            _parameter.Response = null;
			
            if( isDone == true )    
            {
                _parameter.Done( dispDebugLog
								, isFailed
								, statusCode
								, error
								, userError );
            }
            else
            {
                this.pushResponse( _parameter );
            }
            
            // The guard keeps the counter from going negative. pushResponse has already run, and
            // Update pops the response queue before it checks the indicator, so the indicator
            // stays on across the handoff.
            if( 0 < nowParallelRequestCount )
            {//カウンタ調整。
                nowParallelRequestCount--;
            }
            
            requestCoroutine = null;
            _parameter = null;
        }
        
        // *************************************************************************
        // USERMETHOD.responseCoroutine - 応答値取得コルーチン -
        // *************************************************************************
        // IN : _parameter 応答情報。
        // RETURN : IEnumerator
        private IEnumerator responseCoroutine( RequestParameter _parameter )
        {
            // Defers parsing to the frame after Update starts this coroutine.
            yield return null;

            bool isFailed = false;
            string statusCode = string.Empty;
            string error = string.Empty;
            string userError = string.Empty;
            
            string text = _parameter.ResponseText;
            
            if( text.Length > 0 )
            {//応答値がある場合。

                if( dispDebugLog == true )
                {//デバッグ表示。
                    DebugViewer.LogForAPI( "requestManager response row:", text );
                }
				
				// Only a Dictionary result becomes Response. Anything else, such as the list
				// returned for a JSON array, leaves Response null.
				object obj = MiniJSON.Json.Deserialize( text );
              
                if( obj is Dictionary< string, object > )
                {
					_parameter.Response = new Hashtable( ( Dictionary< string, object > )obj );
				}
            }

            // Only NORMAL requests replace the stored login cookie, and a response without cookies
            // keeps the one already held.
            if( _parameter.CookieCollection != null && _parameter.requestType == RequestType.NORMAL	)
            {//取得したCookieがあればオートログイン用Cookieを更新する。
                this.cookieCollection = _parameter.CookieCollection;
			}
            
            // Without a parsed JSON object, ResponseHandling is skipped, isFailed stays false, and
            // Done reports success with an empty status and empty errors.
            if( _parameter.Response != null )
            {//応答値がある場合。
                // ResponseHandling returns true for success, so its result is negated. It may also
                // set the retry flag and the status and error strings passed by reference, which
                // then go to Done.
                isFailed = ! this.ResponseHandling( _parameter.requestType, _parameter.Response, _parameter.ResponseText, ref _parameter.EnableRetry, ref statusCode, ref error, ref userError );
            }
         
            _parameter.Done( dispDebugLog
							, isFailed
							, statusCode
				            , error
							, userError );
            
            if( 0 < nowParallelResponseCount )
            {//カウンタ調整。
                nowParallelResponseCount--;
            }
            
            _parameter = null;
        }
       
        /// <summary>
        /// The default accepts every response and leaves all reference arguments unchanged; an
        /// override returns false to mark a failure.
        /// </summary>
        protected virtual bool ResponseHandling( RequestType _requestType, Hashtable _response, string _rowString, ref bool _enableRetry, ref string _statusCode, ref string _error, ref string _userError )
        {
	        return true;
        }

        /// <summary>
        /// Responses are started before requests within the frame. Example: with both limits at 1
        /// and three requests queued, the first starts now and the second waits until the first has
        /// finished its requestCoroutine.
        /// </summary>
        private void Update()
        {
            if( responseQueue.Count > 0
                && nowParallelResponseCount < this.MaxParallelResponseCount )
            {//応答取得処理がキューにあり、かつ最大並列可能数より下回っている場合実行する。
                RequestParameter parameter = popResponse();
                if( parameter != null )
                {//処理対象あり。
                    this.nowParallelResponseCount++;
                    // Started by name with one argument; the string must match the coroutine
                    // method's name exactly.
                    StartCoroutine( "responseCoroutine", parameter );
                }
            }
            
            if( requestQueue.Count > 0
                && nowParallelRequestCount < this.MaxParallelRequestCount )
            {//通信処理がキューにあり、かつ最大並列可能数より下回っている場合実行する。
                RequestParameter parameter = popRequest();
                if( parameter != null )
                {//処理対象あり。
                    this.nowParallelRequestCount++;
                    StartCoroutine( "requestCoroutine", parameter );
                }
            }

            //インジケーター 表示/非表示。
            if( this.isIndicator == false
               && 0 < ( nowParallelRequestCount + nowParallelResponseCount ) )
            {//インジケーター 非表示 AND 通信, 処理中のものが存在する。
                this.isIndicator = true;
                LoadIndicator.Instance.Show( false, true );
            }
            else if( this.isIndicator == true
            		&& ( nowParallelRequestCount + nowParallelResponseCount ) <= 0 )
            {//通信終了
	            this.isIndicator = false;
    	        LoadIndicator.Instance.Hide( true );
            }
        }
    }
}
