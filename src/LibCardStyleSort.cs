/*
 * Manages a style sort panel and a style filter image created by Init, which must run before the
 * other methods because they all use these objects. Alive shows both objects and resets the sort
 * kind to attack, Sleep hides them, and IsChangedKind picks up a kind chosen in the filter.
 * UpdateCardRow rebuilds the sorted card data with the faction toggles and registers each card
 * with the icon cover info under "CharaListData." names. It also records which serial sits at each
 * display index, and GetStyleSortNum searches those records in reverse.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using PRIROVEL.Engine;

public class LibCardStyleSort : MonoBehaviour
{
	private const string resourceTag = "Library";
	
	private GameObject m_styleSort = null;
	private GameObject m_styleFilterImage = null;
	
	private bool m_isStyeSort = false;
	
	private StyleSort.STYLESORT_KIND m_stylSortKind;
	
	/// <summary>
	/// Display index to card serial, cleared and refilled by each UpdateCardRow.
	/// </summary>
	private Dictionary<int, long> styleSortHash = new Dictionary<int, long>();
	
	public GameObject StyleSortObj { get { return this.m_styleSort; } }
	
	public GameObject StyleFilterImage { get { return this.m_styleFilterImage; } }
	
	public bool IsStyleSort { get { return this.m_isStyeSort; } }
	
	public StyleSort.STYLESORT_KIND StyleSortKind { get { return this.m_stylSortKind; } }
	
	/// <summary>
	/// Init
	/// </summary>
	public void Init(GameObject obj)
	{
		// スタイルソート外の処理
		// スタイルソートをロードし初期化
		m_styleSort = (GameObject)Instantiate(ResourceManager.Instance.Load("StyleSort", typeof(GameObject), resourceTag) as GameObject);
		m_styleSort.transform.SetParent(obj.transform);
		m_styleSort.GetComponent<StyleSort>().SetTagName(resourceTag);
		m_styleSort.GetComponent<StyleSort>().SetRect(0, 205);
		
		// スタイルフィルター設定(表テキストの切り替え)
		m_styleFilterImage = (GameObject)Instantiate(ResourceManager.Instance.Load("StyleFilterImage", typeof(GameObject), resourceTag) as GameObject);
		// The filter image goes into the background panel found by this path, not into obj.
		GameObject ImageBgBase = GameObject.Find("ImageBgMask/BgBase2/BgBase1/ImageBgBase").gameObject;
		m_styleFilterImage.transform.SetParent(ImageBgBase.transform);
		
		// 大きさ調整
		Vector2 rectSize = obj.GetComponent<RectTransform>().sizeDelta;
		// The panel size is obj's size less 20 in width and 120 in height.
		m_styleSort.GetComponent<StyleSort>().SetHeigh(rectSize.x - 20, rectSize.y - 120);
		
		// 場所調整
		GameObject styleFilterClone = GameObject.Find("ImageBgBase/" + "StyleFilterImage(Clone)");
		if(styleFilterClone != null)
		{
			styleFilterClone.GetComponent<StyleFilter>().SetPosition(new Vector2(0f, 170f));
		}
		
		// スタイルソートの初期化時は非表示にしておく
		Sleep();
	}
	
	/// <summary>
	/// スタイルソートを表示
	/// </summary>
	public void Alive(SellSelect SellSelectScript, SellIconCoverInfo _SellIconCoverInfo, int subSortSelectNo)
	{
		// 表示
		m_isStyeSort = true;
		m_styleSort.SetActive(true);
		m_styleFilterImage.SetActive(true);
		
		// ソート種別の初期化
		m_stylSortKind = StyleSort.STYLESORT_KIND.SORT_ATTAK;
		
		// 高速ソート表示カード数更新
		UpdateCardRow(SellSelectScript, _SellIconCoverInfo, subSortSelectNo);
	}
	
	/// <summary>
	/// スタイルソートを隠す
	/// </summary>
	public void Sleep()
	{
		m_isStyeSort = false;
		m_styleSort.SetActive(false);
		m_styleFilterImage.SetActive(false);
	}
	
	/// <summary>
	/// ソートの種別が変更されたかチェック
	/// </summary>
	public bool IsChangedKind()
	{
		// スタイルソート表示中か
		if(!m_isStyeSort)
		{
			return false;
		}
		
		// 現在のソート種別を確認
		int nowStyleSortKind = m_styleFilterImage.GetComponent<StyleFilter>().GetKind();
		
		// スタイルソートの種別に変更なし
		if(nowStyleSortKind < 0)
		{
			return false;
		}
		
		// スタイルソートの種別を変更
		m_stylSortKind = (StyleSort.STYLESORT_KIND)nowStyleSortKind;
		
		// ソート種別フィルターをリセット
		m_styleFilterImage.GetComponent<StyleFilter>().ResetKind ();
		
		return true;
	}
	
	/// <summary>
	/// 高速ソートの表示カード数更新、表示アイコンデータ再取得
	/// </summary>
	public void UpdateCardRow(SellSelect SellSelectScript, SellIconCoverInfo _SellIconCoverInfo, int subSortSelectNo)
	{
		// 高速ソート表示中か
		if(!m_isStyeSort)
		{
			return;
		}

		StyleSort _styleSort = m_styleSort.GetComponent<StyleSort>();

		// 陣営表示設定
		bool[] _toggleState =  new bool[ 4 ];
		if( SellSelectScript )
		{
			_toggleState = SellSelectScript.GetToggleState();
		}
		// 高速ソート用のカードデータを作成          
		_styleSort.Reset(StyleSort.STYLESORT_MODE.MODE_SET_TEAM, m_stylSortKind, _toggleState[ 0 ], _toggleState[ 1 ], _toggleState[ 2 ], _toggleState[ 3 ] );
		
		// 高速ソート用のカードデータ取得
		List<StyleSort.charaStatus> charaStatus = _styleSort.GetCharaStatus();
		
		int i = 0;
		styleSortHash.Clear();
		for ( int j = 0; j < charaStatus.Count; ++j )
		{
			StyleSort.charaStatus _charaStatus = charaStatus[j];
			
			long _serial = _charaStatus.Serial;
			// 最大幾つのシリアルをIconCoverに渡せばよいか。
			int _num = CardCache.GetNum(_serial);

			// Index i follows charaStatus order, so "CharaListData.0" is paired with the first
			// sorted entry.
			string objectName = "CharaListData."+i;
			GameObject viewObject = GameObject.Find(objectName);

			// サムネイル情報だけ追加
			_SellIconCoverInfo.AddInformation(objectName, _num, viewObject, _serial, subSortSelectNo);

			// シリアルナンバーとオブジェクトの関連づけ(Lib用サム番号)
			styleSortHash.Add(i, _serial);
			i ++;
		}
		
		_styleSort.SetCharaStatus(charaStatus);
	}

	
	/// <summary>
	/// 指定したシリアルから表示場所を逆算する(高速ソートしてる際はたまに利用)
	/// このスクリプトをアタッチしてるオブジェクトから呼ぶこと
	/// </summary>
	public int GetStyleSortNum(long serial, int findCount = 1)
	{
		int styleSortNum = -1;
		int findNum = 0;

		if (styleSortHash.ContainsValue(serial))
		{
			foreach (var pair in styleSortHash)
			{
				if (pair.Value == serial) {
					styleSortNum = pair.Key;
					findNum++;
					if (findNum == findCount) {
						break;
					}
				}
			}

		}
		if (styleSortNum == -1)
		{
			Debug.LogWarning("Serial Error : " + serial);
		}
		return styleSortNum;
	}
}
