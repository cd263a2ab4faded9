/*
 * Fetches the mission list and claims mission rewards. Both replies go through User.ApplyResult,
 * so a missions key replaces the mission cache and a card key is appended to the card cache.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

namespace GameRequest
{
	/// <summary>
	/// ミッションAPI。応答の result.missions でミッションキャッシュを置き換える。
	/// </summary>
	public static class Mission
	{
		public static void GetMissionList( UnityAction< RequestParameter > _callback, bool _isRetry )
		{
			AppRequest.Send( "getMissionList", new Hashtable(), User.ApplyResult, AppRequest.ToDelegate( _callback ), null, _isRetry );
		}

		/// <summary>
		/// 報酬の受け取り(通常はミッションNo、デイリーは {missionNo, dailyLimit}、イベントはミッションNo)。
		/// 受け取ったカード(result.card)はカードキャッシュへ追加する。
		/// </summary>
		public static void SetMissionReward( List< int > _normal, List< Hashtable > _daily, List< int > _event, UnityAction< RequestParameter > _callback, bool _isRetry )
		{
			Hashtable param = new Hashtable();
			// The three groups are sent as separate lists in one request, and the daily entries
			// are tables rather than plain numbers.
			param[ "normal" ] = _normal;
			param[ "daily" ] = _daily;
			param[ "event" ] = _event;
			AppRequest.Send( "setMissionReward", param, User.ApplyResult, AppRequest.ToDelegate( _callback ), null, _isRetry );
		}
	}
}
