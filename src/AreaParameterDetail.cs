/*
 * One area parameter record: integer move bounds and float size bounds on X and Z, each as a Min
 * and Max pair. The record is passed to Set and copied whole by Clone.
 */
using System.Collections.Generic;

// エリアパラメータマスター詳細
public class AreaParameterDetail : DetailBase
{
	/// <summary>
	/// Each Min and Max starts at 0; nothing here checks that Min is at most Max.
	/// </summary>
	private int areaNo = 0;
	private int moveXMin = 0;
	private int moveXMax = 0;
	private int moveZMin = 0;
	private int moveZMax = 0;
	private float sizeXMin = 0;
	private float sizeXMax = 0;
	private float sizeZMin = 0;
	private float sizeZMax = 0;

	public AreaParameterDetail() { }

	public AreaParameterDetail(Dictionary<string, object> _param) { Set(_param); }

	/// <summary>クローン作成</summary>
	public override DetailBase Clone()
	{
		// Builds a new instance with all nine fields copied; add any new field here too.
		return new AreaParameterDetail()
		{
			areaNo = this.areaNo,
			moveXMin = this.moveXMin,
			moveXMax = this.moveXMax,
			moveZMin = this.moveZMin,
			moveZMax = this.moveZMax,
			sizeXMin = this.sizeXMin,
			sizeXMax = this.sizeXMax,
			sizeZMin = this.sizeZMin,
			sizeZMax = this.sizeZMax
		};
	}

	public int AreaNo { get { return this.areaNo; } }
	public int MoveXMin { get { return this.moveXMin; } }
	public int MoveXMax { get { return this.moveXMax; } }
	public int MoveZMin { get { return this.moveZMin; } }
	public int MoveZMax { get { return this.moveZMax; } }
	public float SizeXMin { get { return this.sizeXMin; } }
	public float SizeXMax { get { return this.sizeXMax; } }
	public float SizeZMin { get { return this.sizeZMin; } }
	public float SizeZMax { get { return this.sizeZMax; } }
}
