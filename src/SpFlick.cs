/*
 * Drives the "go" prompt for a player's special attack. init builds the prompt animation hidden.
 * Show activates it over the player's button only when it is inactive. Check takes touch
 * coordinates and, through the button's IsUpper result, either calls Hide (negative) or Go
 * (positive). Go plays the prompt out, calls SetSpAttack on the player and clears bp, so Check
 * returns false until the next Show.
 */
using UnityEngine;

public class SpFlick : MonoBehaviour {
	
	BattlePlayer bp;

	public BattlePlayer GetBp(){return bp;}
	SpriteStudio ss;

	public static SpFlick Create(BattleController controller)
 	{
 		GameObject obj = new GameObject();
 		obj.name = "SpFlick";
 		obj.layer = 5; // GUI用
 		obj.transform.SetParent(controller.transform, false);
 		SpFlick f = obj.AddComponent<SpFlick>();
 		f.init();
 		return f;
 	}

	void init()
	{
		ss = SpriteStudio.Create("ui_attacksp_go.dss", 0, true, "SS");
		ss.SetAutoHide(true);
		ss.transform.SetParent(transform, false);
		ss.gameObject.SetActive(false);
	}

	public bool IsActive()
	{
		return ss.gameObject.activeSelf;
	}

	public bool Show(BattlePlayer player)
	{
		if(!ss.gameObject.activeSelf)
		{
			Debug.Log("flick show");
			bp = player;
			ss.gameObject.SetActive(true);
			transform.localPosition = bp.button.transform.localPosition;
			ss.StartInAnimation();

			// 音
			SoundManager.Play("SE_BA_KIME_DERU");
			return true;
		}
		return false;
	}

	public void Hide()
	{
		// Hide acts only in the LOOP state, so it cannot cut an in-animation short, and it keeps
		// bp, so a later Check can still fire Go.
		if(ss.gameObject.activeSelf && ss.GetInOutState() == SpriteStudio.INOUT.LOOP)
		{
			Debug.Log("flick hide");
			ss.StartOutAnimation();
		}
	}

	public bool Go()
	{
		if(ss.gameObject.activeSelf)
		{
			Debug.Log("flick go");
			ss.StartOutAnimation();
			// Show sets bp whenever it activates the prompt, and Go clears it.
			bp.SetSpAttack();
			bp = null;
			
			// 音
			SoundManager.Play("SE_BA_KIME_GO");
			return true;
		}
		return false;
	}

	public bool Check(float x, float y)
	{
		if(bp == null)
			return false;
		
        int upper = bp.button.IsUpper(x, y);
        if (upper < 0)
            Hide();
        else if (upper > 0)
        {
            Go();
            return true;
        }
		return false;
	}
}
