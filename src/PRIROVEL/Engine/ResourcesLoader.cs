/*
 * Loads assets from Unity's Resources folders, either directly or through a request queue that
 * Update drains one request per frame. An asynchronous call creates a LoadParameter, calls Begin
 * and queues it; each frame pops one and runs updateRequestCoroutine, which loads synchronously
 * and calls Done with the outcome.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PRIROVEL.Engine
{
	/// <summary>
	/// "Resources ディレクトリで管理しているリソースを取得する"
	/// </summary>
	public class ResourcesLoader : SingletonBehaviour<ResourcesLoader>
	{
		/// <summary>
		/// リソースをリクエスト処理するキュー
		/// </summary>
		private Queue<LoadParameter> requestQueue;


		protected override void initialize()
		{
			base.initialize();

			// Load and LoadAll do not use this queue, so they work without it; the async variants
			// and Update need it.
			this.requestQueue = new Queue<LoadParameter>();
		}


		/// <summary>
		/// リクエストキューにリクエストを登録する。
		/// </summary>
		/// <param name="_parameter">リクエストキュー登録処理</param>
		private void pushRequest(LoadParameter _parameter)
		{
			this.requestQueue.Enqueue(_parameter);
		}
		/// <summary>
		/// リクエストキューからリクエストを取得する。
		/// </summary>
		/// <returns></returns>
		private LoadParameter popRequest()
		{
			// Returns null on an empty queue, which updateRequest treats as nothing to do this
			// frame.
			LoadParameter ret = null;
			if (this.requestQueue.Count > 0)
			{
				ret = this.requestQueue.Dequeue();
			}
			return ret;
		}


        /// <summary>
        /// リソースを読み込む。
        /// </summary>
        /// <param name="_fileName">ファイル名</param>
        /// <param name="_fileType">ファイルタイプ</param>
        /// <param name="_loadType">ロードタイプ</param>
        /// <returns>成功時：<see cref="Object"/> / 失敗時：<see langword="null"/></returns>
        public UnityEngine.Object Load(string _fileName, System.Type _fileType, LoadType _loadType)
		{
			UnityEngine.Object ret = null;

			// Returns null when no asset of that name and type exists; the load type does not take
			// part.
			ret = Resources.Load(_fileName, _fileType);

			return ret;
		}
        /// <summary>
        /// リソースを非同期で読み込む。
        /// </summary>
        /// <param name="_fileName">ファイル名</param>
        /// <param name="_fileType">ファイルタイプ</param>
        /// <param name="_loadType">ロードタイプ</param>
        /// <param name="_delegate">終了デリゲート</param>
        /// <param name="_data">付属データ</param>
        /// <returns>成功時：<see cref="LoadParameter"/> / 失敗時：<see langword="null"/></returns>
        public LoadParameter LoadAsync(string _fileName, System.Type _fileType, LoadType _loadType, LoadEndDelegate _delegate, object _data)
		{
			LoadParameter ret = new LoadParameter();
			ret.Create(_fileName, string.Empty, _fileType, LoadKind.Normal, _loadType, _delegate, _data);
			// The parameter is returned immediately; its results are set only when Update pops it,
			// one request per frame.
			ret.Begin();



			this.pushRequest(ret);


			return ret;
		}


        /// <summary>
        /// リソースを読み込む。
        /// </summary>
        /// <param name="_path">ファイルパス名</param>
        /// <param name="_fileType">ファイルタイプ</param>
        /// <param name="_loadType">ロードタイプ</param>
        /// <returns>成功時：<see cref="Object[]"/> / 失敗時：<see langword="null"/></returns>
        public UnityEngine.Object[] LoadAll(string _path, System.Type _fileType, LoadType _loadType)
		{
			UnityEngine.Object[] ret = null;

			ret = Resources.LoadAll(_path, _fileType);

			return ret;
		}
        /// <summary>
        /// リソースを読み込む。
        /// </summary>
        /// <param name="_path">ファイルパス名</param>
        /// <param name="_fileType">ファイルタイプ</param>
        /// <param name="_loadType">ロードタイプ</param>
        /// <param name="_delegate">終了デリゲート</param>
        /// <param name="_data">付属データ</param>
        /// <returns>成功時：<see cref="LoadParameter"/> / 失敗時：<see langword="null"/></returns>
        public LoadParameter LoadAllAsync(string _path, System.Type _fileType, LoadType _loadType, LoadEndDelegate _delegate, object _data)
		{
			LoadParameter ret = new LoadParameter();
			ret.Create(_path, string.Empty, _fileType, LoadKind.All, _loadType, _delegate, _data);
			ret.Begin();



			this.pushRequest(ret);


			return ret;
		}


        /// <summary>
        /// リソースリクエストをコルーチンで処理する。
        /// </summary>
        /// <param name="_loadparameter">リソースをリクエスト</param>
        /// <returns><see cref="IEnumerator"/></returns>
        private IEnumerator updateRequestCoroutine(LoadParameter _loadparameter)
		{
			string fileName = _loadparameter.FileName;
			System.Type fileType = _loadparameter.FileType;

			bool isFailed = false;
			LoadErroeType loadErrorType = LoadErroeType.None;
			string errorMessage = string.Empty;
			// Picks Load or LoadAll by the request's LoadKind; a null result marks the request
			// failed with an OtherError.
			switch (_loadparameter.LoadKind)
			{
				case LoadKind.Normal:
					{
						_loadparameter.ResultObject = this.Load(fileName, fileType, _loadparameter.LoadType);
						if (_loadparameter.ResultObject == null)
						{
							int errorCode = 1;
							isFailed = true;
							loadErrorType = LoadErroeType.OtherError;
							errorMessage = ErrorCode.GetDispMessage(errorCode, "load faield : " + fileName);
						}
					}
					break;

				case LoadKind.All:
					{
						_loadparameter.ResultObjects = this.LoadAll(fileName, fileType, _loadparameter.LoadType);
						if (_loadparameter.ResultObjects == null)
						{
							int errorCode = 1;
							isFailed = true;
							loadErrorType = LoadErroeType.OtherError;
							errorMessage = ErrorCode.GetDispMessage(errorCode, "load faield : " + fileName);
						}
					}
					break;
			}


			// Done is called on every path, with or without a failure, so each queued parameter is
			// completed once.
			_loadparameter.Done(isFailed, loadErrorType, errorMessage);
			_loadparameter = null;


			// The coroutine never yields before this point, so its body finishes inside the
			// StartCoroutine call.
			yield break;
		}
        /// <summary>
        /// リソースの登録されたリソースリクエストを処理する
        /// </summary>
        private void updateRequest()
		{
			LoadParameter parameter = this.popRequest();
			if (parameter != null)
			{
				// Starts the coroutine by its method name, so renaming updateRequestCoroutine
				// breaks this call without a compile error.
				this.StartCoroutine("updateRequestCoroutine", parameter);
			}
		}


		/// <summary>
		/// 更新処理
		/// </summary>
		void Update()
		{
			this.updateRequest();
		}
	}
}
