/*
 * Carries one API call through the request manager. The caller fills in the request type, URL,
 * optional POST table, callback and user data; Begin stamps the start time, and Done records the
 * outcome, runs the callback and logs. After Done, IsDone is true and the result fields hold the
 * status, errors, raw text and bytes, and any parsed response.
 */
using UnityEngine;
using System.Collections;
using System.Net;

namespace PRIROVEL.Engine
{   
    public class RequestParameter
    {   
        public RequestType requestType;
        public string Url = string.Empty;
        public Hashtable Parameter;
        public RequestDelegate UserDelegate;
        /// <summary>
        /// Carried unchanged for the callback's use; nothing here reads it.
        /// </summary>
        public object UserData;

        public bool IsDone;		
        public bool IsFailed;	
        public bool IsTimeout;	
        public bool EnableRetry;
        public string StatusCode = string.Empty;
        public string ResponseText = string.Empty;
        public byte[] ResponseByte;
        public Hashtable Response;
        public CookieCollection CookieCollection;	
        public string Error = string.Empty;
        public string UserError = string.Empty;
        
        public float StartTime;
        public float EndTime;
       
        public void Begin( bool _displog )
        {
            // realtimeSinceStartup is not scaled by Time.timeScale, so the logged duration is
            // wall-clock time.
            StartTime = Time.realtimeSinceStartup;
            
            if( _displog == true )
            {//開始ログ。
	            DebugViewer.LogForAPI( "Request Begin!",
	                                    "url:" + Url );
            }
        }
        
        /// <summary>
        /// Result fields are set before the callback so it reads the final outcome. EndTime is
        /// taken after the callback, so the logged Total includes the time the callback took.
        /// </summary>
        public void Done( bool _displog,bool _isFailed,string _statusCode, string _error, string _userError)
        {   
            //通信結果。
            IsFailed = _isFailed;
            Error = _error;
            UserError = _userError;
            StatusCode = _statusCode;
            IsDone = true;
            // Target is null for a static method, so Target.Equals is only called on a non-null
            // target; the Equals(null) test also skips a callback whose target is a destroyed Unity object.
            if (UserDelegate != null && (UserDelegate.Target == null || !UserDelegate.Target.Equals(null)))
            {
	            UserDelegate( this );
			}

            EndTime = Time.realtimeSinceStartup;
			
            // Failures are logged even when debug logging is off.
            if( IsFailed || _displog == true )
            {//通信結果ログ。
                // Example: a Parameter whose command_name is "A" gives the title "A" plus a
                // newline; without that key the title is "Request done.".
                string apiName = this.Parameter != null 
                    && this.Parameter.ContainsKey("command_name")
                    ? this.Parameter["command_name"] + "\n" : "Request done.";
                string apiResult = "Url:" + this.Url
                                    + "\nApi:" + (this.Parameter != null
									&& this.Parameter.ContainsKey ("command_name")
									? this.Parameter ["command_name"] + "\n" : "\n")
                                    + "IsFailed:" + IsFailed
                                    + "\n+ [StatusCode]:" + StatusCode
                                    + "\n  + [Error]:" + Error
                                    + "\n  + [UserError]:" + UserError
                                    + "\n+ Total:" + ( EndTime - StartTime ) + "sec"
                                    + "\n+ Post:" + ( this.Parameter != null
	                                    ? MiniJSON.Json.Serialize( this.Parameter ) : "null" );

                if( IsFailed == true )
                {//Error。
                    DebugViewer.LogWarningForAPI( apiName, apiResult );
                }
                else
                {
	                DebugViewer.LogForAPI( apiName, apiResult );
                }
            }
        }
    }
}
