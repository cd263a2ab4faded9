/*
 * Shows one team's name and up to five member frames, and marks members whose card ForceNo differs
 * from a required value as restricted.
 */
using UnityEngine;
using System.Collections.Generic;

public class PvpTeam : MonoBehaviour {
	private const int FrameNum = 5;
	public UnityEngine.UI.Text TeamNameText;		// 名前

	public PvpSetFrame			Frame1;
	public PvpSetFrame			Frame2;
	public PvpSetFrame			Frame3;
	public PvpSetFrame			Frame4;
	public PvpSetFrame			Frame5;

	private PvpSetFrame[]		setFrames;

	private bool				isAwake = false;

	public void Awake () {
		awake();
	}

	/// <summary>
	/// Awakeの内容
	/// </summary>
	private void awake () {
		// SetParam calls this first, so the frame array exists even if SetParam runs before
		// Unity's Awake.
		if (isAwake) {
			return;
		}
		setFrames = new PvpSetFrame[] {Frame1, Frame2, Frame3, Frame4, Frame5};
		isAwake = true;
	}

	public void SetParam(int teamNo, int chkForceNo = 0) {
		awake();
		TeamClass tmpTeam = TeamCache.Find(teamNo);
		// An unknown team number leaves the panel showing its previous content.
		if (tmpTeam == null) {
			return;
		}
		if (TeamNameText) {
			TeamNameText.text = tmpTeam.TeamName;
		}
		// フレームの設定
		List<TeamMemberClass> teamMembers = tmpTeam.MemberList;
		int j = 0;
		foreach (TeamMemberClass tmpTeamMenber in teamMembers) {
			// Negative serials are skipped without using a frame. Serial 0 still fills a frame and
			// skips the ForceNo check.
			if (tmpTeamMenber.Serial < 0) {
				continue;
			}
			if (j >= FrameNum) {
				break;
			}
			if (setFrames != null && setFrames[j]) {
				// With chkForceNo 0 nothing is restricted; a card with a different ForceNo is
				// passed the extra argument 1, the restricted state.
				if (chkForceNo == 0 || tmpTeamMenber.Serial == 0) {
					setFrames[j].SetParam(teamNo, j, tmpTeamMenber.Serial);
				}
				else {
					CardClass tmpCard = CardCache.Find(tmpTeamMenber.Serial);
					if (tmpCard.Detail.ForceNo == chkForceNo) {
						setFrames[j].SetParam(teamNo, j, tmpTeamMenber.Serial);
					}
					else {
						setFrames[j].SetParam(teamNo, j, tmpTeamMenber.Serial, 1); // 制限中状態
					}
				}
			}
			j++;
		}
	}

	/// <summary>
	/// 長押し詳細の有効無効設定
	/// </summary>
	/// <param name="state">If set to <c>true</c> state.</param>
	public void EnableLongPress(bool state) {
		for (int i = 0; i < setFrames.Length; i++ ) {
			setFrames[i].EnableLongPress(state);
		}
	}
}
