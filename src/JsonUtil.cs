/*
 * Reads typed values from a dictionary made by MiniJSON deserialization and returns a default
 * instead of throwing when a key is missing or its value is null. The int and long readers parse
 * the value's text form and log a warning when the key is absent or the text is not an integer.
 * The string reader warns only when the key is absent, and the date reader logs nothing.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// JSON文字列操作ユーティリティクラス
/// </summary>
public class JsonUtil
{
  /// <summary>
  /// コンストラクタ
  /// </summary>
  public JsonUtil()
  {

  }

  /// <summary>
  /// ディクショナリからJSON要素キーに対応する値を取得
  /// JSON文字列→MiniJSON変換時、
  /// 現在、小数を数値型と認識しない。
  /// そのため、ternを返す際は小数点以下は切り捨てで対応予定
  /// ※上記対応要望あれば、望むとおりの戻り値を返す対応にしてください。
  /// </summary>
  /// <param name="json">JSON形式オブジェクト</param>
  /// <param name="key">JSON要素キー</param>
  /// <returns>JSONオブジェクト該当要素キーで取得した値。取得できなかった場合、intのデフォルト値を変える。</returns>
  public static int getIntValue(Dictionary<string,object> json, string key)
  {
    int result = 0;
    if (json != null && json.ContainsKey(key))
    {
      // A key that is present but holds null returns 0 without any warning.
      if (json[key] != null)
      {
        // A failed TryParse sets result to 0, so text such as "3.5" gives 0 along with the
        // warning; 3000000000 also fails here, though getLongValue accepts it.
        if (int.TryParse(json[key].ToString(), out result) == false)
        {
          UnityEngine.Debug.LogWarning("Json : key [ " + key + " ] is format error.");
        }
      }
    }
    else
    {
      UnityEngine.Debug.LogWarning("Json : key [ " + key + " ] is not found.");
    }
    return result;
  }
  
  
  /// <summary>
  /// ディクショナリからJSON要素キーに対応する値を取得
  /// JSON文字列→MiniJSON変換時、
  /// 現在、小数を数値型と認識しない。
  /// そのため、ternを返す際は小数点以下は切り捨てで対応予定
  /// ※上記対応要望あれば、望むとおりの戻り値を返す対応にしてください。
  /// </summary>
  /// <param name="json">JSON形式オブジェクト</param>
  /// <param name="key">JSON要素キー</param>
  /// <returns>JSONオブジェクト該当要素キーで取得した値。取得できなかった場合、longのデフォルト値を変える。</returns>
  public static long getLongValue(Dictionary<string,object> json, string key)
  {
    long result = 0;
    if (json != null && json.ContainsKey(key))
    {
        if (json[key] != null)
        {
          // This works like getIntValue but over the Int64 range, and it also gives 0 on a failed
          // parse.
          if (Int64.TryParse(json[key].ToString(), out result) == false)
          {
            UnityEngine.Debug.LogWarning("Json : key [ " + key + " ] is format error.");
          }
      }
    }
    else
    {
      UnityEngine.Debug.LogWarning("Json : key [ " + key + " ] is not found.");
    }
    return result;
  }
  
  /// <summary>
  /// ディクショナリからJSON要素キーに対応する値を取得
  /// </summary>
  /// <param name="json">JSON形式オブジェクト</param>
  /// <param name="key">JSON要素キー</param>
  /// <returns>JSONオブジェクト該当要素キーで取得した値。取得できなかった場合、空文字を返す。</returns>
  public static string getStringValue(Dictionary<string,object> json, string key)
  {
    string result = string.Empty;
    if (json != null && json.ContainsKey(key))
    {
        if (json[key] != null)
        {
          // Any object becomes text through ToString, so a nested list or dictionary gives its
          // type name rather than JSON.
          result = json[key].ToString();
      }
    }
    else
    {
      UnityEngine.Debug.LogWarning("Json : key [ " + key + " ] is not found.");
    }
    return result;
  }
  
  /// <summary>
  /// ディクショナリからJSON要素キーに対応する値を取得し、
  /// DateTime形式に変換する。
  /// </summary>
  /// <param name="json">JSON形式オブジェクト</param>
  /// <param name="key">JSON要素キー</param>
  /// <returns>JSONオブジェクト該当要素キーで取得した値。取得できなかった場合、初期値を返す</returns>
  public static DateTime getDateTimeValue(Dictionary<string,object> json, string key)
  {
    var result = DateTime.MinValue;
    if (json != null && json.ContainsKey(key))
    {
        if (json[key] != null)
        {
          // DateTime.Parse throws FormatException on unreadable text, so unlike the other readers
          // this one can throw; a missing key or a null value gives DateTime.MinValue.
          result = DateTime.Parse(json[key].ToString());
      }
    }
    return result;
  }  
}
