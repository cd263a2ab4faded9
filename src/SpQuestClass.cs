/*
 * Holds one special quest identified only by its number; equality and hashing both use that number
 * alone, so a list's Remove can match an entry using a new instance built from the same number.
 * Get and Set give string-keyed access to that field.
 */
using System;
using MiniJSON;

public class SpQuestClass : IEquatable<SpQuestClass>
{
	/** 特殊クエスト番号 */
	int eventSpecialNo;

	/** 特殊クエスト番号 getter / setter */
	public int EventSpecialNo
	{
		set { this.eventSpecialNo = value; }
		get { return this.eventSpecialNo; }
	}

	#region constructor

	public SpQuestClass(int eventSpecialNo)
	{
		this.EventSpecialNo	= eventSpecialNo;
	}

	#endregion

	#region Equatable

	public bool Equals(SpQuestClass quest) 
	{
		return this.EventSpecialNo == quest.EventSpecialNo;
	}

	public override bool Equals(System.Object obj) 
	{
		if (obj == null) {
			return false;
		 }

		SpQuestClass quest = obj as SpQuestClass;
		if (quest == null) {
			return false;
		}

		return this.Equals(quest);
	}

	public override int GetHashCode() 
	{
		return this.EventSpecialNo.GetHashCode();
	}

	#endregion

	#region Get / Set

	/// <summary>
	/// Keyからデータを取得する
	/// </summary>
	/// <returns>The get.</returns>
	/// <param name="key">Key.</param>
	public string Get(string key)
	{
		// Lowercasing makes the lookup case-insensitive, so "EventSpecialNo" and "eventspecialno"
		// both match; unknown keys return an empty string.
		key = key.ToLower();
		string ret = string.Empty;
		switch(key) {
			case "eventspecialno":
					ret = this.EventSpecialNo.ToString();
			    	break;
			default:
		    		Debug.LogWarning("Key [" + key + " ] is not found.");
		    		ret = string.Empty;
		    		break;
		}
		return ret;
	}

	/// <summary>
	/// KeyのValueをセットする
	/// </summary>
	/// <returns>The set.</returns>
	/// <param name="key">Key.</param>
	/// <param name="value">Value.</param>
	public bool Set(string key, string value)
	{
		// Unlike Get, the key is matched exactly, so only "eventSpecialNo" is accepted here.
		switch(key) {
		case "eventSpecialNo":
				// A non-numeric value throws a FormatException here instead of returning false.
				this.EventSpecialNo = int.Parse(value);
		    	break;
		default:
		   		Debug.LogWarning("Key [" + key + " ] is not found.");
		   		return false;
		}
		return true;
	}
		
	#endregion
}
