/*
 * Draws chain lines between the six action buttons as they are chosen in turn, then fades them
 * out. SetLine links each newly chosen button to the previous one. Glow lays gold lines over an
 * action sequence and hides the matching thin lines. Update fades every line over fadeTime and
 * recycles expired ones into EffectFactory. From the lines still alive it decides, per slot,
 * whether the plain circle, the glowing circle or neither shows, and reports this to the
 * controller through SetChainFx.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoopLine : MonoBehaviour {

	/// <summary>
	/// Selectors passed to MakeEffect with eff_attackline.dss to choose the circle, glowing circle,
	/// thin line or glow line effect.
	/// </summary>
	const int circle = 0;
	const int circle2 = 1;
	const int glowLine = 3;
	const int thinLine = 2;
	const float fadeTime = 0.4f;
	const float lineZ = -394;
	const float circleZ = -395;
	
	BattleController bc;
	SpriteStudio[] circles;
	SpriteStudio[] circles2;
	List<CLine> lines;	
	List<SpriteStudio> glow;
	
	int oldIdx;
	
	/// <summary>
	/// One thin line. no1 and no2 are the button numbers it joins, used by Glow and KeepAlive,
	/// while order1 and order2 are the players' Param.Order values that index the circle arrays.
	/// time counts up toward fadeTime.
	/// </summary>
	class CLine{
		public int no1;
		public int no2;
		public int order1;
		public int order2;
		public float time = 0;
		public SpriteStudio ss;
	}


	public static CoopLine Create(BattleController controller){
		
		GameObject obj = new GameObject("CoopLine");
		obj.transform.SetParent(controller.transform , false);
		
		var me = obj.AddComponent<CoopLine>();
		me.init(controller);
		
		return me;
	}

	void init(BattleController controller){
		this.bc = controller;
		circles = new SpriteStudio[6];
		circles2 = new SpriteStudio[6];
		lines = new List<CLine>();
		glow = new List<SpriteStudio>();
	
		// Circles are placed once per slot index and start invisible; Update drives their
		// transparency and active state.
		for(int i=0;i<6;i++){
			Vector2 pos = bc.GetButtonPosByIdx(i);

			circles[i] = EffectFactory.Instance.MakeEffect("eff_attackline.dss" , circle, false);
			circles[i].gameObject.layer = 5;
			circles[i].transform.localPosition = new Vector3(pos.x , pos.y , circleZ);
			circles[i].SetTransparency(0);

			circles2[i] = EffectFactory.Instance.MakeEffect("eff_attackline.dss" , circle2, false);
			circles2[i].gameObject.layer = 5;
			circles2[i].transform.localPosition = new Vector3(pos.x , pos.y , circleZ);
			circles2[i].gameObject.SetActive(false);
		}
		
	}

	/// <summary>
	/// Draws a line from the remembered button to idx only when the controller's ActionQueue is not
	/// empty. idx is stored every time, so the next call continues from it.
	/// </summary>
	public void SetLine(int idx){
		if(bc.ActionQueue.Count > 0 && oldIdx >= 0){

			Vector2 pos1 = bc.GetButtonPosByNo(oldIdx);
			Vector2 pos2 = bc.GetButtonPosByNo(idx);
			List<BattlePlayer> plist = bc.GetPlayerList();
			
			CLine line = new CLine();
			line.no1 = oldIdx;
			line.no2 = idx;
			line.order1 = plist[oldIdx].Param.Order;
			line.order2 = plist[idx].Param.Order;
			line.time = 0;
			line.ss = createLine(pos1 , pos2);
			
			lines.Add(line);
			
			SoundManager.Play("SE_BA_UI_KUSARI_BLUE");

		}
		oldIdx = idx;
	}

	public void Glow(int[] action , bool f){
		if(f){
			// An action of N buttons yields N - 1 glow segments, one for each consecutive pair.
			for(int i=0;i<action.Length-1;i++){
						Vector2 pos1 = bc.GetButtonPosByNo(action[i]);
						Vector2 pos2 = bc.GetButtonPosByNo(action[i+1]);
						
						SpriteStudio s = createGlowLine(pos1 , pos2);
						glow.Add(s);
						
						//Set Black Line
						for(int c=0;c<lines.Count;c++){
							// A thin line matches in either direction, since the chain may have
							// been drawn the other way.
							CLine line = lines[c];
							if(	(line.no1 == action[i] && line.no2 == action[i+1]) ||
							   (line.no2 == action[i] && line.no1 == action[i+1]) ){
								line.ss.SetVisible(false);
							}
						}
			}
			
			SoundManager.Play("SE_BA_UI_KUSARI_GOLD");
		}else{
			//delete glow
			foreach(SpriteStudio ss in glow){
				// Glows go back to EffectFactory for reuse instead of being destroyed, and every
				// thin line is shown again.
				EffectFactory.Instance.Recycle(ss);
			}
			glow.Clear();
			
			//return Color
			for(int i=0;i<lines.Count;i++){
				lines[i].ss.SetVisible(true);
			}
		}
	}

	void Update(){

		// Circle state per slot for this frame: 0 none, 1 plain circle, 2 glowing circle.
		int[] order = new int[6];
		//fade out
		for(int i=lines.Count-1;i>=0;i--){
			// Walking backwards lets expired lines be removed without skipping the next one. fade
			// drops from 1 to 0 over 0.4 s, so 0.1 s gives 0.75, and both end circles take the
			// same value.
			CLine line = lines[i];
			line.time += Time.deltaTime;
			float fade = 1.0f - line.time / fadeTime;
			if(fade <= 0){
				
				//終了
				
				EffectFactory.Instance.Recycle(line.ss);
				lines.Remove(line);
			}else{
				line.ss.SetTransparency(fade);
				circles[line.order1].SetTransparency(fade);
				circles[line.order2].SetTransparency(fade);
				
				// A visible thin line only raises a slot from 0 to 1, while a hidden one (covered
				// by a glow) forces 2. So a glowing link wins over a plain one at a shared slot.
				if(line.ss.GetVisible()){
					if(order[line.order1] == 0){
						order[line.order1] = 1;
					}
					if(order[line.order2] == 0){
						order[line.order2] = 1;
					}
				}else{
					order[line.order1] = 2;
					order[line.order2] = 2;
				}
			}
		}

		for(int i=0;i<6;i++){
			if(order[i] == 1){
				circles[i].gameObject.SetActive(true);
				circles2[i].gameObject.SetActive(false);
			}else if( order[i] == 2){
				circles[i].gameObject.SetActive(false);
				circles2[i].gameObject.SetActive(true);
			}else{
				circles[i].gameObject.SetActive(false);
				circles2[i].gameObject.SetActive(false);
			}
			bc.SetChainFx(i , order[i] != 0);
		}
	}
	
	//行動がセットされたら時間更新、いまやラインなし
	public void KeepAlive(List<int> action){
		// Lines that touch a listed button restart their fade. The others lose deltaTime, which
		// cancels one frame of Update's increase.
		foreach(CLine line in lines){
			if(action.Contains(line.no1) || action.Contains(line.no2)){
				line.time = 0;
			}else{
				line.time -= Time.deltaTime;
			}
		}
	}

	/// <summary>
	/// Returns the direction from p1 to p2 in degrees from the +x axis: (0,0) to (0,10) gives 90,
	/// and (0,0) to (-10,0) gives 180.
	/// </summary>
	public float GetAngle(Vector2 p1 , Vector2 p2){
		
		float x1 = p2.x - p1.x;
		float y1 = p2.y - p1.y;
		
		float rad1 = Mathf.Atan2(y1 , x1);
		return rad1 * Mathf.Rad2Deg;
	}

	SpriteStudio createLine(Vector2 frompos , Vector2 topos){
		
		SpriteStudio line = EffectFactory.Instance.MakeEffect("eff_attackline.dss" , thinLine , false);
		line.gameObject.layer = 5;
		
		// The sprite is anchored at the start point and turned 90 degrees past that direction.
		float angle = GetAngle(frompos , topos) + 90;
		
		line.transform.localPosition = new Vector3(frompos.x , frompos.y , lineZ );
		line.transform.localEulerAngles = new Vector3(0,0,angle);
		
		//距離に比例したサイズ算出
		float dist = Vector2.Distance(frompos , topos);
		// Sizes scale from a 340-unit reference gap. A 170-unit gap gives per 0.5, so the chain
		// parts get height 187 and attack_line 182, cut down to whole numbers by the short casts.
		const float originalSize = 340;
		
		float per = dist / originalSize;
		float wh = 374f * per;
		line.SetWH("attack_line_chain" , (short)48 , (short)(wh));
		line.SetWH("attack_line_chain_1" , (short)48 , (short)(wh));
		line.SetWH("attack_line" , (short)28 , (short)(365 * per));
		line.SetTransparency(1);
		
		return line;
	}
	
	SpriteStudio createGlowLine(Vector2 frompos , Vector2 topos){
		
		SpriteStudio line = EffectFactory.Instance.MakeEffect("eff_attackline.dss" , glowLine , false);
		line.gameObject.layer = 5;
		
		float angle = GetAngle(frompos , topos) + 90;
		
		line.transform.localPosition = new Vector3(frompos.x , frompos.y , lineZ );
		line.transform.localEulerAngles = new Vector3(0,0,angle);

		//距離に比例したサイズ算出
		float dist = Vector2.Distance(frompos , topos);
		const float originalSize = 340;
		
		float per = dist / originalSize;
		line.SetWH("attack_line_chain" , (short)48 , (short)(374f * per));
		// Here chain_1 is stretched in width instead of height, and a second attack_line part is
		// sized as well.
		line.SetWH("attack_line_chain_1" , (short)(371f * per) , (short)(73));
		line.SetWH("attack_line" , (short)28 , (short)(365 * per));
		line.SetWH("attack_line_1" , (short)28 , (short)(365 * per));
		line.SetTransparency(1);
		
		return line;
	}
}
