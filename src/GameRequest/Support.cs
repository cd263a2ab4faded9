/*
 * Asks the server for support information for an application version the caller supplies, unlike
 * Login, which reads the version from ApplicationInfomation. The reply goes only to the callback.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

namespace GameRequest
{
	/// <summary>
	/// サポート(問い合わせ)API。
	/// </summary>
	public static class Support
	{
		public static void GetSupportCmd( string _applicationVersion, UnityAction< RequestParameter > _callback )
		{
			Hashtable param = new Hashtable();
			param[ "applicationVersion" ] = _applicationVersion;
			AppRequest.Send( "getSupport", param, null, AppRequest.ToDelegate( _callback ), null, false );
		}
	}
}
