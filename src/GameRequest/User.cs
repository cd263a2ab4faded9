/*
 * Maps server result tables onto the client caches. GetUserData and ApplyResult both check for a
 * result and pass it to SetUserData. The other GameRequest classes use ApplyResult as their result
 * handler, so every key it recognises is handled the same whichever command returned it. The
 * remaining methods send profile and setting changes. Of these, only SetStep routes its reply
 * through ApplyResult; the name, comment, password and push calls leave the reply to the callback.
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
	/// ユーザー情報API。GetUserData の応答でプレイヤー・カード・チーム・アイテム・クエスト等のキャッシュを埋める。
	/// </summary>
	public static class User
	{
		/// <summary>
		/// ユーザーデータ取得。_deleteData が 1 なら中断中のバトルをサーバ側でも破棄する。
		/// </summary>
		public static void GetUserData( UnityAction< RequestParameter > _callback, object _userData = null, int _deleteData = 0, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			param[ "deleteData" ] = _deleteData;
			// deleteData is sent as the given integer, 0 by default. The reply goes through
			// applyUserData, which acts like ApplyResult.
			AppRequest.Send( "getUserData", param, applyUserData, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		private static void applyUserData( RequestParameter _parameter )
		{
			Dictionary< string, object > result = AppRequest.GetResult( _parameter );
			if( result != null )
			{
				SetUserData( result );
			}
		}

		/// <summary>
		/// ユーザーデータ(result)をキャッシュへ格納する。含まれている項目だけ置き換える。
		/// </summary>
		public static void SetUserData( Dictionary< string, object > _result )
		{
			// Each block runs only when its key is present, so a partial reply, such as one with
			// only player and giftNum, leaves every other cache as it was. The casts throw if a
			// key carries a value of another type.
			if( _result.ContainsKey( "player" ) )
			{
				PlayerParameterCache.SetTable( ( Dictionary< string, object > )_result[ "player" ] );
			}
			if( _result.ContainsKey( "area" ) )
			{
				PlayerParameterCache.SetAreaInfo( ( IList )_result[ "area" ] );
			}
			if( _result.ContainsKey( "helperReward" ) )
			{
				PlayerParameterCache.SetHelperRewardInfo( ( IList )_result[ "helperReward" ] );
				// The date is read by key from the whole result, so helperRewardDate is only
				// looked at when helperReward is present.
				PlayerParameterCache.SetLastHelperRewardDataReceiveDate( _result, "helperRewardDate" );
			}
			if( _result.ContainsKey( "gacha" ) )
			{
				PlayerParameterCache.SetGachaInfo( ( IList )_result[ "gacha" ] );
			}
			if( _result.ContainsKey( "newsUpdateDate" ) )
			{
				PlayerParameterCache.SetLastNewsUpdateDate( _result, "newsUpdateDate" );
			}
			if( _result.ContainsKey( "giftNum" ) )
			{
				PlayerParameterCache.GiftNum = JsonUtil.getIntValue( _result, "giftNum" );
			}
			if( _result.ContainsKey( "pvpInfo" ) )
			{
				// A fresh PvpInfo replaces the cached one each time, built from eventNo and
				// battleNo alone.
				Dictionary< string, object > pvp = ( Dictionary< string, object > )_result[ "pvpInfo" ];
				PvpInfo info = new PvpInfo();
				info.EventNo = JsonUtil.getIntValue( pvp, "eventNo" );
				info.BattleNo = JsonUtil.getIntValue( pvp, "battleNo" );
				PlayerParameterCache.pvpInfo = info;
			}
			if( _result.ContainsKey( "cards" ) )
			{
				// The full list replaces the cache: it is cleared first, then refilled, so cards
				// missing from the reply are dropped.
				CardCache.Clear();
				CardCache.Add( ( IList )_result[ "cards" ] );
			}
			// Runs after the cards block, so when both keys arrive the new cards are appended to
			// the freshly loaded list rather than the old one.
			if( _result.ContainsKey( "card" ) )
			{// 新しく得たカード。
				CardCache.Add( ( IList )_result[ "card" ] );
			}
			if( _result.ContainsKey( "team" ) )
			{
				TeamCache.SetTable( ( Dictionary< string, object > )_result[ "team" ] );
				// Called after both card blocks, so it works on the card set already updated by
				// this reply.
				CardCache.SetTeamInfo();
			}
			if( _result.ContainsKey( "items" ) )
			{
				ItemCache.SetTable( ( IList )_result[ "items" ] );
			}
			if( _result.ContainsKey( "quests" ) )
			{
				QuestCache.SetTable( ( IList )_result[ "quests" ] );
			}
			if( _result.ContainsKey( "pvpOpenQuestNo" ) )
			{
				QuestCache.PvpOpenQuestNo = JsonUtil.getIntValue( _result, "pvpOpenQuestNo" );
			}
			if( _result.ContainsKey( "autoBattleOpenQuestNo" ) )
			{
				QuestCache.AutoBattleOpenQuestNo = JsonUtil.getIntValue( _result, "autoBattleOpenQuestNo" );
			}
			if( _result.ContainsKey( "spQuests" ) )
			{
				// Like cards, special quests and area abilities are cleared and refilled rather
				// than merged.
				SpQuestCache.Clear();
				SpQuestCache.Add( ( IList )_result[ "spQuests" ] );
			}
			if( _result.ContainsKey( "areaAbility" ) )
			{
				AreaAbilityCache.Clear();
				AreaAbilityCache.Add( ( IList )_result[ "areaAbility" ] );
			}
			if( _result.ContainsKey( "helpers" ) )
			{
				HelperCache.SetTable( ( IList )_result[ "helpers" ] );
			}
			if( _result.ContainsKey( "missions" ) )
			{
				MissionCache.SetTable( ( Dictionary< string, object > )_result[ "missions" ] );
			}
			if( _result.ContainsKey( "eventItems" ) )
			{
				EventCharaCache.SetItemList( ( IList )_result[ "eventItems" ] );
			}
			if( _result.ContainsKey( "eventBattles" ) )
			{
				EventCharaCache.SetBattleList( ( IList )_result[ "eventBattles" ] );
			}
		}

		/// <summary>
		/// チュートリアルのステップを設定する。応答の result.player.step をキャッシュへ。
		/// </summary>
		public static void SetStep( int _step, UnityAction< RequestParameter > _callback, Hashtable _userData = null )
		{
			Hashtable param = new Hashtable();
			param[ "step" ] = _step;
			// Unlike the other setters here, the reply goes through ApplyResult, so a returned
			// player table updates the cache.
			AppRequest.Send( "setStep", param, ApplyResult, AppRequest.ToDelegate( _callback ), _userData, false );
		}

		/// <summary>
		/// プレイヤー名の変更(結果 result.result / result.playerName)。
		/// </summary>
		public static void SetPlayerName( string _name, UnityAction< RequestParameter > _callback )
		{
			Hashtable param = new Hashtable();
			param[ "playerName" ] = _name;
			AppRequest.Send( "setPlayerName", param, null, AppRequest.ToDelegate( _callback ), null, false );
		}

		/// <summary>
		/// コメントの変更(結果 result.result / result.comment)。
		/// </summary>
		public static void SetComment( string _comment, UnityAction< RequestParameter > _callback )
		{
			Hashtable param = new Hashtable();
			param[ "comment" ] = _comment;
			AppRequest.Send( "setComment", param, null, AppRequest.ToDelegate( _callback ), null, false );
		}

		/// <summary>
		/// 引き継ぎパスワードの設定。
		/// </summary>
		public static void SetPassword( string _password, UnityAction< RequestParameter > _callback )
		{
			Hashtable param = new Hashtable();
			param[ "inheritPassword" ] = _password;
			AppRequest.Send( "setPassword", param, null, AppRequest.ToDelegate( _callback ), null, false );
		}

		/// <summary>
		/// プッシュ通知の受け取り設定。
		/// </summary>
		public static void SetPushStatus( int _status, UnityAction< RequestParameter > _callback, object _userData = null, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			param[ "pushStatus" ] = _status;
			AppRequest.Send( "setPushStatus", param, null, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		/// <summary>
		/// 応答の result.player などをキャッシュへ。
		/// </summary>
		public static void ApplyResult( RequestParameter _parameter )
		{
			Dictionary< string, object > result = AppRequest.GetResult( _parameter );
			// With no result, nothing in the caches changes.
			if( result != null )
			{
				SetUserData( result );
			}
		}
	}
}
