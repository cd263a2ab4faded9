/*
 * Component whose only data is a public list of Unity objects, serialized with its GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIROVEL.Engine
{
	/// <summary>
	/// マルチプル用プレハブが持つ、まとめてロードするオブジェクトのリスト。
	/// </summary>
	public class MultiObjectHolder : MonoBehaviour
	{
		public List< Object > objects = new List< Object >();
	}
}
