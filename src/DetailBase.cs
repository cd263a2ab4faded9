using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

/// <summary>
/// マスターデータのレコード基底クラス
/// Each row keeps its columns in private fields named as EntityBase turns the column names
/// (item_no -> itemNo). Set is the only way values come in; Clone copies a row.
/// </summary>
public abstract class DetailBase
{
	// 複製
	public abstract DetailBase Clone();

	/// <summary>
	/// Fills every field whose name matches a key, converting the value (long, double, string or
	/// bool as the JSON gives it) to the field's type. Keys with no matching field are ignored. A
	/// null value, or an empty one for a field that is not a string, leaves the field as it was.
	/// </summary>
	public void Set(Dictionary<string, object> _param)
	{
		Type type = GetType();
		foreach( KeyValuePair<string, object> pair in _param )
		{
			FieldInfo field = type.GetField(pair.Key, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if( field == null || pair.Value == null )
			{
				continue;
			}

			Type fieldType = field.FieldType;
			if( fieldType == typeof(string) )
			{
				field.SetValue(this, Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
				continue;
			}

			// 空なら初期値のまま
			string text = pair.Value as string;
			if( text != null && text.Trim().Length <= 0 )
			{
				continue;
			}

			object value;
			if( fieldType == typeof(DateTime) )
			{
				value = (pair.Value is DateTime) ? pair.Value : DateTime.Parse(text, CultureInfo.InvariantCulture);
			}
			else if( fieldType == typeof(bool) && text != null )
			{
				value = (text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase));
			}
			else
			{
				value = Convert.ChangeType(pair.Value, fieldType, CultureInfo.InvariantCulture);
			}
			field.SetValue(this, value);
		}
	}
}
