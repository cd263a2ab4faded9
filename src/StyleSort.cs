/*
 * Builds a vertically scrolling Unity UI panel of character styles, each a header followed by a
 * grid of the player's cards that have that style. Reset stores the mode and kind, then reset
 * picks buff records by kind, maps them to style numbers and sorts them. For each style it gathers
 * cards through either style slot, drops those excluded by the force toggles, sorts them, and lays
 * out the header and frames. Each frame has a charaStatus at the same list index, which
 * SetCharaStatus later updates. Update clamps the panel to its scroll range, syncs the scrollbar
 * and records the serial of a tapped card for callers to poll.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using System;
using System.Collections.Generic;
using PRIROVEL.Engine;
using PRIROVEL.CharaDetail;
public class StyleSort : MonoBehaviour {

	//--- new style ---

	public enum STYLESORT_MODE{
		MODE_MERGE,
		MODE_SET_TEAM,
		MODE_EVOLUTION,
		MODE_SELL
	}

	/// <summary>
	/// SORT_SELL and SORT_NOTHING add no buff filter in reset, so they produce no styles and the
	/// placeholder image is shown.
	/// </summary>
	public enum STYLESORT_KIND{
		SORT_ATTAK,
		SORT_DEFFENCE,
		SORT_RECOVER,
		SORT_COOP,
		SORT_SP,
		SORT_TENSION,
		SORT_SELL,
		SORT_NOTHING
	}

	//完全ソート用のデータクラス。キャラと。
	public class styleSortStatus{
		/// <summary>
		/// Holds a style number and the EffectTarget of the first buff that matched it; sortBody
		/// orders on these two values.
		/// </summary>
		private int m_styleNo;
		private int m_effectTarget;
		public int StyleNo{
			get{ return m_styleNo; }
			set{ m_styleNo = value; }
		}
		public int EffectTarget{
			get{ return m_effectTarget; }
			set{ m_effectTarget = value; }
		}
		
	}

	//ソート用だけのデータクラス
	public class charaSortStatus{
		/// <summary>
		/// Holds one card's serial, the level of the matching style slot and the master SortNo;
		/// sortBody_s orders on them.
		/// </summary>
		private long m_serial;
		private int m_styleLevel;
		private int m_sortNo;
		public long Serial{
			get{ return m_serial; }
			set{ m_serial = value; }
		}
		public int StyleLevel{
			get{ return m_styleLevel; }
			set{ m_styleLevel = value; }
		}
		public int SortNo{
			get{ return m_sortNo; }
			set{ m_sortNo = value; }
		}
	}

	/// <summary>
	/// Static, so SetTagName changes the resource tag for every StyleSort instance and for the
	/// nested classes that load prefabs with it.
	/// </summary>
	static string m_tagName = "Common";
	//タグは汎用的な部品も取ってくるので固定では動作しません。
	//直すの面倒なので内部固定にしとく。
	public void SetTagName(string tag){
		m_tagName = tag;
	}

	//--- charastatus ---

	//このスクリプトを参照したい側から参照させる変数
	private STYLESORT_MODE m_mode;
	private STYLESORT_KIND m_kind;
	/// <summary>
	/// Parallel to m_charaObjectList: entry i has the same serial as frame i, because reset adds
	/// both in the same loop.
	/// </summary>
	private List<charaStatus> m_charaStatusList;
	
	//charastatusのデータクラス
	public class charaStatus{
		/// <summary>
		/// Per-card display state that callers pass back through SetCharaStatus; only Serial is
		/// filled by reset, and the other fields are read only in MODE_SET_TEAM.
		/// </summary>
		private long m_serial;
		private bool m_isNoTouch;
		private int m_subNum;
		private bool m_isTeam;
		private int m_num;
		private Color m_color;
		public long Serial{
			get{ return m_serial; }
			set{ m_serial = value; }
		}
		public bool IsNoTouch{
			get{ return m_isNoTouch; }
			set{ m_isNoTouch = value; }
		}
		public int SubNum{
			get{ return m_subNum; }
			set{ m_subNum = value; }
		}
		public bool IsTeam{
			get{ return m_isTeam; }
			set{ m_isTeam = value; }
		}
		public int Num{
			get{ return m_num; }
			set{ m_num = value; }
		}
		public Color Color{
			get{ return m_color; }
			set{ m_color = value; }
		}
	}
	
	//---

	//スクロールに必要なもろもろ
	private List<styleObject> m_styleObjectList;
	private List<charaObject> m_charaObjectList;
	private GameObject m_styleScrollbar;
	private GameObject m_panelBase;
	/// <summary>
	/// Negative running bottom of the content, the last y reached by the layout in reset; Update
	/// may raise it to a minimum height.
	/// </summary>
	private int m_maxY;

	//タッチイベントなどのシリアルキー
	private long m_touchSrial;

	//--- geter ---

	public void Reset(STYLESORT_MODE mode, STYLESORT_KIND kind, bool toggle1Off, bool toggle2Off, bool toggle3Off, bool toggle4Off){
		// The mode and kind must be stored before reset runs, because reset reads m_kind to choose
		// the buff filter.
		m_mode = mode;
		m_kind = kind;
		reset (toggle1Off, toggle2Off, toggle3Off, toggle4Off);
	}

	public long GetTouchSerial(){
		return m_touchSrial;
	}

	public void resetTouchSerial(){
		m_touchSrial = -1;
	}

	//SetRectとかで設定したかったけど、なぜか効かないので長さのみ受け取り用の値は採用しない
	public void SetRect(int Right, int Bottom, int Left = 0, int Top = 0){
		// The values go into offsetMin (x from Right, y from Bottom) and offsetMax (x from Left, y
		// from negated Top). Bottom and Top are also kept in m_upY and m_downY for the clamping in
		// Update.
		RectTransform myRect = this.gameObject.GetComponent<RectTransform> ();
		Vector2 myMin = myRect.offsetMin;
		myMin.x = Right;
		myMin.y = Bottom;
		myRect.offsetMin = myMin;
		Vector2 myMax = myRect.offsetMax;
		myMax.x = Left;
		myMax.y = -Top;
		myRect.offsetMax = myMax;
		m_upY = Bottom;
		m_downY = Top;
	}
	
	private int m_upY;
	private int m_downY;
	
	//また長さがおかしかったので使う
	private float m_width;
	private float m_heigh;
	/// <summary>
	/// Must be called before Reset. The width centres the five-column grid, and the height sets the
	/// scrollbar size, the scroll clamps and where the placeholder image sits.
	/// </summary>
	public void SetHeigh(float w, float h){
		m_width = w;
		m_heigh = h;
	}

	/// <summary>
	/// Sorts EffectTarget descending, then StyleNo ascending. Example: (EffectTarget 2, StyleNo 10)
	/// comes before (EffectTarget 1, StyleNo 3), and with equal targets StyleNo 3 comes before 10.
	/// </summary>
	private int sortBody(styleSortStatus orgX, styleSortStatus orgY){
		
		//エフェクト範囲
		int res = orgX.EffectTarget - orgY.EffectTarget;
		//降順
		if(res < 0) return 1;
		else if(res > 0) return -1;
		//昇順
		res = orgX.StyleNo - orgY.StyleNo;
		if(res < 0) return -1;
		else if(res > 0) return 1;
		
		return 0;
		
	}
	
	/// <summary>
	/// Sorts StyleLevel descending, then SortNo ascending, so the highest-levelled cards fill the
	/// first row of each style.
	/// </summary>
	private int sortBody_s(charaSortStatus orgX, charaSortStatus orgY){

		//スタイル強化値
		int res = orgX.StyleLevel - orgY.StyleLevel;
		if(res < 0) return 1;
		else if(res > 0) return -1;
		//ソートIDの昇順
		res = orgX.SortNo - orgY.SortNo;
		if(res < 0) return -1;
		else if(res > 0) return 1;
		
		return 0;
		
	}

	public List<charaStatus> GetCharaStatus(){
		return m_charaStatusList;
	}

	/// <summary>
	/// Walks the frames and statuses together. The index i advances only when a frame's serial
	/// matches statuses[i], so the list must follow frame order, and the walk stops once the
	/// statuses run out. In MODE_SET_TEAM it updates the frame's label, lock, new mark, selection
	/// number and touch state.
	/// </summary>
	public void SetCharaStatus(List<charaStatus> list){
		m_charaStatusList = list;
		int i = 0;
		foreach(charaObject myd in m_charaObjectList){
			if (i >= m_charaStatusList.Count)return;
			charaStatus mys = m_charaStatusList[i];
			if (myd.Serial != mys.Serial)continue;
			
			//---
			
			if (m_mode == STYLESORT_MODE.MODE_SET_TEAM)
			{
				myd.CharaFrame.GetComponent<CharaFrame>().SetStatus(i, mys.SubNum);
				myd.CharaFrame.GetComponent<CharaFrame>().SetLock(i);
				myd.CharaFrame.GetComponent<CharaFrame>().SetNew(i);

				if (mys.IsTeam){
					// A card marked as in the team shows the label and loses its new mark; any
					// other card has its label removed.
					myd.CharaFrame.GetComponent<CharaFrame>().SetText(i, "編成中");
					myd.CharaFrame.GetComponent<CharaFrame>().DeleteNew();
					
				}else {
					//表示なし
					myd.CharaFrame.GetComponent<CharaFrame>().DeleteText();
					
				}
				
				// A Num of zero or less removes the selection-number prefab instead of showing a
				// number.
				if (mys.Num > 0) {
					myd.CharaFrame.GetComponent<CharaFrame>().SetSelectNum(i, mys.Num, mys.Color);
				}
				else {
					myd.CharaFrame.GetComponent<CharaFrame>().DeleteSelectPrefab();
				}
				bool isNoTouch = mys.IsNoTouch;
				myd.SetNoTouch(isNoTouch);
			}

			//---

			i ++;
		}
	}
	
	void Start () {
		// The scale is forced to one before init looks up the scrollbar and panel children by
		// path.
		this.gameObject.transform.localScale = Vector3.one;
		init ();
	}

	/// <summary>
	/// Every step is guarded by a null check, so reset can call this again safely, and Reset works
	/// even if it runs before Start.
	/// </summary>
	void init(){
		if (m_charaStatusList == null)
			m_charaStatusList = new List<charaStatus> ();
		if (m_styleObjectList == null)
			m_styleObjectList = new List<styleObject> ();
		if (m_charaObjectList == null)
			m_charaObjectList = new List<charaObject> ();
		
		if (m_styleScrollbar == null)
			m_styleScrollbar = this.gameObject.transform.FindChild("StyleScrollbar").gameObject;
		if (m_panelBase == null)
			m_panelBase = this.gameObject.transform.FindChild("StyleScrollRect/PanelBase").gameObject;
		
		
		m_touchSrial = -1;
	}
	
	/// <summary>
	/// The four flags hide cards by force number: 1, 2 and 3 each have their own flag, and the
	/// fourth covers every force number of 4 or more except 24. Force 24 is hidden only when all
	/// four flags are set.
	/// </summary>
	void reset(bool toggle1Off, bool toggle2Off, bool toggle3Off, bool toggle4Off){

		init();
		
		//パネルのお掃除
		if (m_panelBase.transform.childCount > 0){
			// Destroy only takes effect at the end of the frame, so each child is also deactivated
			// to hide it at once. The lists are cleared only when the panel had children.
			foreach (Transform child in m_panelBase.transform) {
				child.gameObject.SetActive(false);
				UnityEngine.Object.Destroy(child.gameObject);
			}
			m_charaStatusList.Clear();
			m_charaObjectList.Clear();
			m_styleObjectList.Clear();
		}
		
		//バフのリストからスタイル番号を拾ってくるために必要なデータ用。
		List<StyleBuffDetail> buffList = new List<StyleBuffDetail>();
		// Each string becomes one FindCollection query, and the results of all of them are
		// appended to buffList in this order.
		List<string> outputList = new List<string>();
		
		//--- どれのスタイルを行うか ---
		
		if (m_kind == STYLESORT_KIND.SORT_ATTAK)
		{
			outputList.Add("buffTypeNo == " + 1);
		}
		else if (m_kind == STYLESORT_KIND.SORT_DEFFENCE)
		{
			outputList.Add("buffTypeNo == " + 5);
		}
		else if (m_kind == STYLESORT_KIND.SORT_RECOVER)
		{
			outputList.Add("buffTypeNo == " + 7);
			outputList.Add("buffTypeNo == " + 19);
			outputList.Add("buffTypeNo == " + 24);
		}
		else if (m_kind == STYLESORT_KIND.SORT_COOP)
		{
			outputList.Add("buffTypeNo == " + 3);
		}
		else if (m_kind == STYLESORT_KIND.SORT_TENSION)
		{
			outputList.Add("buffTypeNo == " + 8);
			outputList.Add("buffTypeNo == " + 9);
		}
		else if (m_kind == STYLESORT_KIND.SORT_SP)
		{
			//個人を除く
			string myList = ("buffTypeNo != " 
			                 + 1 + ",");
			// SORT_SP builds one filter that excludes every buff type number used by the other
			// kinds.
			myList += ("buffTypeNo != "
			           + 5 + ",");
			myList += ("buffTypeNo != "
			           + 7 + ",");
			myList += ("buffTypeNo != "
			           + 19 + ",");
			myList += ("buffTypeNo != "
			           + 24 + ",");
			myList += ("buffTypeNo != "
			           + 3 + ",");
			myList += ("buffTypeNo != "
			           + 8 + ",");
			myList += ("buffTypeNo != "
			           + 9);
			outputList.Add(myList);
		}
		
		foreach (string filter in outputList){
			List<StyleBuffDetail> styleBuffs = 
				Master.Instance.FindEntity<StyleBuffEntity>()
					.FindCollection(filter);
			foreach(StyleBuffDetail b in styleBuffs)
			{
				buffList.Add(b);
			}
		}
		
		//---
		
		List<CharaStyleDetail> charaStyleCollection
		= Master.Instance.FindEntity<CharaStyleEntity>().FindCollection("charaStyleNo >= 0");
		List<int> styleNoList = new List<int>();
		
		//styleNoListにbuffList系のスタイルのNoを入れる
		List<styleSortStatus> styleSortStatusList = new List<styleSortStatus>();
		foreach (StyleBuffDetail styleBuff in buffList){
			if (charaStyleCollection.Count == 0) continue;
			
			//styleBuff.StyleBuffGroupNo === charaStyleCollection.StyleBuffGroupNo
			bool isValid = charaStyleCollection.Exists( x => x.StyleBuffGroupNo == styleBuff.StyleBuffGroupNo);
			if (!isValid)continue;
			List<CharaStyleDetail> valitList = charaStyleCollection.FindAll(x => x.StyleBuffGroupNo == styleBuff.StyleBuffGroupNo);
			if (valitList.Count == 0)continue;
			
			foreach(CharaStyleDetail cs in valitList){
				int stNo = cs.CharaStyleNo;
				// A style reached by several buffs is added once, keeping the EffectTarget of the
				// first buff in buffList order.
				if (styleNoList.Contains(stNo))continue;
				
				styleNoList.Add(stNo);
				
				styleSortStatus stStatus = new styleSortStatus();
				stStatus.StyleNo = stNo;
				stStatus.EffectTarget = styleBuff.EffectTarget;
				styleSortStatusList.Add(stStatus);
				
			}
		}
		
		//styleNo で並び替え
		styleSortStatusList.Sort((x, y) => sortBody(x, y));
		
		//オブジェクトを作成/ソートしてリストへ
		int myy = 0;//y座標
		// Global frame index across all styles. It is passed as the frame number and always equals
		// the frame's index in m_charaObjectList and m_charaStatusList.
		int myx = 0;//xキー
		foreach (styleSortStatus mySs in styleSortStatusList){
			
			//キャラオブジェクト用のList
			List<charaSortStatus> charaSortStatusList = new List<charaSortStatus>();
			charaSortStatus charaSortStat;
			
			//---
			
			//CardCache.FindStyleNo1 でスタイルごとにキャラを見つける
			List<CardClass> charaDataList = CardCache.FindStyleNo1(mySs.StyleNo);
			foreach(CardClass character in charaDataList){
				
				var detailEntity = Master.Instance.FindEntity<CardEntity>();
				var data = detailEntity.Find(character.ItemNo);
				
				
				int forceNo = data.ForceNo;
				
				// Force numbers of 0 or below match none of the toggle tests, so those cards are
				// always kept.
				if (forceNo != 24){
					if (forceNo == 1 && toggle1Off == true){
						continue;
					}
					else if (forceNo == 2 && toggle2Off == true){
						continue;
					}
					else if (forceNo == 3 && toggle3Off == true){
						continue;
					}
					else if (forceNo >= 4 && toggle4Off == true){
						continue;
					}
				} else{
					// force 未登録なら、ほかのトグルが全てオフの時以外はスルー
					if (toggle1Off == true && toggle2Off == true && toggle3Off == true && toggle4Off == true){
						continue;
					}
				}
				
				// The serial check keeps each card from appearing more than once under the same
				// style.
				charaSortStatus charaStatus = charaSortStatusList.Find(x => x.Serial == character.CardSerial);
				//既に入っていれば
				if (charaStatus != null){
					continue;
				}
				
				charaSortStat = new charaSortStatus();
				charaSortStat.Serial = character.CardSerial;
				charaSortStat.StyleLevel = character.Style1Lv;
				charaSortStat.SortNo = data.SortNo;
				charaSortStatusList.Add(charaSortStat);
			}
			//---もう片方
			List<CardClass> charaDataList2 = CardCache.FindStyleNo2(mySs.StyleNo);
			
			foreach(CardClass character in charaDataList2){
				
				var detailEntity = Master.Instance.FindEntity<CardEntity>();
				var data = detailEntity.Find(character.ItemNo);
				
				int forceNo = data.ForceNo;
				
				if (forceNo != 24){
					if (forceNo == 1 && toggle1Off == true){
						continue;
					}
					else if (forceNo == 2 && toggle2Off == true){
						continue;
					}
					else if (forceNo == 3 && toggle3Off == true){
						continue;
					}
					else if (forceNo >= 4 && toggle4Off == true){
						continue;
					}
				} else{
					// force 未登録なら、ほかのトグルが全てオフの時以外はスルー
					if (toggle1Off == true && toggle2Off == true && toggle3Off == true && toggle4Off == true){
						continue;
					}
				}
				
				// Skips cards whose two style numbers are equal, so such a card can enter this
				// style's list only from the first pass, with Style1Lv.
				if (character.Style1No == character.Style2No)
					continue;
				
				charaSortStatus charaStatus = charaSortStatusList.Find(x => x.Serial == character.CardSerial);
				if (charaStatus != null){
					continue;
				}
				
				charaSortStat = new charaSortStatus();
				charaSortStat.Serial = character.CardSerial;
				charaSortStat.StyleLevel = character.Style2Lv;
				charaSortStat.SortNo = data.SortNo;
				charaSortStatusList.Add(charaSortStat);
				
			}
			
			//キャラソート用のListをソートして、このスタイルのキャラのListを作る
			List<CardClass> currentList = new List<CardClass>();
			charaSortStatusList.Sort((x, y) => sortBody_s(x, y));
			
			//キャラソート用のListを回してキャラのListにする
			foreach(charaSortStatus cs in charaSortStatusList){
				//Card は CardCache から拾ってくる。
				currentList.Add(CardCache.Find(cs.Serial));
			}
			
			// A style that has no card left after filtering gets no header and takes no vertical
			// space.
			if (currentList.Count>0){
				styleObject myStyle = new styleObject();
				int myNo = mySs.StyleNo;
				myStyle.Create(myNo, m_panelBase, myy);
				m_styleObjectList.Add(myStyle);
				
				// The header takes 50 units, and the card grid starts below it.
				myy += -50;
				
				//myyが名前でずれるから座標を再計算しないといけない
				
				float myOri = 0;
				int axnum = 0;
				int ayhum = 0;
				int lastN = 0;
				int currentN = 0;
				foreach (CardClass chara in currentList)
				{
					charaObject charaOb = new charaObject();
					//prefab のサイズ
					myOri = 90;
					
					// Cards are 90 units with a 5-unit gap, in rows of 5. With m_width 500, addx
					// is 205, so charaObject.Create puts column 0 at x -205 and column 1 at x
					// -110. The seventh card (currentN 6) goes in column 1 of row 1, 95 units
					// lower.
					float addx = (m_width / 2) - (myOri / 2);
					axnum = (currentN % 5) * ((int)myOri + 5);
					ayhum = -(currentN/5) * ((int)myOri + 5);
					charaOb.Create(myx, chara.CardSerial, m_panelBase, addx, axnum, myy + ayhum);
					m_charaObjectList.Add(charaOb);
					charaStatus charaSt = new charaStatus();
					charaSt.Serial = chara.CardSerial;
					m_charaStatusList.Add(charaSt);
					myx ++;
					currentN ++;
				}
				
				// Moves myy past the grid. Seven cards give -(1*95) - 90 = -185. Five cards also
				// give -185, but since 5 % 5 is 0, 90 is added back, giving -95 for the single
				// full row.
				lastN = -(currentN/5) * ((int)myOri + 5) - (int)myOri;
				if(currentN %5 == 0)lastN += (int)myOri;
				myy += lastN;
			}
		}
		
		m_maxY = myy;
		
		//一つも無かったら、、適当な画像を入れておく
		if (m_charaObjectList.Count <= 0)
		{
			// The placeholder is centred vertically at half of m_heigh below the panel origin.
			GameObject myObj = GameObject.Instantiate(
				ResourceManager.Instance.Load ("NothingImage", typeof(GameObject), m_tagName)) as GameObject;
			myObj.transform.SetParent(m_panelBase.transform);
			Vector2 myPos = myObj.GetComponent<RectTransform>().anchoredPosition;
			myPos = new Vector2(0, -(m_heigh / 2));
			myObj.GetComponent<RectTransform>().anchoredPosition = myPos;
		}
		//paneを戻す
		float addY = 0;
		Vector2 BaseVecter = m_panelBase.GetComponent<RectTransform>().anchoredPosition;
		// Each rebuild scrolls the panel back to the top.
		BaseVecter.y = addY;
		m_panelBase.GetComponent<RectTransform>().anchoredPosition = BaseVecter;
		//ここからスクロールバー操作
		float topSide = m_heigh;
		float maxSide = -m_maxY;
		Scrollbar sb = m_styleScrollbar.GetComponent<Scrollbar>();
		// The thumb size is the visible share of the content. For example, m_heigh 600 and m_maxY
		// -1200 give 0.5. Content no taller than the view gives a full-size thumb.
		if (maxSide != 0 && maxSide > topSide){
			sb.size = (topSide/maxSide);
		}
		else {
			sb.size = 1;
		}
	}
	
	private void Update () {
		
		Vector2 BaseVecter = m_panelBase.GetComponent<RectTransform>().anchoredPosition;
		
		// With no cards, the panel is pinned at -m_downY and touch polling is skipped.
		if (m_charaObjectList.Count <= 0){
			
			BaseVecter.y = -m_downY;
			m_panelBase.GetComponent<RectTransform>().anchoredPosition = BaseVecter;
			return;
		}
		
		float topSide = m_heigh;
		// Content shorter than the view is treated as exactly tall enough, which makes currentTop
		// 0 and stops scrolling.
		if (m_maxY > -topSide){
			//スワイプの架空の上端
			m_maxY = -(int)(topSide - m_upY);
		}
		
		// Highest allowed panel y. With m_heigh 600, m_upY 100 and m_maxY -1200, it is 1200 - 600
		// + 100 = 700, and the scrollbar value then runs from 1 at y 0 to 0 at y 700.
		float currentTop = (-m_maxY) - topSide + m_upY;

		float maxSide = -m_maxY;
		Scrollbar sb = m_styleScrollbar.GetComponent<Scrollbar>();

		if (currentTop != 0 && maxSide > topSide){
			sb.value = 1 - BaseVecter.y/currentTop;
		}

		// Lowest allowed panel y, which is m_heigh minus 220 below the origin. It is lowered to
		// currentTop so the clamp range never inverts.
		float buttomPose = -m_heigh + 220;
		//並ぶ数が少ないと駄目
		if (buttomPose > currentTop)buttomPose = currentTop;


		if (BaseVecter.y > currentTop){
			BaseVecter.y = currentTop;
		}else if(BaseVecter.y < buttomPose){
			BaseVecter.y = buttomPose;
		}
		
		m_panelBase.GetComponent<RectTransform>().anchoredPosition = BaseVecter;
		
		// Only the first tapped frame is handled each frame. Its flag is cleared and its serial is
		// stored, and any other tapped frames wait for later frames.
		foreach (charaObject charaOb in m_charaObjectList){
			if (charaOb.IsTouch){
				charaOb.IsTouch = false;
				m_touchSrial = charaOb.Serial;
				return;
			}
		}
	}
	
	//--- other ---
	
	//スタイル一つの作成中身用のクラス
	private class styleObject{
		/// <summary>
		/// One style header: the name and info texts, buff icons, force mark and the two area
		/// diagrams.
		/// </summary>
		private int m_styleNo;
		private string m_styleName;
		private GameObject m_obj;
		private GameObject m_buffImage;
		public int StyleNo{
			get{ return m_styleNo; }
			set{ m_styleNo = value; }
		}
		public string StyleName{
			get{ return m_styleName; }
			set{ m_styleName = value; }
		}
		public GameObject Obj{
			get{ return m_obj; }
			set{ m_obj = value; }
		}
		public GameObject BuffImage{
			get{ return m_buffImage; }
			set{ m_buffImage = value; }
		}
		
		//スタイル名
		public void Create(int styleNo, GameObject parent, float addY){
			
			// The style's StyleBuffGroupNo is used as the key into StyleBuffEntity, so the header
			// shows that buff's icons, force and area.
			var charaStyleDetail = SingletonBehaviour<Master>.Instance.FindEntity<CharaStyleEntity>().Find(styleNo);
			string charaName = charaStyleDetail.Name;
			string charaInfo = charaStyleDetail.Info;
			m_styleNo = styleNo;
			m_styleName = charaName;
			
			//--- hierarchy ---
			
			//styleつくります
			m_obj = GameObject.Instantiate(
				ResourceManager.Instance.Load ("StyleNameImage", typeof(GameObject), m_tagName)) as GameObject;
			m_obj.transform.SetParent(parent.transform);
			
			
			Vector2 BaseVecter = m_obj.GetComponent<RectTransform>().anchoredPosition;
			BaseVecter = new Vector2(0, addY);
			m_obj.GetComponent<RectTransform>().anchoredPosition = BaseVecter;
			
			//NameImageの子
			GameObject styleNameText = m_obj.transform.FindChild("NameText").gameObject;
			styleNameText.GetComponent<Text>().text = charaName;
			
			GameObject styleInfoText = m_obj.transform.FindChild("InfoText").gameObject;
			styleInfoText.GetComponent<Text>().text = charaInfo;//CharaStyleEntity.Info
			
			//IdetailImageの子
			GameObject styleIconImage = m_obj.transform.FindChild("StyleIconImage").gameObject;
			
			int styleBuffGroupNo = charaStyleDetail.StyleBuffGroupNo;
			StyleBuffDetail buffDetail = SingletonBehaviour<Master>.Instance.FindEntity<StyleBuffEntity>().Find(styleBuffGroupNo);
			
			//styleIconImageの子　欲しかったアニメ
			this.BuffImage = GameObject.Instantiate(
				ResourceManager.Instance.Load ("BuffImages", typeof(GameObject), m_tagName)) as GameObject;
			this.BuffImage.transform.SetParent(styleIconImage.transform);
			this.BuffImage.GetComponent<BuffImages>().SetBuffIcons(buffDetail, m_tagName);
			this.BuffImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(10, 2);
			
			
			//フォースマーク
			GameObject forceImage = m_obj.transform.FindChild("ForceImage").gameObject;
			//フォースNO
			int forceNo = buffDetail.EffectForceNo1;
			// force アイコンだし
			ForceDetail forceDetail = SingletonBehaviour<Master>.Instance.FindEntity<ForceEntity>().Find(forceNo);
			string forceIconName = "";
			// 5～23 / 25のやつは、全部 5 のアイコンで表示する
			int forceAttributeNo = 0;
			if (forceDetail != null){
				forceAttributeNo = forceDetail.ForceAttributeNo;
			}
			
			if (forceAttributeNo <= 5) {
				forceIconName = "ui_icon_force_a_" + forceAttributeNo.ToString("00");
			} else {
				forceIconName = "ui_icon_force_a_05";
			}
			
			// The mark is hidden in both branches. It becomes visible only when LoadSprite
			// receives the sprite, so a failed load leaves it hidden.
			if (forceNo <= 0) {
				// 無し
				forceImage.SetActive(false);
			} else {
				// あり
				forceImage.SetActive(false);
				//画像が巨大化するので、atlas指定に変更
				SingletonBehaviour<ResourceManager>.Instance.LoadAllAsync("common", forceIconName, typeof(Sprite), m_tagName, new LoadEndDelegate(LoadSprite ), forceImage);
			}
			
			//エリア描画
			GameObject AreaBaseImage1 = m_obj.transform.FindChild("AreaBase1Image").gameObject;
			// The two diagrams pass targets 1 and 2. The one whose target equals the buff's
			// EffectTarget shows no frame or pieces, and the other shows the range pieces.
			setArea(AreaBaseImage1, buffDetail, 1);
			
			GameObject AreaBaseImage2 = m_obj.transform.FindChild("AreaBase2Image").gameObject;
			setArea(AreaBaseImage2, buffDetail, 2);
			
			//---

		}

		//---
		
		//エリア描画
		public void setArea(GameObject AreaBaseImage, StyleBuffDetail buffDetail, int myTarget){
				// Maps EffectRange to the six piece images. Values below 7 light the single piece
				// with that number, for example 4 lights Piece4Image. 8 lights all six, 9 lights 4
				// to 6, and 10 lights 1 to 3. 7 and values above 10 show the frame alone.
				GameObject FrameImage = AreaBaseImage.transform.FindChild("FrameImage").gameObject;
				GameObject Piece1Image = AreaBaseImage.transform.FindChild("Piece1Image").gameObject;
				GameObject Piece2Image = AreaBaseImage.transform.FindChild("Piece2Image").gameObject;
				GameObject Piece3Image = AreaBaseImage.transform.FindChild("Piece3Image").gameObject;
				GameObject Piece4Image = AreaBaseImage.transform.FindChild("Piece4Image").gameObject;
				GameObject Piece5Image = AreaBaseImage.transform.FindChild("Piece5Image").gameObject;
				GameObject Piece6Image = AreaBaseImage.transform.FindChild("Piece6Image").gameObject;
				//効果対象
				int effectTarget = buffDetail.EffectTarget;
				// All pieces are cleared first, so only the range chosen below remains visible.
				Piece1Image.SetActive(false);
				Piece2Image.SetActive(false);
				Piece3Image.SetActive(false);
				Piece4Image.SetActive(false);
				Piece5Image.SetActive(false);
				Piece6Image.SetActive(false);
				if (effectTarget == myTarget){
					//自身にしかかからない
					FrameImage.SetActive(false);
					
				}else{
					//リーダーや編成にかかる
					FrameImage.SetActive(true);
					
					int effectRange = buffDetail.EffectRange;
					if (effectRange < 7){
						string myName = "Piece" + effectRange + "Image";
						GameObject myObj = AreaBaseImage.transform.FindChild(myName).gameObject;
						myObj.SetActive(true);
						
					}else if(effectRange == 8){
						//全體
						Piece1Image.SetActive(true);
						Piece2Image.SetActive(true);
						Piece3Image.SetActive(true);
						Piece4Image.SetActive(true);
						Piece5Image.SetActive(true);
						Piece6Image.SetActive(true);
						
					}else if(effectRange == 9){
						//後衛
						Piece4Image.SetActive(true);
						Piece5Image.SetActive(true);
						Piece6Image.SetActive(true);
						
					}else if(effectRange == 10){
						//前衛
						Piece1Image.SetActive(true);
						Piece2Image.SetActive(true);
						Piece3Image.SetActive(true);
						
					}
				}
			//---
		}
		//---
		private void LoadSprite(LoadParameter p )
		{
			// Data is the force image passed to LoadAllAsync. The sprite is assigned and the image
			// shown only on success with a non-null target.
			if ( p.IsFailed == false )
			{
				// 成功時
				Sprite sprite = p.ResultObject as Sprite;
				GameObject iconGameObject = p.Data as GameObject;
				if(iconGameObject == null){return;}
				// 読み込んだスプライトを設定
				iconGameObject.GetComponent<Image>().sprite = sprite;
				iconGameObject.SetActive(true);
			}
		}
	}

	//だいたいこれ
	private class charaObject{
		/// <summary>
		/// Owns one instantiated card frame and the tap flag that Update polls.
		/// </summary>
		private GameObject m_charaFrame;
		private long m_serial;
		private bool m_isTouch;
		public GameObject CharaFrame{
			get{ return m_charaFrame; }
			set{ m_charaFrame = value; }
		}
		public long Serial{
			get{ return m_serial; }
			set{ m_serial = value; }
		}
		public bool IsTouch{
			get{ return m_isTouch; }
			set{ m_isTouch = value; }
		}
		public void Create(int num, long serial, GameObject panelBase, float firstX, float addX, float addY){
			Serial = serial;
			GameObject charaFrameObj = GameObject.Instantiate(
				ResourceManager.Instance.Load("CharaFrame", typeof(GameObject), m_tagName))
					as GameObject;
			charaFrameObj.GetComponent<CharaFrame>().SetParam(num, serial, "CharaListData.", 0, m_tagName);
			charaFrameObj.transform.SetParent(panelBase.transform);
			// Positions are relative to the panel: x is the column offset minus half the grid
			// width, and y is the row offset moved down 45, half a card.
			Vector2 BaseVecter = new Vector2(addX - firstX, addY -45);
			charaFrameObj.GetComponent<RectTransform>().anchoredPosition = BaseVecter;
			m_charaFrame = charaFrameObj;
			// Only positive serials get a long press that opens the detail dialog and a click that
			// raises IsTouch.
			if (serial > 0)
			{
				m_charaFrame.GetComponent<CharaFrame>().onLongPress.AddListener( () => openCharaDetail(serial));
				m_charaFrame.GetComponent<CharaFrame>().EnableLongPress(true);
				charaFrameObj.GetComponent<Button>().onClick.AddListener(() => IsTouch = true);
			}
		}
		
		
		//選んだ画面で詳細を見たいから
		private void openCharaDetail(long serial){
			PRIROVEL.CharaDetail.CharaDetail.OpenDialog(serial, false, false, true, null, true);
		}
		
		//セットするもの一定でnullにするだけ
		public void SetNoTouch(bool noTouch){

			// Frames that were never created are ignored.
			if(this.CharaFrame == null)return;
			
			// Each call adds another click listener and never removes earlier ones, so listeners
			// accumulate over repeated SetCharaStatus calls.
			this.CharaFrame.GetComponent<CharaFrame>().SetFrameTouchEnable(!noTouch);
			if (noTouch){
				
				this.CharaFrame.GetComponent<Button>().onClick.AddListener(
					() => {return;});
			
			}else{
				
				this.CharaFrame.GetComponent<Button>().onClick.AddListener(
					() => {if (IsTouch) return; IsTouch = true;});
				

			}
		}
	}
	
}
