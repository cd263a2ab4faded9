/*
 * Loads assets out of Unity AssetBundles that are cached as files under the platform resources
 * cache, with ResourcesLoader as a fallback. Synchronous calls search the bundles kept in the list
 * or open the cache file directly. Asynchronous calls wrap a LoadParameter in a
 * BundleLoadParameter and move it through four queues: request, download, import and load. Update
 * drains the queues, starting a stage coroutine only while no other is counted as running, and
 * each stage either pushes the parameter on or ends it with Done. The coroutines share the bundle
 * list and four running counters, and initialize must run before any queue or the list is used.
 * When compress is set, each loaded TextAsset is turned into a compressed texture by inflateDWT.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace PRIROVEL.Engine
{
	/// <summary>
	/// Per-frame work happens in Update, which moves queued asynchronous loads forward; the
	/// initialize override creates the queues and the bundle list.
	/// </summary>
	public class BundleLoader : SingletonBehaviour<BundleLoader>
	{

		#region パラメータ

		/// <summary>
		/// Update starts a coroutine for a stage only when that stage's counter is below its
		/// capacity; with a capacity of 0 the stage's queue is never drained.
		/// </summary>
		public	int		parallelRequestCapacity		= 16;
		public	int		parallelDownloadCapacity	= 16;
		public	int		parallelImportCapacity		= 16;
		public	int		parallelLoadCapacity		= 16;

		/// <summary>
		/// Counts coroutines of each stage treated as running. Each coroutine adds one on entry and
		/// removes one at its end, and the count is never taken below zero.
		/// </summary>
		private	int		parallelRequestCount		= 0;
		private	int		parallelDownloadCount		= 0;
		private	int		parallelImportCount			= 0;
		private	int		parallelLoadCount			= 0;

		#endregion

		//--------------------------------------

		#region キュー

		private Queue<BundleLoadParameter> requestQueue	= null;
		/// <summary>
		/// Work moves from requestQueue to downloadQueue to importQueue to loadQueue. Each stage
		/// pushes a parameter into exactly one next queue or calls Done, so a parameter sits in at
		/// most one queue at a time.
		/// </summary>
		private Queue<BundleLoadParameter> downloadQueue= null;
	    private	Queue<BundleLoadParameter> importQueue	= null;
		private	Queue<BundleLoadParameter> loadQueue	= null;

		#endregion

		//--------------------------------------

		#region バンドルリスト

		private List<ResourceBundle> bundles = null;

		#endregion

		//--------------------------------------

		#region ファイルパス取得

		public static string GetBundleFilePath(string _name)
		{
			// Path of the cached bundle file. For example, name chara01 gives ResourcesCachePath +
			// /chara01.unity3d. downloadCoroutine saves to this path, and the imports and
			// LoadDownloaded read from it.
			return Platform.ResourcesCachePath + "/" + _name + ".unity3d";
		}

		#endregion

		//--------------------------------------

		private static string getMultiplePrefabName(string _name)
		{
			// Name of the holder prefab that multiple-asset loads read; for example, effects
			// becomes effects_reference. Its MultiObjectHolder lists the objects returned.
			return _name + "_reference";
		}

		//--------------------------------------

		#region イニシャライズ

		protected override void initialize()
		{
			base.initialize();

			// The queues and the bundle list exist only after this runs. Load, LoadAll,
			// ContainBundle and RemoveBundle return early while bundles is still null.
			requestQueue = new Queue<BundleLoadParameter>();
			downloadQueue= new Queue<BundleLoadParameter>();
			importQueue = new Queue<BundleLoadParameter>();
			loadQueue = new Queue<BundleLoadParameter>();

			bundles = new List<ResourceBundle>();
		}

		#endregion

		//--------------------------------------

		#region ファイルロード

		public Object Load(string _fileName, Type _fileType, bool _compress, LoadType _loadType, BundleInfo _bundleInfo, bool _bundleCache)
		{
			// Returns the asset from the first cached bundle, in list order, whose Load gives
			// non-null. A bundle that contains the name but yields null for the requested type
			// lets the search continue.
			Object result = null;

			if (bundles == null) {
				return result;
			}

			// 既にインポートされているバンドルから該当アセットを探す
			foreach (ResourceBundle bundle in bundles) {
				if (bundle == null) {
					continue;
				} else if (bundle.Instance == null) {
					continue;
				} else if (!bundle.Instance.Contains(_fileName)) {
					continue;
				}
				result = bundle.Instance.Load(_fileName, _fileType);
				if (result != null) {
					// With compress set, the asset is replaced by the texture inflateDWT builds
					// from it; an asset that is not a TextAsset becomes null here.
					if (_compress && result != null) {
						result = inflateDWT(result, _fileName);
					}
					return result;
				}
			}

			// アセットがまだインポートされていない
			result = ResourcesLoader.Instance.Load(_fileName, _fileType, _loadType);
			if (_compress && result != null) {
				result = inflateDWT(result, _fileName);
			}
			return result;
		}

		#endregion

		//--------------------------------------

		#region アセットロード（マルチプル）

		/// <summary>
		/// ファイルロード関数（マルチプル向け）
		/// </summary>
		public Object[] LoadAll(string _path, Type _fileType, bool _compress, LoadType _loadType, BundleInfo _bundleInfo, bool _bundleCache)
		{
			// Unlike Load, every cached bundle containing the path is checked without stopping, so
			// the last one whose holder prefab has a MultiObjectHolder sets the result. With no
			// such bundle, null is returned and ResourcesLoader is not consulted.
			Object[] result = null;

			if (bundles == null) {
				return result;
			}

			// 既にインポートされているバンドルから該当アセットを探す
			foreach (ResourceBundle bundle in bundles) {
				if (bundle == null) {
					continue;
				} else if (bundle.Instance == null) {
					continue;
				} else if (!bundle.Instance.Contains(_path)) {
					continue;
				}
				// The Contains test uses the plain path, but the asset read is the path plus
				// _reference, so a bundle is used only when it reports both names.
				Object tmpObject = bundle.Instance.Load(getMultiplePrefabName(_path), typeof(GameObject));
				if (tmpObject != null) {
					GameObject tmpObj = tmpObject as GameObject;
					if (tmpObj != null) {
						MultiObjectHolder tmpHolder = tmpObj.GetComponent<MultiObjectHolder>();
						if (tmpHolder != null) {
							result = tmpHolder.objects.ToArray();
							if (_compress && result != null) {
								List<Object> tmpList = new List<Object>();
								for (int j=0; j<result.Length; j++) {
									// Each listed object is inflated under its own object name,
									// not the requested path, and the holder's order is kept.
									tmpList.Add( inflateDWT(result[j], result[j].name) );
								}
								result = tmpList.ToArray();
								tmpList.Clear();
								tmpList = null;
							}
						}
						tmpHolder = null;
					}
					tmpObj = null;
				}
			}

			return result;
		}

		#endregion

		//--------------------------------------

		#region ファイル（ダウンロード済み）ロード

		/// <summary>
		/// ファイルロード関数
		/// </summary>
		public Object LoadDownloaded(string _fileName, Type _fileType, bool _compress, BundleInfo _bundleInfo, bool _bundleCache)
		{
			// A bundle not yet in the list is opened from its cache file, read once, and then
			// either added to the list or unloaded. A bundle already in the list by name is read
			// in place.
			Object result = null;

			// ファイルが存在するか調べる
			if (!ContainBundle(_bundleInfo.Name)) {
				AssetBundle tmpBundle = null;
				string filePath = GetBundleFilePath(_bundleInfo.Name);
				if (!File.Exists(filePath)) {
					DebugViewer.LogWarning("bundleLoader.LoadDownloaded: not found file. " + _fileName);
					return result;
				}
				// Opens the file that downloadCoroutine saved; a missing file or a failed open
				// returns null with a warning.
				tmpBundle = AssetBundle.CreateFromFile(filePath);
				if (tmpBundle == null) {
					DebugViewer.LogWarning("bundleLoader.LoadDownloaded: not found assetbundle. " + _fileName);
					return result;
				}
				// The name set here is what ContainBundle, RemoveBundle and the name checks below
				// match on.
				tmpBundle.name = _bundleInfo.Name;
				result = tmpBundle.Load(_fileName, _fileType);
				if (_compress && result != null) {
					result = inflateDWT(result, _fileName);
				}
				// With _bundleCache the opened bundle joins the list, and addBundle first replaces
				// any bundle with the same name. Otherwise the bundle is unloaded with false,
				// which leaves the asset already read in place.
				if (_bundleCache) {
					addBundle(tmpBundle);
				} else {
					tmpBundle.Unload(false);
				}
			} else {

				// 既にインポートされているバンドルから該当アセットを探す
				AssetBundle tmpBundle = null;
				// Searched from the end, so the most recently added bundle with this name that
				// contains the asset is used.
				for (int i=bundles.Count-1; i>=0; i--) {
					ResourceBundle bundle = bundles[i];
					if (bundle == null) {
						continue;
					} else if (bundle.Instance == null) {
						continue;
					} else if (bundle.Instance.name != _bundleInfo.Name) {
						continue;
					} else if (!bundle.Instance.Contains(_fileName)) {
						continue;
					}
					tmpBundle = bundle.Instance;
					break;
				}
				if (tmpBundle == null) {
					DebugViewer.LogWarning("bundleLoader.LoadDownloaded: not found assetbundle." + _fileName);
					return result;
				}
				result = tmpBundle.Load(_fileName, _fileType);
				if (_compress && result != null) {
					result = inflateDWT(result, _fileName);
				}
			}
			return result;
		}

		#endregion

		//--------------------------------------

		#region アセットロード（ダウンロード済みマルチプル）

		/// <summary>
		/// ファイルロード関数（マルチプル向け）
		/// </summary>
		public Object[] LoadAllDownloaded(string _fileName, Type _fileType, bool _compress, BundleInfo _bundleInfo, bool _bundleCache)
		{
			// Takes the same two paths as LoadDownloaded but reads the _reference holder prefab
			// and returns its object list. Each entry is inflated when compress is set, and a
			// missing holder component leaves the result null.
			Object[] result = null;

			// ファイルが存在するか調べる
			if (!ContainBundle(_bundleInfo.Name)) {
				AssetBundle tmpBundle = null;
				string filePath = GetBundleFilePath(_bundleInfo.Name);
				if (!File.Exists(filePath)) {
					DebugViewer.LogWarning("bundleLoader.LoadAllDownloaded: not found file. " + _fileName);
					return result;
				}
				tmpBundle = AssetBundle.CreateFromFile(filePath);
				if (tmpBundle == null) {
					DebugViewer.LogWarning("bundleLoader.LoadAllDownloaded: not found assetbundle. " + _fileName);
					return result;
				}
				tmpBundle.name = _bundleInfo.Name;
				Object tmpObject = tmpBundle.Load(getMultiplePrefabName(_fileName), typeof(GameObject));
				// The bundle is cached or unloaded after the group prefab is read from it.
				if (_bundleCache) {
					addBundle(tmpBundle);
				} else {
					tmpBundle.Unload(false);
				}
				// Unload(false) leaves objects already loaded from the bundle in place, so
				// tmpObject can still be inspected after the bundle was unloaded above.
				if (tmpObject == null) {
					DebugViewer.LogWarning("bundleLoader.LoadAllDownloaded: Not get assetbundle. " + _fileName);
					return result;
				}
				GameObject tmpObj = tmpObject as GameObject;
				if (tmpObj == null) {
					DebugViewer.LogWarning("bundleLoader.LoadAllDownloaded: Not get assetbundle." + _fileName);
					return result;
				}
				MultiObjectHolder tmpHolder = tmpObj.GetComponent<MultiObjectHolder>();
				if (tmpHolder != null) {
					result = tmpHolder.objects.ToArray();
				}
				if (_compress && result != null) {
					List<Object> tmpList = new List<Object>();
					for (int j=0; j<result.Length; j++) {
						tmpList.Add( inflateDWT(result[j], result[j].name) );
					}
					result = tmpList.ToArray();
					tmpList.Clear();
					tmpList = null;
				}
				tmpHolder = null;
				tmpObj = null;
				tmpObject = null;
			} else {

				// 既にインポートされているバンドルから該当アセットを探す
				AssetBundle tmpBundle = null;
				for (int i=bundles.Count-1; i>=0; i--) {
					ResourceBundle bundle = bundles[i];
					if (bundle == null) {
						continue;
					} else if (bundle.Instance == null) {
						continue;
					} else if (bundle.Instance.name != _bundleInfo.Name) {
						continue;
					} else if (!bundle.Instance.Contains(_fileName)) {
						continue;
					}
					tmpBundle = bundle.Instance;
					break;
				}
				if (tmpBundle == null) {
					DebugViewer.LogWarning("bundleLoader.LoadAllDownloaded: not found assetbundle." + _fileName);
					return result;
				}
				// On this path the bundle came from the list, so it is never unloaded here
				// whatever _bundleCache says.
				Object tmpObject = tmpBundle.Load(getMultiplePrefabName(_fileName), typeof(GameObject));
				if (tmpObject == null) {
					DebugViewer.LogWarning("bundleLoader.LoadAllDownloaded: Not get assetbundle." + _fileName);
					return result;
				}
				GameObject tmpObj = tmpObject as GameObject;
				if (tmpObj == null) {
					DebugViewer.LogWarning("bundleLoader.LoadAllDownloaded: Not get assetbundle." + _fileName);
					return result;
				}
				MultiObjectHolder tmpHolder = tmpObj.GetComponent<MultiObjectHolder>();
				if (tmpHolder != null) {
					result = tmpHolder.objects.ToArray();
				}
				if (_compress && result != null) {
					List<Object> tmpList = new List<Object>();
					for (int j=0; j<result.Length; j++) {
						tmpList.Add( inflateDWT(result[j], result[j].name) );
					}
					result = tmpList.ToArray();
					tmpList.Clear();
					tmpList = null;
				}
				tmpHolder = null;
				tmpObj = null;
				tmpObject = null;
			}
			return result;
		}

		#endregion

		//--------------------------------------

		//=========================================================
		// 非同期ロード部
		//=========================================================

		#region アセットロード（非同期）

		/// <summary>
		/// ファイルロード関数（非同期）
		/// </summary>
		public LoadParameter LoadAsync(string _downloadBaseUrl, string _fileName, Type _fileType, bool _compress, LoadType _loadType, BundleInfo _bundleInfo, bool _bundleCache, LoadEndDelegate _delegate, object _data)
		{
			// Returns the LoadParameter at once. The caller follows its progress and result there,
			// while the work runs frame by frame through the queues.
			LoadParameter parameter = new LoadParameter();
			parameter.Create(_fileName, string.Empty, _fileType, LoadKind.Normal, _loadType, _delegate, _data);

			//--------------------------------------

			parameter.Begin();

			BundleLoadParameter loadParameter = new BundleLoadParameter();
			loadParameter.bundleCache = _bundleCache;
			loadParameter.compress = _compress;
			loadParameter.parameter = parameter;
			// The URL joins base, DownloadPath and name with no separator between the first two.
			// For example, base B/, path x and name y give B/x/y.unity3d, so the base must end in
			// a slash or the path start with one.
			loadParameter.url = _downloadBaseUrl + _bundleInfo.DownloadPath + "/" + _bundleInfo.Name + ".unity3d";
			loadParameter.bundleInfo = _bundleInfo;

			//--------------------------------------

			pushRequest(loadParameter);

			return parameter;
		}

		#endregion

		//--------------------------------------

		#region アセットロード（非同期マルチプル用）

		/// <summary>
		/// ファイルロード関数（非同期マルチプル用）
		/// </summary>
		public LoadParameter LoadAllAsync(string _downloadBaseUrl, string _path, Type _fileType, bool _compress, LoadType _loadType, BundleInfo _bundleInfo, bool _bundleCache, LoadEndDelegate _delegate, object _data)
		{
			LoadParameter parameter = new LoadParameter();
			// Same as LoadAsync except for LoadKind.All, which makes loadAssetCoroutine read the
			// _reference holder prefab and fill ResultObjects instead of ResultObject.
			parameter.Create(_path, string.Empty, _fileType, LoadKind.All, _loadType, _delegate, _data);

			//--------------------------------------

			parameter.Begin();

			BundleLoadParameter loadParameter = new BundleLoadParameter();
			loadParameter.bundleCache = _bundleCache;
			loadParameter.compress = _compress;
			loadParameter.parameter = parameter;
			loadParameter.url = _downloadBaseUrl + _bundleInfo.DownloadPath + "/" + _bundleInfo.Name + ".unity3d";
			loadParameter.bundleInfo = _bundleInfo;

			//--------------------------------------

			pushRequest(loadParameter);

			return parameter;
		}

		#endregion

		//=========================================================
		// スタック管理
		//=========================================================

		#region スタック管理

		private void pushRequest(BundleLoadParameter _parameter)
		{
			// The queues are plain FIFO queues. Each push appends, each pop returns the oldest
			// entry or null when empty, and Update treats null as nothing to start.
			requestQueue.Enqueue(_parameter);
		}

		//--------------------------------------

		private BundleLoadParameter popRequest()
		{
			BundleLoadParameter result = null;
			if (requestQueue.Count <= 0) {
				return result;
			}
			result = requestQueue.Dequeue();
			return result;
		}

		//--------------------------------------

		private void pushDownload(BundleLoadParameter _parameter)
		{
			downloadQueue.Enqueue(_parameter);
		}

		//--------------------------------------

		private BundleLoadParameter popDownload()
		{
			BundleLoadParameter result = null;
			if (downloadQueue.Count <= 0) {
				return result;
			}
			result = downloadQueue.Dequeue();
			return result;
		}

		//--------------------------------------

	    private void pushImport(BundleLoadParameter _parameter)
		{
			importQueue.Enqueue(_parameter);
		}
		
		//--------------------------------------

	    private BundleLoadParameter popImport()
		{
			BundleLoadParameter result = null;
			if (importQueue.Count <= 0) {
				return result;
			}
			result = importQueue.Dequeue();
			return result;
		}
		
		//--------------------------------------

		private void pushLoad(BundleLoadParameter _parameter)
		{
			loadQueue.Enqueue(_parameter);
		}
		
		//--------------------------------------

		private BundleLoadParameter popLoad()
		{
			BundleLoadParameter result = null;
			if (loadQueue.Count <= 0) {
				return result;
			}
			result = loadQueue.Dequeue();
			return result;
		}

		//--------------------------------------


		#region バンドルのキャッシュ操作

		//--------------------------------------

		private void addBundle(AssetBundle _bundle)
		{
			// Any bundle with the same name is unloaded first through RemoveBundle, with its
			// loaded objects, and the new one is appended. Searches that walk from the end
			// therefore reach it before older entries.
			if (_bundle == null) {
				return;
			}
			if (bundles == null) {
				return;
			}
			RemoveBundle(_bundle.name);
			ResourceBundle bundle = new ResourceBundle();
			bundle.Instance = _bundle;
			bundles.Add(bundle);
		}

		//--------------------------------------

		public void RemoveBundle(string _bundleName)
		{
			if (bundles == null) {
				return;
			}
			// Only the first entry with this name is unloaded, using Unload(true), which also
			// destroys objects loaded from it. The entry itself is not removed from the list.
			foreach (ResourceBundle bundle in bundles) {
				if (bundle == null) {
					continue;
				} else if (bundle.Instance == null) {
					continue;
				} else if (bundle.Instance.name != _bundleName) {
					continue;
				}
				bundle.Instance.Unload(true);
				break;
			}
		}

		//--------------------------------------

		public bool ContainBundle(string _bundleName)
		{
			// Matches on the bundle's name property, which the loaders set to BundleInfo.Name;
			// entries without a bundle are ignored.
			bool result = false;
			if (bundles == null) {
				return result;
			}
			foreach (ResourceBundle bundle in bundles) {
				if (bundle == null) {
					continue;
				} else if (bundle.Instance == null) {
					continue;
				} else if (bundle.Instance.name != _bundleName) {
					continue;
				}
				result = true;
				break;
			}
			return result;
		}

		#endregion

		//=========================================================

		//--------------------------------------
		// リクエスト
		//--------------------------------------

		private bool doDownload(string _bundleName)
		{
			bool doDL = false;
			string filePath = GetBundleFilePath(_bundleName);
			// A download is needed only when no cache file exists. File contents and size are not
			// checked here, so any existing file skips the download.
			doDL = !File.Exists(filePath);
			return doDL;
		}

		//--------------------------------------

		private IEnumerator requestCoroutine(BundleLoadParameter _bundleLoadParameter)
		{
			// ★★カウント開始★★
			parallelRequestCount++;

			//---------------------
			// 初期設定
			//---------------------

			BundleInfo bundleInfo = _bundleLoadParameter.bundleInfo;
			LoadParameter loadParameter = _bundleLoadParameter.parameter;

			//---------------------
			// 計測（開始）
			//---------------------

			loadParameter.RequestStartTime = Time.realtimeSinceStartup;

			// Keeps the counter raised across at least one frame, during which Update starts no
			// other stage.
			yield return null;

			//---------------------
			// ロード処理
			//---------------------

			// 終了フラグ
			bool isDone = false;

			// エラー情報
			LoadErroeType loadErrorType = LoadErroeType.None;

			// 失敗フラグ
			bool isFailed = false;

			// エラー情報
			string error = string.Empty;

			//---------

			// リクエスト開始
			bool doDownloadFlg = doDownload(bundleInfo.Name);
			// With no cache file, the parameter goes to download. With a file, DownloadOnly
			// finishes here successfully and every other load type goes to import.
			if (doDownloadFlg) {
				// ダウンロードする場合はダウンロードキューにプッシュ
				pushDownload(_bundleLoadParameter);

			} else if (loadParameter.LoadType == LoadType.DownloadOnly) {
				// ダウンロード先読みの場合は処理を終了
				isDone = true;

			} else if (loadParameter.LoadType == LoadType.DownloadAndImport) {
				// インポート先読みの場合はインポートキューにプッシュ
				pushImport(_bundleLoadParameter);

			} else {
				// インポートキューにプッシュ
				pushImport(_bundleLoadParameter);
			}

			//---------------------
			// 計測（終了）
			//---------------------

			loadParameter.RequestEndTime = Time.realtimeSinceStartup;

			//---------------------
			// 終了処理
			//---------------------

			if (isDone) {
				// Only the DownloadOnly case with an existing file ends here; the other branches
				// leave Done to a later stage.
				loadParameter.Done(isFailed, loadErrorType, error);
			}

			// ★★カウント終了★★
			if (parallelRequestCount > 0) {
				parallelRequestCount--;
			}
		}

		//=========================================================
		// ダウンロード
		//=========================================================

		private IEnumerator downloadCoroutine(BundleLoadParameter _bundleLoadParameter)
		{
			// ★★カウント開始★★
			parallelDownloadCount++;


			//---------------------
			// 初期設定
			//---------------------

			string url = _bundleLoadParameter.url;
			BundleInfo bundleInfo = _bundleLoadParameter.bundleInfo;
			LoadParameter loadParameter = _bundleLoadParameter.parameter;

			//---------------------
			// 計測（開始）
			//---------------------

			loadParameter.DownloadStartTime = Time.realtimeSinceStartup;


			//---------------------
			// ダウンロード処理
			//---------------------

			GameEnvironment env = SingletonBehaviour<ApplicationInfomation>.Instance.Environment;
			// ResourceRetry is the total number of attempts, not extra ones: with 3 the loop makes
			// at most 3 requests. With 0 it makes none, and the parameter goes on to import, or to
			// Done for DownloadOnly.
			int		retry					= env.ResourceRetry;
			float	timeout					= env.ResourceTimeout;
			float	wait					= env.ResourceWait;

			string	proxyHost				= env.ProxyHost;
			int		proxyPort				= env.ProxyPort;

			string	applicationVersion		= SingletonBehaviour<ApplicationInfomation>.Instance.ApplicationVersion;
			string	applicationKey			= env.ApplicationKey;

			//---------


			// リクエスト開始
			UrlRequestor	urlRequestor		= null;

			// 終了フラグ
			bool			isDone				= false;

			// エラー情報
			LoadErroeType	loadErrorType		= LoadErroeType.None;

			// 失敗フラグ
			bool			isFailed			= false;

			// タイムアウトフラグ
			bool			isDownloadTimeout	= false;

			// エラー情報
			string			error				= string.Empty;

			// ダウンロード回数
			int				downloadCount		= 0;

			//---------

			while (downloadCount < retry) {

				//---------------------

				isDone				= false;
				// Each attempt clears the previous attempt's outcome, so if every attempt fails,
				// only the last one's failure is reported.
				isFailed			= false;
				loadErrorType		= LoadErroeType.None;
				isDownloadTimeout	= false;
				error				= string.Empty;

				//---------------------

				if (downloadCount > 0) {
					DebugViewer.LogWarning(url + "bundleLoader retry.( " + downloadCount + ")");
					// Waits ResourceWait seconds before every attempt after the first.
					yield return new WaitForSeconds(wait);
				}

				//---------------------

				urlRequestor = new UrlRequestor(proxyHost, proxyPort, url, null, false);
				urlRequestor.RequestApplicationVersion	= applicationVersion;
				urlRequestor.RequestApplicationKey		= applicationKey;
				urlRequestor.RequestCookieCollection	= null;

				//---------------------

				float waitTime			= 0;
				urlRequestor.Request();

				//---------------------

				float	tmpStartTime	= Time.realtimeSinceStartup;
				float	tmpProgress		= 0;

				while (urlRequestor.IsDone == false) {

					//---------------------
					// リクエストの進捗が
					// 一定時間変わらない場合はタイムアウト
					//--------------------

					if (tmpProgress != urlRequestor.Progress) {
						// The stall timer restarts whenever Progress changes, so timeout limits
						// time without progress rather than total time. With timeout 10 and
						// progress stuck at 0.4 from t=3, the attempt times out at t=13, while a
						// slow download whose progress keeps moving never does. A timeout of 0 or
						// less disables the check.
						tmpStartTime = Time.realtimeSinceStartup;
					}
					tmpProgress = urlRequestor.Progress;
					waitTime = Time.realtimeSinceStartup - tmpStartTime;

					//---------------------

					if (timeout > 0 && waitTime >= timeout) {
						isDownloadTimeout = true;
						break;
					}

					//---------------------

					loadParameter.DownloadProgress = urlRequestor.Progress;

					// A failed request ends the wait at once; the check after the loop records it
					// as OtherError.
					if (urlRequestor.IsFailed) {
						break;
					}
					yield return null;
				}

				if (isDownloadTimeout) {

					//---------------------
					// ダウンロードタイムアウト処理
					//---------------------

					isFailed		= true;
					loadErrorType	= LoadErroeType.DownloadTimeout;
					isDone			= true;
					error			= url + " BundleLoader timeout.";
					DebugViewer.LogWarning(error);

				} else if (urlRequestor.IsFailed) {

					//---------------------
					// ダウンロード失敗処理
					//---------------------

					isFailed		= true;
					loadErrorType	= LoadErroeType.OtherError;
					isDone			= true;
					error			= url + " " + urlRequestor.Error;
					DebugViewer.LogWarning(error);

				} else {

					//---------------------
					// ロード処理
					//---------------------

					// 100%値を管理するためにわざわざした
					loadParameter.DownloadProgress = 1.0f;

					//---------------------

					if (bundleInfo.Size != urlRequestor.ResponceBytes.Length) {
						// Any difference from BundleInfo.Size fails the attempt, which is then
						// retried; for example, 1,200,000 bytes received against 1,250,000
						// expected. The comparison uses the received bytes before inflation.
						isFailed		= true;
						loadErrorType	= LoadErroeType.MismatchDownloadSize;
						isDone			= true;
						error			= "BundleLoader size unmatch. (downloaded " + urlRequestor.ResponceBytes.Length.ToString("#,0") + "bytes / bundleInfo " + bundleInfo.Size.ToString("#,0") + "bytes)";
						DebugViewer.LogWarning(error);

					} else if (urlRequestor.ResponceBytes != null && urlRequestor.ResponceBytes.Length > 0) {

						// ダウンロードデータを保存
						string filePath = GetBundleFilePath(bundleInfo.Name);
						// The bytes are inflated before saving, so the cache file holds the
						// expanded bundle that the import and LoadDownloaded read. If inflation
						// fails, the error is logged and the received bytes are saved unchanged.
						byte[] bytes = urlRequestor.ResponceBytes;

						//---------------------

						// インスタンス作成
						AssetInflatePlugin inflater = new AssetInflatePlugin();
						// インフレイト命令
						inflater.Flate(ref bytes);
						// コルーチンの終了を待つ
						while (!inflater.IsDone) {
							// Polls once per frame until the plugin reports done.
							yield return null;
						}
						// エラー
						if (inflater.IsFailed) {
							Debug.LogError(inflater.Error);
						} else {
							bytes = inflater.Bytes;
						}
						// インスタンス破棄
						inflater.Dispose();
						inflater = null;

						//---------------------

						// ファイルを保存
						if (Media.SaveBinary(filePath, bytes) == false) {
							// エラー
							isFailed		= true;
							loadErrorType	= LoadErroeType.OtherError;
							isDone			= true;
							error			= "BundleLoader save failed.";
							DebugViewer.LogWarning(error);
						} else {
							// A successful save is the only early exit from the retry loop, and it
							// leaves isDone false, which sends the parameter to import below.
							break;
						}
					}
				}


				//---------------------
				// ループカウント管理部
				//---------------------

				// ダウンロード回数を増やす
				downloadCount++;
			}

			//---------------------
			// ダウンロードのみにしている場合の処理
			//---------------------

			if (loadParameter.LoadType == LoadType.DownloadOnly) {
				// DownloadOnly finishes here whatever the outcome, passing the last attempt's
				// failure state to Done.
				isDone = true;
			}

			//---------------------
			// 計測（終了）
			//---------------------

			loadParameter.DownloadEndTime = Time.realtimeSinceStartup;


			//---------------------
			// 終了処理
			//---------------------

			if (isDone) {
				// Failures reach Done here. A completed download, or a loop that ended without
				// setting isDone, goes on to import.
				loadParameter.Done(isFailed, loadErrorType, error);

			} else {
				// 終了でなければインポートフェイズへ
				pushImport(_bundleLoadParameter);
			}

			//---------------------
			// ★★カウント終了★★
			if (parallelDownloadCount > 0) {
				parallelDownloadCount--;
			}
		}

		//=========================================================
		// インポート
		//=========================================================

		private IEnumerator importCoroutine(BundleLoadParameter _bundleLoadParameter)
		{
			// ★★カウント★★
			parallelImportCount++;

			//---------------------
			// 初期設定
			//---------------------

			BundleInfo bundleInfo = _bundleLoadParameter.bundleInfo;
			LoadParameter loadParameter = _bundleLoadParameter.parameter;

			//---------------------
			// 計測（開始）
			//---------------------

			loadParameter.ImportStartTime = Time.realtimeSinceStartup;

			// As in requestCoroutine, the counter stays raised across a frame before any work is
			// done.
			yield return null;

			//---------------------
			// インポート処理
			//---------------------

			// 終了フラグ
			bool isDone = false;

			// エラー情報
			LoadErroeType loadErrorType = LoadErroeType.None;

			// 失敗フラグ
			bool isFailed = false;

			// エラー情報
			string error = string.Empty;

			//---------------------

			if (!ContainBundle(bundleInfo.Name)) {

				//---------------------
				// 環境設定取得
				//---------------------
				GameEnvironment env = SingletonBehaviour<ApplicationInfomation>.Instance.Environment;

				//---------------------
				// キャッシュファイルから読込
				//---------------------

				string url = "file://" + GetBundleFilePath(bundleInfo.Name);
				WWWImportor importor = new WWWImportor(url, bundleInfo.Name, this);
				importor.Timeout		= env.ResourceTimeout;
				importor.Retry			= env.ResourceRetry;
				importor.RetryWait		= env.ResourceWait;

				//---------------------
				// アセットバンドルをインポート
				//---------------------
				yield return StartCoroutine(importor.Import());

				//---------------------
				// インポート処理終了
				//---------------------
				if (importor.IsTimeout) {
					// タイムアウト処理
					isFailed		= true;
					loadErrorType	= LoadErroeType.ImportTimeout;
					isDone			= true;
					error			= "BundleLoader import timeout.";

				} else if (importor.IsFailed) {
					// 失敗
					isFailed		= true;
					loadErrorType	= LoadErroeType.OtherError;
					isDone			= true;
					error			= "BundleLoader import failed.";

				} else if (importor.IsCacheHit) {

					// キャッシュ済み
					if (!_bundleLoadParameter.bundleCache) {
						// On a cache hit with bundleCache off, the list is scanned from the end
						// without stopping, so the lowest-index bundle containing the file is
						// kept; with matches at indexes 1 and 3, index 1 wins. If none is found,
						// the load stage gets no bundle and falls back to ResourcesLoader. With
						// bundleCache on, nothing is set here because loadAssetCoroutine searches
						// the list itself.
						AssetBundle tmpBundle = null;
						for (int i=bundles.Count-1; i>=0; i--) {
							ResourceBundle bundle = bundles[i];
							if (bundle == null) {
								continue;
							} else if (bundle.Instance == null) {
								continue;
							} else if (!bundle.Instance.Contains(loadParameter.FileName)) {
								continue;
							}
							tmpBundle = bundle.Instance;
						}
						_bundleLoadParameter.tmpBundle = tmpBundle;
						// A bundle found in the list is shared, so it is kept loaded after the load.
						_bundleLoadParameter.bundleCache = tmpBundle != null;
					}
				} else if (importor.AssetBundle == null) {

					// 失敗
					isFailed		= true;
					loadErrorType	= LoadErroeType.OtherError;
					isDone			= true;
					error			= "BundleLoader import empty.";

				} else {

					// 成功
					importor.AssetBundle.name = bundleInfo.Name;
					// A cached bundle goes into the list. Otherwise it is held only in tmpBundle,
					// and loadAssetCoroutine unloads it after a successful read.
					if (_bundleLoadParameter.bundleCache) {
						addBundle(importor.AssetBundle);
					} else {
						_bundleLoadParameter.tmpBundle = importor.AssetBundle;
					}
				}

			} else {
				// The bundle is already listed by name, but the bundle to read from is chosen by
				// file name with the same lowest-index search as above.
				if (!_bundleLoadParameter.bundleCache) {
					AssetBundle tmpBundle = null;
					for (int i=bundles.Count-1; i>=0; i--) {
						ResourceBundle bundle = bundles[i];
						if (bundle == null) {
							continue;
						} else if (bundle.Instance == null) {
							continue;
						} else if (!bundle.Instance.Contains(loadParameter.FileName)) {
							continue;
						}
						tmpBundle = bundle.Instance;
					}
					_bundleLoadParameter.tmpBundle = tmpBundle;
					// A bundle found in the list is shared, so it is kept loaded after the load.
					_bundleLoadParameter.bundleCache = tmpBundle != null;
				}
			}

			//---------------------
			// インポートのみにしている場合の処理
			//---------------------

			if (loadParameter.LoadType == LoadType.DownloadAndImport) {
				// DownloadAndImport stops after import, reporting any failure set above.
				isDone = true;
			}

			//---------------------
			// 計測（終了）
			//---------------------

			loadParameter.ImportEndTime = Time.realtimeSinceStartup;

			//---------------------
			// 終了処理
			//---------------------

			if (isDone) {
				// tmpBundle is cleared before Done, so a finished parameter no longer refers to a
				// bundle; unfinished parameters move on to the load queue.
				_bundleLoadParameter.tmpBundle = null;
				loadParameter.Done(isFailed, loadErrorType, error);

			} else {
				// ロードキューへプッシュ
				pushLoad(_bundleLoadParameter);
			}

			//---------------------
			// ★★カウント終了★★
			if (parallelImportCount > 0) {
				parallelImportCount--;
			}
		}

		//=========================================================
		// ロード
		//=========================================================

		private IEnumerator loadCoroutine(BundleLoadParameter _bundleLoadParameter)
		{
			// ★★カウント★★
			parallelLoadCount++;

			//---------------------
			// 初期設定
			//---------------------
			
			LoadParameter loadParameter = _bundleLoadParameter.parameter;

			//---------------------
			// 計測（開始）
			//---------------------
			
			loadParameter.LoadStartTime = Time.realtimeSinceStartup;

			//---------------------
			// ロードする
			//---------------------
			
			bool isDone = false;
			bool isFailed = false;
			LoadErroeType loadErrorType = LoadErroeType.None;
			string error = string.Empty;

			//---------------------
			// ロード
			//---------------------

			yield return StartCoroutine(loadAssetCoroutine(_bundleLoadParameter));

			//---------------------
			// 一時バンドルの参照を外す
			//---------------------

			_bundleLoadParameter.tmpBundle = null;

			//---------------------
			// 終了
			//---------------------

			isDone = true;

			// Failure is decided only by both results being null. A timeout or empty read in
			// loadAssetCoroutine falls through to the ResourcesLoader fallback, so it counts as
			// failed only when that also returns nothing.
			if (loadParameter.ResultObject == null && loadParameter.ResultObjects == null) {
				isFailed = true;
				loadErrorType = LoadErroeType.OtherError;
				error = "Bundleloader load empty.";
			}

			if (isDone) {
				loadParameter.Done(isFailed, loadErrorType, error);
			}

			//---------------------
			// 計測（終了）
			//---------------------
			
			loadParameter.LoadEndTime = Time.realtimeSinceStartup;

			//---------------------
			// ★★カウント★★
			if (parallelLoadCount > 0) {
				parallelLoadCount--;
			}
		}

		//---------------------

		private IEnumerator loadAssetCoroutine(BundleLoadParameter _bundleLoadParameter)
		{
			//---------------------
			// 初期設定
			//---------------------

			LoadParameter loadParameter = _bundleLoadParameter.parameter;
			bool compress = _bundleLoadParameter.compress;
			GameEnvironment env = SingletonBehaviour<ApplicationInfomation>.Instance.Environment;
			float timeout = env.ResourceTimeout;

			//---------------------

			AssetBundle assetBundle = null;
			// With bundleCache, the bundle is found in the list by file name, keeping the
			// lowest-index match as in importCoroutine. Otherwise the bundle handed over in
			// tmpBundle is used, and a null bundle skips straight to the ResourcesLoader fallback.
			if (_bundleLoadParameter.bundleCache) {
				for (int i=bundles.Count-1; i>=0; i--) {
					ResourceBundle bundle = bundles[i];
					if (bundle == null) {
						continue;
					} else if (bundle.Instance == null) {
						continue;
					} else if (!bundle.Instance.Contains(loadParameter.FileName)) {
						continue;
					}
					assetBundle = bundle.Instance;
				}
			} else {
				assetBundle = _bundleLoadParameter.tmpBundle;
			}
			if (assetBundle != null) {

				//---------------------
				// インポートしたバンドルからロードする
				//---------------------

				AssetBundleRequest abRequest = null;

				bool isTimeout = false;
				float elapsedTime = 0;
				// This timeout counts total time since LoadAsync started, unlike the download's
				// stall timer.
				float startTime = Time.realtimeSinceStartup;

				if (loadParameter.LoadKind == LoadKind.All) {
					// LoadKind.All requests the _reference holder prefab as a GameObject; Normal
					// requests the asset under the caller's type.
					abRequest = assetBundle.LoadAsync(getMultiplePrefabName(loadParameter.FileName), typeof(GameObject));
				} else {
					abRequest = assetBundle.LoadAsync(loadParameter.FileName, loadParameter.FileType);
				}

				while (!abRequest.isDone) {

					if (timeout > 0) {
						elapsedTime = Time.realtimeSinceStartup - startTime;
						if (elapsedTime > timeout) {
							isTimeout = true;
							break;
						}
					}

					yield return null;
				}


				if (isTimeout) {
					DebugViewer.Log("Load asset in AssetBundle timeout.: " + loadParameter.FileName + " <" + loadParameter.FileType.ToString() + ">");
				} else if (!abRequest.isDone) {
					DebugViewer.LogWarning("Load asset in AssetBundle failed.: " + loadParameter.FileName + " <" + loadParameter.FileType.ToString() + ">");
				} else {
					loadParameter.ResultObject = null;
					loadParameter.ResultObjects = null;
					try {
						if (loadParameter.LoadKind == LoadKind.Normal) {
							// A non-null asset ends the coroutine here. A non-cached bundle is
							// first unloaded with false, which releases the bundle but keeps the
							// returned asset.
							loadParameter.ResultObject = abRequest.asset;
							if (loadParameter.ResultObject != null) {
								if (compress) {
									loadParameter.ResultObject = inflateDWT(loadParameter.ResultObject, loadParameter.FileName);
								}
								if (!_bundleLoadParameter.bundleCache) {
									assetBundle.Unload(false);
								}
								yield break;
							}
						} else if (loadParameter.LoadKind == LoadKind.All && abRequest.asset != null) {
							// The holder's object list becomes ResultObjects, and each entry is
							// inflated under its own name when compress is set.
							GameObject holderObject = abRequest.asset as GameObject;
							if (holderObject != null) {
								MultiObjectHolder holder = holderObject.GetComponent<MultiObjectHolder>();
								if (holder != null) {
									loadParameter.ResultObjects = holder.objects.ToArray();
									holder = null;
									holderObject = null;
									if (compress && loadParameter.ResultObjects != null) {
										List<Object> tmpList = new List<Object>();
										for (int i=0; i<loadParameter.ResultObjects.Length; i++) {
											tmpList.Add( inflateDWT(loadParameter.ResultObjects[i], loadParameter.ResultObjects[i].name) );
										}
										loadParameter.ResultObjects = tmpList.ToArray();
										tmpList.Clear();
										tmpList = null;
									}
									if (!_bundleLoadParameter.bundleCache) {
										assetBundle.Unload(false);
									}
									yield break;
								}
							}
							holderObject = null;
						}
					} catch (Exception e) {
						// An exception is logged, and control falls through to the ResourcesLoader
						// fallback below.
						DebugViewer.LogWarning("BundleLoader loadAssetCoroutine(" + loadParameter.FileName + ") failed.\n" + e.ToString());
					}
					if (loadParameter.ResultObject == null && loadParameter.ResultObjects == null) {
						DebugViewer.LogWarning("Load asset in AssetBundle empty.: " + loadParameter.FileName + " <" + loadParameter.FileType.ToString() + ">");
					}
				}
			}

			//---------------------
			// 失敗した場合はリソースからロードを試す
			//---------------------

			if (loadParameter.LoadKind == LoadKind.Normal) {
				// Reached after a missing bundle, a timeout, an empty asset or an exception. The
				// ResourcesLoader result replaces whatever was set, and an All load uses LoadAll
				// with no holder prefab involved.
				loadParameter.ResultObject = ResourcesLoader.Instance.Load(loadParameter.FileName, loadParameter.FileType, loadParameter.LoadType);
				if (compress && loadParameter.ResultObject != null) {
					loadParameter.ResultObject = inflateDWT(loadParameter.ResultObject, loadParameter.FileName);
				}
			} else {
				loadParameter.ResultObjects = ResourcesLoader.Instance.LoadAll(loadParameter.FileName, loadParameter.FileType, loadParameter.LoadType);
				if (compress && loadParameter.ResultObjects != null) {
					List<Object> tmpList = new List<Object>();
					for (int i=0; i<loadParameter.ResultObjects.Length; i++) {
						tmpList.Add( inflateDWT(loadParameter.ResultObjects[i], loadParameter.ResultObjects[i].name) );
					}
					loadParameter.ResultObjects = tmpList.ToArray();
					tmpList.Clear();
					tmpList = null;
				}
			}
		}

		//---------------------

		private void Update()
		{
			//---------------------
			// ゲーム以外では更新しない
			//---------------------
			
			if (!Application.isPlaying) {
				// Updates outside play mode are ignored, so the queues advance only while the game
				// runs.
				return;
			}
			
			//---------------------
			// 処理中のものがあれば終了を待つ
			//---------------------
			
			if (parallelRequestCount + parallelDownloadCount + parallelImportCount + parallelLoadCount > 0) {
				// Each of these checks returns while any stage counter is above zero, so a new
				// coroutine starts only when none is counted as running. The stages are tried from
				// load back to request, so work already in flight finishes before new requests
				// begin.
				return;
			}

			//---------------------
			// ロード
			//---------------------

			if (parallelLoadCount < parallelLoadCapacity) {
				BundleLoadParameter parameter		= popLoad();
				if (parameter != null) {
					// StartCoroutine by name runs the coroutine up to its first yield now, and
					// every stage coroutine raises its counter before that, so the next check
					// already sees it.
					StartCoroutine("loadCoroutine", parameter);
				}
			}

			//---------------------
			// 処理中のものがあれば終了を待つ
			//---------------------
			
			if (parallelRequestCount + parallelDownloadCount + parallelImportCount + parallelLoadCount > 0) {
				return;
			}
			
			//---------------------
			// インポート
			//---------------------

			if (parallelImportCount < parallelImportCapacity) {
				BundleLoadParameter parameter		= popImport();
				if (parameter != null) {
					StartCoroutine("importCoroutine", parameter);
				}
			}

			//---------------------
			// 処理中のものがあれば終了を待つ
			//---------------------
			
			if (parallelRequestCount + parallelDownloadCount + parallelImportCount + parallelLoadCount > 0) {
				return;
			}
			
			//---------------------
			// ダウンロード
			//---------------------

			if (parallelDownloadCount < parallelDownloadCapacity) {
				BundleLoadParameter parameter		= popDownload();
				if (parameter != null) {
					StartCoroutine("downloadCoroutine", parameter);
				}
			}

			//---------------------
			// 処理中のものがあれば終了を待つ
			//---------------------
			
			if (parallelRequestCount + parallelDownloadCount + parallelImportCount + parallelLoadCount > 0) {
				return;
			}
			
			//---------------------
			// リクエスト
			//---------------------

			if (parallelRequestCount < parallelRequestCapacity) {
				BundleLoadParameter parameter		= popRequest();
				if (parameter != null) {
					// Requests are looked at last, only in a frame where no later stage had
					// anything to start.
					StartCoroutine("requestCoroutine", parameter);
				}
			}
		}
		
		#endregion

		//--------------------------------------

		#region DWTexをInflateしてくれる関数

		/// <summary>
		/// DWTexをInflateしてくれる関数
		/// </summary>
		private Object inflateDWT(Object _object, string _fileName)
		{
			// Returns null for anything that is not a TextAsset, when the plugin gives no bytes,
			// or for an unrecognized format code. With compress set, a non-TextAsset asset
			// therefore comes back as null.
			Object result = null;
			TextAsset tmpAsset = _object as TextAsset;
			if (tmpAsset == null) {
				return result;
			}

			int w, h, type;
			// BulkInflate returns the raw texture bytes and reports the width, height and format
			// code through its out parameters.
			byte[] bytes = DwtexPlugin.BulkInflate(ref tmpAsset, out w, out h, out type);

			if (bytes == null) {
				DebugViewer.LogWarning("inflate miss");
				return result;
			}

			// Maps the plugin's format code to the matching Unity compressed format; ETC1 maps to
			// ETC_RGB4.
			TextureFormat texFormat;
			switch (type)
			{
			case (int)DWTex.DWE_DXT1: texFormat = TextureFormat.DXT1; break;
			case (int)DWTex.DWE_DXT5: texFormat = TextureFormat.DXT5; break;
			case (int)DWTex.DWE_PVRTC_RGBA2: texFormat = TextureFormat.PVRTC_RGBA2; break;
			case (int)DWTex.DWE_PVRTC_RGBA4: texFormat = TextureFormat.PVRTC_RGBA4; break;
			case (int)DWTex.DWE_ETC1: texFormat = TextureFormat.ETC_RGB4; break;
			default:
				Debug.LogError("unknown type:" + type);
				return result;
			}
			// The texture has no mipmaps. Apply(false, true) uploads it without updating mipmaps
			// and makes it non-readable, so its pixels cannot be read back on the CPU afterwards.
			Texture2D tex = new Texture2D( w, h, texFormat, false );
			tex.LoadRawTextureData( bytes );
			tex.Apply( false, true );
			// Takes the requested file name, or the holder entry's own name for multiple loads.
			tex.name = _fileName;
			result = tex;
			bytes = null;
			return result;
		}

		#endregion
	}
}
