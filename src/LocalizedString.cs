/*
 * On Awake, loads key=value lines from the LocalizedString text resource into a dictionary, and
 * serves lookups through the singleton. Blank lines and lines starting with # are skipped; any
 * other line without a non-empty key and value is logged with its line number.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIROVEL.Engine;
using System.IO;

public class LocalizedString : SingletonBehaviour<LocalizedString>
{
	private Dictionary<string, string> dict;

	void Awake()
	{
		dict = new Dictionary<string,string>();

		TextAsset asset = Resources.Load("LocalizedString") as TextAsset;

		StringReader reader = new StringReader(asset.text);

		string line;
		int lineNumber = 0;
		char[] charsToTrim = { ' ', '\t', '=' };
		while((line = reader.ReadLine()) != null)
		{
			lineNumber++;
			// 空行は処理しない
			if(line.Trim().Length == 0)
				continue;
			// 行コメントは処理しない
			if(line.StartsWith("#"))
				continue;
			// キーの検索
			int index = line.IndexOf('=');
			if(index > 0)
			{
				// キーと値のペア
				string key = line.Substring(0, index).Trim();
				// The substring still starts with '=', which Trim removes along with spaces and
				// tabs at either end; for example, "TITLE = Hi\n" gives "Hi" followed by a real
				// newline.
				string val = line.Substring(index).Trim(charsToTrim).Replace("\\n", "\n");
				if(key.Length > 0 && val.Length > 0)
				{
					dict.Add(key, val);
					continue;
				}
			}
			Debug.LogError("LocalizedString: error line" + lineNumber + " " + line);
		}
	}

	public string GetValue(string key)
	{
		string value = string.Empty;

		if( dict.TryGetValue(key, out value) ){
			return value;
		}
		Debug.LogError("LocalizedString: key '" + key + "' not found");
		return string.Empty;
	}

	public static string Get(string key)
	{
		return	LocalizedString.Instance.GetValue(key);
	}
}
