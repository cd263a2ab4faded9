/*
 * Caches loaded Unity objects keyed by file name plus type, and keeps each cached entry alive for
 * as long as at least one tag holds it. Synchronous loads go straight to the LoadSwitcher and fill
 * the cache at once. Asynchronous loads are queued as LoadRequest objects, and requests for the
 * same file and type are merged as children of one pending request. Each frame, Update drains the
 * queue: a cache hit completes immediately, and a miss is handed to the LoadSwitcher, whose
 * completion comes back through loadAsyncCallBack. Unloading removes tags, then
 * checkAndRemoveCache drops every entry left with no tags and unloads its bundle once no other
 * entry refers to it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PRIROVEL.Engine
{
	/// <summary>
	/// Resource管理クラス
	/// </summary>
	public class ResourceManager : SingletonBehaviour<ResourceManager>
	{
		/// <summary>
		/// リソースのワークデータ
		/// </summary>
		private class SrcWork
		{
			/// <summary>
			/// Holds the cached results: single-object loads fill ResultObject, and the All
			/// variants fill ResultObjects.
			/// </summary>
			public LoadParameter Parameter;
			/// <summary>
			/// The tags currently holding this entry. Adds always check Contains first, so a tag
			/// appears at most once; an empty list makes the entry removable in
			/// checkAndRemoveCache.
			/// </summary>
			public List<string> TagList;

			/// <summary>
			/// The bundle name reported by the LoadSwitcher. It is compared across entries so the
			/// bundle is unloaded only when the last entry naming it is removed.
			/// </summary>
			public string referenceBundleName = string.Empty;
		};

		/// <summary>
		/// ロード状態管理データ
		/// </summary>
		private class LoadRequest
		{
			/// <summary>
			/// Passed through to the LoadSwitcher; the public non-Direct methods set it to true and
			/// the Direct methods set it to false.
			/// </summary>
			public bool SearchBundle;
			/// <summary>
			/// Set by cancel and unload. updateRequest, AddRequest and the child loops all ignore a
			/// request once this is set.
			/// </summary>
			public bool Skip;
			/// <summary>
			/// The same LoadParameter object that was returned to the caller, so cancellation can
			/// find this request by reference.
			/// </summary>
			public LoadParameter Parameter;

			/// <summary>
			/// A null tag means the result is handed back to the caller but never kept in srcList.
			/// </summary>
			public string Tag = string.Empty;
			/// <summary>
			/// Later requests for the same file and type that AddRequest attached here; they are
			/// completed from this request's result instead of loading on their own.
			/// </summary>
			public List<LoadRequest> Childs;

			/// <summary>
			/// Set when cancel or unload reaches a request that is already loading;
			/// loadAsyncCallBack unloads the result right after completing it.
			/// </summary>
			public bool unloadDelay;
		};


		/// <summary>
		/// AssetBundleロードモジュール
		/// </summary>
		private LoadSwitcher loadSwitcher;

		/// <summary>
		/// ロード中リソースリスト
		/// </summary>
		private List<SrcWork> srcList;

		/// <summary>
		/// リソースリクエストキュー
		/// </summary>
		private Queue<LoadRequest> requestQueue;
		/// <summary>
		/// 非同期ローディングリスト
		/// </summary>
		private List<LoadRequest> loadAsyncList;



		/// <summary>
		/// 初期化する。
		/// </summary>
		protected override void initialize()
		{
			base.initialize();
			// Every other method dereferences these collections without null checks, so they must
			// exist before any load or unload call.
			this.loadSwitcher = new LoadSwitcher();

			this.srcList = new List<ResourceManager.SrcWork>();

			this.requestQueue = new Queue<LoadRequest>();
            this.loadAsyncList = new List<LoadRequest>();         
        }

        /// <summary>
        /// Only forwards the value; how the base URL is used is up to the LoadSwitcher.
        /// </summary>
        public void SetDownloadBaseUrl(string _baseUrl)
        {
            this.loadSwitcher.DownloadBaseUrl = _baseUrl;
        }


        /// <summary>
        /// リソースワークデータを検索する。
        /// </summary>
        /// <param name="_fileName">ファイル名</param>
        /// <param name="_fileType">ファイルタイプ</param>
        /// <param name="_srcList">検索対象リスト</param>
        /// <returns>成功時：<see cref="SrcWork"/> / 失敗時：<see langword="null"/></returns>
        private SrcWork searchSrcWork(string _fileName, System.Type _fileType, List<SrcWork> _srcList)
		{
			// A linear scan that returns the first entry matching both name and type, so the same
			// name with two different types gives two separate cache entries.
			SrcWork ret = null;

			if (_srcList == null) { return ret; }
			if (_srcList.Count <= 0) { return ret; }


			foreach (SrcWork item in _srcList)
			{
				if (item.Parameter.FileName != _fileName) { continue; }
				if (item.Parameter.FileType != _fileType) { continue; }

				ret = item;
				break;
			}


			return ret;
		}

		/// <summary>
		/// ワークリストを追加する。
		/// </summary>
		/// <param name="_srcWork">ワークデータ</param>
		/// <param name="_srcList">リスト</param>
		private void addSrcWork(SrcWork _srcWork, List<ResourceManager.SrcWork> _srcList)
		{
			// There is no duplicate check here; every caller searches with searchSrcWork first and
			// adds only on a miss.
			_srcList.Add(_srcWork);
		}
		/// <summary>
		/// ワークリストから削除する。
		/// </summary>
		/// <param name="_fileName">ファイル名</param>
		/// <param name="_fileType">ファイルタイプ</param>
		/// <param name="_srcList">リスト</param>
		private void removeSrcWork(string _fileName, System.Type _fileType, List<ResourceManager.SrcWork> _srcList)
		{
			// Removes the first entry with this name and type, then clears its fields, so a caller
			// must read anything it needs from the entry beforehand.
			SrcWork work = searchSrcWork(_fileName, _fileType, _srcList);
			if (work == null) { return; }


			_srcList.Remove(work);

			// In the asynchronous path this Parameter is the same object that was returned to the
			// LoadAsync caller, so Clear acts on that caller's object as well.
			work.Parameter.Clear();
			work.Parameter = null;
			work.TagList = null;
		}

        /// <summary>
        /// リソースの参照数を取得する。
        /// </summary>
        /// <param name="_referenceBundleName">カウントの取得するバンドル名</param>
        /// <param name="_srcList">検索対象リスト</param>
        /// <returns>形参 _referenceBundleName 名バンドルを参照しているリソースの数</returns>
        private int GetReferenceBundleCount(string _referenceBundleName, List<ResourceManager.SrcWork> _srcList)
		{
			// An empty name returns 0, so in checkAndRemoveCache an entry with no bundle name
			// always leads to a LoadSwitcher Unload.
			int ret = 0;
			if (_referenceBundleName.Length <= 0) { return ret; }

			if (_srcList == null) { return ret; }
			if (_srcList.Count <= 0) { return ret; }


			foreach (SrcWork item in _srcList)
			{
				if (item.referenceBundleName != _referenceBundleName) { continue; }
				ret++;
			}


			return ret;
		}


		/// <summary>
		/// どのタグからも参照されていないキャッシュを削除する
		/// </summary>
		private void checkAndRemoveCache()
		{
			// Walks backwards so that removing entry i leaves the indices of the entries not yet
			// visited unchanged.
			for (int i = srcList.Count - 1; i >= 0; --i)
			{
				SrcWork work = srcList[i];
				if (work.TagList.Count > 0) { continue; }


				// These are read before removeSrcWork, because removeSrcWork clears Parameter and
				// sets it to null.
				string fileName = work.Parameter.FileName;
                string referenceBundleName = work.referenceBundleName;
                System.Type fileType = work.Parameter.FileType;


				removeSrcWork(fileName, fileType, srcList);

                // Counted after the removal so the removed entry is not included. Example: entries
                // A and B both name bundle "x"; purging A leaves a count of 1 and nothing is
                // unloaded, and purging B later leaves 0, which triggers Unload.
                int referenceCount = GetReferenceBundleCount(referenceBundleName, srcList);
                if(referenceCount <= 0)
                {
                    // Unload receives the entry's file name and type, not the bundle name.
                    loadSwitcher.Unload(fileName, fileType);
                }
                work = null;
			}
		}



		/// <summary>
		/// リソースリクエストを登録する。
		/// </summary>
		/// <param name="_request">リクエスト</param>
		/// <param name="_queue">リクエストキュー</param>
		private void AddRequest(LoadRequest _request, Queue<LoadRequest> _queue)
		{
			// Merges duplicate pending loads: if the queue already holds a live request for this
			// name and type, the new request becomes its child instead of a queue item.
			string fileName = _request.Parameter.FileName;
			System.Type fileType = _request.Parameter.FileType;


			LoadRequest request = null;
			// There is no break, so when several requests match, the last one in queue order
			// receives the child. Skipped requests are passed over, so a child never attaches to a
			// cancelled parent.
			foreach (LoadRequest item in _queue)
			{
				if (item.Skip) { continue; }
				if (item.Parameter.FileName != fileName) { continue; }
				if (item.Parameter.FileType != fileType) { continue; }
				// Keeps a request from becoming its own child when it is already in the target
				// queue.
				if (item == _request) { continue; }


				request = item;
			}


			if (request != null)
			{
				// The child is not queued; it runs when its parent completes, either in the
				// cache-hit branch of loadRequest or in loadAsyncCallBack.
				request.Childs.Add(_request);
			}
			else
			{
				_queue.Enqueue(_request);
			}
		}


		/// <summary>
		/// ロードの終了コールバック処理
		/// </summary>
		/// <param name="_loadParameter">ロードの終了コールバックパラメータ</param>
		private void loadAsyncCallBack(LoadParameter _loadParameter)
		{
			// Data carries the LoadRequest that loadRequest passed to the LoadSwitcher; the child
			// recursion below sets Data to each child.
			LoadRequest request = _loadParameter.Data as LoadRequest;

			SrcWork work = searchSrcWork(_loadParameter.FileName, _loadParameter.FileType, srcList);
			// On a miss, the new entry shares the request's own LoadParameter, so the cached
			// results and the caller's results are the same object.
			if (work == null)
			{
				work = new SrcWork();
				work.Parameter = request.Parameter;
				work.TagList = new List<string>();
				work.referenceBundleName = _loadParameter.AssetBundleName;
				// Only tagged, successful results are cached. Otherwise work stays local, and the
				// tag bookkeeping below has no lasting effect.
				if (request.Tag != null && !_loadParameter.IsFailed) { addSrcWork(work, srcList); }
			}
			else
			{
				// On a hit, for example during the child recursion after the parent was cached,
				// the results come from the cached entry, so every merged request receives the
				// same objects.
				_loadParameter.ResultObject = null;
				_loadParameter.ResultObjects = null;


				_loadParameter.ResultObject = work.Parameter.ResultObject;
				_loadParameter.ResultObjects = work.Parameter.ResultObjects;
			}


			// This also covers an entry that already existed: a second tag joins it, and the same
			// tag is never added twice.
			if (request.Tag != null && !work.TagList.Contains(request.Tag)) { work.TagList.Add(request.Tag); }


			// param is the caller's LoadParameter; its results and a progress of 1 are set before
			// Done is called.
			LoadParameter param = request.Parameter;
			param.ResultObject = _loadParameter.ResultObject;
			param.ResultObjects = _loadParameter.ResultObjects;
			param.DownloadProgress = 1.0f;
			// A part name is only set through loadAllAsync. It picks one object by name out of
			// ResultObjects. Example: PartsName "b" with ResultObjects [a, b, c] makes
			// ResultObject b.
			if (param.PartsName.Length > 0)
			{
				// A missing array means no part can be selected, so the load is reported as
				// failed.
				if ((param.ResultObjects == null) || (param.ResultObjects.Equals(null)))
				{
					_loadParameter.IsFailed = true;
					_loadParameter.LoadErrorType = LoadErroeType.OtherError;
					_loadParameter.ErrorMessage = "load failed.";
				}
				else
				{
					foreach (UnityEngine.Object item in param.ResultObjects)
					{
						// Both checks rely on UnityEngine.Object's overridden equality, which
						// treats destroyed objects as null, so those are skipped.
						if (item == null) { continue; }
						if (item.Equals(null)) { continue; }
						if (item.name != param.PartsName) { continue; }


						param.ResultObject = item;
						break;
					}
					// If no object's name matches, the load is reported as failed through Done.
					if (param.ResultObject == null)
					{
						_loadParameter.IsFailed = true;
						_loadParameter.LoadErrorType = LoadErroeType.OtherError;
						_loadParameter.ErrorMessage = "load failed.";
					}
				}
			}
			// The parent's caller is completed before any child, using the failure state gathered
			// above.
			param.Done(_loadParameter.IsFailed, _loadParameter.LoadErrorType, _loadParameter.ErrorMessage);


			// Each live child gets its own copy of the finished callback parameter, with Data
			// pointing to the child, and goes through this same method. If the parent was cached,
			// the child takes the hit branch and reuses the cached objects.
			foreach (LoadRequest child in request.Childs)
			{
				if (child.Skip) { continue; }


				LoadParameter parameter = new LoadParameter();

				parameter.Copy(_loadParameter);
				parameter.Data = child;

				this.loadAsyncCallBack(parameter);
			}


			// Once removed, the request can no longer be flagged by LoadAsyncCancel or Unload,
			// since those only walk loadAsyncList.
			if (this.loadAsyncList.Contains(request))
			{
				this.loadAsyncList.Remove(request);
			}


			// A cancel or unload arrived while the load was in flight. unload removes the tag that
			// was just added, so the entry is purged right away when no other tag holds it.
			// Example: Unload("stage") during a load, then completion, leaves the entry with no
			// tags, and it is removed.
			if (request.unloadDelay)
			{
				this.unload(request.Parameter.FileName, request.Parameter.FileType, request.Tag);
			}


			param = null;
		}


		/// <summary>
		/// リソースリクエスト処理
		/// </summary>
		/// <param name="_request">リクエスト</param>
		private void loadRequest(LoadRequest _request)
		{
			if (_request == null) { return; }

			// Purging first means that any entry the lookup finds is still held by at least one
			// tag.
			this.checkAndRemoveCache();

			string fileName = _request.Parameter.FileName;
			string partsName = _request.Parameter.PartsName;
			System.Type fileType = _request.Parameter.FileType;
			string tag = _request.Tag;
			bool searchBundle = _request.SearchBundle;
			LoadType loadType = _request.Parameter.LoadType;


			SrcWork search = searchSrcWork(fileName, fileType, this.srcList);
			// A cache hit completes synchronously inside this Update pass, without calling the
			// LoadSwitcher.
			if (search != null)
			{
				_request.Parameter.ResultObject = search.Parameter.ResultObject;
				_request.Parameter.ResultObjects = search.Parameter.ResultObjects;
				_request.Parameter.DownloadProgress = 1.0f;
				// Picks the first cached object whose name equals the part name; the whole array
				// stays in ResultObjects.
				if (partsName.Length > 0)
				{
					foreach (UnityEngine.Object obj in _request.Parameter.ResultObjects)
					{
						if (obj.name != partsName) { continue; }

						_request.Parameter.ResultObject = obj;
						break;
					}
				}


				if ((tag != null) && !search.TagList.Contains(tag))
				{
					search.TagList.Add(tag);
				}


				// A hit is reported as success with no error type and an empty message.
				_request.Parameter.Done(false, LoadErroeType.None, string.Empty);


				// Children are completed the same way; each recursive call purges again and then
				// finds this same entry.
				foreach (LoadRequest child in _request.Childs)
				{
					if (child.Skip) { continue; }


					this.loadRequest(child);
				}
			}
			else
			{
				// On a miss, the request is dispatched by LoadKind; a LoadKind other than Normal
				// or All does nothing here.
				switch (_request.Parameter.LoadKind)
				{
					case LoadKind.Normal:
						{
							// The request is listed before dispatch so that cancel and unload can
							// flag it while it loads, and so that loadAsyncCallBack finds it to
							// remove even if the completion arrives during this call.
							this.loadAsyncList.Add(_request);
							// Passes whether a tag was given, and hands over the request itself as
							// the data that comes back in loadAsyncCallBack.
							this.loadSwitcher.LoadAsync(fileName, fileType, searchBundle, loadType, tag != null, this.loadAsyncCallBack, _request);
						}
						break;

					case LoadKind.All:
						{
							this.loadAsyncList.Add(_request);
							this.loadSwitcher.LoadAllAsync(fileName, fileType, searchBundle, loadType, tag != null, this.loadAsyncCallBack, _request);
						}
						break;
				}
			}
		}


        /// <summary>
        /// ロード処理
        /// </summary>
        /// <param name="_fileName">ファイル名</param>
        /// <param name="_fileType">ファイルタイプ</param>
        /// <param name="_tag">タグ</param>
        /// <param name="_searchBundle">バンドル検索</param>
        /// <param name="_loadType">ロードタイプ</param>
        /// <param name="_delegate">終了デリゲート</param>
        /// <param name="_data">付属データ</param>
        /// <returns>成功時：<see cref="LoadParameter"/> / 失敗時：<see langword="null"/></returns>
        private LoadParameter loadAsync(string _fileName, System.Type _fileType, string _tag, bool _searchBundle, LoadType _loadType, LoadEndDelegate _delegate, object _data)
		{
			// Begin is called and the LoadParameter is returned at once; loading starts only when
			// the next Update drains the queue. The returned object is the handle that
			// LoadAsyncCancel expects.
			LoadParameter ret = new LoadParameter();
			ret.Create(_fileName, string.Empty, _fileType, LoadKind.Normal, _loadType, _delegate, _data);
			ret.Begin();


			LoadRequest request = new LoadRequest();
			request.SearchBundle = _searchBundle;
			request.Parameter = ret;
			request.Tag = _tag;
			request.Childs = new List<LoadRequest>();
			request.unloadDelay = false;
			this.AddRequest(request, this.requestQueue);


			return ret;
		}
		/// <summary>
		/// ロード処理(Update処理時に対象リソースがある場合は参照カウントだけ上げる)
		/// </summary>
		/// <param name="_fileName">ファイル名</param>
		/// <param name="_fileType">ファイルタイプ</param>
		/// <param name="_tag">タグ</param>
		/// <param name="_searchBundle">バンドル検索</param>
		/// <param name="_loadType">ロードタイプ</param>
		/// <returns>成功時：<see cref="Object"/> / 失敗時：<see langword="null"/></returns>
		private Object load(string _fileName, System.Type _fileType, string _tag, bool _searchBundle, LoadType _loadType)
		{
			// A synchronous path that bypasses the request queue and reads or fills the cache
			// directly.
			Object ret = null;


			SrcWork work = searchSrcWork(_fileName, _fileType, srcList);
			if (work == null)
			{
				string referenceBundleName = string.Empty;
				// referenceBundleName is filled by the LoadSwitcher through ref and stored on the
				// new entry.
				UnityEngine.Object result = this.loadSwitcher.Load(_fileName, _fileType, _searchBundle, _loadType, _tag != null, ref referenceBundleName);
				// A failed load returns null, and nothing is cached.
				if (result == null)
				{
					return ret;
				}



				work = new SrcWork();
				work.Parameter = new LoadParameter();
				work.Parameter.Clear();
				work.Parameter.Create(_fileName, string.Empty, _fileType, LoadKind.Normal, _loadType, null, null);
				work.Parameter.ResultObject = result;
				work.TagList = new List<string>();
				work.referenceBundleName = referenceBundleName;

				// An untagged result is returned but not cached, so every untagged call loads
				// again through the LoadSwitcher.
				if (_tag != null)
				{
					addSrcWork(work, srcList);
				}
			}


			// Example: Load("a", T, "ui") twice gives one entry with tags [ui]; a later call with
			// "menu" makes it [ui, menu]; Unload("ui") then keeps the entry, because "menu" still
			// holds it.
			if ((_tag != null) && !work.TagList.Contains(_tag))
			{
				work.TagList.Add(_tag);
			}


			ret = work.Parameter.ResultObject;

			return ret;
		}


        /// <summary>
        /// 一括ロード処理
        /// </summary>
        /// <param name="_path">ファイルパス名</param>
        /// <param name="_partsName">部品名</param>
        /// <param name="_fileType">ファイルタイプ</param>
        /// <param name="_tag">タグ</param>
        /// <param name="_searchBundle">バンドル検索</param>
        /// <param name="_loadType">ロードタイプ</param>
        /// <param name="_delegate">終了デリゲート</param>
        /// <param name="_data">付属データ</param>
        /// <returns>成功時：<see cref="LoadParameter"/> / 失敗時：<see langword="null"/></returns>
        private LoadParameter loadAllAsync(string _path, string _partsName, System.Type _fileType, string _tag, bool _searchBundle, LoadType _loadType, LoadEndDelegate _delegate, object _data)
		{
			// Keeps the part name on the parameter, so loadAsyncCallBack selects that object once
			// the whole set has loaded.
			LoadParameter ret = new LoadParameter();
			ret.Create(_path, _partsName, _fileType, LoadKind.All, _loadType, _delegate, _data);
			ret.Begin();


			LoadRequest request = new LoadRequest();
			request.SearchBundle = _searchBundle;
			request.Parameter = ret;
			request.Tag = _tag;
			request.Childs = new List<LoadRequest>();
			request.unloadDelay = false;
			this.AddRequest(request, this.requestQueue);


			return ret;
		}
		/// <summary>
		/// 一括ロード処理(Update処理時に対象リソースがある場合は参照カウントだけ上げる)
		/// </summary>
		/// <param name="_path">ファイルパス名</param>
		/// <param name="_fileType">ファイルタイプ</param>
		/// <param name="_tag">タグ</param>
		/// <param name="_searchBundle">バンドル検索</param>
		/// <param name="_loadType">ロードタイプ</param>
		/// <returns>成功時：<see cref="Object[]"/> / 失敗時：<see langword="null"/></returns>
		private Object[] loadAll(string _path, System.Type _fileType, string _tag, bool _searchBundle, LoadType _loadType)
		{
			// Mirrors load but stores an array in ResultObjects, and the cached entry records no
			// part name; part selection happens in the callers.
			Object[] ret = null;


			SrcWork work = searchSrcWork(_path, _fileType, srcList);
			if (work == null)
			{
				string referenceBundleName = string.Empty;
				UnityEngine.Object[] result = this.loadSwitcher.LoadAll(_path, _fileType, _searchBundle, _loadType, _tag != null, ref referenceBundleName);
				if (result == null)
				{
					return ret;
				}



				work = new SrcWork();
				work.Parameter = new LoadParameter();
				work.Parameter.Clear();
				work.Parameter.Create(_path, string.Empty, _fileType, LoadKind.All, _loadType, null, null);
				work.Parameter.ResultObjects = result;
				work.TagList = new List<string>();
				work.referenceBundleName = referenceBundleName;

				if (_tag != null)
				{
					addSrcWork(work, srcList);
				}
			}


			if ((_tag != null) && !work.TagList.Contains(_tag))
			{
				work.TagList.Add(_tag);
			}


			ret = work.Parameter.ResultObjects;

			return ret;
		}


        /// <summary>
        /// 即時ロード処理
        /// </summary>
        /// <param name="_fileName">ファイル名</param>
        /// <param name="_fileType">ファイルタイプ</param>
        /// <param name="_tag">タグ</param>
        /// <returns>成功時：<see cref="Object"/> / 失敗時：<see langword="null"/></returns>
        public Object LoadDirect(string _fileName, System.Type _fileType, string _tag)
		{
			// The Direct variants pass false for bundle search; Load and LoadAsync pass true.
			return this.load(_fileName, _fileType, _tag, false, LoadType.Default);
		}
		/// <summary>
		/// 即時ロード処理
		/// </summary>
		/// <param name="_fileName">ファイル名</param>
		/// <param name="_fileType">ファイルタイプ</param>
		/// <param name="_tag">タグ</param>
		/// <param name="_loadType">ロードタイプ</param>
		/// <returns>成功時：<see cref="Object"/> / 失敗時：<see langword="null"/></returns>
		public Object LoadDirect(string _fileName, System.Type _fileType, string _tag, LoadType _loadType)
		{
			return this.load(_fileName, _fileType, _tag, false, _loadType);
		}

		/// <summary>
		/// リソースリストをダンプする。
		/// </summary>
		/// <returns>ダンプした文字列</returns>
		public string DumpSrcWork()
		{
			// Each line looks like "001 Tags:ui,menu, chara(UnityEngine.Texture2D)": a three-digit
			// number starting at 1, then every tag followed by a comma, then the file name and the
			// type.
			string ret = string.Empty;

			int index = 0;
			foreach (SrcWork src in this.srcList)
			{
				++index;

				string tags = string.Empty;
				foreach (string tag in src.TagList)
				{
					tags += tag + ",";
				}
				ret += string.Format("{0:D3}", index) + " Tags:" + tags + " " + src.Parameter.FileName + "(" + src.Parameter.FileType + ")\n";
			}

			return ret;
		}
		/// <summary>
		/// リソースリストをダンプする。
		/// </summary>
		/// <returns>ダンプした文字列</returns>
		public List<string[]> DumpSrcWorkWithTag()
		{
			// Two parallel lists in which index i of keyList and index i of valueList belong to
			// the same tag.
			List<string> keyList = new List<string>();
			List<System.Text.StringBuilder> valueList = new List<System.Text.StringBuilder>();

			for (int i = 0; i < this.srcList.Count; ++i)
			{
				SrcWork src = this.srcList[i];
				for (int j = 0; j < src.TagList.Count; ++j)
				{
					// For a new tag, the index is the count before the add, which is the position
					// where the new pair lands; a known tag uses its existing position.
					int index = keyList.Count;
					if (!keyList.Contains(src.TagList[j]))
					{
						keyList.Add(src.TagList[j]);
						valueList.Add(new System.Text.StringBuilder());
					}
					else
					{
						index = keyList.IndexOf(src.TagList[j]);
					}

					System.Text.StringBuilder sb = valueList[index];
					sb.Append(src.Parameter.FileName);
					sb.Append(", ");
					sb.Append(src.Parameter.FileType.Name);
					sb.Append("\n");
				}
			}


			List<string[]> ret = new List<string[]>(keyList.Count);
			for (int i = 0; i < keyList.Count; ++i)
			{
				// Each element is {tag, lines of "file, TypeName"}. An entry with two tags appears
				// under both, and tags are ordered by their first appearance.
				ret.Add(new string[] { keyList[i], valueList[i].ToString() });
			}


			return ret;
		}


        /// <summary>
        /// 非同期ロード処理
        /// </summary>
        /// <param name="_fileName">ファイル名</param>
        /// <param name="_fileType">ファイルタイプ</param>
        /// <param name="_tag">タグ</param>
        /// <param name="_delegate">終了デリゲート</param>
        /// <param name="_data">付属データ</param>
        /// <returns>成功時：<see cref="LoadParameter"/> / 失敗時：<see langword="null"/></returns>
        public LoadParameter LoadAsyncDirect(string _fileName, System.Type _fileType, string _tag, LoadEndDelegate _delegate, object _data)
		{
			return this.loadAsync(_fileName, _fileType, _tag, false, LoadType.Default, _delegate, _data);
		}
		/// <summary>
		/// 非同期ロード処理
		/// </summary>
		/// <param name="_fileName">ファイル名</param>
		/// <param name="_fileType">ファイルタイプ</param>
		/// <param name="_tag">タグ</param>
		/// <param name="_loadType">ロードタイプ</param>
		/// <param name="_delegate">終了デリゲート</param>
		/// <param name="_data">付属データ</param>
		/// <returns>成功時：<see cref="LoadParameter"/> / 失敗時：<see langword="null"/></returns>
		public LoadParameter LoadAsyncDirect(string _fileName, System.Type _fileType, string _tag, LoadType _loadType, LoadEndDelegate _delegate, object _data)
		{
			return this.loadAsync(_fileName, _fileType, _tag, false, _loadType, _delegate, _data);
		}


        /// <summary>
        /// ロード処理
        /// </summary>
        /// <param name="_fileName">ファイル名</param>
        /// <param name="_fileType">ファイルタイプ</param>
        /// <param name="_tag">タグ</param>
        /// <returns>成功時：<see cref="Object"/> / 失敗時：<see langword="null"/></returns>
        public Object Load(string _fileName, System.Type _fileType, string _tag = null)
		{
			return this.load(_fileName, _fileType, _tag, true, LoadType.Default);
		}
		/// <summary>
		/// ロード処理
		/// </summary>
		/// <param name="_fileName">ファイル名</param>
		/// <param name="_fileType">ファイルタイプ</param>
		/// <param name="_tag">タグ</param>
		/// <param name="_loadType">ロードタイプ</param>
		/// <returns>成功時：<see cref="Object"/> / 失敗時：<see langword="null"/></returns>
		public Object Load(string _fileName, System.Type _fileType, string _tag, LoadType _loadType)
		{
			return this.load(_fileName, _fileType, _tag, true, _loadType);
		}

        /// <summary>
        /// 指定した名前のアセットを、ファイルタイプを指定してアセットバンドルからロードします
        /// </summary>
        /// <param name="_fileName">ファイル名</param>
        /// <param name="_fileType">ファイルタイプ</param>
        /// <param name="_tag">タグ</param>
        /// <returns></returns>
        public Object LoadForAssetBundle(string _fileName, System.Type _fileType, string _tag)
        {
            // Uses the same cache key as load, so a later Load for the same name and type returns
            // this object without touching the LoadSwitcher.
            Object ret = null;

            SrcWork work = searchSrcWork(_fileName, _fileType, srcList);
            if (work == null)
            {
                string referenceBundleName = string.Empty;
                UnityEngine.Object result = this.loadSwitcher.LoadForAssetBundle(_fileName, _fileType, _tag != null, ref referenceBundleName);
                if (result == null)
                {
                    return ret;
                }

                work = new SrcWork();
                work.Parameter = new LoadParameter();
                work.Parameter.Clear();
                work.Parameter.Create(_fileName, string.Empty,_fileType, LoadKind.Normal, LoadType.Default, null, null);
                work.Parameter.ResultObject = result;
                work.TagList = new List<string>();
                work.referenceBundleName = referenceBundleName;

                if (_tag != null)
                {
                    addSrcWork(work, srcList);
                }
            }

            if ((_tag != null) && !work.TagList.Contains(_tag))
            {
                work.TagList.Add(_tag);
            }

            ret = work.Parameter.ResultObject;

            return ret;
        }

        /// <summary>
        /// 指定した名前のアセット群を、ファイルタイプ（クラス名）を指定してアセットバンドルからロードします
        /// </summary>
        /// <param name="_path"></param>
        /// <param name="_fileType"></param>
        /// <param name="_tag"></param>
        /// <returns></returns>
        public Object[] LoadAllForAssetBundle(string _path, System.Type _fileType, string _tag)
        {
            Object[] ret = null;
            // Same flow as LoadForAssetBundle, but for an array stored in ResultObjects.
            SrcWork work = searchSrcWork(_path, _fileType, srcList);
            if (work == null)
            {
                string referenceBundleName = string.Empty;
                UnityEngine.Object[] result = this.loadSwitcher.LoadAllForAssetBundle(_path, _fileType, _tag != null, ref referenceBundleName);
                if (result == null)
                {
                    return ret;
                }

                work = new SrcWork();
                work.Parameter = new LoadParameter();
                work.Parameter.Clear();
                work.Parameter.Create(_path, string.Empty, _fileType, LoadKind.All, LoadType.Default, null, null);
                work.Parameter.ResultObjects = result;
                work.TagList = new List<string>();
                work.referenceBundleName = referenceBundleName;

                if (_tag != null)
                {
                    addSrcWork(work, srcList);
                }
            }

            if ((_tag != null) && !work.TagList.Contains(_tag))
            {
                work.TagList.Add(_tag);
            }

            ret = work.Parameter.ResultObjects;

            return ret;
        }


        /// <summary>
        /// 非同期ロード処理
        /// </summary>
        /// <param name="_fileName">ファイル名</param>
        /// <param name="_fileType">ファイルタイプ</param>
        /// <param name="_tag">タグ</param>
        /// <param name="_delegate">終了デリゲート</param>
        /// <param name="_data">付属データ</param>
        /// <returns>成功時：<see cref="LoadParameter"/> / 失敗時：<see langword="null"/></returns>
        public LoadParameter LoadAsync(string _fileName, System.Type _fileType, string _tag, LoadEndDelegate _delegate, object _data = null)
		{
			return this.loadAsync(_fileName, _fileType, _tag, true, LoadType.Default, _delegate, _data);
		}
		/// <summary>
		/// 非同期ロード処理
		/// </summary>
		/// <param name="_fileName">ファイル名</param>
		/// <param name="_fileType">ファイルタイプ</param>
		/// <param name="_tag">タグ</param>
		/// <param name="_loadType">ロードタイプ</param>
		/// <param name="_delegate">終了デリゲート</param>
		/// <param name="_data">付属データ</param>
		/// <returns>成功時：<see cref="LoadParameter"/> / 失敗時：<see langword="null"/></returns>
		public LoadParameter LoadAsync(string _fileName, System.Type _fileType, string _tag, LoadType _loadType, LoadEndDelegate _delegate, object _data)
		{
			return this.loadAsync(_fileName, _fileType, _tag, true, _loadType, _delegate, _data);
		}



        /// <summary>
        /// 一括ロード処理
        /// </summary>
        /// <param name="_path">ファイルパス名</param>
        /// <param name="_fileType">ファイルタイプ</param>
        /// <param name="_tag">タグ</param>
        /// <returns>成功時：<see cref="Object[]"/> / 失敗時：<see langword="null"/></returns>
        public Object[] LoadAllDirect(string _path, System.Type _fileType, string _tag)
		{
			return this.loadAll(_path, _fileType, _tag, false, LoadType.Default);
		}
		/// <summary>
		/// 一括ロード処理
		/// </summary>
		/// <param name="_path">ファイルパス名</param>
		/// <param name="_partsName">部品名</param>
		/// <param name="_fileType">ファイルタイプ</param>
		/// <param name="_tag">タグ</param>
		/// <returns>成功時：<see cref="Object"/> / 失敗時：<see langword="null"/></returns>
		public Object LoadAllDirect(string _path, string _partsName, System.Type _fileType, string _tag)
		{
			return this.LoadAllDirect(_path, _partsName, _fileType, _tag, LoadType.Default);
		}
		/// <summary>
		/// 一括ロード処理
		/// </summary>
		/// <param name="_path">ファイルパス名</param>
		/// <param name="_fileType">ファイルタイプ</param>
		/// <param name="_tag">タグ</param>
		/// <param name="_loadType">ロードタイプ</param>
		/// <returns>成功時：<see cref="Object[]"/> / 失敗時：<see langword="null"/></returns>
		public Object[] LoadAllDirect(string _path, System.Type _fileType, string _tag, LoadType _loadType)
		{
			return this.loadAll(_path, _fileType, _tag, false, _loadType);
		}
		/// <summary>
		/// 一括ロード処理
		/// </summary>
		/// <param name="_path">ファイルパス名</param>
		/// <param name="_partsName">部品名</param>
		/// <param name="_fileType">ファイルタイプ</param>
		/// <param name="_tag">タグ</param>
		/// <param name="_loadType">ロードタイプ</param>
		/// <returns>成功時：<see cref="Object"/> / 失敗時：<see langword="null"/></returns>
		public Object LoadAllDirect(string _path, string _partsName, System.Type _fileType, string _tag, LoadType _loadType)
		{
			// The whole array is cached under the tag; only the first object named _partsName is
			// returned, or null if the load fails or no name matches.
			Object ret = null;


			Object[] result = this.loadAll(_path, _fileType, _tag, false, _loadType);
			if (result == null) { return ret; }
			foreach (Object item in result)
			{
				if (item.name != _partsName) { continue; }
				ret = item;
				break;
			}


			return ret;
		}


        /// <summary>
        /// 一括非同期ロード処理
        /// </summary>
        /// <param name="_path">ファイルパス名</param>
        /// <param name="_fileType">ファイルタイプ</param>
        /// <param name="_tag">タグ</param>
        /// <param name="_delegate">終了デリゲート</param>
        /// <param name="_data">付属データ</param>
        /// <returns>成功時：<see cref="LoadParameter"/> / 失敗時：<see langword="null"/></returns>
        public LoadParameter LoadAllAsyncDirect(string _path, System.Type _fileType, string _tag, LoadEndDelegate _delegate, object _data)
		{
			// An empty part name makes loadAsyncCallBack skip part selection and return the full
			// set.
			return this.loadAllAsync(_path, string.Empty, _fileType, _tag, false, LoadType.Default, _delegate, _data);
		}
		/// <summary>
		/// 一括非同期ロード処理
		/// </summary>
		/// <param name="_path">ファイルパス名</param>
		/// <param name="_partsName">部品名</param>
		/// <param name="_fileType">ファイルタイプ</param>
		/// <param name="_tag">タグ</param>
		/// <param name="_delegate">終了デリゲート</param>
		/// <param name="_data">付属データ</param>
		/// <returns>成功時：<see cref="LoadParameter"/> / 失敗時：<see langword="null"/></returns>
		public LoadParameter LoadAllAsyncDirect(string _path, string _partsName, System.Type _fileType, string _tag, LoadEndDelegate _delegate, object _data)
		{
			return this.LoadAllAsyncDirect(_path, _partsName, _fileType, _tag, LoadType.Default, _delegate, _data);
		}
		/// <summary>
		/// 一括非同期ロード処理
		/// </summary>
		/// <param name="_path">ファイルパス名</param>
		/// <param name="_fileType">ファイルタイプ</param>
		/// <param name="_tag">タグ</param>
		/// <param name="_loadType">ロードタイプ</param>
		/// <param name="_delegate">終了デリゲート</param>
		/// <param name="_data">付属データ</param>
		/// <returns>成功時：<see cref="LoadParameter"/> / 失敗時：<see langword="null"/></returns>
		public LoadParameter LoadAllAsyncDirect(string _path, System.Type _fileType, string _tag, LoadType _loadType, LoadEndDelegate _delegate, object _data)
		{
			return this.loadAllAsync(_path, string.Empty, _fileType, _tag, false, _loadType, _delegate, _data);
		}
		/// <summary>
		/// 一括非同期ロード処理
		/// </summary>
		/// <param name="_path">ファイルパス名</param>
		/// <param name="_partsName">部品名</param>
		/// <param name="_fileType">ファイルタイプ</param>
		/// <param name="_tag">タグ</param>
		/// <param name="_loadType">ロードタイプ</param>
		/// <param name="_delegate">終了デリゲート</param>
		/// <param name="_data">付属データ</param>
		/// <returns>成功時：<see cref="LoadParameter"/> / 失敗時：<see langword="null"/></returns>
		public LoadParameter LoadAllAsyncDirect(string _path, string _partsName, System.Type _fileType, string _tag, LoadType _loadType, LoadEndDelegate _delegate, object _data)
		{
			return this.loadAllAsync(_path, _partsName, _fileType, _tag, false, _loadType, _delegate, _data);
		}


        /// <summary>
        /// 一括ロード処理
        /// </summary>
        /// <param name="_path">ファイルパス名</param>
        /// <param name="_fileType">ファイルタイプ</param>
        /// <param name="_tag">タグ</param>
        /// <returns>成功時：<see cref="Object[]"/> / 失敗時：<see langword="null"/></returns>
        public Object[] LoadAll(string _path, System.Type _fileType, string _tag)
		{
			return this.loadAll(_path, _fileType, _tag, true, LoadType.Default);
		}
		/// <summary>
		/// 一括ロード処理
		/// </summary>
		/// <param name="_path">ファイルパス名</param>
		/// <param name="_partsName">部品名</param>
		/// <param name="_fileType">ファイルタイプ</param>
		/// <param name="_tag">タグ</param>
		/// <returns>成功時：<see cref="Object"/> / 失敗時：<see langword="null"/></returns>
		public Object LoadAll(string _path, string _partsName, System.Type _fileType, string _tag)
		{
			return this.LoadAll(_path, _partsName, _fileType, _tag, LoadType.Default);
		}
		/// <summary>
		/// 一括ロード処理
		/// </summary>
		/// <param name="_path">ファイルパス名</param>
		/// <param name="_fileType">ファイルタイプ</param>
		/// <param name="_tag">タグ</param>
		/// <param name="_loadType">ロードタイプ</param>
		/// <returns>成功時：<see cref="Object[]"/> / 失敗時：<see langword="null"/></returns>
		public Object[] LoadAll(string _path, System.Type _fileType, string _tag, LoadType _loadType)
		{
			return this.loadAll(_path, _fileType, _tag, true, _loadType);
		}
		/// <summary>
		/// 一括ロード処理
		/// </summary>
		/// <param name="_path">ファイルパス名</param>
		/// <param name="_partsName">部品名</param>
		/// <param name="_fileType">ファイルタイプ</param>
		/// <param name="_tag">タグ</param>
		/// <param name="_loadType">ロードタイプ</param>
		/// <returns>成功時：<see cref="Object"/> / 失敗時：<see langword="null"/></returns>
		public Object LoadAll(string _path, string _partsName, System.Type _fileType, string _tag, LoadType _loadType)
		{
			Object ret = null;

			// Same as the Direct overload except that bundle search is enabled.
			Object[] result = this.loadAll(_path, _fileType, _tag, true, _loadType);
			if (result == null) { return ret; }
			foreach (Object item in result)
			{
				if (item.name != _partsName) { continue; }
				ret = item;
				break;
			}

			return ret;
		}


		/// <summary>
		/// 一括非同期ロード処理
		/// </summary>
		/// <param name="_path">ファイルパス名</param>
		/// <param name="_fileType">ファイルタイプ</param>
		/// <param name="_tag">タグ</param>
		/// <param name="_delegate">終了デリゲート</param>
		/// <param name="_data">付属データ</param>
		/// <returns>成功時：<see cref="LoadParameter"/> / 失敗時：<see langword="null"/></returns>
		public LoadParameter LoadAllAsync(string _path, System.Type _fileType, string _tag, LoadEndDelegate _delegate, object _data = null)
		{
			return this.loadAllAsync(_path, string.Empty, _fileType, _tag, true, LoadType.Default, _delegate, _data);
		}
		/// <summary>
		/// 一括非同期ロード処理
		/// </summary>
		/// <param name="_path">ファイルパス名</param>
		/// <param name="_partsName">部品名</param>
		/// <param name="_fileType">ファイルタイプ</param>
		/// <param name="_tag">タグ</param>
		/// <param name="_delegate">終了デリゲート</param>
		/// <param name="_data">付属データ</param>
		/// <returns>成功時：<see cref="LoadParameter"/> / 失敗時：<see langword="null"/></returns>
		public LoadParameter LoadAllAsync(string _path, string _partsName, System.Type _fileType, string _tag, LoadEndDelegate _delegate, object _data)
		{
			return this.LoadAllAsync(_path, _partsName, _fileType, _tag, LoadType.Default, _delegate, _data);
		}
		/// <summary>
		/// 一括非同期ロード処理
		/// </summary>
		/// <param name="_path">ファイルパス名</param>
		/// <param name="_fileType">ファイルタイプ</param>
		/// <param name="_tag">タグ</param>
		/// <param name="_loadType">ロードタイプ</param>
		/// <param name="_delegate">終了デリゲート</param>
		/// <param name="_data">付属データ</param>
		/// <returns>成功時：<see cref="LoadParameter"/> / 失敗時：<see langword="null"/></returns>
		public LoadParameter LoadAllAsync(string _path, System.Type _fileType, string _tag, LoadType _loadType, LoadEndDelegate _delegate, object _data)
		{
			return this.loadAllAsync(_path, string.Empty, _fileType, _tag, true, _loadType, _delegate, _data);
		}
		/// <summary>
		/// 一括非同期ロード処理
		/// </summary>
		/// <param name="_path">ファイルパス名</param>
		/// <param name="_partsName">部品名</param>
		/// <param name="_fileType">ファイルタイプ</param>
		/// <param name="_tag">タグ</param>
		/// <param name="_loadType">ロードタイプ</param>
		/// <param name="_delegate">終了デリゲート</param>
		/// <param name="_data">付属データ</param>
		/// <returns>成功時：<see cref="LoadParameter"/> / 失敗時：<see langword="null"/></returns>
		public LoadParameter LoadAllAsync(string _path, string _partsName, System.Type _fileType, string _tag, LoadType _loadType, LoadEndDelegate _delegate, object _data)
		{
			return this.loadAllAsync(_path, _partsName, _fileType, _tag, true, _loadType, _delegate, _data);
		}


        /// <summary>
        /// リソースのキャッシュを取得する。（即リターン）
        /// </summary>
        /// <param name="_fileName">ファイル名</param>
        /// <param name="_fileType">ファイルタイプ</param>
        /// <returns>成功時：<see cref="Object"/> / 失敗時：<see langword="null"/></returns>
        public Object LoadCache(string _fileName, System.Type _fileType)
		{
			// Never loads anything: it returns null unless a tagged entry already exists. Entries
			// from the All variants keep their results in ResultObjects, which LoadCaches returns.
			Object ret = null;


			// The purge runs first, so an entry whose tags are all gone is not returned.
			this.checkAndRemoveCache();


			SrcWork src = searchSrcWork(_fileName, _fileType, srcList);
			if (src == null)
			{
				return ret;
			}


			ret = src.Parameter.ResultObject;


			return ret;
		}
		/// <summary>
		/// リソースのキャッシュを取得する。（即リターン）
		/// </summary>
		/// <param name="_fileName">ファイル名</param>
		/// <param name="_fileType">ファイルタイプ</param>
		/// <returns>成功時：<see cref="Object[]"/> / 失敗時：<see langword="null"/></returns>
		public Object[] LoadCaches(string _fileName, System.Type _fileType)
		{
			Object[] ret = null;


			this.checkAndRemoveCache();


			SrcWork src = searchSrcWork(_fileName, _fileType, srcList);
			if (src == null)
			{
				return ret;
			}


			ret = src.Parameter.ResultObjects;


			return ret;
		}


        /// <summary>
        /// 非同期ロード処理のキャンセル処理
        /// </summary>
        /// <param name="_param">対象のロードパラメータ</param>
        public void LoadAsyncCancel(LoadParameter _param)
		{
			if (_param == null) { return; }


			// Children to re-queue are collected in a separate queue, because requestQueue cannot
			// be changed while it is being enumerated.
			Queue<LoadRequest> queue = new Queue<LoadRequest>();
			foreach (LoadRequest request in this.requestQueue)
			{
				// Matches by reference, so only the exact object returned by LoadAsync or
				// LoadAllAsync is cancelled.
				if (request.Parameter == _param)
				{
					request.Skip = true;
				}


				foreach (LoadRequest child in request.Childs)
				{
					if (child.Parameter == _param)
					{
						child.Skip = true;
					}
					else if (request.Parameter == _param)
					{
						// Other children of the cancelled parent are re-queued on their own.
						this.AddRequest(child, queue);
					}
				}
			}


			// The cancelled parent is skipped by AddRequest, so each orphaned child becomes a
			// queue item or joins another pending request for the same file and type.
			foreach (LoadRequest request in queue)
			{
				this.AddRequest(request, this.requestQueue);
			}


			// If the load is already in flight, its result is unloaded as soon as
			// loadAsyncCallBack completes it.
			this.unloadRequest(_param, this.loadAsyncList);
		}

		/// <summary>
		/// タグに登録されているリソースのアンロードする。
		/// </summary>
		/// <param name="_tag">タグ</param>
		public void Unload(string _tag)
		{
			// Unload(tag) is the same re-queue pattern as LoadAsyncCancel, but requests are
			// matched by tag instead of by parameter.
			Queue<LoadRequest> queue = new Queue<LoadRequest>();
			foreach (LoadRequest request in this.requestQueue)
			{
				if (request.Tag == _tag)
				{
					request.Skip = true;
				}


				foreach (LoadRequest child in request.Childs)
				{
					// Children that are already cancelled are left as they are and are not
					// re-queued.
					if (child.Skip) { continue; }


					if (child.Tag == _tag)
					{
						child.Skip = true;
					}
					else if (request.Skip)
					{
						// Children with other tags under a parent that was just cancelled must
						// still load, so they are re-queued on their own.
						this.AddRequest(child, queue);
					}
				}
			}


			foreach (LoadRequest request in queue)
			{
				this.AddRequest(request, this.requestQueue);
			}


			// Removing the tag from every entry lets the purge below drop each entry that this tag
			// alone was holding.
			foreach (SrcWork src in this.srcList)
			{
				if (!src.TagList.Contains(_tag)) { continue; }
				src.TagList.Remove(_tag);
			}
			// Requests already in flight with this tag are flagged so their results are unloaded
			// once they complete.
			this.unloadRequest(_tag, this.loadAsyncList);


			this.checkAndRemoveCache();
		}
		/// <summary>
		/// 全てのリソースのアンロードする。
		/// </summary>
		public void UnloadAll()
		{
			foreach (LoadRequest request in this.requestQueue)
			{
				request.Skip = true;


				foreach (LoadRequest child in request.Childs)
				{
					if (child.Skip) { continue; }


					child.Skip = true;
				}
			}


			// With every tag list empty, the purge below removes every entry and unloads each
			// bundle after its last entry is gone.
			foreach (SrcWork src in this.srcList)
			{
				src.TagList.Clear();
			}
			// Every in-flight request and its children are flagged, so each result is unloaded as
			// soon as it completes.
			this.unloadRequestAll(this.loadAsyncList);


			this.checkAndRemoveCache();
		}


        /// <summary>
        /// すべてのリソースリクエストをアンロード予約する。
        /// </summary>
        /// <param name="_list">リソースリクエストのリスト</param>
        private void unloadRequestAll(List<LoadRequest> _list)
		{
			if (_list.Count <= 0) { return; }

			for (int i = 0; i < _list.Count; i++)
			{
				LoadRequest request = _list[i];
				request.unloadDelay = true;

				// Children can have children of their own, so the flag is applied recursively down
				// the whole tree.
				this.unloadRequestAll(request.Childs);
			}
		}
        /// <summary>
        /// 指定されたタグを持つリソースリクエストをアンロード予約する。
        /// </summary>
        /// <param name="_tag">タグ</param>
        /// <param name="_list">リソースリクエストのリスト</param>
        private void unloadRequest(string _tag, List<LoadRequest> _list)
		{
			// A null tag flags nothing, so untagged in-flight requests are left to complete.
			if (_tag == null) { return; }
			if (_list.Count <= 0) { return; }

			for (int i = 0; i < _list.Count; i++)
			{
				LoadRequest request = _list[i];
				if (request.Tag == _tag)
				{
					request.unloadDelay = true;
				}

				this.unloadRequest(_tag, request.Childs);
			}
		}
        /// <summary>
        /// 指定されたデータを持つリソースリクエストをアンロード予約する。
        /// </summary>
        /// <param name="_param">アンロード対象のデータ</param>
        /// <param name="_list">リソースリクエストのリスト</param>
        private void unloadRequest(LoadParameter _param, List<LoadRequest> _list)
		{
			if (_param == null) { return; }
			if (_list.Count <= 0) { return; }

			for (int i = 0; i < _list.Count; i++)
			{
				LoadRequest request = _list[i];
				if (request.Parameter == _param)
				{
					request.unloadDelay = true;
				}

				// Children are searched even when the parent does not match, because the cancelled
				// parameter may belong to a merged child.
				this.unloadRequest(_param, request.Childs);
			}
		}
        /// <summary>
        /// リソースをアンロードする。
        /// </summary>
        /// <param name="_fileName">ファイル名</param>
        /// <param name="_fileType">ファイルタイプ</param>
        /// <param name="_tag">タグ</param>
        private void unload(string _fileName, System.Type _fileType, string _tag)
		{
			// Reached from loadAsyncCallBack when a request was flagged with unloadDelay. It
			// cancels matching queued requests, then drops this tag from the cached entry.
			Queue<LoadRequest> queue = new Queue<LoadRequest>();
			foreach (LoadRequest request in this.requestQueue)
			{
				// A request matches only when name, type and tag are all equal.
				if ((request.Parameter.FileName == _fileName) && (request.Parameter.FileType == _fileType) && (request.Tag == _tag))
				{
					request.Skip = true;
				}


				foreach (LoadRequest child in request.Childs)
				{
					if (child.Skip) { continue; }


					if ((child.Parameter.FileName == _fileName) && (child.Parameter.FileType == _fileType) && (child.Tag == _tag))
					{
						child.Skip = true;
					}
					else if (request.Skip)
					{
						this.AddRequest(child, queue);
					}
				}
			}


			foreach (LoadRequest request in queue)
			{
				this.AddRequest(request, this.requestQueue);
			}


			SrcWork src = searchSrcWork(_fileName, _fileType, srcList);
			if (src == null)
			{
				return;
			}


			// If the entry is missing, or this tag does not hold it, nothing is purged and no
			// unused assets are released.
			if (!src.TagList.Contains(_tag))
			{
				return;
			}
			src.TagList.Remove(_tag);


			this.checkAndRemoveCache();

            // Asks Unity to release assets that nothing references any more; this runs only after
            // a tag was actually removed.
            Resources.UnloadUnusedAssets();
        }


        /// <summary>
        /// リソースの登録されたリソースリクエストを処理する
        /// </summary>
        private void updateRequest()
		{
			// The loop runs until the queue is empty, so a request enqueued during the pass, for
			// example by code reacting to Done, is handled in this same Update.
			while (this.requestQueue.Count > 0)
			{
				LoadRequest request = this.requestQueue.Dequeue();
				if (request.Skip) { continue; }


				this.loadRequest(request);
			}


			this.requestQueue.Clear();
		}


		/// <summary>
		/// 更新処理
		/// </summary>
		void Update()
		{
			// Unity calls this once per frame, so queued requests start no later than the next
			// frame.
			this.updateRequest();
		}
	}
}
