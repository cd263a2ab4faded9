/*
 * Unity GameObject helpers: find a direct child by name, set a named layer on an object and all
 * its descendants, and search the descendants depth-first for the first object with a given name.
 */
using UnityEngine;

namespace GameObjectExtensions
{
	public static class Extensions
	{
		public static GameObject FindChild(this GameObject o, string name)
		{
			Transform t = o.transform.Find(name);
			if (t == null)
			{
				return null;
			}
			return t.gameObject;
		}

		public static void SetLayerRecursively( this GameObject o, string name)
		{
			o.layer = LayerMask.NameToLayer(name);
			
			foreach( Transform t in o.transform )
			{
				SetLayerRecursively( t.gameObject, name);
			}
		}

		// 子孫オブジェクトの中から指定オブジェクト名と同じものをリカーシブに検索
		public static GameObject FindChildRecursively(this GameObject o, string name)
		{
			// Each child's whole subtree is searched before its next sibling, so the first match
			// in that order wins. o itself is never compared, and null is returned when nothing
			// matches.
			GameObject ret = null;
			foreach(Transform t in o.transform)
			{
				if(t.name == name)
				{
					ret = t.gameObject;
				}
				else
				{
					ret = FindChildRecursively(t.gameObject, name);
				}
				
				if(ret != null)
				{
					break;
				}
			}
			return ret;
		}
	}
}
