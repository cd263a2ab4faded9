/*
 * Sends game API commands through RequestManager's queue and judges each reply by its statusCode.
 * It also keeps the login ID, friend code and password, which initialize loads from PlayerPrefs
 * and SetAccount saves. Send writes the command name into the parameters and wraps the caller's
 * delegates so that a cache-update step runs before the callback.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

namespace GameRequest
{
	/// <summary>
	/// このゲームのAPIリクエスト管理。
	/// 送信はRequestManagerのキューに積み、応答の statusCode / errorMessage / result を判定する。
	/// 応答は { "statusCode":200, "errorMessage":"", "serverTime":"...", "result":{...} } の形。
	/// </summary>
	public class AppRequest : RequestManager< AppRequest >
	{
		// 正常。
		public const int STATUS_OK = 200;
		// セッション切れ(再認証)。
		public const int STATUS_SESSION_ERROR = 401;
		// アカウント停止。
		public const int STATUS_ACCOUNT_BAN = 403;
		// データ更新(マスター/アセット)。
		public const int STATUS_DATA_UPDATE = 409;
		// アプリのバージョンアップ。
		public const int STATUS_VERSION_UP = 426;
		// メンテナンス中。
		public const int STATUS_MAINTENANCE = 503;

		// 保存キー。
		private const string SaveKeyUserloginId = "UserloginId";
		private const string SaveKeyFriendCode = "FriendCode";
		private const string SaveKeyPassword = "Password";

		private string userloginId = string.Empty;
		private string friendCode = string.Empty;
		private string password = string.Empty;

		public string UserloginId
		{
			get { return this.userloginId; }
		}

		public string FriendCode
		{
			get { return this.friendCode; }
		}

		public string Password
		{
			get { return this.password; }
		}

		protected override void initialize()
		{
			base.initialize();

			this.userloginId = PlayerPrefs.GetString( SaveKeyUserloginId, string.Empty );
			this.friendCode = PlayerPrefs.GetString( SaveKeyFriendCode, string.Empty );
			this.password = PlayerPrefs.GetString( SaveKeyPassword, string.Empty );
		}

		/// <summary>
		/// 登録情報を保存する(Signup / Authorize の応答)。
		/// </summary>
		public void SetAccount( string _userloginId, string _friendCode, string _password )
		{
			// A null or empty argument leaves that field and its saved value unchanged, so a
			// partial reply does not erase stored values. Save runs either way.
			if( _userloginId != null && _userloginId.Length > 0 )
			{
				this.userloginId = _userloginId;
				PlayerPrefs.SetString( SaveKeyUserloginId, _userloginId );
			}
			if( _friendCode != null && _friendCode.Length > 0 )
			{
				this.friendCode = _friendCode;
				PlayerPrefs.SetString( SaveKeyFriendCode, _friendCode );
			}
			if( _password != null && _password.Length > 0 )
			{
				this.password = _password;
				PlayerPrefs.SetString( SaveKeyPassword, _password );
			}
			PlayerPrefs.Save();
		}

		/// <summary>
		/// コマンドを送信する。_apply は成功時に呼び出し元のコールバックより先に呼ばれる(キャッシュ更新)。
		/// </summary>
		public static void Send( string _commandName, Hashtable _param, RequestDelegate _apply, RequestDelegate _callback, object _userData, bool _isRetry )
		{
			// A table passed in is changed in place: it gains command_name and possibly is_retry.
			Hashtable param = _param != null ? _param : new Hashtable();
			param[ "command_name" ] = _commandName;
			if( _isRetry == true )
			{
				param[ "is_retry" ] = 1;
			}

			RequestParameter parameter = new RequestParameter();
			parameter.requestType = RequestType.NORMAL;
			parameter.Url = SingletonBehaviour< ApplicationInfomation >.Instance.Environment.RequestUrl;
			parameter.Parameter = param;
			parameter.UserData = _userData;
			parameter.UserDelegate = ( RequestParameter _parameter ) =>
			{
				// A failed request skips the apply step but still reaches the callback, so callers
				// see errors.
				if( _parameter.IsFailed == false && _apply != null )
				{
					_apply( _parameter );
				}
				// 破棄済みオブジェクトのコールバックは呼ばない。
				if( _callback != null && ( _callback.Target == null || _callback.Target.Equals( null ) == false ) )
				{
					_callback( _parameter );
				}
			};

			SingletonBehaviour< AppRequest >.Instance.PushRequest( parameter );
		}

		/// <summary>
		/// Identity overload, so callers holding either delegate type can pass it through
		/// ToDelegate.
		/// </summary>
		public static RequestDelegate ToDelegate( RequestDelegate _callback )
		{
			return _callback;
		}

		/// <summary>
		/// UnityActionをRequestDelegateにする(呼び出し先のオブジェクトはそのまま)。
		/// </summary>
		public static RequestDelegate ToDelegate( UnityAction< RequestParameter > _callback )
		{
			if( _callback == null )
			{
				return null;
			}
			if( _callback.Target != null )
			{
				// Rebinding the same target and method keeps the target visible to Send's
				// destroyed-object check.
				return ( RequestDelegate )Delegate.CreateDelegate( typeof( RequestDelegate ), _callback.Target, _callback.Method );
			}
			// For a static method the new delegate points at the UnityAction's Invoke. Its Target
			// is then the UnityAction itself, so Send's destroyed-object check never drops it.
			return new RequestDelegate( _callback );
		}

		/// <summary>
		/// 応答の result を返す(無ければ null)。
		/// </summary>
		public static Dictionary< string, object > GetResult( RequestParameter _parameter )
		{
			if( _parameter == null || _parameter.Response == null )
			{
				return null;
			}
			// A missing key gives null from the Hashtable, and the as cast gives null for any
			// other type.
			return _parameter.Response[ "result" ] as Dictionary< string, object >;
		}

		/// <summary>
		/// サーバ応答の判定。statusCode が 200 以外は失敗とし、errorMessage を利用者向けエラーにする。
		/// </summary>
		protected override bool ResponseHandling( RequestType _requestType, Hashtable _response, string _rowString, ref bool _enableRetry, ref string _statusCode, ref string _error, ref string _userError )
		{
			if( _requestType != RequestType.NORMAL )
			{// ファイル取得はそのまま。
				return true;
			}

			if( _response.ContainsKey( "serverTime" ) && _response[ "serverTime" ] != null )
			{
				ServerTime.Set( _response[ "serverTime" ] + string.Empty );
			}

			int statusCode = 0;
			if( _response.ContainsKey( "statusCode" ) )
			{
				// A missing or unparsable statusCode stays 0, which is not STATUS_OK, so the
				// request fails.
				int.TryParse( _response[ "statusCode" ] + string.Empty, out statusCode );
			}
			_statusCode = statusCode + string.Empty;

			if( statusCode == STATUS_OK )
			{
				return true;
			}

			string message = string.Empty;
			if( _response.ContainsKey( "errorMessage" ) && _response[ "errorMessage" ] != null )
			{
				message = _response[ "errorMessage" ] + string.Empty;
			}

			// 600番台はリトライ可能。
			if( 600 <= statusCode && statusCode <= 614 )
			{
				_enableRetry = true;
			}

			// Example: 503 with message "x" gives _error "server error 503 x" for logs and
			// _userError "x" for the player.
			_error = "server error " + statusCode + " " + message;
			_userError = message;
			return false;
		}
	}
}
