/*
 * Parses the asset-bundle manifest JSON into BundleInfo records keyed by bundle name and answers
 * queries on them. The queries are lookup by bundle or asset name, common bundles, bundles of one
 * download type not yet cached, and removal of cached .unity3d files. SetManifest replaces the
 * table only when the JSON parses and has a "bundles" object; otherwise the previous table stays.
 * A bundle counts as downloaded when its file exists at BundleLoader.GetBundleFilePath. Cleanup
 * compares cached file names, without the extension, with bundle names.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using PRIROVEL.Engine;

/// <summary>
/// アセットバンドルのマニフェスト。バンドル名をキーに持つ。
/// 形式: {"bundles": {バンドル名: {"p": パス, "t": 時期, "size": サイズ, "asset": アセット名, "class": 型名, "sub": マルチプル(0/1), "c": 圧縮(0/1), "cp": 共通優先度}}}
/// </summary>
public class ManifestController : SingletonBehaviour<ManifestController>
{
	// <BundleName, BundleInfo>
	private Dictionary<string, BundleInfo> bundleInfoDic = new Dictionary<string, BundleInfo>();

	public void SetManifest(string _manifest)
	{
		// Null or empty text leaves the current table untouched.
		if (_manifest == null || _manifest.Length <= 0)
			return;

		Dictionary<string, object> rootDic = MiniJSON.Json.Deserialize(_manifest) as Dictionary<string, object>;
		if (rootDic == null || rootDic.ContainsKey("bundles") == false)
			return;

		Dictionary<string, object> bundles = rootDic["bundles"] as Dictionary<string, object>;
		if (bundles == null)
			return;

		// Cleared only after the JSON has been checked, so a bad manifest does not empty the
		// table.
		bundleInfoDic.Clear();
		foreach (KeyValuePair<string, object> pair in bundles)
		{
			Dictionary<string, object> bundle = pair.Value as Dictionary<string, object>;
			// Entries whose value is not an object are skipped.
			if (bundle == null)
				continue;

			BundleInfo info = new BundleInfo();
			info.Name = pair.Key;
			info.DownloadPath = getString(bundle, "p");
			info.Type = (DownLoadType)getInt(bundle, "t");
			info.Size = getInt(bundle, "size");
			// Without an "asset" key the bundle name is used as the asset name.
			info.AssetName = bundle.ContainsKey("asset") ? getString(bundle, "asset") : pair.Key;
			info.ClassName = getString(bundle, "class");
			// Any value above 0 counts as true; text that does not parse reads as 0 and gives
			// false.
			info.HasSubAssets = getInt(bundle, "sub") > 0;
			info.Compress = getInt(bundle, "c") > 0;
			info.CommonPriority = (int)getInt(bundle, "cp");
			bundleInfoDic[info.Name] = info;
		}
	}

	/// <summary>
	/// アセット名（またはバンドル名）からバンドル情報を探す。無ければ null。
	/// </summary>
	public BundleInfo FindBundleInfo(string _assetName)
	{
		// The bundle name is tried first, then every asset name in turn; if several bundles share
		// an asset name, which one is returned is not defined.
		if (bundleInfoDic.ContainsKey(_assetName))
			return bundleInfoDic[_assetName];

		foreach (BundleInfo info in bundleInfoDic.Values)
		{
			if (info.AssetName == _assetName)
				return info;
		}
		return null;
	}

	public void GetAssetInfo(BundleInfo _info, out string _assetName, out string _className, out bool _hasSubAssets)
	{
		_assetName = _info.AssetName;
		_className = _info.ClassName;
		_hasSubAssets = _info.HasSubAssets;
	}

	/// <summary>
	/// 共通アセット（優先度が0より大きいもの）。
	/// </summary>
	public List<BundleInfo> GetCommonList()
	{
		List<BundleInfo> list = new List<BundleInfo>();
		foreach (BundleInfo info in bundleInfoDic.Values)
		{
			if (info.CommonPriority > 0)
				list.Add(info);
		}
		return list;
	}

	/// <summary>
	/// その時期にダウンロードするもののうち、まだ保存されていないもの。
	/// </summary>
	public List<BundleInfo> GetDoDownloadList(DownLoadType _downloadType)
	{
		List<BundleInfo> list = new List<BundleInfo>();
		foreach (BundleInfo info in bundleInfoDic.Values)
		{
			if (info.Type != _downloadType)
				continue;
			// An existing file counts as downloaded whatever its size or content.
			if (File.Exists(BundleLoader.GetBundleFilePath(info.Name)))
				continue;
			list.Add(info);
		}
		return list;
	}

	/// <summary>
	/// マニフェストに無いバンドルのファイルを消す。
	/// </summary>
	public void CleanAssetBundleFiles()
	{
		if (Directory.Exists(Platform.ResourcesCachePath) == false)
			return;

		// Searches subfolders too and looks only at .unity3d files.
		foreach (string path in Directory.GetFiles(Platform.ResourcesCachePath, "*.unity3d", SearchOption.AllDirectories))
		{
			// For example, "abc.unity3d" is kept only if "abc" is a bundle name; with an empty
			// table every cached bundle is deleted.
			if (bundleInfoDic.ContainsKey(Path.GetFileNameWithoutExtension(path)))
				continue;
			File.Delete(path);
		}
	}

	/// <summary>
	/// 保存したバンドルのファイルを全て消す。
	/// </summary>
	public void CleanAllAssetBundleFile()
	{
		if (Directory.Exists(Platform.ResourcesCachePath) == false)
			return;

		// Deletes the cache folder itself along with everything in it.
		Directory.Delete(Platform.ResourcesCachePath, true);
	}

	private static string getString(Dictionary<string, object> _dic, string _key)
	{
		// A present key with a null value also becomes an empty string.
		return _dic.ContainsKey(_key) ? _dic[_key] + string.Empty : string.Empty;
	}

	private static long getInt(Dictionary<string, object> _dic, string _key)
	{
		long value = 0;
		if (_dic.ContainsKey(_key))
			long.TryParse(_dic[_key] + string.Empty, out value);
		return value;
	}
}
