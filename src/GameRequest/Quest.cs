/*
 * Starts quests and continues a round, both routed through User.ApplyResult so the reply updates
 * the caches. StartQuest packs the helper's leader card stats into a nested table. The short
 * RoundContinue overload wraps the UnityAction callback and forwards to the full overload with no
 * user data and no retry.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

namespace GameRequest
{
	/// <summary>
	/// クエストAPI(開始・コンティニュー)。
	/// </summary>
	public static class Quest
	{
		/// <summary>
		/// クエスト開始。ヘルパーのリーダーカードの情報も送る。
		/// </summary>
		public static void StartQuest( int _questNo, int _teamNo, string _friendCode,
			long _helperSerial, int _helperItemNo, int _helperRareNo, int _helperCardLevel, int _helperStatus,
			int _helperAttack, int _helperHp, int _helperRecover,
			int _helperLimitbreakHp, int _helperLimitbreakAttack, int _helperLimitbreakRecover,
			int _helperSpecialAttackLevel, int _helperStyle1No, int _helperStyle1Lv, int _helperStyle2No, int _helperStyle2Lv,
			string _campaign, UnityAction< RequestParameter > _callback, object _userData = null, bool _isRetry = false )
		{
			// Every helper field is copied as given into its own nested table, including the
			// friend code and the long card serial. Nothing is checked or defaulted here.
			Hashtable helper = new Hashtable();
			helper[ "friendCode" ] = _friendCode;
			helper[ "cardSerial" ] = _helperSerial;
			helper[ "itemNo" ] = _helperItemNo;
			helper[ "rareNo" ] = _helperRareNo;
			helper[ "cardLevel" ] = _helperCardLevel;
			helper[ "status" ] = _helperStatus;
			helper[ "attack" ] = _helperAttack;
			helper[ "hp" ] = _helperHp;
			helper[ "recover" ] = _helperRecover;
			helper[ "limitbreakHp" ] = _helperLimitbreakHp;
			helper[ "limitbreakAttack" ] = _helperLimitbreakAttack;
			helper[ "limitbreakRecover" ] = _helperLimitbreakRecover;
			helper[ "specialAttackLevel" ] = _helperSpecialAttackLevel;
			helper[ "style1No" ] = _helperStyle1No;
			helper[ "style1Lv" ] = _helperStyle1Lv;
			helper[ "style2No" ] = _helperStyle2No;
			helper[ "style2Lv" ] = _helperStyle2Lv;

			Hashtable param = new Hashtable();
			param[ "questNo" ] = _questNo;
			param[ "teamNo" ] = _teamNo;
			// The helper table nests under a single key, so the request carries a table inside the
			// parameter table; campaign is a single string.
			param[ "helper" ] = helper;
			param[ "campaign" ] = _campaign;
			AppRequest.Send( "startQuest", param, User.ApplyResult, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		/// <summary>
		/// ラウンドのコンティニュー。
		/// </summary>
		public static void RoundContinue( int _questNo, int _battleNo, int _continueCnt, UnityAction< RequestParameter > _callback )
		{
			// Converts the UnityAction with ToDelegate and fills in null user data and a false
			// retry flag.
			RoundContinue( _questNo, _battleNo, _continueCnt, AppRequest.ToDelegate( _callback ), null, false );
		}

		public static void RoundContinue( int _questNo, int _battleNo, int _continueCnt, RequestDelegate _callback, object _userData, bool _isRetry )
		{
			Hashtable param = new Hashtable();
			param[ "questNo" ] = _questNo;
			param[ "battleNo" ] = _battleNo;
			param[ "continueCnt" ] = _continueCnt;
			AppRequest.Send( "roundContinue", param, User.ApplyResult, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}
	}
}
