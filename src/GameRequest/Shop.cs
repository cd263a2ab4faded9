/*
 * Spends gems on the server. Buy picks a recovery or slot expansion by shop number, and BuyZeni
 * converts a gem amount to zeni. Both pass User.ApplyResult, so a player key in the reply replaces
 * the cached player table.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

namespace GameRequest
{
	/// <summary>
	/// ショップAPI(ジェムでの購入)。応答の result.player をキャッシュへ。
	/// </summary>
	public static class Shop
	{
		/// <summary>
		/// 購入(_shopNo : 1 スタミナ回復, 2 バトルポイント回復, 3 キャラ枠拡張, 4 チーム枠拡張)。
		/// </summary>
		public static void Buy( int _shopNo, RequestDelegate _callback, object _userData, bool _isRetry )
		{
			Hashtable param = new Hashtable();
			param[ "shopNo" ] = _shopNo;
			AppRequest.Send( "buy", param, User.ApplyResult, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		/// <summary>
		/// ジェムでゼニーを買う。
		/// </summary>
		public static void BuyZeni( int _gem, RequestDelegate _callback, object _userData, bool _isRetry )
		{
			Hashtable param = new Hashtable();
			param[ "gem" ] = _gem;
			AppRequest.Send( "buyZeni", param, User.ApplyResult, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}
	}
}
