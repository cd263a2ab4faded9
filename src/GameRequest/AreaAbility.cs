/*
 * Sends the area bonus commands setAreaAbility and unlockAreaAbility through AppRequest.Send with
 * User.ApplyResult as the apply step. A successful reply therefore updates the caches before the
 * caller's callback runs.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

namespace GameRequest
{
	/// <summary>
	/// 地区ボーナスAPI。応答の result.areaAbility / items をキャッシュへ。
	/// </summary>
	public static class AreaAbility
	{
		public static void SetAreaAbility( int _areaNo, List< int > _abilityList, UnityAction< RequestParameter > _callback, object _userData = null, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			param[ "areaNo" ] = _areaNo;
			// The list of ability numbers is sent as it is, under "setting".
			param[ "setting" ] = _abilityList;
			AppRequest.Send( "setAreaAbility", param, User.ApplyResult, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		public static void UnlockAreaAbility( int _areaAbilityNo, UnityAction< RequestParameter > _callback, object _userData = null, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			param[ "areaAbilityNo" ] = _areaAbilityNo;
			AppRequest.Send( "unlockAreaAbility", param, User.ApplyResult, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}
	}
}
