using System;
using UnityEngine;

/// <summary>
/// サーバ時刻。応答の serverTime を受け取った時刻からの経過時間を足して返す。
/// </summary>
public static class ServerTime
{
	private static DateTime serverTime = DateTime.Now;
	private static float receiveTime = 0f;

	/// <summary>
	/// 応答のサーバ時刻を設定する("yyyy-MM-dd HH:mm:ss")
	/// </summary>
	public static void Set(string _time)
	{
		DateTime time;
		if (DateTime.TryParse(_time, out time))
		{
			serverTime = time;
			receiveTime = Time.realtimeSinceStartup;
		}
	}

	/// <summary>
	/// 現在のサーバ時刻
	/// </summary>
	public static DateTime GetDateTime
	{
		get { return serverTime.AddSeconds(Time.realtimeSinceStartup - receiveTime); }
	}
}
