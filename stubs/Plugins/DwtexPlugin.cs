// Stand-in for the native DWTex texture plugin. The DWTex packed texture format is the maker's own and
// is not decoded here: BulkInflate gives no bytes, so BundleLoader logs "inflate miss" and the asset
// stays unloaded (art is a blank placeholder in this build anyway).
using UnityEngine;

namespace PRIROVEL.Engine
{
	public static class DwtexPlugin
	{
		public static byte[] BulkInflate(ref TextAsset _asset, out int _width, out int _height, out int _type)
		{
			_width = 0;
			_height = 0;
			_type = -1;
			return null;
		}
	}
}
