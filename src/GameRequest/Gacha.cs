/*
 * Wraps two gacha server commands: drawing, and listing a gacha's cards. A draw's reply goes
 * through User.ApplyResult into the caches. The card list passes no result handler, so its reply
 * is left to the caller's callback alone.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

namespace GameRequest
{
	/// <summary>
	/// ガチャAPI。
	/// </summary>
	public static class Gacha
	{
		/// <summary>
		/// ガチャを引く(_gachaDetailNo : 引き方の番号、_gachaDoNo : ガチャ番号)。
		/// </summary>
		public static void DoGacha( int _gachaDetailNo, int _gachaDoNo, UnityAction< RequestParameter > _callback, object _userData = null, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			param[ "gachaDetailNo" ] = _gachaDetailNo;
			param[ "gachaDoNo" ] = _gachaDoNo;
			// Both numbers are sent as integers, and the caller's user data and retry flag are
			// passed through unchanged.
			AppRequest.Send( "doGacha", param, User.ApplyResult, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		/// <summary>
		/// ガチャの排出カード一覧。
		/// </summary>
		public static void GetGachaCardList( int _gachaDoNo, UnityAction< RequestParameter > _callback, object _userData = null, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			param[ "gachaDoNo" ] = _gachaDoNo;
			AppRequest.Send( "getGachaCardList", param, null, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}
	}
}
