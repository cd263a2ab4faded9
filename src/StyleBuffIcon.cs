/*
 * Shows a row of buff and debuff icons above an actor for two seconds. The icons fade in while
 * rising 20 units over the first 0.2 seconds, hold, then fade out while rising another 20 over the
 * last 0.2 seconds. The component does not destroy itself; callers poll IsFinished.
 */
using UnityEngine;
using System.Collections.Generic;

public class StyleBuffIcon : MonoBehaviour {

	const float totalTime = 2.0f;
	const float moveTime = 0.2f;

	const int iconWidth = 45;
	const int iconHeight = 45;
	
    private BattleActor actor;
	float time;
	List<SpriteStudio> ssList;
	
    public static StyleBuffIcon Create(BattleActor actor, List<BuffDebuff.BuffResult> buffs)
    {
		GameObject obj = new GameObject("StyleBuff");
		obj.transform.SetParent(actor.transform, false);
		StyleBuffIcon i = obj.AddComponent<StyleBuffIcon>();
		i.init(actor, buffs);
		
		return i;
    }
	
    private void init(BattleActor act, List<BuffDebuff.BuffResult> buffs)
    {
		actor = act;
		time = 0;
		
		// 生成
		ssList = new List<SpriteStudio>();
		
		Vector3 pp = BattleController.PseudoPerspective(actor.currentPos.x, actor.currentPos.y);
		float y = (300 + (actor.Param.IsEnemy ? 30:0)) * pp.x; // 敵なら若干上
		// Icons start one width left of the anchor and step right by 45 each.
		int x = -iconWidth;

		foreach(BuffDebuff.BuffResult br in buffs)
		{
			// Entries with BuffId 0 are skipped and take no slot in the row.
			if((int)br.BuffId == 0)
				continue;
			
			// base
			SpriteStudio ss;
			// up
			if(br.Power < 0)
				ss = SpriteStudio.Create("ui_hp_01.dss", "baff_down", true, "SS");
			else
				ss = SpriteStudio.Create("ui_hp_01.dss", "baff_up", true, "SS");
			ss.SetLoop(true);
			ss.gameObject.layer = 8; // SS用

			float tmp = x - actor.basePos.x * (1 - pp.y);
			ss.transform.localPosition = new Vector3(tmp, y, -1);
			ss.transform.SetParent(this.transform, false);
			
			// Icon UV
			int iconNo = BuffDebuff.GetIconIndex(br.BuffId);
			// The icon sheet holds 11 columns of 45-pixel cells; for example, iconNo 13 gives an
			// offset of (90, 45).
			ss.SetUVOffset("icon", iconNo%11*iconWidth, iconNo/11*iconHeight);
			
			ssList.Add(ss);
			
			// divide
			x += iconWidth;
		}
    }

    void Update()
    {
		// 移動
		time += Time.deltaTime;
		float dist = 20;
		float alpha = 1;
		if(time < moveTime)
		{
			alpha = time/moveTime;
			dist = 20*alpha;
		}else if(time > totalTime-moveTime){
			alpha = 1-(time-(totalTime-moveTime))/moveTime;
			dist = 40-20*alpha;
		}
		
		Vector3 pp = BattleController.PseudoPerspective(actor.currentPos.x, actor.currentPos.y);
		float y = (300 + dist + (actor.Param.IsEnemy ? 30:0)) * pp.x; // 敵なら若干上
		int x = -iconWidth;
		float tmp = - actor.currentPos.x * (1 - pp.y);
		
		foreach(SpriteStudio ss in ssList)
		{
			ss.SetTransparency(alpha);
			ss.transform.localPosition = new Vector3(tmp + x, y, -1);
			x += iconWidth;
		}
    }

    public bool IsFinished()
    {
		// True only once time is past 2.0 seconds.
		if(time > totalTime)
			return true;		
		return false;
	}
}
