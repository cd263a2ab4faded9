namespace PRIROVEL.DSS
{
	/// <summary>
	/// Blend of a part (file: one byte) and of a colour key (file: 16 bits). NONE is "no blend
	/// given", below the values stored in the file.
	/// </summary>
	public enum BLEND_TYPE
	{
		NONE = -1,
		MIX = 0,						//mix
		MUL,							//multiply
		ADD,							//add
		SUB,							//subtract
	}

	/// <summary>
	/// Part colour key (file: 16 bits): no colour, one colour for the part, or one per vertex.
	/// </summary>
	public enum SSIO_COLORTYPE
	{
		NONE = 0,
		PARTS,
		VERTEX,
	}

	/// <summary>
	/// Interpolation from a key to the next (file: 16 bits).
	/// </summary>
	public enum SSIO_CURVE
	{
		NONE = 0,						//step
		LINEAR,
		HERMITE,
		BEZIER,
	}

	/// <summary>
	/// Part type (file: 16 bits). Only NORMAL parts are drawn.
	/// </summary>
	public enum SSIO_PARTTYPE
	{
		NORMAL = 0,
		ROOT,
		NULL,
		HITTEST,
	}
}
