using UnityEngine;

/// <summary>
/// 実行環境ごとの保存先などを返す。
/// </summary>
public static class Platform
{
	/// <summary>
	/// アプリに同梱したファイルの場所。
	/// </summary>
	public static string AssetPath
	{
		get { return Application.streamingAssetsPath; }
	}

	/// <summary>
	/// セーブデータの保存先。
	/// </summary>
	public static string DocumentPath
	{
		get { return Application.persistentDataPath; }
	}

	/// <summary>
	/// ダウンロードしたファイルの保存先。
	/// </summary>
	public static string TemporaryPath
	{
		get { return Application.temporaryCachePath; }
	}

	/// <summary>
	/// ダウンロードしたアセットバンドルの保存先。
	/// </summary>
	public static string ResourcesCachePath
	{
		get
		{
			// 保存の前にフォルダを用意する(バンドルは直下にファイルで保存する)。
			string path = Application.temporaryCachePath + "/Bundles";
			System.IO.Directory.CreateDirectory(path);
			return path;
		}
	}

	/// <summary>
	/// サーバへ送る OS の番号（iOS:1 Android:2 それ以外:0）。
	/// </summary>
	public static int GetRequestNo()
	{
		switch (Application.platform)
		{
		case RuntimePlatform.IPhonePlayer:
			return 1;
		case RuntimePlatform.Android:
			return 2;
		}
		return 0;
	}

	/// <summary>
	/// 通信の User-Agent。
	/// </summary>
	public static string GetUserAgent()
	{
		return "PRIROVEL/" + PRIROVEL.Engine.SingletonBehaviour<ApplicationInfomation>.Instance.ApplicationVersion + " (" + Application.platform + ")";
	}

	/// <summary>
	/// 動作対象の端末か。対象外なら端末の番号を返す。
	/// </summary>
	public static bool isSupportDevice(ref int _deviceId)
	{
		_deviceId = 0;
		return true;
	}

	/// <summary>
	/// 起動させない端末か。
	/// </summary>
	public static bool isIgnoreDevice(ref int _deviceId)
	{
		_deviceId = 0;
		return false;
	}
}
