/*
 * Sends the in-app purchase requests: the item list, the checks for a completed purchase, and the
 * price-based checks around age grade and spending limit. None of them pass a result handler, so
 * no cache is touched and each reply goes only to the callback. Every call except GetItemInfo
 * sends the price as an integer.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

namespace GameRequest
{
	/// <summary>
	/// ストア(課金)API。
	/// </summary>
	public static class StoreApi
	{
		/// <summary>
		/// 課金アイテム一覧。
		/// </summary>
		public static void GetItemInfo( UnityAction< RequestParameter > _callback, object _userData, bool _isRetry = false )
		{
			// GetItemInfo has no default for user data, so callers must pass it, even as null.
			AppRequest.Send( "getItemInfo", new Hashtable(), null, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		/// <summary>
		/// レシート検証(iOS)。
		/// </summary>
		public static void AcceptReceipt( int _price, string _receipt, string _locale, string _itemCode, UnityAction< RequestParameter > _callback, object _userData = null, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			param[ "price" ] = _price;
			param[ "receipt" ] = _receipt;
			param[ "locale" ] = _locale;
			param[ "itemCode" ] = _itemCode;
			AppRequest.Send( "acceptReceipt", param, null, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		/// <summary>
		/// 署名検証(Android)。
		/// </summary>
		public static void AcceptSignature( int _price, string _resultJson, string _signature, string _itemCode, UnityAction< RequestParameter > _callback, object _userData = null, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			param[ "price" ] = _price;
			param[ "resultJson" ] = _resultJson;
			param[ "signature" ] = _signature;
			param[ "itemCode" ] = _itemCode;
			AppRequest.Send( "acceptSignature", param, null, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		/// <summary>
		/// CheckIabFlow, CheckOverLimit and the two age-grade setters differ only in the command
		/// name and, for the setters, the extra age. Their user data is typed as Hashtable rather
		/// than object.
		/// </summary>
		public static void CheckIabFlow( int _price, UnityAction< RequestParameter > _callback, Hashtable _userData, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			param[ "price" ] = _price;
			AppRequest.Send( "checkIabFlow", param, null, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		public static void CheckOverLimit( int _price, UnityAction< RequestParameter > _callback, Hashtable _userData, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			param[ "price" ] = _price;
			AppRequest.Send( "checkOverLimit", param, null, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		public static void SetAgeGrade( int _price, int _age, UnityAction< RequestParameter > _callback, Hashtable _userData, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			param[ "price" ] = _price;
			param[ "age" ] = _age;
			// The age goes beside the price; SetIabAgeGrade builds the same table for the
			// setIabAgeGrade command.
			AppRequest.Send( "setAgeGrade", param, null, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}

		public static void SetIabAgeGrade( int _price, int _age, UnityAction< RequestParameter > _callback, Hashtable _userData, bool _isRetry = false )
		{
			Hashtable param = new Hashtable();
			param[ "price" ] = _price;
			param[ "age" ] = _age;
			AppRequest.Send( "setIabAgeGrade", param, null, AppRequest.ToDelegate( _callback ), _userData, _isRetry );
		}
	}
}
