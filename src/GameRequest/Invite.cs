/*
 * Enters an inviter's friend code and reads how many players this user has invited. Entering a
 * code routes the reply through User.ApplyResult, while the count request passes no handler.
 * Neither call is sent as a retry.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

namespace GameRequest
{
	/// <summary>
	/// 友達招待API。
	/// </summary>
	public static class Invite
	{
		/// <summary>
		/// 招待コード(招待してくれた人のフレンドコード)を入力する。
		/// </summary>
		public static void GetInviteCmd( string _friendCode, UnityAction< RequestParameter > _callback )
		{
			Hashtable param = new Hashtable();
			param[ "friendCode" ] = _friendCode;
			AppRequest.Send( "invite", param, User.ApplyResult, AppRequest.ToDelegate( _callback ), null, false );
		}

		/// <summary>
		/// 招待した人数。
		/// </summary>
		public static void GetInviteCnt( UnityAction< RequestParameter > _callback )
		{
			AppRequest.Send( "getInviteCnt", new Hashtable(), null, AppRequest.ToDelegate( _callback ), null, false );
		}
	}
}
