/*
 * Keeps a name-keyed table of raw files parsed from a JSON manifest and uses it to plan downloads
 * and cleanup. SetManifest must run first, because it builds the table that the query methods read
 * and that CleanRawFiles checks against. GetDoDownloadList picks the entries of one download type
 * and drops those already on disk. CleanRawFiles deletes files under the temporary path whose
 * names are not in the table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

using PRIROVEL.Engine;

public class RawFileManifestController : SingletonBehaviour<RawFileManifestController>
{
	// <RawFileName, RawFileInfo>
	private Dictionary<string, RawFileInfo> rawFileInfoDic;



	public RawFileManifestController()
		: base()
	{
		
	}



	protected override void 	initialize()
	{
		base.initialize();
	}

	
	public void SetManifest(string _manifest)
	{
		// An empty string, unparsable JSON or a non-object root returns before the table is
		// touched, so the previous manifest stays in effect.
		if (_manifest.Length <= 0)
			return;

		var json = MiniJSON.Json.Deserialize(_manifest);
		if (json == null)
			return;
		
		Dictionary<string, object> rootDic = json as Dictionary<string, object>;
		if (rootDic == null)
			return;
		
		{
			if (rawFileInfoDic != null) rawFileInfoDic.Clear();
			else rawFileInfoDic = new Dictionary<string, RawFileInfo>();
			
			// Each bundle needs "p", "r", "t", "size" and "e", and a missing key or a non-integer
			// "r", "t" or "size" throws. "ft" is optional and defaults to empty. Any "r" above
			// zero, such as 2, sets Restart.
			Dictionary<string, object> bundles = rootDic["bundles"] as Dictionary<string, object>;
			RawFileInfo rawFileInfo = new RawFileInfo();
			foreach (var key in bundles.Keys)
			{
				Dictionary<string, object> bundle = bundles[key] as Dictionary<string, object>;
				if (bundle == null)
					continue;
				
				if (rawFileInfoDic.ContainsKey(key))
				{
					Debug.Log("Manifest Duplicate bundle :" + key);
					continue;
				}
				
				string path		= bundle["p"] + string.Empty;
				bool restart	= int.Parse(bundle["r"] + string.Empty) > 0 ? true : false;
				DownLoadType td	= (DownLoadType)(int.Parse(bundle["t"] + string.Empty));
				int size		= int.Parse(bundle["size"] + string.Empty);
				string extension = bundle["e"] + string.Empty;
				string fileType	= string.Empty;
				if (bundle.ContainsKey("ft"))
				{
					fileType	= bundle["ft"] + string.Empty;
				}
				rawFileInfo.Clear();
				rawFileInfo.Name			= key;
				rawFileInfo.Extension		= extension;
				rawFileInfo.DownloadPath	= path;
				rawFileInfo.SavePath		= path;
				rawFileInfo.Restart			= restart;
				rawFileInfo.Type			= td;
				rawFileInfo.Size			= size;
				rawFileInfo.FileType		= fileType;
				
				rawFileInfoDic[rawFileInfo.Name] = rawFileInfo;
			}
		}
	}

	public List<RawFileInfo> 	GetRawFileInfoForDownLoadType(DownLoadType _downloadType)
	{
		List<RawFileInfo> list = new List<RawFileInfo>();
		foreach (RawFileInfo item in this.rawFileInfoDic.Values)
		{
			if (item.Type != _downloadType)
				continue;
			
			list.Add(item);
		}		
		return list;
	}
	
	public List<RawFileInfo>	GetDoDownloadList(DownLoadType _downloadType)
	{
		List<RawFileInfo> infoList = GetRawFileInfoForDownLoadType(_downloadType);
		// Walking backwards lets RemoveAt run without shifting entries that have not been visited
		// yet.
		for (int i = infoList.Count - 1; i >= 0; --i)
		{
			RawFileInfo bundle = infoList[i];
			string path = RawFileLoader.GetRawFilePath(bundle.DownloadPath + "/" + bundle.Name, bundle.Extension, string.Empty);
			
			if (File.Exists(path))
			{
				infoList.RemoveAt(i);
			}
		}
		return infoList;
	}
	
	public void CleanRawFiles(string subPath = "")
	{
		string path = Platform.TemporaryPath + "/" + subPath;
		
		if (!Directory.Exists(path))
			return;
		
		string[] AllFiles = null;
		AllFiles = Directory.GetFiles(path, "*", SearchOption.AllDirectories);
		
		string fileFullPath = string.Empty;
		string rawFileName  = string.Empty;
		for (int i = 0; i < AllFiles.Length; ++i)
		{
			fileFullPath	= AllFiles[i];
			rawFileName		= Path.GetFileNameWithoutExtension(fileFullPath);
			// Only the file name without its extension is matched, so "sub/hero.png" is kept when
			// the manifest has the key "hero", whatever folder it is in.
			if (ContainBundleInfo(rawFileName))
			{
				//已存在的资源文件不删除
				continue;
			}
			
			string rawfilePath = RawFileLoader.GetRawFilePath(rawFileName, Path.GetExtension(fileFullPath), Path.GetDirectoryName(fileFullPath));
			if (!File.Exists(rawfilePath))
			{
				continue;
			}
			
			File.Delete(rawfilePath);
		}
	}
	
	public bool	ContainBundleInfo(string _rawFileName)
	{
		bool flag = false;
		
		// With no manifest loaded this returns false, so CleanRawFiles keeps no file.
		if (this.rawFileInfoDic == null)
			return flag;
		
		flag = this.rawFileInfoDic.ContainsKey(_rawFileName);
		return flag;
	}
}
