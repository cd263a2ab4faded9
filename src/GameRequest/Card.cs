/*
 * Builds the parameter table for each card command and sends it through AppRequest.Send.
 * getCardList, evolutionCard and setTeam pass User.ApplyResult, and setTemporary passes
 * applyTemporary; these apply steps run on success, before the callback. merge, sell, lock, album
 * and getTemporary pass no apply step, so their replies reach only the caller.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

namespace GameRequest
{
	/// <summary>
	/// カードAPI(合成・進化・売却・ロック・チーム・図鑑・ルーム)。
	/// </summary>
	public static class Card
	{
		/// <summary>
		/// カード一覧の取得(result.cards でカードキャッシュを置き換える)。
		/// </summary>
		public static void GetCardList( UnityAction< RequestParameter > _callback, object _userData = null, bool _isRetry = false )
		{
			// Sent with an empty table; Send adds only command_name.
			AppRequest.Send( "getCardList", new Hashtable(), User.ApplyResult, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		/// <summary>
		/// 合成。
		/// </summary>
		public static void MergeCard( long _targetSerial, List< long > _materialList, List< int > _campaignList, UnityAction< RequestParameter > _callback, object _userData = null, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			param[ "cardSerial" ] = _targetSerial;
			param[ "materialSerials" ] = _materialList;
			param[ "campaignNos" ] = _campaignList;
			// There is no apply step, so this call updates no cache itself and only the caller's
			// callback sees the result.
			AppRequest.Send( "mergeCard", param, null, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		/// <summary>
		/// 進化。
		/// </summary>
		public static void EvolutionCard( long _serial, int _emissionItemNo, List< int > _campaignList, RequestDelegate _callback, object _userData, bool _isRetry )
		{
			// Unlike most commands this takes a RequestDelegate and has no defaults, so every
			// argument must be given.
			Hashtable param = new Hashtable();
			param[ "cardSerial" ] = _serial;
			param[ "emissionItemNo" ] = _emissionItemNo;
			param[ "campaignNos" ] = _campaignList;
			AppRequest.Send( "evolutionCard", param, User.ApplyResult, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		/// <summary>
		/// 売却。
		/// </summary>
		public static void SellCard( List< long > _serials, UnityAction< RequestParameter > _callback, object _userData = null, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			// The serial list is sent as it is; an empty or null list is not checked here.
			param[ "cardSerials" ] = _serials;
			AppRequest.Send( "sellCard", param, null, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		/// <summary>
		/// ロック(1)/解除(0)。
		/// </summary>
		public static void LockCard( long _serial, int _isLock, UnityAction< RequestParameter > _callback, object _userData = null, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			param[ "cardSerial" ] = _serial;
			param[ "isLock" ] = _isLock;
			AppRequest.Send( "lockCard", param, null, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		/// <summary>
		/// チームの設定(_teams : { selectTeamNo, teams:[{teamNo, name, leaderSerial, cards:[{cardSerial, slotNo}]}] })。
		/// </summary>
		public static void SetTeam( Hashtable _teams, UnityAction< RequestParameter > _callback, object _userData = null, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			// The whole team structure is nested under the single key "team".
			param[ "team" ] = _teams;
			AppRequest.Send( "setTeam", param, User.ApplyResult, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		/// <summary>
		/// 図鑑の取得。
		/// </summary>
		public static void GetAlbum( RequestDelegate _callback, object _userData, bool _isRetry )
		{
			// Callers pass a RequestDelegate here, and the identity ToDelegate overload returns it
			// unchanged.
			AppRequest.Send( "getAlbum", new Hashtable(), null, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		/// <summary>
		/// ルームの一時保存の取得。
		/// </summary>
		public static void GetTemporary( int _pageNo, List< int > _flagList, int _sort, int _subSort, UnityAction< RequestParameter > _callback, object _userData = null, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			param[ "pageNo" ] = _pageNo;
			param[ "flags" ] = _flagList;
			param[ "sort" ] = _sort;
			param[ "subSort" ] = _subSort;
			// Sends the same paging, flag and sort fields as SetTemporary, but without serials.
			AppRequest.Send( "getTemporary", param, null, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		/// <summary>
		/// ルームの一時保存。
		/// </summary>
		public static void SetTemporary( int _pageNo, List< int > _flagList, int _sort, int _subSort, List< long > _serials, UnityAction< RequestParameter > _callback, object _userData = null, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			param[ "pageNo" ] = _pageNo;
			param[ "flags" ] = _flagList;
			param[ "sort" ] = _sort;
			param[ "subSort" ] = _subSort;
			param[ "cardSerials" ] = _serials;
			// applyTemporary runs only on success, before the callback.
			AppRequest.Send( "setTemporary", param, applyTemporary, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		/// <summary>
		/// ルームから受け取ったキャラ(result.card)を所持のカード一覧へ足す。ルームの間は一覧がルームのものなので、所持の一覧に切り替えて足す。
		/// </summary>
		private static void applyTemporary( RequestParameter _parameter )
		{
			// Null when the reply has no result, and then nothing is added.
			Dictionary< string, object > result = AppRequest.GetResult( _parameter );
			if( result != null && result.ContainsKey( "card" ) )
			{
				// Calling roomUse after Add leaves the room list selected again once the card has
				// been added to the owned list.
				CardCache.mainUse();
				CardCache.Add( ( IList )result[ "card" ] );
				CardCache.roomUse();
			}
		}
	}
}
