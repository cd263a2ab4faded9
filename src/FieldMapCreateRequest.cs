using System.Collections.Generic;

/// <summary>
/// FieldMapObjectCreator への生成リクエスト.
/// ResultObjects には要求した種類の順に、使えるオブジェクトのインスタンスIDが入る(UseObject に渡す).
/// </summary>
public class FieldMapCreateRequest
{
	public List<FieldMapObjectType> Types = new List<FieldMapObjectType>();	// 要求した種類
	public bool SearchCache = true;												// 使っていないオブジェクトを使い回すか
	public FieldMapCreateEndDelegate Func = null;								// 終了時に呼ぶ
	public object Data = null;													// 呼び出し側のデータ
	public bool IsFailed = false;												// 読み込みに失敗したか
	public List<int> ResultObjects = new List<int>();							// 用意したオブジェクト
}
