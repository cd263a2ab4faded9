/*
 * Holds one touch's state, which InputManager rewrites each frame, plus constant aliases for
 * TouchEventType values. TouchType is both a field of TouchInfo and a static class of aliases;
 * Begin stands for Began.
 */
using UnityEngine;

namespace PRIROVEL.Engine
{
	/// <summary>
	/// 1本の指（またはマウス）のタッチ情報。DevicePos はスクリーン座標。
	/// </summary>
	public class TouchInfo
	{
		/// <summary>
		/// TouchType と比べるための別名。
		/// </summary>
		public static class Type
		{
			public const TouchEventType Multiple = TouchEventType.Multiple;
		}

		public TouchEventType TouchType = TouchEventType.None;
		public Vector3 DevicePos = Vector3.zero;
		// 触れ始めた位置。
		public Vector3 BeganPos = Vector3.zero;
	}

	/// <summary>
	/// TouchInfo.TouchType と比べるための別名。
	/// </summary>
	public static class TouchType
	{
		public const TouchEventType None = TouchEventType.None;
		public const TouchEventType NONE = TouchEventType.None;
		public const TouchEventType Begin = TouchEventType.Began;
		public const TouchEventType Ended = TouchEventType.Ended;
	}
}
