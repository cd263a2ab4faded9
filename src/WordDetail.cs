/*
 * Holds one dialogue-line master row behind read-only properties. The dictionary constructor
 * passes the row to Set. Clone copies all seven fields into a new WordDetail; they are values or
 * an immutable string, so edits to one object never reach the other.
 */
using System.Collections.Generic;

// セリフマスター詳細
public class WordDetail : DetailBase
{
	private int wordNo = 0;
	private int itemNo = 0;
	private int charaNo = 0;
	private int toneNo = 0;
	private int wordType = 0;
	private int weight = 0;
	private string wordText = string.Empty;

	public WordDetail() { }

	public WordDetail(Dictionary<string, object> _param) { Set(_param); }

	/// <summary>クローン作成</summary>
	public override DetailBase Clone()
	{
		return new WordDetail()
		{
			wordNo = this.wordNo,
			itemNo = this.itemNo,
			charaNo = this.charaNo,
			toneNo = this.toneNo,
			wordType = this.wordType,
			weight = this.weight,
			wordText = this.wordText
		};
	}

	public int WordNo { get { return this.wordNo; } }
	public int ItemNo { get { return this.itemNo; } }
	public int CharaNo { get { return this.charaNo; } }
	public int ToneNo { get { return this.toneNo; } }
	public int WordType { get { return this.wordType; } }
	public int Weight { get { return this.weight; } }
	public string WordText { get { return this.wordText; } }
}
