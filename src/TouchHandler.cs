/*
 * Reads the first touch from InputManager on each Update and passes it to the callback of every
 * area it is inside, or that it began in. AddRect calls Init when needed; Final drops the list, so
 * Update does nothing until a later AddRect or Init.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// 登録した矩形（スクリーン座標）ごとにタッチを振り分ける。Update を毎フレーム呼ぶこと。
/// 触れていないフレームも全ての矩形へ通知する。
/// </summary>
public class TouchHandler
{
	public delegate void TouchDelegate( TouchInfo _info );

	private class TouchArea
	{
		public Rect rect;
		public TouchDelegate func;
		// この矩形の中で触れ始めたか。
		public bool isTracking;
	}

	private List<TouchArea> areaList;

	public void Init()
	{
		areaList = new List<TouchArea>();
	}

	public void Final()
	{
		if( areaList != null )
		{
			areaList.Clear();
		}
		areaList = null;
	}

	public void AddRect( ref Rect _rect, TouchDelegate _func )
	{
		if( areaList == null )
		{
			Init();
		}
		TouchArea area = new TouchArea();
		area.rect = _rect;
		area.func = _func;
		areaList.Add( area );
	}

	public void Update()
	{
		if( areaList == null )
		{
			return;
		}

		TouchInfo info = SingletonBehaviour<InputManager>.Instance.GetTouchInfo( 0 );

		// 通知中に登録が変わっても良いように複製して回す。
		List<TouchArea> list = new List<TouchArea>( areaList );
		foreach( TouchArea area in list )
		{
			bool inside = area.rect.Contains( new Vector2( info.DevicePos.x, info.DevicePos.y ) );

			if( info.TouchType == TouchEventType.Began )
			{
				// A touch that begins inside claims the area, so its Moved and Ended frames still
				// reach this callback after the finger leaves the rectangle.
				area.isTracking = inside;
			}

			if( info.TouchType == TouchEventType.None || area.isTracking || inside )
			{
				if( area.func != null )
				{
					area.func( info );
				}
			}

			// Cleared only after the callback, so the area still receives the final Ended or
			// Canceled frame.
			if( info.TouchType == TouchEventType.Ended || info.TouchType == TouchEventType.Canceled )
			{
				area.isTracking = false;
			}
		}
	}
}
