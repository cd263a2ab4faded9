/*
 * Shows a rarity badge above a battle actor, follows the actor each frame, and destroys itself
 * when the badge animation finishes. Create rejects rareNo below 1 with a logged error and returns
 * null. Values 1–2, 3–4 and 5–6 pick three animation files; the even value of each pair shifts the
 * "rarity" part's UV by 60.
 */
using UnityEngine;

public class RarityIcon : MonoBehaviour {
	
    private BattleActor actor;
    private SpriteStudio ss;
	
    public static RarityIcon Create(BattleActor actor, int rareNo)
    {
		if(rareNo<1){
			Debug.LogError("rareNo < 1");
			return null;
		}
		
		GameObject obj = new GameObject("RarityIcon");
		obj.transform.SetParent(actor.transform, false);
		RarityIcon i = obj.AddComponent<RarityIcon>();
		i.init(actor, rareNo);
		
		return i;
    }

    private void init(BattleActor act, int rareNo)
    {
		actor = act;
		
		Vector3 pp = BattleController.PseudoPerspective(actor.currentPos.x, actor.currentPos.y);
		// Height scales with the perspective factor pp.x, and enemies start 30 units higher.
		float y = (300 + (actor.Param.IsEnemy ? 30:0)) * pp.x; // 敵なら若干上
		float x = -45;
		
		if(rareNo <= 2){
			ss = SpriteStudio.Create("rarity_rank1.dss", 0, true, "SS");
			if(rareNo==2){
				ss.SetUVOffset("rarity",60, 0);
			}
		}
		else if(rareNo <= 4){
			ss = SpriteStudio.Create("rarity_rank2.dss", 0, true, "SS");
			if(rareNo==4){
				ss.SetUVOffset("rarity",60, 0);
			}
		}
		else if(rareNo <= 6){
			ss = SpriteStudio.Create("rarity_rank3.dss", 0, true, "SS");
			if(rareNo==6){
				ss.SetUVOffset("rarity",60, 0);
			}
		}
		
		ss.gameObject.layer = 8; // SS用

		// Placement at creation uses basePos and includes the -45 offset, while Update recomputes
		// from currentPos without either offset and without the enemy height.
		float tmp = x - actor.basePos.x * (1 - pp.y);
		ss.transform.localPosition = new Vector3(tmp, y, -200);
		ss.transform.SetParent(this.transform, false);
    }

    void Update()
    {
		if (ss.IsFinished())
		{
			Destroy(gameObject);
		}else{
			Vector3 pp = BattleController.PseudoPerspective(actor.currentPos.x, actor.currentPos.y);
			float y = 300 * pp.x;
			float x = - actor.currentPos.x * (1 - pp.y);
			ss.transform.localPosition = new Vector3(x, y, -200);
		}
	}
}
