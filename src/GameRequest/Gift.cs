/*
 * Requests the present list and the receipt history, and claims presents by number. Only
 * SetGiftCmd passes User.ApplyResult, so claiming is the one call here whose reply updates the
 * caches. The two list calls hand the raw reply to the callback.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

namespace GameRequest
{
	/// <summary>
	/// プレゼントAPI。
	/// </summary>
	public static class Gift
	{
		/// <summary>
		/// プレゼント一覧。
		/// </summary>
		public static void GetGiftListCmd( UnityAction< RequestParameter > _callback, object _userData = null, bool _isRetry = false )
		{
			AppRequest.Send( "getGiftList", new Hashtable(), null, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		/// <summary>
		/// 受取履歴。
		/// </summary>
		public static void GetLostListCmd( UnityAction< RequestParameter > _callback )
		{
			AppRequest.Send( "getLostList", new Hashtable(), null, AppRequest.ToDelegate( _callback ), null, false );
		}

		/// <summary>
		/// プレゼントを受け取る。UserData は受け取るプレゼントの一覧。
		/// </summary>
		public static void SetGiftCmd( List< int > _giftNos, UnityAction< RequestParameter > _callback, IList< GiftBase > _giftList, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			param[ "giftNos" ] = _giftNos;
			// The list of presents being claimed rides as user data, so the callback can match
			// them to the reply.
			AppRequest.Send( "setGift", param, User.ApplyResult, AppRequest.ToDelegate( _callback ), _giftList, _isRetry );
		}
	}
}
