/*
 * Drives the account handshake with the server. Start and IsReview send the application version,
 * ConfilmName and Signup send a player name, and Authorize sends the stored login id and password.
 * Signup and Authorize share applyAccount, which writes the returned login id, friend code and
 * password into the AppRequest singleton. Authorize reads those same values back, so an account
 * must be stored before authorizing. IsReview's reply goes through applyIsReview into
 * InReviewCache.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

namespace GameRequest
{
	/// <summary>
	/// ログイン関連API(開始・審査確認・名前確認・登録・認証)。
	/// </summary>
	public static class Login
	{
		/// <summary>
		/// 登録済みかどうか(端末にユーザーIDと認証キーがある)。
		/// </summary>
		public static bool AlreadySignup()
		{
			AppRequest request = SingletonBehaviour< AppRequest >.Instance;
			// Both stored values must be non-empty; one present without the other counts as not
			// signed up.
			return request.UserloginId.Length > 0 && request.Password.Length > 0;
		}

		/// <summary>
		/// 通信開始(セッション取得)。
		/// </summary>
		public static void Start( UnityAction< RequestParameter > _callback )
		{
			Hashtable param = new Hashtable();
			param[ "applicationVersion" ] = SingletonBehaviour< ApplicationInfomation >.Instance.ApplicationVersion;
			AppRequest.Send( "start", param, null, AppRequest.ToDelegate( _callback ), null, false );
		}

		/// <summary>
		/// 審査中かどうか。
		/// </summary>
		public static void IsReview( UnityAction< RequestParameter > _callback )
		{
			Hashtable param = new Hashtable();
			param[ "applicationVersion" ] = SingletonBehaviour< ApplicationInfomation >.Instance.ApplicationVersion;
			AppRequest.Send( "isReview", param, applyIsReview, AppRequest.ToDelegate( _callback ), null, false );
		}

		private static void applyIsReview( RequestParameter _parameter )
		{
			Dictionary< string, object > result = AppRequest.GetResult( _parameter );
			// A missing result or a missing inReview key leaves InReviewCache unchanged rather
			// than resetting it.
			if( result != null && result.ContainsKey( "inReview" ) )
			{
				// The value is turned into text before comparing, so a numeric 1 or the string "1"
				// gives true. 0, a null value (which becomes an empty string) or any other text
				// gives false.
				InReviewCache.InReview = ( result[ "inReview" ] + string.Empty ) == "1";
			}
		}

		/// <summary>
		/// 名前の確認(結果 result.result : 1 で可、result.playerName : 確定名)。
		/// </summary>
		public static void ConfilmName( string _name, UnityAction< RequestParameter > _callback, object _userData = null, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			param[ "playerName" ] = _name;
			AppRequest.Send( "confirmName", param, null, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		/// <summary>
		/// ユーザー登録。応答のユーザーID・フレンドコード・認証キーを端末に保存する。
		/// </summary>
		public static void Signup( string _name, UnityAction< RequestParameter > _callback, object _userData = null, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			param[ "playerName" ] = _name;
			param[ "osType" ] = Platform.GetRequestNo();
			AppRequest.Send( "signup", param, applyAccount, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		/// <summary>
		/// 認証。UserData は _deleteBundle。
		/// </summary>
		public static void Authorize( UnityAction< RequestParameter > _callback, bool _deleteBundle )
		{
			AppRequest request = SingletonBehaviour< AppRequest >.Instance;
			Hashtable param = new Hashtable();
			param[ "userloginId" ] = request.UserloginId;
			param[ "password" ] = request.Password;
			// The boolean _deleteBundle is passed as the request's user data, so the callback
			// reads it from there rather than from the reply.
			AppRequest.Send( "authorize", param, applyAccount, AppRequest.ToDelegate( _callback ), _deleteBundle, false );
		}

		private static void applyAccount( RequestParameter _parameter )
		{
			Dictionary< string, object > result = AppRequest.GetResult( _parameter );
			if( result == null )
			{
				return;
			}
			// Missing or null keys come through getString as empty strings, so SetAccount is
			// called with all three values even when the reply carries only some of them.
			SingletonBehaviour< AppRequest >.Instance.SetAccount( getString( result, "userloginId" ), getString( result, "friendCode" ), getString( result, "password" ) );
		}

		private static string getString( Dictionary< string, object > _json, string _key )
		{
			// Non-null values are converted by string concatenation, so a number such as 12
			// becomes "12".
			if( _json.ContainsKey( _key ) && _json[ _key ] != null )
			{
				return _json[ _key ] + string.Empty;
			}
			return string.Empty;
		}
	}
}
