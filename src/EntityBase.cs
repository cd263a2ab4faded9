/*
 * Turns a master-data table, given as a dictionary with header, rows and table_name entries, into
 * a list of typed record objects, and filters that list with small text conditions. The record
 * class is found by reflection from the table name, and each row is mapped from column keys to
 * member names through the header. EntityFunc holds one comparison table per value type, keyed by
 * operator text; a single instance is shared by all EntityBase objects and is created by the first
 * constructor call. FindCollection splits a condition string on commas, and a record passes only
 * when CheckUnit accepts every part.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;
using PRIROVEL.Utility;

/// <summary>
/// Maps operator text to a comparison of a record value (first argument) against an input (second);
/// strings support only == and !=, the other types all six.
/// </summary>
public class EntityFunc
{
	const string Eq  = "==";
	const string Ne  = "!=";
	const string LTE = "<=";
	const string GTE = ">=";
	const string LT  = "<";
	const string GT  = ">";

	public delegate bool IntOperatorFunc(int _value, int _input);
	public delegate bool StringOperatorFunc(string _value, string _input);
	public delegate bool LongOperatorFunc(long _value, long _input);
	public delegate bool FloatOperatorFunc(float _value, float _input);
	public delegate bool DateTimeOperatorFunc(DateTime _value, DateTime _input);


	Dictionary<string, IntOperatorFunc> intFuncList;
	Dictionary<string, StringOperatorFunc> stringFuncList;
	Dictionary<string, LongOperatorFunc> longFuncList;
	Dictionary<string, FloatOperatorFunc> floatFuncList;
	Dictionary<string, DateTimeOperatorFunc> dateTimeFuncList;
	/// <summary>
	/// Order matters: two-character operators are tried before &lt; and &gt;, so a&lt;=3 splits on
	/// &lt;= and not on &lt;, which would give a and =3.
	/// </summary>
	string[] splitOperator = new string[]{Eq, Ne, LTE, GTE, LT, GT};

	public EntityFunc()
	{
		intFuncList = new Dictionary<string, IntOperatorFunc>();
		stringFuncList = new Dictionary<string, StringOperatorFunc>();
		longFuncList = new Dictionary<string, LongOperatorFunc>();
		floatFuncList = new Dictionary<string, FloatOperatorFunc>();
		dateTimeFuncList = new Dictionary<string, DateTimeOperatorFunc>();

		intFuncList.Add(Eq, IntEqFunc);
		intFuncList.Add(Ne, IntNeFunc);
		intFuncList.Add(LTE, IntLTEFunc);
		intFuncList.Add(GTE, IntGTEFunc);
		intFuncList.Add(LT, IntLTFunc);
		intFuncList.Add(GT, IntGTFunc);

		stringFuncList.Add(Eq, StringEqFunc);
		stringFuncList.Add(Ne, StringNeFunc);

		longFuncList.Add(Eq, LongEqFunc);
		longFuncList.Add(Ne, LongNeFunc);
		longFuncList.Add(LTE, LongLTEFunc);
		longFuncList.Add(GTE, LongGTEFunc);
		longFuncList.Add(LT, LongLTFunc);
		longFuncList.Add(GT, LongGTFunc);

		floatFuncList.Add(Eq, FloatEqFunc);
		floatFuncList.Add(Ne, FloatNeFunc);
		floatFuncList.Add(LTE, FloatLTEFunc);
		floatFuncList.Add(GTE, FloatGTEFunc);
		floatFuncList.Add(LT, FloatLTFunc);
		floatFuncList.Add(GT, FloatGTFunc);

		dateTimeFuncList.Add(Eq, DateTimeEqFunc);
		dateTimeFuncList.Add(Ne, DateTimeNeFunc);
		dateTimeFuncList.Add(LTE, DateTimeLTEFunc);
		dateTimeFuncList.Add(GTE, DateTimeGTEFunc);
		dateTimeFuncList.Add(LT, DateTimeLTFunc);
		dateTimeFuncList.Add(GT, DateTimeGTFunc);
	}

	bool IntEqFunc(int _value, int _input)
	{
		return _value == _input;
	}

	bool IntNeFunc(int _value, int _input)
	{
		return _value != _input;
	}

	bool IntLTEFunc(int _value, int _input)
	{
		return _value <= _input;
	}

	bool IntGTEFunc(int _value, int _input)
	{
		return _value >= _input;
	}

	bool IntLTFunc(int _value, int _input)
	{
		return _value < _input;
	}

	bool IntGTFunc(int _value, int _input)
	{
		return _value > _input;
	}

	bool StringEqFunc(string _value, string _input)
	{
		return _value == _input;
	}

	bool StringNeFunc(string _value, string _input)
	{
		return _value != _input;
	}

	bool LongEqFunc(long _value, long _input)
	{
		return _value == _input;
	}

	bool LongNeFunc(long _value, long _input)
	{
		return _value != _input;
	}

	bool LongLTEFunc(long _value, long _input)
	{
		return _value <= _input;
	}

	bool LongGTEFunc(long _value, long _input)
	{
		return _value >= _input;
	}

	bool LongLTFunc(long _value, long _input)
	{
		return _value < _input;
	}

	bool LongGTFunc(long _value, long _input)
	{
		return _value > _input;
	}

	bool FloatEqFunc(float _value, float _input)
	{
		return _value == _input;
	}

	bool FloatNeFunc(float _value, float _input)
	{
		return _value != _input;
	}

	bool FloatLTEFunc(float _value, float _input)
	{
		return _value <= _input;
	}

	bool FloatGTEFunc(float _value, float _input)
	{
		return _value >= _input;
	}

	bool FloatLTFunc(float _value, float _input)
	{
		return _value < _input;
	}

	bool FloatGTFunc(float _value, float _input)
	{
		return _value > _input;
	}

	bool DateTimeEqFunc(DateTime _value, DateTime _input)
	{
		return _value == _input;
	}

	bool DateTimeNeFunc(DateTime _value, DateTime _input)
	{
		return _value != _input;
	}

	bool DateTimeLTEFunc(DateTime _value, DateTime _input)
	{
		return _value <= _input;
	}

	bool DateTimeGTEFunc(DateTime _value, DateTime _input)
	{
		return _value >= _input;
	}

	bool DateTimeLTFunc(DateTime _value, DateTime _input)
	{
		return _value < _input;
	}

	bool DateTimeGTFunc(DateTime _value, DateTime _input)
	{
		return _value > _input;
	}

	public Dictionary<string, IntOperatorFunc> IntFuncList
	{ get{ return intFuncList; } }

	public Dictionary<string, StringOperatorFunc> StringFuncList
	{ get{ return stringFuncList; } }

	public Dictionary<string, LongOperatorFunc> LongFuncList
	{ get{ return longFuncList; } }

	public Dictionary<string, FloatOperatorFunc> FloatFuncList
	{ get{ return floatFuncList; } }

	public Dictionary<string, DateTimeOperatorFunc> DateTimeFuncList
	{ get{ return dateTimeFuncList; } }

	public string[] SplitOperator
	{ get{ return splitOperator; } }

}

/// エンティティ基底クラス
public class EntityBase
{
	/// <summary>
	/// Filled by MakeList or MakeListAsync; subclasses search it directly.
	/// </summary>
	protected List<DetailBase> detailList = null;
	/// <summary>
	/// Shared by every entity and created on the first EntityBase construction, which SplitWord and
	/// CheckUnit depend on.
	/// </summary>
	static EntityFunc entityFunc = null;

	public EntityBase(Dictionary<string, object> _recodeInfo)
	{
		detailList = new List<DetailBase>();
		if( entityFunc == null )
		{
			entityFunc = new EntityFunc();
		}
	}

	// レコード数
	public int GetRecodeCount()
	{
		return detailList.Count;
	}

	// 詳細リスト作成
	public void MakeList(Dictionary<string, object> _recodeInfo)
	{
		// Rebuilds the list. The record type is the table name minus its first two characters,
		// converted by Text.ConvertCamelCase and suffixed with Detail; if no such type exists, a
		// warning is logged and the list stays empty.
		detailList.Clear();
		Dictionary<string, object> header = _recodeInfo["header"] as Dictionary<string, object>;
		List<object> rows = _recodeInfo["rows"] as List<object>;
		string tableName = _recodeInfo["table_name"] as string;

		// レコードを作成
		string className = tableName.Substring(2); // 先頭2文字削除
		className = Text.ConvertCamelCase('_', className);
		className += "Detail";
		// Type.GetType with a bare name has no namespace part, so the record class must be a
		// global type that this lookup can reach.
		Type t = Type.GetType(className);
		if( t == null )
		{
			Debug.LogWarning("Miss reflection class :" + className);
			return;
		}

		// pascal文字数変換用情報を作成
		Dictionary<string, Dictionary<string, object>> keyNameTable = new Dictionary<string, Dictionary<string, object>>();
		foreach( KeyValuePair<string, object> pair in header )
		{
			Dictionary<string, object> info = pair.Value as Dictionary<string, object>;
			keyNameTable[pair.Key + string.Empty] = info;
		}


		foreach( object recodeData in rows )
		{
			// member情報を取り出し
			Dictionary<string, object> info = recodeData as Dictionary<string, object>;
			Dictionary<string, object> memberValueTable = new Dictionary<string, object>();
			foreach( KeyValuePair<string, Dictionary<string, object>> keyInfo in keyNameTable )
			{
				// Each header entry supplies the member name, converted by Text.ConvertPascalCase,
				// and a default; every row must contain every header key, or the dictionary
				// indexer throws.
				string memberName = Text.ConvertPascalCase('_', keyInfo.Value["name"] + string.Empty);
				object defaultValue = keyInfo.Value["default"];
				// Null and the empty string both concatenate to an empty string, so either one
				// falls back to the header default.
				object value = info[keyInfo.Key];
				// 値が空ならデフォルト値を使用
				if( (value + string.Empty).Length <= 0 )
				{
					value = defaultValue;
				}
				memberValueTable[memberName] = value;
			}

			// レコードを生成
			DetailBase detail = Activator.CreateInstance(t, memberValueTable) as DetailBase;
			// The record type needs a constructor that takes the member dictionary as its single
			// argument, since that is what Activator.CreateInstance passes it.
			detailList.Add(detail);

			memberValueTable = null;
			info = null;
		}
		keyNameTable = null;
	}

	// 数回分割でリスト作成
	public IEnumerator MakeListAsync(Dictionary<string, object> _recodeInfo, int _returnCount)
	{
		// Coroutine version that builds records in batches of _returnCount rows. Unlike MakeList,
		// it applies no defaults. It makes one prototype with the parameterless constructor and
		// fills a Clone of it per row through Set.
		Dictionary<string, object> header = _recodeInfo["header"] as Dictionary<string, object>;
		List<object> rows = _recodeInfo["rows"] as List<object>;
		string tableName = _recodeInfo["table_name"] as string;
		detailList.Clear();
		// Capacity is set to the row count up front, so the list does not regrow across batches.
		detailList.Capacity = rows.Count;

		// レコードを作成
		string className = tableName.Substring(2); // 先頭2文字削除
		className = Text.ConvertCamelCase('_', className);
		className += "Detail";
		Type t = Type.GetType(className);
		if( t == null )
		{
			Debug.LogWarning("Miss reflection class :" + className);
			yield break;
		}

		DetailBase detail = Activator.CreateInstance(t) as DetailBase;

		// pascal文字数変換用情報を作成
		Dictionary<string, Dictionary<string, object>> keyNameTable = new Dictionary<string, Dictionary<string, object>>();
		foreach( KeyValuePair<string, object> pair in header )
		{
			Dictionary<string, object> info = pair.Value as Dictionary<string, object>;
			if( info.ContainsKey("name") )
			{
				// The header's name entries are rewritten in place, so the caller's dictionary
				// holds the converted names afterwards.
				info["name"] = Text.ConvertPascalCase('_', (string)info["name"]);
			}
			keyNameTable[pair.Key] = info;
		}


		// 分割数
		int repeatMax = (rows.Count / _returnCount) + 1;
		// _returnCount must be positive or the division throws. With 600 rows and 300 per batch,
		// repeatMax is 3: rows 0 to 299, rows 300 to 599, then an empty batch from 600 to 600. So
		// an exact multiple costs one extra yield, and 0 rows still yields once.
		for( int div = 0; div < repeatMax; ++div )
		{
			int startIndex = _returnCount * div;
			int endIndex = Math.Min(_returnCount * (div + 1), rows.Count);

			for( int rowIndex = startIndex; rowIndex < endIndex; ++rowIndex )
			{
				// member情報を取り出し
				Dictionary<string, object> info = rows[rowIndex] as Dictionary<string, object>;
				Dictionary<string, object> memberValueTable = new Dictionary<string, object>(keyNameTable.Count);
				foreach( KeyValuePair<string, Dictionary<string, object>> keyInfo in keyNameTable )
				{
					memberValueTable[(string)keyInfo.Value["name"]] = info[keyInfo.Key];
				}

				// member情報を設定
				DetailBase clone = detail.Clone();
				clone.Set(memberValueTable);
				detailList.Add(clone);

				memberValueTable = null;
				info = null;
			}
			// One frame passes per batch, spreading a large table over several frames.
			yield return null;
		}
		keyNameTable = null;
		_recodeInfo = null;
	}

	// 演算子を含む文字を分解する
	bool SplitWord(string _input, ref string _operator, ref string _lhs, ref string _rhs)
	{
		// Tries operators in SplitOperator order and takes the first that splits the input into
		// exactly two trimmed parts; for example, level >= 10 gives >=, level and 10. On failure
		// it returns false and leaves the ref arguments unchanged.
		bool ret = false;
		for( int i = 0; i < entityFunc.SplitOperator.Length; ++i )
		{
			string word = entityFunc.SplitOperator[i];
			if( _input.Contains(word) == false )
			{
				continue;
			}

			// 演算子の左辺右辺に分割
			string splitString = _input.Replace(word, ",");
			// Every occurrence is replaced, so an operator that appears twice gives more than two
			// parts; that case is logged and the next operator is tried.
			string[] splits = splitString.Split(',');
			if( splits.Length != 2 )
			{
				Debug.LogWarning("Invalid string : " + _input);
			}
			else
			{
				_operator = word;
				_lhs = splits[0].Trim();
				_rhs = splits[1].Trim();
				ret = true;
				break;
			}
		}

		return ret;
	}

	// 項目のチェック
	// [検索情報]演算子[エンティティクラスの項目],[検査値]
	bool CheckUnit(DetailBase _detail, string _unit)
	{
		// Looks up a public or non-public instance field named by the left side; properties are
		// not searched. It parses the right side as the field's type and applies the operator from
		// the matching table. Example: level>=10 against an int field level holding 12 calls
		// IntGTEFunc(12, 10) and gives true. Unknown operators, ordering operators on string
		// fields and other field types give false; a right side that does not parse throws.
		bool ret = false;
		
		string findOperator = string.Empty;	
		string lhsWord = string.Empty;
		string rhsWord = string.Empty;
		// The return value is not checked: with no operator found, lhsWord stays empty, the field
		// lookup finds nothing, and the unit counts as false.
		SplitWord(_unit, ref findOperator, ref lhsWord, ref rhsWord);

		FieldInfo field = _detail.GetType().GetField(lhsWord, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		if( field == null )
		{
			Debug.LogWarning("MasterDetail not found member:" + lhsWord);
			return ret;
		}

		if( field.FieldType == typeof(int) )
		{
			int value = (int)field.GetValue(_detail);
			int input = int.Parse(rhsWord);
			if( entityFunc.IntFuncList.ContainsKey(findOperator) == false )
			{
				return ret;
			}

			ret = entityFunc.IntFuncList[findOperator](value, input);
		}
		else if( field.FieldType == typeof(string) )
		{
			string value = (string)field.GetValue(_detail);
			string input = rhsWord + string.Empty;
			if( entityFunc.StringFuncList.ContainsKey(findOperator) == false )
			{
				return ret;
			}

			ret = entityFunc.StringFuncList[findOperator](value, input);
		}
		else if( field.FieldType == typeof(long) )
		{
			long value = (long)field.GetValue(_detail);
			long input = long.Parse(rhsWord);
			if( entityFunc.LongFuncList.ContainsKey(findOperator) == false )
			{
				return ret;
			}

			ret = entityFunc.LongFuncList[findOperator](value, input);
		}
		else if( field.FieldType == typeof(float) )
		{
			float value = (float)field.GetValue(_detail);
			float input = float.Parse(rhsWord);
			if( entityFunc.FloatFuncList.ContainsKey(findOperator) == false )
			{
				return ret;
			}

			ret = entityFunc.FloatFuncList[findOperator](value, input);
		}
		else if( field.FieldType == typeof(DateTime) )
		{
			DateTime value = (DateTime)field.GetValue(_detail);
			DateTime input = DateTime.Parse(rhsWord);
			if( entityFunc.DateTimeFuncList.ContainsKey(findOperator) == false )
			{
				return ret;
			}

			ret = entityFunc.DateTimeFuncList[findOperator](value, input);
		}
		return ret;
	}

	// 検索可能条件か
	bool isApply(DetailBase _detail, string[] _units)
	{
		// Every unit must hold, and the loop stops at the first false; an empty array gives false.
		bool ret = false;
		for( int i = 0; i < _units.Length; ++i )
		{
			string unit = _units[i];
			ret = CheckUnit(_detail, unit);
			if( ret == false )
			{
				return ret;
			}
		}
		return ret;
	}


	/// ーー条件検索ーーー
	protected List<Type> FindCollection<Type>(string _param) where Type : DetailBase
	{
		// Type is the generic parameter here, not System.Type. Conditions are comma-separated,
		// e.g. level>=10,kind==2. An empty _param splits into one empty unit, which matches
		// nothing. Matches keep their list order.
		var ret = new List<Type>();
		string[] splits = _param.Split(',');
		if( splits.Length <= 0)
		{
			return ret;
		}

		for( int i = 0; i < detailList.Count; ++i )
		{
			Type detail = detailList[i] as Type;
			if( isApply(detail, splits) )
			{
				ret.Add(detail);
			}
		}

		return ret;
	}
}
