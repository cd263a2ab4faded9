/*
 * Extends ScrollRect so that horizontal scrolling settles on one of a caller-supplied list of
 * content x positions. SetSnapPos installs the list and glides the content to its first entry.
 * Update then keeps the content between the two end entries and tracks the nearest entry. Once a
 * released fling slows below 50, it stops inertia and eases onto that entry. The drag callbacks
 * suspend snapping while a finger is down, and GetLibraryDemoNo reads the number of the nearest
 * entry or of a neighbour.
 */
#region

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System;

#endregion

public class LibSnapRect : ScrollRect
{
	/// <summary>
	/// One snap target: posX is the content local x to stop at, and libraryDemoNo is the number
	/// GetLibraryDemoNo returns for it.
	/// </summary>
	public struct DvdPosInfo
	{
		public int libraryDemoNo;
		public float posX;
	}
    public enum Pos
    {
        LEFT,
        CENTER,
        RIGHT,
    }
	/// <summary>
	/// Holds boxed DvdPosInfo values; every read casts, so any other element type throws. Update
	/// expects the first entry to hold the largest posX and the last the smallest, since it clamps
	/// content x between them.
	/// </summary>
	private IList snapPos;
	private float smooth = 5f;
	private int nearArrayIndex;
	private float posY;
	private float beforeFramePosX;
	private bool dragging;
	public bool forcePositionUpdate;
	private bool isSnapMode;
	private bool isSmoothNextPos;
	private Vector3 nextPos;
		
	/// <summary>
	/// Until this runs with a non-empty list, Update does nothing and GetLibraryDemoNo returns 0.
	/// Clearing snap mode and ScrollRect velocity keeps leftover inertia from fighting the glide to
	/// the first entry; on an empty list the glide flag is set but Update returns before using it.
	/// </summary>
	public void SetSnapPos (IList _snapPos, float _posY)
	{
		snapPos = _snapPos;
		isSmoothNextPos = true;
		posY = _posY;
		// 配置の最初へ戻す
		nearArrayIndex = 0;
		if (snapPos != null && nearArrayIndex < snapPos.Count) {
			var posInfo = (DvdPosInfo)(snapPos [nearArrayIndex]);
			nextPos = new Vector3 (posInfo.posX, posY, content.localPosition.z);
		}
		isSnapMode = false;
		velocity = new Vector2 (0, 0);
	}

	private void Update ()
	{
		if (snapPos == null || snapPos.Count == 0) {
			return;
		}
		if (isSmoothNextPos) {
			// Each frame covers half the remaining gap regardless of frame time: a 100-unit gap
			// becomes 50, 25, 12.5 and so on, and drops under 1 after 7 frames, when the exact
			// target is written and the glide ends.
			float x = (content.localPosition.x + nextPos.x) * 0.5f;
			float y = (content.localPosition.y + nextPos.y) * 0.5f;
			if (Mathf.Abs (nextPos.x - x) <= 1.0f && Mathf.Abs (nextPos.y - y) <= 1.0f) {
				content.localPosition = new Vector3 (nextPos.x, nextPos.y, content.localPosition.z);
				isSmoothNextPos = false;
			} else {
				content.localPosition = new Vector3 (x, y, content.localPosition.z);
			}
			return;
		}
		// When not dragged and unmoved since the last frame, there is nothing to clamp or snap, so
		// the rest is skipped.
		if (!dragging) {
			//動いてなかったらリターン
			if (beforeFramePosX == content.localPosition.x) {
				return;
			}
		}

		//両端は動かさない
		var firstPos = ((DvdPosInfo)snapPos [0]).posX;
		var lasttPos = ((DvdPosInfo)snapPos [snapPos.Count - 1]).posX;
		// Content x is held between lasttPos and firstPos, with velocity zeroed so inertia does
		// not keep pushing past an end.
		if (content.localPosition.x < lasttPos) {
			content.localPosition = new Vector3 (lasttPos, content.localPosition.y, content.localPosition.z);
			velocity = new Vector2 (0, 0);
		} else if (firstPos < content.localPosition.x) {
			content.localPosition = new Vector3 (firstPos, content.localPosition.y, content.localPosition.z);
			velocity = new Vector2 (0, 0);
		}
		beforeFramePosX = content.localPosition.x;

		//今のindex更新
		updateNearIndex ();

		//速度が規程以下ならスナップモードへ
		float velocitySum = Mathf.Abs (velocity.x);
		// A released fling whose speed has fallen between 0 and 50 hands over to snapping; zeroing
		// velocity stops ScrollRect's own deceleration so the two motions do not compete.
		if (!isSnapMode && !dragging && velocitySum > 0 && velocitySum < 50f) {
			isSnapMode = true;
			velocity = new Vector2 (0, 0);
		}

		//スナップモードなら近くのターゲットへスクロールする
		if (isSnapMode) {
			var posInfo = (DvdPosInfo)(snapPos [nearArrayIndex]);
			Vector2 nowPos = new Vector2 (posInfo.posX, posY);
			// Moves smooth*deltaTime of the remaining distance per frame (5 × 1/60 ≈ 0.083 at 60
			// fps), and finishes exactly on the target once within 1 unit.
			content.localPosition = Vector3.Lerp (content.localPosition, nowPos, smooth * Time.deltaTime);
			if (Vector3.Distance (content.localPosition, nowPos) < 1.0f) {
				content.localPosition = new Vector3 (nowPos.x, nowPos.y, content.localPosition.z);
				isSnapMode = false;
			}
		}
	}
	public override void OnBeginDrag (PointerEventData eventData)
	{
		base.OnBeginDrag (eventData);
		// Cancels any snap in progress so the finger takes over; after OnEndDrag, inertia runs
		// until the speed check in Update starts snapping again.
		dragging = true;
		isSnapMode = false;
	}

	public override void OnEndDrag (PointerEventData eventData)
	{
		base.OnEndDrag (eventData);
		dragging = false;
	}

	/// <summary>
	/// DVD番号を取得する
    /// <param name="pos">0:左,1:中央,2:右</param>
	/// </summary>
	public int GetLibraryDemoNo(Pos pos = Pos.CENTER)
	{
		if (snapPos == null || snapPos.Count == 0) {
			return 0;
		}
        // Returns 0 when the requested neighbour would fall off an end, e.g. LEFT at index 0 or
        // RIGHT at the last index, the same value an entry numbered 0 would give.
        if (pos == Pos.LEFT && nearArrayIndex <= 0)
        {
            return 0;
        }
        if (pos == Pos.RIGHT && nearArrayIndex >= snapPos.Count-1)
        {
            return 0;
        }
        int arrIndex = nearArrayIndex;
        if (pos == Pos.LEFT)
        {
            arrIndex--;
        }else if (pos == Pos.RIGHT)
        {
            arrIndex++;
        }
		return ((DvdPosInfo)(snapPos[arrIndex])).libraryDemoNo;
    }
	private void updateNearIndex ()
	{
		if (snapPos == null || snapPos.Count == 0) {
			return;
		}		
		int index = 0;
		// Scans all entries for the smallest |content x − posX|; strict < keeps the earlier entry
		// on ties, and if every gap is 99999 or more the previous index is kept.
		float defference = 99999f;
		foreach (DvdPosInfo posInfo in snapPos) {
			Vector3 pos = content.localPosition;
			float temp = Mathf.Abs (pos.x - posInfo.posX);
			if (temp < defference) {
				defference = temp;
				nearArrayIndex = index;
			}
			++index;
		}
	}
}
