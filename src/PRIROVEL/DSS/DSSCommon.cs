/*
 * Plain data classes that describe sprite cells and animation keyframes. Each keyframe holds a
 * time, curve parameters and several value slots: an int, a float, and references to a color, a
 * vertex offset, user data and a sound key. None of these classes has any behaviour except
 * DSS_CELL, which can clone itself.
 */
using UnityEngine;

namespace PRIROVEL.DSS
{
	public class DSS_CELL
	{
		public short texId;
		public short cellNo;
		public short	x;								//x location in cellmap
		public short y;									//y location in cellmap
		public short w;
		public short h;
		public ushort flag=0;							//bit16
		short	reserved;								//reserve
		public float	pivotx=0,pivoty=0;
		/// <summary>
		/// Copies every field one by one, including the private reserved field that outside code
		/// cannot reach. All fields are value types, so the copy shares no state with the source.
		/// </summary>
		public DSS_CELL DeepCopy() 
		{
			DSS_CELL rc = new DSS_CELL();
			rc.texId=texId;
			rc.cellNo=cellNo;
			rc.x=x;
			rc.y=y;
			rc.w=w;
			rc.h=h;
			rc.flag=flag;
			rc.reserved=reserved;
			rc.pivotx=pivotx;
			rc.pivoty=pivoty;
			return rc;
		}
	};

	
	public class DSS_KEYFRAME
	{
		public float	time;							//time
		public SSIO_CURVE	curveType;				//curve
		public short	reserved;							//reserve
		public float	curveStartT=0,curveStartV=0;	//curve
		public float	curveEndT=0,curveEndV=0;			//curve
		public int		i;
		public float	f;
		/// <summary>
		/// These four payload fields are class references with no initializer, so each stays null
		/// until assigned and readers must check before use.
		/// </summary>
		public DSS_KEYCOLOR	col;
		public DSS_VERTEXPOS	vert;
		public DSS_USERDATA	udat;
		public DSS_SOUNDKEY	sndf;
	}
	public class DSS_KEYCOLOR
	{
		public SSIO_COLORTYPE		colType;
		public BLEND_TYPE				blendType;
		/// <summary>
		/// Always holds four entries, each starting as opaque white, because Color.white converts
		/// implicitly to Color32 (255,255,255,255).
		/// </summary>
		public Color32[]		color = new Color32[]{Color.white, Color.white, Color.white, Color.white};
	}

	public class DSS_VERTEXPOS
	{
		public float		x1=0,y1=0;			//vertex displacement
		public float		x2=0,y2=0;	//vertex displacement
		public float		x3=0,y3=0;		//vertex displacement
		public float		x4=0,y4=0;	//vertex displacement
	}

	public class DSS_USERDATA
	{
		/// <summary>
		/// These are distinct powers of two, so several can be set in flag at once; for example 1|8
		/// = 9 combines VAL and STR.
		/// </summary>
		public const int SSA_UDAT_VAL	= 1;
		public const int SSA_UDAT_RECT	= 2;
		public const int SSA_UDAT_POS	= 4;
		public const int SSA_UDAT_STR	= 8;

		public int	flag;
		public int	val;
		public short	posx, posy;
		public short	rect0;				//left
		public short	rect1;				//top
		public short	rect2;				//right
		public short	rect3;				//bottom
		public string str;
	}

	public class DSS_SOUNDKEY
	{
		public short	noteOn;
		public short	soundId;
		public short	volume;
		public short	loopNum;
	}
}
