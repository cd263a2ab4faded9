/*
 * Routes each load to one of two loaders. searchBundleInfo returns bundle information only when
 * bundle search is asked for, the environment uses asset bundles and the manifest lists the file;
 * with that information the call goes to BundleLoader, otherwise to ResourcesLoader. Synchronous
 * loads report the bundle name through a ref parameter, asynchronous ones write it into the
 * LoadParameter that BundleLoader returns, and Unload removes the whole bundle that holds a file.
 */
using UnityEngine;
using System;

namespace PRIROVEL.Engine
{
	/// <summary>
	/// アセットバンドルを使う環境で、マニフェストに載っているアセットは BundleLoader から、
	/// それ以外は Resources（ResourcesLoader）から読み込むよう振り分ける。
	/// </summary>
	public class LoadSwitcher
	{
		// アセットバンドルのダウンロード元。
		public string DownloadBaseUrl = string.Empty;

		/// <summary>
		/// アセットバンドルから読むべきかどうか。読む場合はバンドル情報を返す。
		/// </summary>
		private BundleInfo searchBundleInfo( string _fileName, bool _searchBundle )
		{
			// Checked first, so no singleton is looked up when the caller opts out of bundles.
			if( _searchBundle == false )
			{
				return null;
			}

			GameEnvironment env = SingletonBehaviour< ApplicationInfomation >.Instance.Environment;
			if( env.UseAssetBundle == false )
			{
				return null;
			}

			return SingletonBehaviour< ManifestController >.Instance.FindBundleInfo( _fileName );
		}

		public UnityEngine.Object Load( string _fileName, Type _fileType, bool _searchBundle, LoadType _loadType, bool _bundleCache, ref string _referenceBundleName )
		{
			BundleInfo info = this.searchBundleInfo( _fileName, _searchBundle );
			if( info == null )
			{
				// On this path _referenceBundleName is left as the caller passed it.
				return ResourcesLoader.Instance.Load( _fileName, _fileType, _loadType );
			}

			_referenceBundleName = info.Name;
			// _loadType is not passed on the bundle path of a synchronous load.
			return BundleLoader.Instance.LoadDownloaded( _fileName, _fileType, info.Compress, info, _bundleCache );
		}

		public UnityEngine.Object[] LoadAll( string _path, Type _fileType, bool _searchBundle, LoadType _loadType, bool _bundleCache, ref string _referenceBundleName )
		{
			BundleInfo info = this.searchBundleInfo( _path, _searchBundle );
			if( info == null )
			{
				return ResourcesLoader.Instance.LoadAll( _path, _fileType, _loadType );
			}

			_referenceBundleName = info.Name;
			return BundleLoader.Instance.LoadAllDownloaded( _path, _fileType, info.Compress, info, _bundleCache );
		}

		public UnityEngine.Object LoadForAssetBundle( string _fileName, Type _fileType, bool _bundleCache, ref string _referenceBundleName )
		{
			// Always searches bundles and uses the Default load type.
			return this.Load( _fileName, _fileType, true, LoadType.Default, _bundleCache, ref _referenceBundleName );
		}

		public UnityEngine.Object[] LoadAllForAssetBundle( string _path, Type _fileType, bool _bundleCache, ref string _referenceBundleName )
		{
			return this.LoadAll( _path, _fileType, true, LoadType.Default, _bundleCache, ref _referenceBundleName );
		}

		public void LoadAsync( string _fileName, Type _fileType, bool _searchBundle, LoadType _loadType, bool _bundleCache, LoadEndDelegate _delegate, object _data )
		{
			BundleInfo info = this.searchBundleInfo( _fileName, _searchBundle );
			if( info == null )
			{
				ResourcesLoader.Instance.LoadAsync( _fileName, _fileType, _loadType, _delegate, _data );
				return;
			}

			// DownloadBaseUrl has to be set before a bundle is loaded asynchronously; it is passed
			// as the download base.
			LoadParameter parameter = BundleLoader.Instance.LoadAsync( this.DownloadBaseUrl, _fileName, _fileType, info.Compress, _loadType, info, _bundleCache, _delegate, _data );
			// The bundle name is written after LoadAsync returns, so a delegate called from inside
			// that call would still see it empty.
			parameter.AssetBundleName = info.Name;
		}

		public void LoadAllAsync( string _path, Type _fileType, bool _searchBundle, LoadType _loadType, bool _bundleCache, LoadEndDelegate _delegate, object _data )
		{
			BundleInfo info = this.searchBundleInfo( _path, _searchBundle );
			if( info == null )
			{
				ResourcesLoader.Instance.LoadAllAsync( _path, _fileType, _loadType, _delegate, _data );
				return;
			}

			LoadParameter parameter = BundleLoader.Instance.LoadAllAsync( this.DownloadBaseUrl, _path, _fileType, info.Compress, _loadType, info, _bundleCache, _delegate, _data );
			parameter.AssetBundleName = info.Name;
		}

		/// <summary>
		/// アセットを解放する。アセットバンドルから読んだものはバンドルごと解放する。
		/// </summary>
		public void Unload( string _fileName, Type _fileType )
		{
			// Only a file listed in the manifest causes a removal, and then the whole bundle goes;
			// files from Resources are not released here.
			BundleInfo info = this.searchBundleInfo( _fileName, true );
			if( info == null )
			{
				return;
			}

			BundleLoader.Instance.RemoveBundle( info.Name );
		}
	}
}
