/*
 * Makes audience characters untouchable by clearing TouchEnable before base creation.
 */
using UnityEngine;

public class EventCharaAudience : EventObject {

	public override void Create (string _fileName, Vector3 _position, bool _showEdge)
	{
		TouchEnable = false;	// 全観客の操作を無効にする.
		base.Create (_fileName, _position, _showEdge);
	}
}
