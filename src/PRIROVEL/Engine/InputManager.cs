/*
 * Turns the left mouse button into the state of a single touch each frame. initialize fills a list
 * with one TouchInfo, Update rewrites that entry from Input, and GetTouchInfo and ValidTouchCount
 * read it. Update writes only index 0, so raising TouchMax adds entries that stay None.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIROVEL.Engine
{
	/// <summary>
	/// 毎フレームの入力をタッチ情報にまとめる。指1本分（マウスの左ボタン）を扱う。
	/// </summary>
	public class InputManager : SingletonBehaviour< InputManager >
	{
		// 扱う指の数。
		private const int TouchMax = 1;

		private List< TouchInfo > touchInfoList;

		protected override void initialize()
		{
			base.initialize();

			this.touchInfoList = new List< TouchInfo >();
			for( int i = 0; i < TouchMax; ++i )
			{
				this.touchInfoList.Add( new TouchInfo() );
			}
		}

		/// <summary>
		/// タッチ情報を返す。範囲外なら触れていない情報を返す。
		/// </summary>
		public TouchInfo GetTouchInfo( int _index )
		{
			// An index out of range gets a new TouchInfo whose TouchType is None, so callers need
			// no bounds check.
			if( _index < 0 || _index >= this.touchInfoList.Count )
			{
				return new TouchInfo();
			}
			return this.touchInfoList[ _index ];
		}

		/// <summary>
		/// 触れている（または今フレーム離れた）タッチの数。
		/// </summary>
		public int ValidTouchCount()
		{
			int count = 0;
			foreach( TouchInfo info in this.touchInfoList )
			{
				if( info.TouchType != TouchEventType.None )
				{
					count++;
				}
			}
			return count;
		}

		void Update()
		{
			TouchInfo info = this.touchInfoList[ 0 ];
			Vector3 pos = Input.mousePosition;

			if( Input.GetMouseButtonDown( 0 ) )
			{
				info.TouchType = TouchEventType.Began;
				info.BeganPos = pos;
			}
			else if( Input.GetMouseButtonUp( 0 ) )
			{
				info.TouchType = TouchEventType.Ended;
			}
			else if( Input.GetMouseButton( 0 ) )
			{
				// Stationary only when the mouse has not moved, because DevicePos still holds last
				// frame's position until the assignment below.
				info.TouchType = ( pos == info.DevicePos ) ? TouchEventType.Stationary : TouchEventType.Moved;
			}
			else
			{
				info.TouchType = TouchEventType.None;
			}
			info.DevicePos = pos;
		}
	}
}
