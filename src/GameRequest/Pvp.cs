/*
 * Covers player-versus-player requests: reading pvp data, listing rivals, starting a match and
 * paging through monthly or event rankings. Only GetPvpData and StartPvp pass User.ApplyResult, so
 * their replies can update the caches. The rival list and both ranking calls leave the reply
 * entirely to the callback. GetPvpData is never sent as a retry.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

namespace GameRequest
{
	/// <summary>
	/// 対人戦API。
	/// </summary>
	public static class Pvp
	{
		public static void GetPvpData( UnityAction< RequestParameter > _callback )
		{
			AppRequest.Send( "getPvpData", new Hashtable(), User.ApplyResult, AppRequest.ToDelegate( _callback ), null, false );
		}

		public static void GetPvpRivalList( int _eventNo, UnityAction< RequestParameter > _callback, object _userData = null, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			param[ "eventNo" ] = _eventNo;
			// No result handler is passed, so the rival list exists only in what the callback does
			// with the reply.
			AppRequest.Send( "getPvpRivalList", param, null, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		public static void StartPvp( int _eventNo, int _teamNo, string _friendCode, List< int > _campaignList, UnityAction< RequestParameter > _callback, object _userData = null, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			param[ "eventNo" ] = _eventNo;
			param[ "teamNo" ] = _teamNo;
			param[ "friendCode" ] = _friendCode;
			// The campaign numbers go as a list under campaignNos, alongside the team number and
			// the given friend code.
			param[ "campaignNos" ] = _campaignList;
			AppRequest.Send( "startPvp", param, User.ApplyResult, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		/// <summary>
		/// 月間ランキング(_rankType : 1から)。
		/// </summary>
		public static void GetPvpRankingMonth( int _pageNo, int _rankType, int _year, int _month, bool _isFriend, UnityAction< RequestParameter > _callback, object _userData = null, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			param[ "pageNo" ] = _pageNo;
			param[ "rankType" ] = _rankType;
			param[ "year" ] = _year;
			param[ "month" ] = _month;
			// The flag is sent as an integer, true as 1 and false as 0. A page-2, friends-only
			// request therefore sends pageNo 2 and isFriend 1.
			param[ "isFriend" ] = _isFriend ? 1 : 0;
			AppRequest.Send( "getPvpRankingMonth", param, null, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		/// <summary>
		/// イベントランキング。
		/// </summary>
		public static void GetPvpRankingEvent( int _pageNo, int _rankType, int _eventNo, bool _isFriend, UnityAction< RequestParameter > _callback, object _userData = null, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			param[ "pageNo" ] = _pageNo;
			param[ "rankType" ] = _rankType;
			param[ "eventNo" ] = _eventNo;
			param[ "isFriend" ] = _isFriend ? 1 : 0;
			AppRequest.Send( "getPvpRankingEvent", param, null, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}
	}
}
