/*
 * Downloads single raw files over HTTP into Platform.TemporaryPath and reports the outcome through
 * a LoadParameter. LoadAsync creates and begins the parameter, starts downloadCoroutine and
 * returns the parameter. The coroutine builds the URL and makes up to env.ResourceRetry attempts
 * (at least one), waiting env.ResourceWait seconds between them. After the last attempt it calls
 * Done with either success or the last error seen. Each attempt checks for a timeout, then a
 * failed request, then a declared size mismatch, and writes the file only if all three pass.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using PRIROVEL.Engine;

/// <summary>
/// ローファイルのダウンロード。ダウンロードしたファイルは Platform.TemporaryPath/保存パス/ファイル名 に置く。
/// </summary>
public class RawFileLoader : SingletonBehaviour<RawFileLoader>
{
	// ダウンロード元。
	public string DownloadBaseUrl = string.Empty;

	/// <summary>
	/// ローファイルの保存場所。_basePath が空なら Platform.TemporaryPath の下。
	/// </summary>
	public static string GetRawFilePath(string _name, string _extension, string _basePath)
	{
		// Unlike the coroutine's save path, this one adds no SavePath folder. For example, name
		// "a", extension ".json" and an empty base give TemporaryPath/a.json.
		string basePath = string.IsNullOrEmpty(_basePath) ? Platform.TemporaryPath : _basePath;
		return basePath + "/" + _name + _extension;
	}

	/// <summary>
	/// ダウンロードを始める。URL は _baseUrl/ダウンロードパス/_fileName。
	/// </summary>
	public LoadParameter LoadAsync(string _baseUrl, string _fileName, Type _fileType, LoadType _loadType, RawFileInfo _info, LoadEndDelegate _delegate, object _data)
	{
		LoadParameter parameter = new LoadParameter();
		parameter.Create(_fileName, string.Empty, _fileType, LoadKind.Normal, _loadType, _delegate, _data);
		parameter.Begin();

		this.StartCoroutine(this.downloadCoroutine(_baseUrl, _info, parameter));

		return parameter;
	}

	private IEnumerator downloadCoroutine(string _baseUrl, RawFileInfo _info, LoadParameter _parameter)
	{
		// LoadAsync runs this coroutine synchronously up to the first yield. Yielding here lets
		// the caller get the parameter back before the download work starts.
		yield return null;

		GameEnvironment env = SingletonBehaviour<ApplicationInfomation>.Instance.Environment;

		// Slashes are trimmed so the parts join with exactly one '/'. For example, base "x/", path
		// "/raw/" and file "a.bin" give x/raw/a.bin.
		string url = (_baseUrl == null ? string.Empty : _baseUrl.TrimEnd('/'));
		if (string.IsNullOrEmpty(_info.DownloadPath) == false)
		{
			url += "/" + _info.DownloadPath.Trim('/');
		}
		url += "/" + _parameter.FileName;

		// For example, SavePath "data" and file "a.bin" give TemporaryPath/data/a.bin; an empty
		// SavePath leaves the folder out.
		string savePath = Platform.TemporaryPath + "/" + (string.IsNullOrEmpty(_info.SavePath) ? string.Empty : _info.SavePath + "/") + _parameter.FileName;

		bool isFailed = true;
		LoadErroeType errorType = LoadErroeType.OtherError;
		string error = string.Empty;

		_parameter.DownloadStartTime = Time.realtimeSinceStartup;
		// Math.Max makes a retry setting of 0 or less still try once, and the isFailed condition
		// stops the loop at the first success.
		for (int count = 0; count < Math.Max(env.ResourceRetry, 1) && isFailed; ++count)
		{
			if (count > 0)
			{
				// The wait happens only between attempts, never before the first one.
				yield return new WaitForSeconds(env.ResourceWait);
			}

			UrlRequestor requestor = new UrlRequestor(env.ProxyHost, env.ProxyPort, url, null, false);
			requestor.RequestApplicationVersion = SingletonBehaviour<ApplicationInfomation>.Instance.ApplicationVersion;
			requestor.RequestApplicationKey = env.ApplicationKey;
			requestor.Request();

			// 通信はスレッドで進むので実時間で待つ（フレームは進めない）。
			System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
			bool isTimeout = false;
			// Polls every millisecond until the request ends or ResourceTimeout seconds pass. A
			// timeout of 0 or below means the loop waits with no limit.
			while (requestor.IsDone == false)
			{
				if (env.ResourceTimeout > 0 && watch.Elapsed.TotalSeconds >= env.ResourceTimeout)
				{
					isTimeout = true;
					break;
				}
				System.Threading.Thread.Sleep(1);
			}
			_parameter.DownloadProgress = requestor.Progress;
			yield return null;

			if (isTimeout)
			{
				errorType = LoadErroeType.DownloadTimeout;
				error = url + " RawFileLoader timeout.";
			}
			else if (requestor.IsFailed)
			{
				errorType = LoadErroeType.OtherError;
				error = url + " " + requestor.Error;
			}
			else if (_info.Size > 0 && requestor.ResponceBytes.Length != _info.Size)
			{
				errorType = LoadErroeType.MismatchDownloadSize;
				error = url + " RawFileLoader size unmatch.";
			}
			else
			{
				// Creates the folder, including any SavePath part, before writing, because
				// WriteAllBytes does not create directories.
				Directory.CreateDirectory(Path.GetDirectoryName(savePath));
				File.WriteAllBytes(savePath, requestor.ResponceBytes);
				isFailed = false;
				errorType = LoadErroeType.None;
				error = string.Empty;
			}

			if (isFailed)
			{
				DebugViewer.LogWarning(error);
			}
		}
		_parameter.DownloadEndTime = Time.realtimeSinceStartup;

		if (isFailed == false)
		{
			// Progress is forced to 1 only on success; after a failure it keeps the last attempt's
			// value.
			_parameter.DownloadProgress = 1.0f;
		}
		_parameter.Done(isFailed, errorType, error);
	}
}
