/*
 * Runs the cooperation chain presentation as a step machine driven by Update. init plays a cut-in
 * picked by chain length and fills in its character textures and damage-rate digits. It also
 * starts the cooperating players, pauses the rest, and lays a TextMesh name over the cut-in.
 * Update then moves step from 0 to 4: wait for the cut-in, zoom the camera on the target with a
 * concentrate effect, wait for every cooperating player to finish, play the effect out, and end.
 * IsFinished reports step 4 and can end step 3 early when another cooperation is queued.
 */
using UnityEngine;
using System.Collections.Generic;


public class CoopEffect : MonoBehaviour {
	
	const float fadeTime = 0.2f;
	const float fadeZ = 2.0f;
	const float cutinZ = 1.0f;
	const int fontSize = 64;
	const float characterSize = 6.5f;
	
	BattleController bc;
	SpriteStudio ss;
	SpriteStudio concentrate;
	Fade fade;
	int step;
	
	MeshRenderer meshRenderer;
	TextMesh textMesh;
	
	public static CoopEffect Create(BattleController controller){
		GameObject obj = new GameObject("CoopEffect");
		obj.transform.SetParent(controller.transform , false);
		
		CoopEffect me = obj.AddComponent<CoopEffect>();
		me.init(controller);
		
		return me;
	}
	
	void init(BattleController controller){
		
		this.bc = controller;
		
		Cooperation.Result result = bc.GetCooperationResult();
		List<BattlePlayer> plist = bc.GetPlayerList();
		
		// Chain length picks the animation, so three actors play "3chain". Each chara1..charaN
		// part gets the texture of the player at that ActorNo.
		int chain = result.ActorNo.Count;
		string chainName = chain.ToString() + "chain";
		
		ss = SpriteStudio.Create("cutin_chain_01.dss" , chainName , true , "SS");
		for(int i=0;i<chain;i++){
			string chara = "chara" + (i+1);
			ss.ReplaceTextureNoUV(chara , plist[ result.ActorNo[i] ].GetTexInfo(1)  , 0 , 0);
		}
		ss.transform.localPosition = new Vector3(0 , 190 , cutinZ);
		ss.gameObject.layer = 5;
		
		ss.SetVisible( "effect_bar_up" , false );
		ss.SetVisible( "chain_text" , false );
		ss.SetVisible( "chain_x" , false );
		ss.SetVisible( "chain_x01" , false );
		ss.SetVisible( "chain_xx" , false );
		ss.SetVisible( "chain_xx01" , false );
		int digit;
		// DamageRate is shown as three digits of its percentage, using digit cells 40 units wide.
		// 1.35 gives 135, so the hundreds cell shows 1, tens 3 and ones 5. The hundreds parts are
		// hidden when that digit is 0, while tens and ones always show.
		int remain = (int)(result.DamageRate*100);
		digit = remain/100;
		remain -= 100 * digit;
		if(digit == 0){
			ss.SetVisible( "effect_xxx" , false);
			ss.SetVisible( "effect_xxx01" , false);
		}else{
			ss.SetVisible( "effect_xxx" , true);
			ss.SetVisible( "effect_xxx01" , true);
			ss.SetUVOffset( "effect_xxx" , 40 * digit , 0);
			ss.SetUVOffset( "effect_xxx01" , 40 * digit , 0);
		}
		digit = remain/10;
		ss.SetUVOffset( "effect_xx" , 40 * digit , 0);
		ss.SetUVOffset( "effect_xx01" , 40 * digit , 0);

		digit = remain%10;
		ss.SetUVOffset( "effect_x" , 40 * digit , 0);
		ss.SetUVOffset( "effect_x01" , 40 * digit , 0);

		fade = Fade.Create(Fade.Type.FadeOut, fadeTime , fadeZ , 0.5f);
		fade.gameObject.layer = 5;

		bc.GlowCoopLine(true);
		SoundManager.Play("SE_BA_UI_RENKEI");
		
		step = 0;
		
		// Players are matched to the chain by Param.No here, while the texture loop above indexes
		// plist by the same ActorNo values.
		foreach(BattlePlayer player in plist){
			if(result.ActorNo.Contains(player.Param.No)){
				player.DoCooperation(bc.GetCooperationTarget(result) , true);
			}else{
				//コラボメンバー以外は停止
				player.Pause(true);
			}
		}

		// Unity adds a MeshRenderer along with a TextMesh, which is why GetComponent finds one
		// here.
		textMesh = gameObject.AddComponent<TextMesh>();
		meshRenderer = gameObject.GetComponent<MeshRenderer>();

		meshRenderer.castShadows = false;
		meshRenderer.receiveShadows = false;
		meshRenderer.material = Resources.Load<Material>( "DF-TokuButoGothic-W10003");

		textMesh.font = Resources.Load<Font>("DF-TokuButoGothic-W10003");
		textMesh.fontSize = fontSize;
		textMesh.alignment = TextAlignment.Center;
		textMesh.anchor = TextAnchor.MiddleCenter;
		textMesh.color = Color.black;
		
		textMesh.characterSize = characterSize;
		textMesh.text = getText(result.Name);

		// Names wider than 400 units shrink linearly by the factor 0.75 + (520 - width) / 120 *
		// 0.25. A width of 400 keeps full size, 460 gives 0.875 and 520 gives 0.75; wider names
		// fall below 0.75.
		float endRiff = textMesh.renderer.bounds.size.x;
		if(endRiff > 400){
			textMesh.characterSize = characterSize * (0.75f + ((520-endRiff) / (520-400)) * 0.25f );
			Debug.Log(endRiff +" "+textMesh.characterSize);
		}

		gameObject.layer = 5;
		
		syncText();
		
	}

