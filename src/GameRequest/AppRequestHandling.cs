/*
 * Each handled code runs the caller's optional cleanup action before moving on, so a window can
 * close itself first. The session and data-update codes do this only after the player confirms an
 * alert, while maintenance and version-up move at once.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

namespace GameRequest
{
	/// <summary>
	/// 強制画面遷移の判定。
	/// セッション切れ・メンテナンス・バージョンアップ・データ更新・アカウント停止の応答なら
	/// メッセージを出してタイトルへ戻し(Title.Option と *Assigne を設定)、true を返す。
	/// </summary>
	public static class AppRequestHandling
	{
		public static bool IsForceMoving( RequestParameter _parameter )
		{
			return IsForceMoving( _parameter, null );
		}

		public static bool IsForceMoving( RequestParameter _parameter, UnityAction _callback )
		{
			// A null or successful request is never a force move.
			if( _parameter == null || _parameter.IsFailed == false )
			{
				return false;
			}

			int statusCode = 0;
			// An unparsable status code becomes 0, which no case matches, so false is returned.
			int.TryParse( _parameter.StatusCode, out statusCode );

			Hashtable response = _parameter.Response;
			string message = _parameter.UserError;

			switch( statusCode )
			{
			case AppRequest.STATUS_SESSION_ERROR:
				CommonAlert.Show( message, CommonAlert.CA_OK, () => {
					// This runs in the alert's OK handler, so nothing moves until the player
					// confirms.
					callback( _callback );
					Title title = loadTitle();
					title.Option = Title.StartOption.Authorize;
				}, null, null, string.Empty, string.Empty );
				return true;

			case AppRequest.STATUS_MAINTENANCE:
				{
					callback( _callback );
					// Maintenance shows no alert here; the message is handed to Title instead.
					Title title = loadTitle();
					title.Option = Title.StartOption.Maintenance;
					title.MaintenanceMessageAssigne = message;
				}
				return true;

			case AppRequest.STATUS_VERSION_UP:
				{
					callback( _callback );
					Title title = loadTitle();
					title.Option = Title.StartOption.Update;
				}
				return true;

			case AppRequest.STATUS_DATA_UPDATE:
				CommonAlert.Show( message, CommonAlert.CA_OK, () => {
					callback( _callback );
					Title title = loadTitle();
					// マスターが古いならマスターから、アセットだけならデータのダウンロード。
					title.Option = getLong( response, "masterNo" ) > 0 ? Title.StartOption.DownloadMaster : Title.StartOption.DownloadData;
					// Absent or unparsable numbers become 0 and absent URLs become an empty
					// string. So masterNo 12 picks DownloadMaster, while a missing masterNo picks
					// DownloadData.
					title.MasterVersionNoAssigne = getLong( response, "masterNo" );
					title.MasterDownloadUrlAssigne = getString( response, "masterUrl" );
					title.ManifestVersionNoAssigne = getLong( response, "assetNo" );
					title.ManifestDownloadUrlAssigne = getString( response, "assetUrl" );
					title.ManifestVersionNoForRawFileAssigne = getLong( response, "rawFileNo" );
					title.ManifestDownloadUrlForRawFileAssigne = getString( response, "rawFileUrl" );
				}, null, null, string.Empty, string.Empty );
				return true;

			case AppRequest.STATUS_ACCOUNT_BAN:
				callback( _callback );
				// A ban opens its window without loading Title.
				AccountBanWindow.Show( message );
				return true;
			}

			return false;
		}

		private static void callback( UnityAction _callback )
		{
			if( _callback != null )
			{
				_callback();
			}
		}

		/// <summary>
		/// タイトルへ戻る。
		/// </summary>
		private static Title loadTitle()
		{
			// The Title component of the loaded scene object receives the options that each case
			// sets.
			GameObject titleObject = SingletonBehaviour< PFSceneManager >.Instance.LoadScene( "Title" );
			return titleObject.GetComponent< Title >();
		}

		private static long getLong( Hashtable _response, string _key )
		{
			// Returns 0 for a null table, a missing key or an unparsable value.
			long value = 0;
			if( _response != null && _response.ContainsKey( _key ) )
			{
				long.TryParse( _response[ _key ] + string.Empty, out value );
			}
			return value;
		}

		private static string getString( Hashtable _response, string _key )
		{
			if( _response != null && _response.ContainsKey( _key ) && _response[ _key ] != null )
			{
				return _response[ _key ] + string.Empty;
			}
			return string.Empty;
		}
	}
}
