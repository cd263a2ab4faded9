/*
 * Stores three downloaded JSON documents (master, manifest and raw manifest) as UTF-8 files under
 * Platform.DocumentPath, and keeps each document's version number in PlayerPrefs. Each public
 * method is a thin wrapper that calls save, load or getVersion with that document's file name and
 * key. A version counts only while its file exists.
 */
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// ダウンロードしたマスターデータとマニフェストの保存。
/// ファイルは Platform.DocumentPath の下、バージョン番号は PlayerPrefs に持つ。
/// </summary>
public static class PlayerSave
{
	private const string MasterFileName = "master.json";
	private const string ManifestFileName = "manifest.json";
	private const string RawManifestFileName = "rawmanifest.json";

	private const string MasterVersionKey = "MasterVersion";
	private const string ManifestVersionKey = "ManifestVersion";
	private const string RawManifestVersionKey = "RawManifestVersion";

	/// <summary>
	/// 保存先を用意する。
	/// </summary>
	public static void Initialize()
	{
		// CreateDirectory does nothing when the folder already exists, so calling this repeatedly
		// is harmless.
		Directory.CreateDirectory(Platform.DocumentPath);
	}

	public static string GetMasterVersion()
	{
		return getVersion(MasterVersionKey, MasterFileName);
	}

	public static string GetManifestFileVersion()
	{
		return getVersion(ManifestVersionKey, ManifestFileName);
	}

	public static string GetRawManifestFileVersion()
	{
		return getVersion(RawManifestVersionKey, RawManifestFileName);
	}

	public static void SaveMasterFile(long _version, ref string _data)
	{
		save(MasterVersionKey, MasterFileName, _version, _data);
	}

	public static void SaveManifestFile(long _version, ref string _data)
	{
		save(ManifestVersionKey, ManifestFileName, _version, _data);
	}

	public static void SaveRawManifestFile(long _version, ref string _data)
	{
		save(RawManifestVersionKey, RawManifestFileName, _version, _data);
	}

	/// <summary>
	/// 保存済みのマスターデータ。無ければ空文字。_path にはファイルの場所を返す。
	/// </summary>
	public static void CheckMasterFile(ref string _data, ref string _path)
	{
		load(MasterFileName, ref _data, ref _path);
	}

	public static void CheckManifestFile(ref string _data, ref string _path)
	{
		load(ManifestFileName, ref _data, ref _path);
	}

	public static void CheckRawManifestFile(ref string _data, ref string _path)
	{
		load(RawManifestFileName, ref _data, ref _path);
	}

	/// <summary>
	/// 保存済みのバージョン番号。ファイルが無ければ空文字。
	/// </summary>
	private static string getVersion(string _key, string _fileName)
	{
		// A missing file overrides the stored key. For example, key "MasterVersion" holding "42"
		// with no master.json on disk still returns the empty string.
		if (File.Exists(getPath(_fileName)) == false)
		{
			return string.Empty;
		}
		return PlayerPrefs.GetString(_key, string.Empty);
	}

	private static void save(string _key, string _fileName, long _version, string _data)
	{
		// Creates the folder before every write, so Initialize need not have been called first.
		Initialize();
		// The file is written before the version. If the write throws, the previous version stays
		// in PlayerPrefs.
		File.WriteAllText(getPath(_fileName), _data, Encoding.UTF8);
		PlayerPrefs.SetString(_key, _version.ToString());
		// Writes PlayerPrefs to disk immediately instead of waiting for application exit.
		PlayerPrefs.Save();
	}

	private static void load(string _fileName, ref string _data, ref string _path)
	{
		_path = getPath(_fileName);
		// _path is filled in even when the file is missing, so callers still learn where it would
		// be.
		_data = File.Exists(_path) ? File.ReadAllText(_path, Encoding.UTF8) : string.Empty;
	}

	private static string getPath(string _fileName)
	{
		return Platform.DocumentPath + "/" + _fileName;
	}
}
