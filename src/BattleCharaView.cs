/*
 * Builds a character's battle actor as a child object holding the SpriteStudio animations of a
 * "_p.dss" file, keeping the first idle and the first atk animation and showing only idle.
 * MoveAnime swaps idle for the rewound attack and hooks an "end" event at its last time, and the
 * callback then hides the attack and shows idle again.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// バトルキャラ表示
/// A card's battle animations (its "_p.dss"): idle at rest, MoveAnime plays an attack once and
/// goes back to idle.
/// </summary>
public class BattleCharaView : MonoBehaviour
{
	private GameObject actor = null;
	private SpriteStudio idle = null;
	private SpriteStudio attack = null;

	/// <summary>
	/// Builds the actor; _onReady is called when it stands in idle.
	/// </summary>
	public void ActorSetUp(string _dssName, int _itemNo, string _tag, UnityAction _onReady)
	{
		// A second setup replaces the earlier actor, so animations never pile up under this
		// object.
		if (this.actor != null) {
			Destroy(this.actor);
		}
		this.actor = new GameObject("actor");
		this.actor.transform.SetParent(this.transform, false);
		this.actor.layer = this.gameObject.layer;

		if (string.IsNullOrEmpty(_dssName)) {
			// Example: no name and item 42 give "act_ch00042_a01", so the file loaded is
			// "act_ch00042_a01_p.dss".
			_dssName = string.Format("act_ch{0:00000}_a01", _itemNo);
		}

		this.idle = null;
		this.attack = null;
		SpriteStudio[] actorList = SpriteStudio.CreateAll(_dssName + "_p.dss", false, true, _tag);
		foreach (SpriteStudio element in actorList) {
			element.transform.SetParent(this.actor.transform, false);
			element.gameObject.layer = this.actor.layer;
			element.gameObject.name = element.GetAnimname();
			element.gameObject.SetActive(false);

			string animName = element.GetAnimname();
			// Only the first name starting with "idle" and the first starting with "atk" are kept;
			// every other animation stays hidden under the actor.
			if (this.idle == null && animName.StartsWith("idle")) {
				this.idle = element;
			} else if (this.attack == null && animName.StartsWith("atk")) {
				this.attack = element;
			}
		}

		if (this.idle != null) {
			this.idle.gameObject.SetActive(true);
		}
		if (_onReady != null) {
			_onReady();
		}
	}

	/// <summary>
	/// 攻撃モーションを1回再生
	/// </summary>
	public void MoveAnime()
	{
		if (this.attack == null) {
			return;
		}
		if (this.idle != null) {
			this.idle.gameObject.SetActive(false);
		}
		this.attack.SetTime(0.0f);
		this.attack.UpdateWithDelta(0.0f);
		this.attack.AddEvent(this.attack.GetOutAnimationTime(), new SpriteStudio.DSSEventHandler(this.animEventCallback), "end", false);
		this.attack.gameObject.SetActive(true);
	}

	private void animEventCallback(SpriteStudio _ss, object _param)
	{
		if (_param.ToString() != "end") {
			return;
		}
		_ss.gameObject.SetActive(false);
		if (this.idle != null) {
			this.idle.gameObject.SetActive(true);
		}
	}
}
