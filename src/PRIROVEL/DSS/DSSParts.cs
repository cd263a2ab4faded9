using System.Collections.Generic;

namespace PRIROVEL.DSS
{
	/// <summary>
	/// Fixed part header, in file order (SpriteStudio.readParts): a value copied with the part.
	/// </summary>
	public struct DSS_PARTS
	{
		public float	firstTime;						//first frame time
		public float	lastTime;						//last frame time
		public SSIO_PARTTYPE	type;					//16bit
		public short	id;
		public short	parent;
		public short	texIdx;
		public uint	flag;							//HAVE_xxx bits
		public byte	flipH;
		public byte	flipV;
		public byte	hide;
		public BLEND_TYPE	blendType;				//8bit
		public short	u, v, w, h;						//cell rect
		public float	posX, posY;
		public float	originX, originY;
		public float	scaleX, scaleY;
		public float	angle;
		public float	transparency;
		public float	priority;
	}

	/// <summary>
	/// One attribute track of a part: its keys and the cursor of the last lookup.
	/// </summary>
	public class SSATTRIBUTE
	{
		public bool	use;
		public float	inherit;
		public int		currentFrame;					//last key index found
		public List<DSS_KEYFRAME>	keyframes = new List<DSS_KEYFRAME>();
	}
}
