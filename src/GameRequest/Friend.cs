/*
 * Sends the friend actions (search, send, cancel, accept, deny and remove) to the server, each
 * keyed only by a friend code. Every public method forwards to the private send, which builds a
 * one-entry parameter table. send also passes User.ApplyResult beside the caller's callback, so
 * any result keys in the reply, such as helpers, go through User.SetUserData. SearchCmd alone
 * never marks its request as a retry.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

namespace GameRequest
{
	/// <summary>
	/// フレンドAPI。応答の result.helpers でヘルパーキャッシュを置き換える。
	/// </summary>
	public static class Friend
	{
		public static void SearchCmd( string _friendCode, UnityAction< RequestParameter > _callback )
		{
			send( "searchFriend", _friendCode, _callback, false );
		}

		public static void SendRequestCmd( string _friendCode, UnityAction< RequestParameter > _callback, bool _isRetry = false )
		{
			send( "sendFriendRequest", _friendCode, _callback, _isRetry );
		}

		public static void CancelCmd( string _friendCode, UnityAction< RequestParameter > _callback, bool _isRetry = false )
		{
			send( "cancelFriendRequest", _friendCode, _callback, _isRetry );
		}

		public static void AcceptRequestCmd( string _friendCode, UnityAction< RequestParameter > _callback, bool _isRetry = false )
		{
			send( "acceptFriendRequest", _friendCode, _callback, _isRetry );
		}

		public static void DenyRequestCmd( string _friendCode, UnityAction< RequestParameter > _callback, bool _isRetry = false )
		{
			send( "denyFriendRequest", _friendCode, _callback, _isRetry );
		}

		public static void RemoveCmd( string _friendCode, UnityAction< RequestParameter > _callback, bool _isRetry = false )
		{
			send( "removeFriend", _friendCode, _callback, _isRetry );
		}

		/// <summary>
		/// Shared by all six commands. The command string picks the server action, the friend code
		/// is the only parameter, and no user data is attached.
		/// </summary>
		private static void send( string _command, string _friendCode, UnityAction< RequestParameter > _callback, bool _isRetry )
		{
			Hashtable param = new Hashtable();
			param[ "friendCode" ] = _friendCode;
			AppRequest.Send( _command, param, User.ApplyResult, AppRequest.ToDelegate( _callback ), null, _isRetry );
		}
	}
}
