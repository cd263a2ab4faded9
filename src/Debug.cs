/*
 * Wraps Unity's debug calls in a static class of the same name: Break goes to Unity, and Log,
 * LogWarning and LogError go to DebugViewer, but only in a debug build. In a release build every
 * call returns without doing anything. Because this class shares Unity's name, code inside it
 * spells out UnityEngine.Debug.
 */
using UnityEngine;

using System;

/* @file Debug関連クラス.
 * @brief メッセージログを画面表示するためのデバッグクラスです.
 */
public static class Debug
{
    /*
     * デバッグでブレーク.
     */
    public static void Break()
    {
        if (IsEnable())
        {
            UnityEngine.Debug.Break();
        }
    }

    /*
     * ログを表示.
     */
    public static void Log(System.Object message)
    {
        if (IsEnable())
        {
            DebugViewer.Log(message);
        }
    }

    /*
     * ログを表示(ワーニング).
     */
    public static void LogWarning(System.Object message)
    {
        if (IsEnable())
        {
            DebugViewer.LogWarning(message);
        }
    }

    /*
     * ログを表示(エラー).
     */
    public static void LogError(System.Object message)
    {
        if (IsEnable())
        {
            DebugViewer.LogError(message);
        }
    }

    /*
     * デバッグビルドかどうか.
     */
    public static bool isDebugBuild
    {
        get { return UnityEngine.Debug.isDebugBuild; }
    }

    /*
     * デバッグかどうかの判断.
     */
    static bool IsEnable()
    {
		// All four forwarding methods check this one gate, so changing it changes when any message
		// is passed on.
		return UnityEngine.Debug.isDebugBuild;
    }
}
