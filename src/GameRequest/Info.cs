/*
 * Fetches the notice list with an empty parameter table and leaves the reply to the callback, so
 * no cache is updated here.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

namespace GameRequest
{
	/// <summary>
	/// お知らせAPI。
	/// </summary>
	public static class Info
	{
		public static void GetInfoListCmd( UnityAction< RequestParameter > _callback, object _userData = null, bool _isRetry = false )
		{
			AppRequest.Send( "getInfoList", new Hashtable(), null, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}
	}
}
