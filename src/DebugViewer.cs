/*
 * Declares the singleton that the global Debug class forwards its log calls to. The initialize and
 * ClearLog bodies are empty, and so are all the static log methods. Any message passed here
 * therefore produces no output.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System;
using PRIROVEL.Engine;
public class DebugViewer : SingletonBehaviour<DebugViewer>
{
    //!	初期化.
    protected override void initialize()
    {
    }

    public void ClearLog()
    {
    }

    /// <summary>
    /// ログの表示(Debug.Log)
    /// </summary>
    /// <param name="_message"></param>
    public static void Log(System.Object _message)
    {
    }

    /// <summary>
    /// ログの表示(Debug.LogWarning)
    /// </summary>
    /// <param name="_message"></param>
    public static void LogWarning(System.Object _message)
    {
    }

    /// <summary>
    /// ログの表示(Debug.LogError)
    /// </summary>
    /// <param name="_message"></param>
    public static void LogError(System.Object _message)
    {
    }

    /// <summary>
    /// The ForAPI variants take a summary string alongside the message; like the other log methods,
    /// they do nothing with either.
    /// </summary>
    public static void LogForAPI(string summary, System.Object _message)
    {
    }

    public static void LogWarningForAPI(string summary, System.Object _message)
    {
    }

    public static void LogErrorForAPI(string summary, System.Object _message)
    {
    }
}
