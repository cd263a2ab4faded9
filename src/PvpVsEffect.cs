/*
 * Plays the player-versus-player intro: a SpriteStudio sequence with each side's card art swapped
 * in, plus text meshes for each side's title and name. Create builds the host object and calls
 * init, which builds the animation and the texts. Update then moves the texts each frame to follow
 * the "player_text_motion" and "enemy_text_motion_1" parts. Callers poll IsFinished, which passes
 * through the animation's own finished state.
 */
using UnityEngine;
using PRIROVEL.Engine;

public class PvpVsEffect : MonoBehaviour {

	const int fontSize = 64;
	const float tSize = 4f;
	const float nSize = 6f;

	SpriteStudio ss;
	GameObject pTitle;
	GameObject pName;
	GameObject eTitle;
	GameObject eName;

	public static PvpVsEffect Create(Sprite pCardSpr, string ptitle, string pname, Sprite eCardSpr, string etitle, string ename)
	{
 		GameObject obj = new GameObject("PvpVsEffect");
 		// The host sits at (0,190,400), and init moves the animation one unit further along z,
 		// behind the texts on the host's plane.
 		obj.transform.localPosition = new Vector3(0, 190, 400);
 		// A null sprite gives a null texture, which init treats as a request to hide that side's
 		// image part rather than to swap the art.
 		Texture2D pCardTex = pCardSpr != null ? pCardSpr.texture : null;
		Texture2D eCardTex = eCardSpr != null ? eCardSpr.texture : null;
		
		PvpVsEffect i = obj.AddComponent<PvpVsEffect>();
 		i.init(pCardTex, ptitle, pname, eCardTex, etitle, ename);

		// This runs after init, so it reaches the objects init created; foreach over a transform
		// visits direct children only, and it overrides the layer 8 that init set on them.
		obj.layer = 5; // GUIレイヤ用
		foreach (Transform child in obj.transform)
			child.gameObject.layer = 5;

		return i;
	}

	void init(Texture2D pCardTex, string ptitle, string pname, Texture2D eCardTex, string etitle, string ename)
	{
 		ss = SpriteStudio.Create("sequence_pvp_appear.dss", 0, true, "SS");
		ss.gameObject.layer = 8; // SS用
		ss.transform.SetParent(transform, false);
		ss.transform.Translate(0, 0, 1);

		// 絵の差し替え
		if (pCardTex != null)
			ss.ReplaceTextureNoUV("player_img", pCardTex, pCardTex, 512, 512);
		else
			ss.SetVisible("player_img", false);
		// Without a title the name is centred on the motion point; with one, LowerCenter puts the
		// title's bottom edge and UpperCenter puts the name's top edge on that same point,
		// stacking title above name.
		if (string.IsNullOrEmpty(ptitle))
			pName = createText(this.transform, ss, false, nSize, pname, TextAnchor.MiddleCenter);
		else {
			pTitle = createText(this.transform, ss, false, tSize, ptitle, TextAnchor.LowerCenter);
			pName = createText(this.transform, ss, false, nSize, pname, TextAnchor.UpperCenter);
		}

		if (eCardTex != null)
 			ss.ReplaceTextureNoUV("enemy_img", eCardTex, eCardTex, 512, 512);
		else
			ss.SetVisible("enemy_img", false);
		if (string.IsNullOrEmpty(etitle))
			eName = createText(this.transform, ss, true, nSize, ename, TextAnchor.MiddleCenter);
		else {
			eTitle = createText(this.transform, ss, true, tSize, etitle, TextAnchor.LowerCenter);
			eName = createText(this.transform, ss, true, nSize, ename, TextAnchor.UpperCenter);
		}
	}
	
	void Update()
	{
		// Parts are looked up by name every frame, and the display Y is negated before it is used
		// as a local position.
		int pTxtID = ss.GetPartsID("player_text_motion");
		float px = ss.GetPartsDispX(pTxtID);
		float py = -ss.GetPartsDispY(pTxtID);
		if (pTitle != null)
			pTitle.transform.localPosition = new Vector3(px, py, 0);
		// pName is always created by init, so it needs no null check; the titles exist only when a
		// non-empty title was given.
		pName.transform.localPosition = new Vector3(px, py, 0);

		int eTxtID = ss.GetPartsID("enemy_text_motion_1");
		float ex = ss.GetPartsDispX(eTxtID);
		float ey = -ss.GetPartsDispY(eTxtID);
		if (eTitle != null)
			eTitle.transform.localPosition = new Vector3(ex, ey, 0);
		eName.transform.localPosition = new Vector3(ex, ey, 0);
	}
	
	public bool IsFinished()
	{
		return ss.IsFinished();
	}

	/// <summary>
	/// テクスチャ読み込み
	/// </summary>
	/// <returns>テクスチャ</returns>
	/// <param name="filename">ファイル名</param>
	Texture2D loadTex(string filename)
	{
		Sprite sprite;
		// 差し替え用の素材はリソースマネージャから読み込み、なければ直接読み込む
		sprite = ResourceManager.Instance.LoadForAssetBundle(filename, typeof(Sprite), "SS") as Sprite;
		if(sprite != null)
			return sprite.texture;
		sprite = ResourceManager.Instance.LoadDirect(filename, typeof(Sprite), "SS") as Sprite;
		if(sprite != null)
			return sprite.texture;
		return null;
	}

	/// <summary>
	/// Takes position from the side's text motion part and scale and rotation from its name
	/// background part, so at creation the text matches the background's frame.
	/// </summary>
	GameObject createText(Transform parent, SpriteStudio ss, bool enemy, float size, string text, TextAnchor anchor = TextAnchor.MiddleCenter)
	{
		int bgPartsId = ss.GetPartsID(enemy ? "enemy_name_bg" : "player_name_bg");
		int motionPartsId = ss.GetPartsID(enemy ? "enemy_text_motion_1" : "player_text_motion");
		GameObject obj = new GameObject("Text");
		obj.layer = 8;
		obj.transform.SetParent(parent, false);
		obj.transform.localPosition = new Vector3(ss.GetPartsDispX(motionPartsId), ss.GetPartsDispY(motionPartsId), 0);
		// The zero z scale flattens the text mesh onto the XY plane.
		obj.transform.localScale = new Vector3(ss.GetZoomH(bgPartsId), ss.GetZoomV(bgPartsId), 0);
		// Converts radians to degrees; for example, a rotation of π/2 gives 90.
		obj.transform.localEulerAngles = new Vector3(0, 0, ss.GetRot(bgPartsId) * 360 / 2 / Mathf.PI); // Radian -> Degree
		// For Mesh
		MeshRenderer rend = obj.AddComponent<MeshRenderer>();
		rend.castShadows = false;
		rend.receiveShadows = false;
		rend.material = Resources.Load<Material>("DF-TokuButoGothic-W10003");
		TextMesh m = obj.AddComponent<TextMesh>();
		m.font = Resources.Load<Font>("DF-TokuButoGothic-W10003");
		m.fontSize = fontSize;
		m.alignment = TextAlignment.Center;
		m.color = Color.white;
		m.anchor = anchor;
		// Glyphs are rasterised at fontSize 64 and scaled by characterSize, so names (6) draw 1.5
		// times larger than titles (4).
		m.characterSize = size;
		m.text = text;

		return obj;
	}
}