	/// <summary>
	/// Turns the name's &lt;small&gt; tags into TextMesh rich-text size tags of 48, below the 64
	/// base font size.
	/// </summary>
	string getText(string rawText){
		//名前中のフォントサイズ調整
		int size = 48;
		string ReplaceString = "<size=" + size + ">";
		string story = rawText.Replace("<small>", ReplaceString);
		
		return story.Replace("</small>" , "</size>");
	}

	/// <summary>
	/// Makes the text follow the cut-in's name_bg part each frame. The part's rotation in radians
	/// becomes degrees by dividing by 2π, and its y offset is subtracted from the 190 base. Its
	/// zoom becomes the scale and its transparency the text alpha. Once ss is null the text stays
	/// where step 0 left it.
	/// </summary>
	void syncText(){
		if(ss != null){

			int id = ss.GetPartsID("name_bg");

			gameObject.transform.localEulerAngles = new Vector3(0 , 0 , (float)(ss.GetRot(id) * 360 / 6.28318531) );
			gameObject.transform.localPosition = new Vector3(0 , 190 - ss.GetPartsDispY(id) ,0.9f );//cutinのz+魔法陣テキストのz
			gameObject.transform.localScale = new Vector3( ss.GetZoomH(id) , ss.GetZoomV(id) , 0);

			textMesh.color = new Color(0, 0, 0, ss.GetTran(id));
		}
		

	}

