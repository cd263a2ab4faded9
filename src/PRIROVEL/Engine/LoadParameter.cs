/*
 * Carries one load request from its creation to its result. Create fills the request fields, Begin
 * resets the error state and progress and stamps the start time, and Done stores the outcome and
 * then passes this object to the end delegate. Copy and Clear duplicate or reset the fields. Begin
 * and Done set only LoadStartTime and LoadEndTime; the other stage times are plain fields written
 * elsewhere.
 */
using UnityEngine;
using System;

namespace PRIROVEL.Engine
{
	/// <summary>
	/// ロード終了デリゲート。
	/// </summary>
	public delegate void LoadEndDelegate( LoadParameter _parameter );

	/// <summary>
	/// ロードの種類。
	/// </summary>
	public enum LoadType
	{
		Default,			// ダウンロード、インポート、ロードまで行う
		DownloadOnly,		// ダウンロードのみ（先読み）
		DownloadAndImport	// ダウンロードとインポートまで（先読み）
	}

	/// <summary>
	/// ロードするアセットの単位。
	/// </summary>
	public enum LoadKind
	{
		Normal,		// 単体
		All			// まとめて（マルチプル）
	}

	/// <summary>
	/// ロードエラーの種類。
	/// </summary>
	public enum LoadErroeType
	{
		None,
		DownloadTimeout,
		MismatchDownloadSize,
		ImportTimeout,
		OtherError
	}

	/// <summary>
	/// 1件のロード要求とその結果。Done で終了デリゲートへ渡す。
	/// </summary>
	public class LoadParameter
	{
		public string FileName = string.Empty;
		public string PartsName = string.Empty;
		public Type FileType;
		public LoadKind LoadKind = LoadKind.Normal;
		public LoadType LoadType = LoadType.Default;
		public LoadEndDelegate Delegate;
		public object Data;

		public string AssetBundleName = string.Empty;

		public bool IsDone;
		public bool IsFailed;
		public LoadErroeType LoadErrorType = LoadErroeType.None;
		public string ErrorMessage = string.Empty;

		public UnityEngine.Object ResultObject;
		public UnityEngine.Object[] ResultObjects;

		public float DownloadProgress;

		public float LoadStartTime;
		public float LoadEndTime;
		public float RequestStartTime;
		public float RequestEndTime;
		public float DownloadStartTime;
		public float DownloadEndTime;
		public float ImportStartTime;
		public float ImportEndTime;

		/// <summary>
		/// 要求内容を設定する。
		/// </summary>
		public void Create( string _fileName, string _partsName, Type _fileType, LoadKind _loadKind, LoadType _loadType, LoadEndDelegate _delegate, object _data )
		{
			this.FileName = _fileName;
			// A null part name is stored as an empty string, so later comparisons need no null
			// check.
			this.PartsName = _partsName == null ? string.Empty : _partsName;
			this.FileType = _fileType;
			this.LoadKind = _loadKind;
			this.LoadType = _loadType;
			this.Delegate = _delegate;
			this.Data = _data;
		}

		/// <summary>
		/// ロード開始。
		/// </summary>
		public void Begin()
		{
			// Begin leaves the request fields, ResultObject, ResultObjects and the stage times
			// other than LoadStartTime as they are.
			this.IsDone = false;
			this.IsFailed = false;
			this.LoadErrorType = LoadErroeType.None;
			this.ErrorMessage = string.Empty;
			this.DownloadProgress = 0f;
			// Real time since startup, so Time.timeScale does not affect the measured load time.
			this.LoadStartTime = Time.realtimeSinceStartup;
		}

		/// <summary>
		/// ロード終了。結果を設定してから終了デリゲートを呼ぶ。
		/// </summary>
		public void Done( bool _isFailed, LoadErroeType _loadErrorType, string _errorMessage )
		{
			this.IsFailed = _isFailed;
			this.LoadErrorType = _loadErrorType;
			this.ErrorMessage = _errorMessage;
			// All result fields are set before the delegate runs, so the delegate sees IsDone true
			// along with the final error state.
			this.IsDone = true;
			this.LoadEndTime = Time.realtimeSinceStartup;

			// Without a delegate, the result is only recorded in the fields.
			if( this.Delegate != null )
			{
				this.Delegate( this );
			}
		}

		/// <summary>
		/// 内容を複製する。
		/// </summary>
		public void Copy( LoadParameter _src )
		{
			this.FileName = _src.FileName;
			this.PartsName = _src.PartsName;
			this.FileType = _src.FileType;
			this.LoadKind = _src.LoadKind;
			this.LoadType = _src.LoadType;
			this.Delegate = _src.Delegate;
			this.Data = _src.Data;
			this.AssetBundleName = _src.AssetBundleName;
			this.IsDone = _src.IsDone;
			this.IsFailed = _src.IsFailed;
			this.LoadErrorType = _src.LoadErrorType;
			this.ErrorMessage = _src.ErrorMessage;
			// ResultObjects is the same array as the source's; changing its elements changes both
			// objects.
			this.ResultObject = _src.ResultObject;
			this.ResultObjects = _src.ResultObjects;
			this.DownloadProgress = _src.DownloadProgress;
			this.LoadStartTime = _src.LoadStartTime;
			this.LoadEndTime = _src.LoadEndTime;
			this.RequestStartTime = _src.RequestStartTime;
			this.RequestEndTime = _src.RequestEndTime;
			this.DownloadStartTime = _src.DownloadStartTime;
			this.DownloadEndTime = _src.DownloadEndTime;
			this.ImportStartTime = _src.ImportStartTime;
			this.ImportEndTime = _src.ImportEndTime;
		}

		/// <summary>
		/// 内容を消去する。
		/// </summary>
		public void Clear()
		{
			// Clear leaves all eight time fields as they were.
			this.FileName = string.Empty;
			this.PartsName = string.Empty;
			this.FileType = null;
			this.LoadKind = LoadKind.Normal;
			this.LoadType = LoadType.Default;
			this.Delegate = null;
			this.Data = null;
			this.AssetBundleName = string.Empty;
			this.IsDone = false;
			this.IsFailed = false;
			this.LoadErrorType = LoadErroeType.None;
			this.ErrorMessage = string.Empty;
			this.ResultObject = null;
			this.ResultObjects = null;
			this.DownloadProgress = 0f;
		}
	}
}
