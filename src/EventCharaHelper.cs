/*
 * Turns a helper character into a link to its friend profile. When the base class invokes
 * AfterDemoFunc, the character stores its UniqueKey as the friend code, opens the FriendParameter
 * scene additively, blocks "ItemChara" touches and switches StateFunc to a wait state. That state
 * restores touch when a delete request arrives, then scales the character away, or when the scene
 * closes, then resumes movement. Each LateUpdate also recolours the name from the cached friend
 * status.
 */
using UnityEngine;
using PRIROVEL.Engine;

public class EventCharaHelper : EventObject
{

	public override void Final()
	{
		base.Final ();
	}

	public override void Create (string _fileName, Vector3 _position, bool _showEdge)
	{
		base.Create (_fileName, _position, _showEdge);
		// The hook is set after base.Create, so it is assigned only once creation has run.
		AfterDemoFunc = openProfile;
	}

	private void openProfile()
	{
		// The friend code is set before the scene load is requested.
		FriendParameter.SetFriendCode(UniqueKey);
		SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("FriendParameter");
		
		// タッチを禁止する.
		MapTouchAgent.Instance.Invalid("ItemChara");
		
		// パラメータが閉じるまで待つ.
		StateFunc = updateWaitCloseProfile;
	}
	
	private void updateWaitCloseProfile(float _deltaTime)
	{
		// A delete request is checked first and takes precedence over the profile closing.
		if(IsDereteRequest())
		{
			// タッチを許可する.
			MapTouchAgent.Instance.Valid("ItemChara");
			
			// サポートキャラを削除.
			ScaleRequest(false, -1.2f, null, null);

			// Object削除待ちへ.
			StateFunc = updateDelete;
		}
		else if(SingletonBehaviour<PFSceneManager>.Instance.GetScene("FriendParameter") == null)
		{
			// タッチを許可する.
			MapTouchAgent.Instance.Valid("ItemChara");
			
			// もとに戻る.
			MoveContinue();
			
			// 待機へ戻る.
			StateFunc = updateWait;
		}
	}

	private void updateNameColor(float _deltaTim)
	{
		// Runs every LateUpdate; a character missing from HelperCache keeps its current colour,
		// and otherwise the name is green only for REQUESRT_APRROVED_TO and white for any other
		// status.
		HelperClass info = HelperCache.Find(UniqueKey);
		if(info == null) return;

		Color color = Color.white;
		if(info.FriendStatus == FriendState.REQUESRT_APRROVED_TO)
		{
			color = new Color(89f/255f, 239f/255f, 54f/255f, 255f/255f);	//パラメータ画面名前色

		}

		SetTextColor(color);
	}

	public override void LateUpdate (Camera _camera, Camera _uiCamera, float _deltaTime) {
		base.LateUpdate(_camera, _uiCamera, _deltaTime);
		updateNameColor(_deltaTime);
	}
}