	void Update(){

		syncText();
		
		if(step == 0){//カットインアニメ中
			// In the last fadeTime seconds of the cut-in, the fade is reset while it is still of
			// FadeOut type.
			if( ss.GetTime() > ss.GetTotalTime() - fadeTime &&
			   fade.GetFadeType() == Fade.Type.FadeOut){
				fade.Reset(fadeTime);//アウトレーション中
			}
			
			if(ss.IsFinished()){
				Destroy(ss.gameObject);
				Destroy(fade.gameObject);
				// Clearing ss stops syncText from following the destroyed cut-in, and the
				// transform reset returns the text to its default pose.
				ss = null;

				gameObject.transform.localEulerAngles = Vector3.zero;
				gameObject.transform.localPosition = Vector3.zero;
				gameObject.transform.localScale = Vector3.one;

				step++;
			}

		}else if(step == 1){
			//チェーン数アニメ中
			Cooperation.Result result = bc.GetCooperationResult();
			// Step 1 runs for one frame. It restarts the cooperating players on the resolved
			// target, starts the concentrate effect, zooms the camera and moves on.
			List<BattlePlayer> plist = bc.GetPlayerList();
			int actorNo = bc.GetCooperationTarget(null);
			foreach(BattlePlayer player in plist){
				if(bc.GetCooperationResult().ActorNo.Contains(player.Param.No)){
					player.DoCooperation(actorNo ,false);
				}
			}
			
			concentrate = SpriteStudio.Create("eff_concentrate.dss" , 0 , true , "SS" );
			concentrate.gameObject.layer = 5;
			concentrate.transform.SetParent(transform , false);
			concentrate.transform.localPosition = new Vector3(0 , 190 , 399);

			Vector2 orgPos;
			// A negative target number focuses on the first cooperating player, offset right and
			// up by its scale; otherwise it focuses on the target enemy, offset left and up.
			// Example: with scale 2, an enemy at (300, 100) gives (160, 440).
			if(actorNo < 0){
				BattlePlayer player = plist[result.ActorNo[0]];
				float s = player.GetScale();
				orgPos = new Vector2(  player.gameObject.transform.position.x +70*s ,  player.gameObject.transform.position.y+170*s );
			}else{
				BattleEnemy enemy = bc.GetEnemy(actorNo);
				float s = enemy.GetScale();
				orgPos = new Vector2(  enemy.gameObject.transform.position.x -70*s ,  enemy.gameObject.transform.position.y+170*s );
			}
			
			GameCamera camera;
			camera = bc.GetGameCamera();
			
			Vector3 pp = BattleController.PseudoPerspective(orgPos.x , orgPos.y);
			// Applies the same sideways pseudo-perspective correction as BuffIcon before zooming.
			// The zoom lasts as long as the concentrate in animation.
			orgPos.x -= orgPos.x*(1.0f-pp.y);
			
			camera.ZoomIn(new Vector2( orgPos.x , orgPos.y) , 1.2f , concentrate.GetInAnimationTime() , true);
			camera.AcceptForce(true);
			
			step++;
			//カットインアニメ終了
		}else if(step == 2){
			//チェーン数アニメ中
			
			//演出終了待ち
			bool f = true;
			List<BattlePlayer> plist = bc.GetPlayerList();
			// Every cooperating player must report IsCooperationEnd before the camera resets over
			// the out animation's length.
			foreach(int idx in bc.GetCooperationResult().ActorNo){
				if( !plist[idx].IsCooperationEnd() ){
					f = false;
				}
			}
			
			if(f){
				step++;
				concentrate.StartOutAnimation();
				
				GameCamera camera;
				camera = bc.GetGameCamera();
				camera.Reset(concentrate.GetOutAnimationTime());
				camera.AcceptForce(false);
			}
			
		}else if(step == 3){
			//演出終了
			
			if(concentrate.IsFinished() )
			{
				endCoop();
			}
		}else if(step == 4){//何もしない
		}
	}


	/// <summary>
	/// Removes the concentrate effect and the line glow. Step 4 makes IsFinished return true and
	/// leaves Update idle.
	/// </summary>
	void endCoop(){
		Destroy(concentrate.gameObject);
		bc.GlowCoopLine(false);

		step = 4;
	}

	void test(){
	}

	/// <summary>
	/// When another cooperation is already queued, a step 3 effect ends at once without waiting for
	/// its out animation.
	/// </summary>
	public bool IsFinished(){
		if(bc.CooperationQueue.Count > 0 && step == 3){
			endCoop();
			return true;
		}
		if(step >= 4) return true;
		return false;
	}
	
	/// <summary>
	/// Pauses only players outside the current chain, as init does. pauseAllMember pauses or
	/// resumes everyone by the flag.
	/// </summary>
	public void pauseOtherMember(){
		List<BattlePlayer> plist = bc.GetPlayerList();
		Cooperation.Result result = bc.GetCooperationResult();
		foreach(BattlePlayer player in plist){
			if(!result.ActorNo.Contains(player.Param.No)){
				//コラボメンバー以外は停止
				player.Pause(true);
			}
		}
	}
	public void pauseAllMember(bool f){
		List<BattlePlayer> plist = bc.GetPlayerList();
		foreach(BattlePlayer player in plist){
			player.Pause(f);
		}
	}
}
