/*
 * Picks up an item lying on the map, identified by area number and key code. The reply goes
 * through User.ApplyResult, so whatever result keys SetUserData recognises update the caches.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

namespace GameRequest
{
	/// <summary>
	/// マップAPI。
	/// </summary>
	public static class Map
	{
		/// <summary>
		/// マップに落ちているアイテムを拾う。
		/// </summary>
		public static void GetMapItem( int _areaNo, int _keyCode, UnityAction< RequestParameter > _callback, object _userData = null, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			param[ "areaNo" ] = _areaNo;
			param[ "keyCode" ] = _keyCode;
			AppRequest.Send( "getMapItem", param, User.ApplyResult, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}
	}
}
