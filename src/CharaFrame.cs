/*
 * Shows a character card thumbnail in a Unity UI frame, adds badge overlays to it and detects
 * press-and-hold. SetParam and SetParamItemNo look up card data and pass it to SetParamImage.
 * SetParamImage builds the frame and force child objects, then starts three asynchronous sprite
 * loads whose callbacks each fill in one image. All three callbacks receive the same Hashtable,
 * which carries the gray flag. The noTouch flag links loading to input: a gray frame disables the
 * Button, and the pointer handlers then skip their gray and white tints. OnPointerDown sets the
 * fire time; Update calls onLongPress once that time has passed, and again every intervalTime when
 * repeat is set. Each overlay field holds at most one instance, created on first use and removed
 * by its Delete method or by SetTeamp(false).
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using PRIROVEL.Engine;

/**
	長押し用イベントトリガー
	リピートするなら、更に必ず OnPointerDown / OnPointerUp が
	呼び出されるオブジェクトを作成しておかないと繰り返さない。
*/
public class CharaFrame : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
  /** 長押しイベント */
  public UnityEngine.Events.UnityEvent onLongPress = new UnityEngine.Events.UnityEvent();

  /** 押しっぱなし判定時間(秒) */
  [Tooltip("押しっぱなし判定時間(秒)")]
  public float intervalTime = 0.2f;

  /** 押しっぱなしで繰り返し処理を許可するかどうか(連射では必要) */
  [Tooltip("押しっぱなしで繰り返し処理を許可するかどうか(連射では必要)")]
  public bool repeat = false;

  /** 初回押下時にもイベントを呼び出すかどうか(連射では必要) */
  [Tooltip("初回押下時にもイベントを呼び出すかどうか(連射では必要)")]
  public bool callEventFirstPress = true;

  /** 押されっぱなし時刻(NextTimeを越えたら発火) */
  private float nextTime = 0f;

  /** 押下中 */
  public bool pressed
  {
    // Set true by OnPointerDown and false by OnPointerUp; Update only checks the long-press
    // deadline while this is true.
    private set;
    get;
  }

  /** 実行済み */
  public bool executed
  {
    // Keeps onLongPress to one call per press; only the repeat branch in Update clears it while
    // the press continues.
    private set;
    get;
  }

  /** スケール値 */
  private Vector3 m_scale = new Vector3(1.0f, 1.0f, 1.0f);

  /** シリアル値 */
  private long m_serial;

  /// <summary>
  /// The SetParam(index, serial) overload stores this value. The SetLongPress listener reads it
  /// when the long press fires, not when the listener is added, so a later change here still takes
  /// effect.
  /// </summary>
  public long Serial
  {
    get
    {
      return m_serial;
    }
    set
    {
      m_serial = value;
    }
  }

  /** キャラNo値 */
  private int m_itemNo;

  /** タッチ禁止 */
  private bool noTouch = false;

  /** 長押し許可 */
  private bool noLongPress = true;

  /** タッチ禁止の時にカラーも制御するか */
  private bool m_noTouchColor = false;

  /** テキストラベル */
  private GameObject m_textLabel;

  /** 鍵表示 */
  private GameObject m_lockPrefab;

  /** New表示 */
  private GameObject m_newPrefab;

  /** テキスト表示 */
  private GameObject m_textPrefab;

  /** 選択アイコン */
  private GameObject m_selectIcon;

  /** 選択表示 */
  private GameObject m_selectPrefab;

  /** 選択数文字列 */
  private string[] selectNumText = {"0", "①", "②", "③", "④", "⑤", "⑥", "⑦", "⑧", "⑨", "⑩", "⑪", "⑫", "⑬", "⑭", "⑮", "⑯", "⑰", "⑱", "⑲", "⑳"};

  /** フレーム */
  private GameObject m_frame;

  /** フォース */
  private GameObject m_force;

  /** キャンペーン */
  private GameObject m_campainParam;

  /** テンプ表示 */
  private GameObject m_temp;

  /** タグ名 */
  private string m_tagName = "CharaFrame";

  /** 選択アイコンカラー */
  private Color m_selectIconColor;

  /**
    スケール値をセット
  */
  public void SetScale(Vector3 scale)
  {
    // The value is also kept in m_scale so that Start, which runs after the first frame begins,
    // reapplies the same scale and does not overwrite it.
    m_scale = scale;
    gameObject.transform.localScale = m_scale;
  }

  /**
  Use this for initialization
  */
  void Start()
  {
    // Reapplies the stored scale, then sets local z to 0 while keeping x and y.
    gameObject.transform.localScale = m_scale;
    Vector3 lPos =  gameObject.transform.localPosition;
    lPos.z = 0.0f;
    gameObject.transform.localPosition = lPos;
  }

  /**
    画像情報をセット
  */
  public void SetParam(int index, string image = "ch__00001_a_th", int force = 1, int rareNow = 1, string name = "imageData.", int gray = 0, string tagName = "CharaFrame", int VcardType = 0)
  {
    // Passes every argument unchanged to SetParamImage; this overload only supplies the defaults.
    SetParamImage(index, image, force, rareNow, name, gray, tagName, VcardType);
  }

  /**
    フレーム画像を取得
   */
  public void LoadFrame(LoadParameter _parameter)
  {
    // Callback for the frame sprite requested in SetParamImage. It quietly does nothing if the
    // load failed, the result is not a Sprite, or m_frame is null.
    if (!_parameter.IsFailed)
    {
      Sprite lResultSprite = _parameter.ResultObject as Sprite;
      if (lResultSprite == null)
      {
        return;
      }
      if (m_frame == null)
      {
        return;
      }

      // Sprite取得完了したら格納する
      m_frame.GetComponent<Image>().sprite = lResultSprite;

      // グレーならグレーにする
      Hashtable lHashtable = _parameter.Data as Hashtable;
      // The cast needs "gray" to be a boxed int, which SetParamImage supplies. A gray frame is
      // greyed out, touch is blocked and the Button is switched off, so the pointer handlers stop
      // changing its tint.
      if ((int)lHashtable["gray"] == 1)
      {
        m_frame.GetComponent<Image>().color = Color.gray;
        noTouch = true;
        // Disabling the Button only stops clicks. OnPointerDown still runs, because this component
        // handles the pointer itself, so a long press can still be scheduled.
        gameObject.GetComponent<Button>().enabled = false;
      }
    }
  }

  /**
    フォース画像を取得
   */
  public void LoadForce(LoadParameter _parameter)
  {
    // Same as LoadFrame, but for the force icon. It only greys out the image and does not change
    // noTouch or the Button.
    if (!_parameter.IsFailed)
    {
      Sprite lResultSprite = _parameter.ResultObject as Sprite;
      if (lResultSprite == null)
      {
        return;
      }

      // Sprite取得完了したら格納する
      m_force.GetComponent<Image>().sprite = lResultSprite;

      // グレーならグレーにする
      Hashtable lHashtable = _parameter.Data as Hashtable;
      if ((int)lHashtable["gray"] == 1)
      {
        m_force.GetComponent<Image>().color = Color.gray;
      }
    }
  }

  /**
    画像情報をセット
  */
  public void SetParam(int index, long serial, string name = "imageData.", int gray = 0, string tagName = "CharaFrame")
  {
    // The card is looked up before the Master check, but it is only read when Master exists.
    CardClass lCardClass = CardCache.Find(serial);

    // The tag and the serial are stored before the Master check, so Serial is set even when no
    // image is requested.
    m_tagName = tagName;
    Serial = serial;

    Master lMaster = SingletonBehaviour<Master>.Instance;
    if (lMaster)
    {
      // The thumbnail name here is Img with "th" appended. SetParamItemNo instead appends "_th" to
      // ImageBaseName.
      int lItemNo = lCardClass.ItemNo;
      CardDetail lCardDetail = lMaster.FindEntity<CardEntity>().Find(lItemNo);
      // Goes through the image-name SetParam overload to SetParamImage, passing the master data's
      // force number, rarity and card type.
      SetParam(index, lCardClass.Img + "th", lCardDetail.ForceNo, lCardDetail.RareNo, name, gray, tagName, lCardDetail.VcardType);
    }
  }

  /**
    画像情報をセット:itemNoから
  */
  public void SetParamItemNo(int index, int itemNo, string name = "imageData.", int gray = 0, string tagName = "CharaFrame")
  {
    Master lMaster = SingletonBehaviour<Master>.Instance;
    if (lMaster)
    {
      CardDetail lCardDetail = lMaster.FindEntity<CardEntity>().Find(itemNo);
      // Stored for the SetLongPressFromItemNo listener, which reads it when it fires.
      m_itemNo = itemNo;
      SetParamImage(index, lCardDetail.ImageBaseName + "_th", lCardDetail.ForceNo, lCardDetail.RareNo, name, gray, tagName, lCardDetail.VcardType);
    }
  }

  /**
    画像情報をセット
  */
  public void SetParamImage(int index, string image = "ch__00001_a_th", int force = 1, int rareNow = 1, string name = "imageData.", int gray = 0, string tagName = "CharaFrame", int VcardType = 0)
  {
    // For example, name "imageData." with index 3 gives "imageData.3". This becomes the GameObject
    // name and the prefix of the charaName, backName and frameName entries, such as
    // "imageData.3Image".
    string name2 = name + index.ToString();
    gameObject.name = name2;

    m_tagName = tagName;

    // 属性からフレーム取得
    ForceDetail lForceDetail = SingletonBehaviour<Master>.Instance.FindEntity<ForceEntity>().Find(force);
    string lForce;
    // Falls back to attribute 0 when the force number is not in master data.
    int lForceAttrNo = 0;
    if (lForceDetail != null)
    {
      lForceAttrNo = lForceDetail.ForceAttributeNo;
    }

    // Attributes up to 5 are written with two digits, so 3 gives "ui_icon_force_a_03". Any
    // attribute above 5 uses the "_05" icon.
    if(lForceAttrNo <= 5)
    {
      lForce = "ui_icon_force_a_" + lForceAttrNo.ToString("00");
    }
    else
    {
      lForce = "ui_icon_force_a_05";
    }

    // リクエストするレアリティに応じて、枠を選択
    string v="v";
    // A VcardType of 0 drops the "v", so rarity 4 gives "thumfr_04". Any other value gives
    // "thumfr_v04".
    if(VcardType==0)
    {
      v=string.Empty;
    }
    string lRank = "thumfr_" + v + rareNow.ToString("00");

    // 画像取得
      Hashtable lHashImage = new Hashtable();
      // All three load callbacks share this table. "gray" is stored as a boxed int, which is why
      // each callback casts it with (int).
      lHashImage.Add("name", name2);
      lHashImage.Add("chara", image);
      lHashImage.Add("frame", lRank);
      lHashImage.Add("gray", gray);
      lHashImage.Add("charaName", name2 + "Image");
      lHashImage.Add("backName", name2 + "Back");
      lHashImage.Add("frameName", name2 + "Frame");

      // Callback for Frame
      GameObject lFrame = gameObject.transform.FindChild("Frame").gameObject;
      // On repeated calls the existing frame instance is reused and moved back under the "Frame"
      // child, so each thumbnail keeps a single one.
      if (m_frame == null)
      {
        m_frame = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ImagePrefab", typeof(GameObject), m_tagName)) as GameObject;
      }
      if (m_frame == null)
      {
        // If the prefab cannot be created, the method returns before any sprite load starts.
        return;
      }
      // モジュール仕様
      m_frame.transform.SetParent(lFrame.transform);
      // A zero anchored position centres the instance inside its new parent.
      m_frame.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

      if (m_force == null)
      {
        // The force icon is created once and placed under the frame instance, so it moves with the
        // frame.
        m_force = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ImageForce", typeof(GameObject), m_tagName)) as GameObject;
      }
      if (m_force == null)
      {
        return;
      }
      // モジュール仕様
      m_force.transform.SetParent(m_frame.transform);
      m_force.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

      // The frame and force sprites come from the "common" group and are matched by name; the
      // character sprite is loaded directly. Each callback writes only its own image.
      ResourceManager.Instance.LoadAllAsync("common", lRank, typeof(Sprite), m_tagName, LoadFrame, lHashImage);
    ResourceManager.Instance.LoadAllAsync("common", lForce, typeof(Sprite), m_tagName, LoadForce, lHashImage);
    ResourceManager.Instance.LoadAsync(image, typeof(Sprite), m_tagName, LoadEndDelegateChara, lHashImage);
  }

  /**
    非獲得画像情報をセット
  */
  public void SetParamNonImage(int index, string name = "imageData.", string tag = "Library")
  {
    // The tag is stored so that prefabs created in the callbacks use the same tag as the loads.
    m_tagName = tag;

    // Data here is a plain string prefix, not a Hashtable, and
    // LoadEndDelegateNonEncountCharaBgImage casts it back to a string.
    ResourceManager.Instance.LoadAllAsync("common", typeof(Sprite), tag, LoadEndDelegateNonEncountCharaBgImage, name + index.ToString());
    // Data is null, and the silhouette callback does not read it.
    ResourceManager.Instance.LoadAllAsync("library", typeof(Sprite), tag, LoadEndDelegateNonEncountChara, null);
  }

  /**
    有効状態をセット
  */
  public void SetActive(bool state)
  {
  }

  /**
    キャラ背景ロードコールバック
  */
  public void LoadEndDelegateBg(LoadParameter _parameter)
  {
    // Expects a Hashtable with "back", "frame", "backName" and "frameName" entries. A found back
    // adds 1 to lFlags and a found frame adds 2, so a total of 3 means both were applied.
    if (_parameter.IsFailed)
    {
      return;
    }

    int lFlags = 0;
    Hashtable lHash = _parameter.Data as Hashtable;

    // lCount moves in step with the foreach, so ResultObjects[lCount] is always the current lItem.
    int lCount = 0;
    foreach (UnityEngine.Object lItem in _parameter.ResultObjects)
    {
      if (lItem.name.Equals(lHash["back"]))
      {
        GameObject lBack = gameObject.transform.FindChild("Back").gameObject;
        if (lBack == null)
        {
          // behind compatibility
          GameObject lParent = GameObject.Find(lHash["backName"].ToString());
          lParent.GetComponent<Image>().sprite = _parameter.ResultObjects[lCount] as Sprite;
        }
        else
        {
          // アトラス直接指定に変更
          Sprite lSprite = _parameter.ResultObjects[lCount] as Sprite;
          lBack.GetComponent<Image>().sprite = lSprite;
        }
        ++lFlags;
      }
      else if (lItem.name.Equals(lHash["frame"]))
      {
        GameObject lFrame = gameObject.transform.FindChild("Frame").gameObject;
        if (lFrame == null)
        {
          // behind compatibility
          GameObject lParent = GameObject.Find(lHash["frameName"].ToString());
          lParent.GetComponent<Image>().sprite = _parameter.ResultObjects[lCount] as Sprite;
        }
        else
        {
          // アトラス直接指定に変更
          lFrame.GetComponent<Image>().sprite = _parameter.ResultObjects[lCount] as Sprite;
        }
        lFlags += 2;
      }

      // Stops as soon as both are found. For example, back then frame gives 1 + 2 = 3, and the
      // rest of the list is skipped.
      if (lFlags >= 3)
      {
        return;
      }
      ++lCount;
    }

    // 有効判定し、適応していない場合は警告を行う
    if (lFlags != 3)
    {
      // Reached only when the loop ends without a return. For example, only the back found leaves
      // 1, and only the frame found leaves 2.
      Debug.LogWarning("Image file not found. " + lHash["back"] + " " + lHash["frame"]);
    }
  }

  /**
    キャラロードコールバック
  */
  public void LoadEndDelegateChara(LoadParameter _parameter)
  {
    // Callback for the character sprite started in SetParamImage. It places the sprite on the
    // "Image" child.
    if (_parameter.IsFailed)
    {
      return;
    }

    // 遷移先で付けて受ける
    Hashtable lHash = _parameter.Data as Hashtable;

    // 有効判定し、適応
    if (_parameter.ResultObject == null)
    {
      Debug.LogWarning("Chara image not found. " + _parameter.FileName);
      return;
    }

    // Callback for Chara
    GameObject lParent = null;

    // Uses the direct "Image" child when it exists; the other branch finds the object by its
    // global charaName.
    GameObject lImage = gameObject.transform.FindChild("Image").gameObject;
    if (lImage == null)
    {
      // behind compatibility
      lParent = GameObject.Find(lHash["charaName"].ToString());
    }
    else
    {
      // アトラス直接指定に変更
      lParent = lImage;
    }

    if (lParent == null)
    {
      return;
    }

    // Sprite取得完了したら格納する
    lParent.GetComponent<Image>().sprite = _parameter.ResultObject as Sprite;
    // グレーならグレーにする
    if ((int)lHash["gray"] == 1)
    {
      // Only the character is greyed out here. Touch blocking for gray cards is handled by the
      // frame callback.
      lParent.GetComponent<Image>().color = Color.gray;
    }
  }

  /**
    画像ロードコールバック
  */
  public void LoadEndDelegateImage(LoadParameter _parameter)
  {
    // Instead of reusing existing children, this creates a new ImagePrefab for each match. It
    // parents it under a scene object found by global name, the "name" entry plus "Back" or
    // "Frame", so those names must be unique in the scene.
    if (_parameter.IsFailed)
    {
      return;
    }

    // すべてを読み込めているか判定用のフラグ
    int lFlags = 0;
    // 遷移先で付けて受ける
    Hashtable lHash = _parameter.Data as Hashtable;

    // ３つのファイルが揃っていなかったら違うキャラのはず
    int lCount = 0;
    foreach (UnityEngine.Object lItem in _parameter.ResultObjects)
    {
      if (lItem.name.Equals(lHash["back"]))
      {
        GameObject lBack = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ImagePrefab", typeof(GameObject), m_tagName)) as GameObject;
        lBack.GetComponent<Image>().sprite = _parameter.ResultObjects[lCount] as Sprite;
        GameObject lParent = GameObject.Find(lHash["name"] + "Back");
        // If the parent is missing, the new instance is destroyed and the scan stops. lFlags then
        // stays below 3, which triggers the warning below.
        if (lParent == null)
        {
          UnityEngine.Object.Destroy(lBack);
          break;
        }
        lBack.transform.SetParent(lParent.transform);
        lBack.transform.localPosition = Vector3.zero;
        // The back is forced to 82x82, while the frame keeps its prefab size.
        lBack.GetComponent<RectTransform>().sizeDelta = new Vector2(82.0f, 82.0f);

        // グレーならグレーにする
        if ((int)lHash["gray"] == 1)
        {
          lBack.GetComponent<Image>().color = Color.gray;
        }
        ++lFlags;
      }
      else if (lItem.name.Equals(lHash["frame"]))
      {
        GameObject lFrame = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ImagePrefab", typeof(GameObject), m_tagName)) as GameObject;
        lFrame.GetComponent<Image>().sprite = _parameter.ResultObjects[lCount] as Sprite;
        GameObject lParent = GameObject.Find(lHash["name"] + "Frame");
        if (lParent == null)
        {
          UnityEngine.Object.Destroy(lFrame);
          break;
        }
        lFrame.transform.SetParent(lParent.transform);
        lFrame.transform.localPosition = Vector3.zero;

        // グレーならグレーにする
        if ((int)lHash["gray"] == 1)
        {
          lFrame.GetComponent<Image>().color = Color.gray;
        }
        lFlags += 2;
      }
      // Once both back and frame are placed, a gray card blocks touch in the same way as
      // LoadFrame.
      if (lFlags >= 3)
      {
        // グレーならグレーにする
        if ((int)lHash["gray"] == 1)
        {
          noTouch = true;
          gameObject.GetComponent<Button>().enabled = false;
        }
        return;
      }
      ++lCount;
    }
    // 有効判定し、適応していない場合は警告を行う
    if (lFlags != 3)
    {
      Debug.LogWarning("Image file not found. " + lHash["back"] + " " + lHash["frame"]);
    }
  }

  /**
    ライブラリ非獲得系背景画像ロードコールバック
  */
  public void LoadEndDelegateNonEncountCharaBgImage(LoadParameter _parameter)
  {
    if (_parameter.IsFailed)
    {
      return;
    }

    // This is the prefix passed by SetParamNonImage. For example, "imageData.3" looks for a parent
    // named "imageData.3Frame".
    string lName = _parameter.Data as string;

    int lCount = 0;
    foreach (UnityEngine.Object lItem in _parameter.ResultObjects)
    {
      // Only the first sprite with this name is used; the method returns right after placing it.
      if (lItem.name.Equals("ui_icon_help_frame"))
      {
        GameObject lBack = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ImagePrefab", typeof(GameObject), m_tagName)) as GameObject;
        lBack.GetComponent<Image>().sprite = _parameter.ResultObjects[lCount] as Sprite;
        GameObject lParent = GameObject.Find(lName + "Frame");
        if (lParent == null)
        {
          UnityEngine.Object.Destroy(lBack);
          break;
        }
        lBack.transform.SetParent(lParent.transform);
        lBack.transform.localPosition = Vector3.zero;
        // Uses the same 82x82 size as the back image in LoadEndDelegateImage.
        lBack.GetComponent<RectTransform>().sizeDelta = new Vector2(82.0f, 82.0f);
        return;
      }

      ++lCount;
    }
  }

  /**
    ライブラリ非獲得系キャラ画像ロードコールバック
  */
  public void LoadEndDelegateNonEncountChara(LoadParameter _parameter)
  {
    if (_parameter.IsFailed)
    {
      return;
    }

    int lCount = 0;
    foreach (UnityEngine.Object lItem in _parameter.ResultObjects)
    {
      // Puts the silhouette sprite on the "Image" child, replacing any character sprite already
      // there.
      if (lItem.name.Equals("ui_library_silhouette"))
      {
        GameObject lChara = gameObject.transform.Find("Image").gameObject;
        if ( lChara != null)
        {
          Sprite lSprite = _parameter.ResultObjects[lCount] as Sprite;
          lChara.GetComponent<Image>().sprite = lSprite;
        }
        return;
      }
      ++lCount;
    }
  }

  /**
    押下開始
  */
  public void OnPointerDown(PointerEventData eventData)
  {
    // タッチ割り込みにカラー値が含まれる時の処理
    if(m_noTouchColor)
    {
      // When this flag is set, the press is ignored completely: pressed stays false, so no long
      // press fires and no tint is applied. OnPointerUp still runs.
      return;
    }

    pressed = true;
    executed = false;

    // キー連打対応
    if (noTouch && noLongPress)
    {
      // A touch-blocked frame still sets a deadline when long press is enabled, which happens when
      // noLongPress is true. A held gray card can therefore still fire onLongPress.
      nextTime = Time.realtimeSinceStartup + intervalTime;
    }

    if(noTouch)
    {
      // Returns before tinting so that a touch-blocked frame stays gray.
      return;
    }
    else
    {
      if (callEventFirstPress)
      {
        // The gray press tint is applied only when callEventFirstPress is true; the deadline below
        // is set either way.
        setChildColor(gameObject, Color.gray);
      }

      // For example, a press at realtime 10.0 with intervalTime 0.2 fires in the first Update
      // after 10.2.
      nextTime = Time.realtimeSinceStartup + intervalTime;
    }
  }

  /**
    押下解除
  */

  public void OnPointerUp(PointerEventData eventData)
  {
    // Clearing pressed stops Update from firing, and resetting executed prepares the next press.
    pressed = false;
    executed = false;

    if(noTouch)
    {
      return;
    }

    // Restores the normal tint. Touch-blocked frames return early above, so they stay gray.
    setChildColor(gameObject, Color.white);
  }

  /**
    明度変更
  */
  public void setChildColor(GameObject parent, Color color)
  {
    // Tints every descendant's Image and Text, but not the parent's own components. It then
    // restores the selection icon and the selection background.
    if (parent == null)
    {
      return;
    }

    foreach (Transform child in parent.transform)
    {
      // Image
      Image lImage = child.gameObject.GetComponent<Image>();
      if (lImage != null)
      {
        lImage.color = color;
      }

      //Text
      Text lText = child.gameObject.GetComponent<Text>();
      if (lText != null)
      {
        lText.color = color;
      }

      GameObject lChildGameObject = child.gameObject;
      // Goes down into any child that has children, except an object named exactly "SelectPrefab".
      if(lChildGameObject.transform.childCount > 0 && !lChildGameObject.name.Equals("SelectPrefab"))
      {
        setChildColor(lChildGameObject, color);
      }
    }

    // 選択アイコン変更
    if (m_selectIcon != null)
    {
      // Puts back the selection icon colour that the recursion overwrote, so the icon keeps its
      // assigned colour through press tints.
      m_selectIcon.GetComponent<Image>().color = m_selectIconColor;
    }

    // 選択アイコン変更
    if (m_selectPrefab != null)
    {
      // Gives the selection background the tint colour rather than the colour from SetSelectNum.
      // The "ImageBack" child must exist.
      GameObject lImageBack = m_selectPrefab.transform.FindChild("ImageBack").gameObject;
      lImageBack.GetComponent<Image>().color = color;
    }
  }

  // フレーム単位のタッチ許可状態管理
  /**
    フレーム単位でタッチの有効状態を設定する
  */
  public void SetFrameTouchEnable(bool value)
  {
    // Turns touch on or off in three places at once: the noTouch flag, the Button, and the tint
    // (white when enabled, gray when disabled).
    noTouch = !value;
    gameObject.GetComponent<Button>().enabled = value;
    if(value)
    {
      setChildColor(gameObject, Color.white);
    }
    else
    {
      setChildColor(gameObject, Color.gray);
    }
  }


  /**
    フレーム単位でタッチの有効状態を取得
  */
  public bool CheckFrameTouchEnable()
  {
    // Returns noTouch, so true means touch is disabled.
    return noTouch;
  }

  // 更新
  void Update()
  {
    // Uses realtimeSinceStartup, so the hold timing does not change with Time.timeScale.
    if (pressed && nextTime < Time.realtimeSinceStartup)
    {
      // 状態更新
      if (!executed && noLongPress)
      {
        // リスナーを呼び出す
        onLongPress.Invoke();

        // 呼び出し済みにする
        executed = true;
      }

      // リピート可能な場合はフラグをリセットし時刻を加算
      if (repeat)
      {
        // With repeat on, the deadline moves forward each time it fires, so a 0.2 interval fires
        // about every 0.2 seconds. Without repeat, executed stays true until release and nothing
        // more fires.
        executed = false;
        nextTime = Time.realtimeSinceStartup + intervalTime;
      }
    }
  }

  /** 長押し有効化 */
  public void EnableLongPress(bool state)
  {
    // true lets Update fire onLongPress and lets touch-blocked frames schedule it; false stops
    // both.
    noLongPress = state;
  }

  /******************
  長押し用デフォルト挙動定義
  ******************/
  // シリアル
  public void SetLongPress()
  {
    // Each call adds another listener, and none are removed here, so calling it twice opens the
    // detail dialog twice per long press.
    onLongPress.AddListener(() =>
    {
      // キャラクター詳細
      openCharaDetail(Serial);
    });

    EnableLongPress(true);
  }

  // itemNo
  public void SetLongPressFromItemNo()
  {
    // The listener reads m_itemNo when it fires, so that value comes from the latest
    // SetParamItemNo call.
    onLongPress.AddListener(() =>
    {
      // キャラクター詳細
      openCharaDetailFromItemNo(m_itemNo);
    });

    EnableLongPress(true);
  }

  /**
    閲覧用、ステータスの表示設定
  */
  public void SetStatus(int num, int subNum)
  {
    // テキスト領域の初期化
    if (m_textLabel == null)
    {
      // The label is looked up once and cached for every SetStatus variant.
      m_textLabel = gameObject.transform.FindChild("TextLabel").gameObject;
    }
    // This sets z to 0. The anchoredPosition set at the end of the method then decides the final x
    // and y placement.
    m_textLabel.transform.localPosition = new Vector3(-40.0f, -5.0f, 0.0f);

    Text lText = m_textLabel.GetComponent<Text>();
    // num is the value passed to each CardCache getter. Case 0 adds a "Lv " prefix. A subNum
    // outside 0 to 6 leaves the text as it was but still applies the font size and position.
    switch (subNum)
    {
      // カードレベルの場合
      case 0:
        lText.text = "Lv " + CardCache.GetCardLevel(num);
        break;
      // 攻撃力の場合
      case 1:
        lText.text = "" + CardCache.GetAtkTotal(num);
        break;
      // Hpの場合
      case 2:
        lText.text = "" + CardCache.GetHpTotal(num);
        break;
      // 回復力の場合
      case 3:
        lText.text = "" + CardCache.GetRecoverTotal(num);
        break;
      // ポテンシャルの場合
      case 4:
        lText.text = "" + CardCache.GetPotentialTotal(num);
        break;
      // ポテンシャルMAXの場合
      case 5:
        lText.text = "" + CardCache.GetMaxPotential(num);
        break;
      // 売却金額の場合
      case 6:
        lText.text = "" + CardCache.GetSellPrice(num);
        break;
    }

    lText.fontSize = 18;
    lText.alignment = TextAnchor.MiddleLeft;
    m_textLabel.GetComponent<RectTransform>().anchoredPosition = new Vector2(2.0f, 35.0f);
  }

  // シリアルから取得
  public void SetStatusFromSerial(long serial, int subNum = 0)
  {
    // テキスト領域の初期化
    if (m_textLabel == null)
    {
      m_textLabel = gameObject.transform.FindChild("TextLabel").gameObject;
    }
    m_textLabel.transform.localPosition = new Vector3(-40.0f, -5.0f, 0.0f);

    Text lText = m_textLabel.GetComponent<Text>();
    // Reads the stats straight from the cached card found by serial, instead of calling the
    // per-stat getters.
    var lCard = CardCache.Find(serial);
    switch (subNum)
    {
      // カードレベルの場合
      case 0:
        lText.text = "Lv " + lCard.CardLevel;
        break;
      // 攻撃力の場合
      case 1:
        lText.text = "" + lCard.Atk;
        break;
      // Hpの場合
      case 2:
        lText.text ="" + lCard.Hp;
        break;
      // 回復力の場合
      case 3:
        lText.text ="" + lCard.Recover;
        break;
      // ポテンシャルの場合
      case 4:
        lText.text = "" + lCard.Potential;
        break;
      // ポテンシャルMAXの場合
      case 5:
        lText.text = "" + lCard.MaxPotential;
        break;
      // 売却金額の場合
      case 6:
        lText.text = "" + lCard.Price;
        break;
    }

    lText.fontSize = 18;
    lText.alignment = TextAnchor.MiddleLeft;
    m_textLabel.GetComponent<RectTransform>().anchoredPosition = new Vector2(2.0f, 35.0f);
  }

  // テキスト取得
  public void SetStatus(string text)
  {
    // テキスト領域の初期化
    if (m_textLabel == null)
    {
      m_textLabel = gameObject.transform.FindChild("TextLabel").gameObject;
    }
    m_textLabel.transform.localPosition = new Vector3(-40.0f, -5.0f, 0.0f);

    Text lText = m_textLabel.GetComponent<Text>();
    // Shows the caller's text as given, with the same font size and placement as the stat
    // variants.
    lText.text = text;

    lText.fontSize = 18;
    lText.alignment = TextAnchor.MiddleLeft;
    m_textLabel.GetComponent<RectTransform>().anchoredPosition = new Vector2(2.0f, 35.0f);
  }

  /**
    PVPランクのステータス設定
  */
  public void SetPvpRivalStatus( int level )
  {
    // テキスト領域の初期化
    if (m_textLabel == null)
    {
      m_textLabel = gameObject.transform.FindChild("TextLabel").gameObject;
    }
    m_textLabel.transform.localPosition = new Vector3(-40.0f, -5.0f, 0.0f);

    Text lText = m_textLabel.GetComponent<Text>();
    // Shows a level with the same "Lv " prefix as case 0 of SetStatus.
    lText.text = "Lv " + level;

    lText.fontSize = 18;
    lText.alignment = TextAnchor.MiddleLeft;
    m_textLabel.GetComponent<RectTransform>().anchoredPosition = new Vector2(2.0f, 35.0f);
  }

  /**
    Lock設定
  */
  public void SetLock(int num)
  {
    // The lock badge is shown only when GetIsLock returns 1. The first time, it is created and
    // named "lockPrefab.<num>".
    if (CardCache.GetIsLock(num) == 1)
    {
      // Lockの表示
      if (m_lockPrefab == null)
      {
        GameObject lRock = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ImageLock", typeof(GameObject), m_tagName)) as GameObject;
        lRock.transform.SetParent(this.gameObject.transform);
        lRock.transform.localPosition = new Vector3(-31.0f, 5.0f, 0.0f);
        lRock.GetComponent<RectTransform>().sizeDelta = new Vector2(21.0f, 23.0f);
        lRock.name = "lockPrefab." + num.ToString();
        m_lockPrefab = lRock;
      }
      else
      {
        string lRockName = "lockPrefab." + num.ToString();
        // The badge is found again by its global name, which matches only if num is the same as
        // when it was created. It is reset to white because setChildColor may have greyed it,
        // since it is a child of this frame.
        GameObject lOldRock = GameObject.Find(lRockName);
        if (lOldRock != null)
        {
          Image lRockImage = lOldRock.gameObject.GetComponent<Image>();
          if (lRockImage != null)
          {
            lRockImage.color = Color.white;
          }
        }
      }
    }
    else
    {
      // Lockの表示
      if (m_lockPrefab != null)
      {
        // Any value other than 1 removes the badge, so calling this again after the lock is
        // cleared hides it.
        UnityEngine.Object.Destroy(m_lockPrefab);
        m_lockPrefab = null;
      }
    }
  }

  /**
    New設定
  */
  public void SetNew(int num)
  {
    // Same pattern as SetLock: the badge is shown only when GetIsNew returns 1 and removed
    // otherwise, scaled to 0.75 and placed at the top.
    if (CardCache.GetIsNew(num) == 1)
    {
      // Newの表示
      if (m_newPrefab == null)
      {
        GameObject lNew = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ImageNew", typeof(GameObject), m_tagName)) as GameObject;
        lNew.transform.SetParent(this.gameObject.transform);
        lNew.transform.localScale = new Vector3(0.75f, 0.75f, 1.0f);
        lNew.transform.localPosition = new Vector3(17.0f, 47.0f, 0.0f);
        lNew.name = "newPrefab." + num.ToString();
        m_newPrefab = lNew;
      }
    }
    else
    {
      // Newの表示
      if (m_newPrefab != null)
      {
        UnityEngine.Object.Destroy(m_newPrefab);
        m_newPrefab = null;
      }
    }
  }

  /**
    New設定
  */
  public void SetNew()
  {
    // Shows the New badge without checking CardCache, using the plain name "newPrefab".
    if (m_newPrefab == null)
    {
      GameObject lNew = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ImageNew", typeof(GameObject), m_tagName)) as GameObject;
      lNew.transform.SetParent(this.gameObject.transform);
      lNew.transform.localScale = new Vector3(0.75f, 0.75f, 1.0f);
      lNew.transform.localPosition = new Vector3(17.0f, 47.0f, 0.0f);
      lNew.name = "newPrefab";
      m_newPrefab = lNew;
    }
  }

  /**
    New削除
  */
  public void DeleteNew()
  {
    if (m_newPrefab != null)
    {
      UnityEngine.Object.Destroy(m_newPrefab);
      m_newPrefab = null;
    }
  }

  /**
    選択Text設定
  */
  public void SetSelectNum(int num, int index, Color color)
  {
    // Textの表示
    if (m_selectPrefab == null)
    {
      // The selection badge is created once. Later calls only update its colour and number.
      GameObject lSelectPrefab = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("SelectPrefab", typeof(GameObject), m_tagName)) as GameObject;
      lSelectPrefab.transform.SetParent(this.gameObject.transform);
      lSelectPrefab.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
      lSelectPrefab.name = "selectPrefab." + num.ToString();
      m_selectPrefab = lSelectPrefab;
    }

    // Shared with SetSelect, and reapplied to the selection icon by setChildColor after each tint.
    m_selectIconColor = color;
    // 背景カラー変更
    GameObject lImageBack = m_selectPrefab.transform.FindChild("ImageBack").gameObject;
    lImageBack.GetComponent<Image>().color = color;

    // 数値表示変更
    GameObject lSelectNum = m_selectPrefab.transform.FindChild("TextNum").gameObject;
    // index must be from 0 to 20, the length of selectNumText. 0 shows "0" and 1 to 20 show the
    // circled numerals.
    lSelectNum.GetComponent<Text>().text = selectNumText[index];
  }

  /**
    選択Text削除
  */
  public void DeleteSelectPrefab()
  {
    if (m_selectPrefab != null)
    {
      UnityEngine.Object.Destroy(m_selectPrefab);
      m_selectPrefab = null;
    }
  }

  /**
    テキスト表示
  */
  public void SetText(int num, string text)
  {
    // Textの表示
    if (m_textPrefab == null)
    {
      // Created once at a fixed anchored position; later calls only replace its text.
      GameObject lTextPrefab = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("TextPrefab", typeof(GameObject), m_tagName)) as GameObject;
      lTextPrefab.transform.SetParent(this.gameObject.transform);
      lTextPrefab.GetComponent<RectTransform>().anchoredPosition = new Vector2(-6.0f, 30.0f);
      lTextPrefab.name = "textPrefab." + num.ToString();
      m_textPrefab = lTextPrefab;
    }
    m_textPrefab.GetComponent<Text>().text = text;
  }

  /**
    テキスト削除
  */
  public void DeleteText()
  {
    if (m_textPrefab != null)
    {
      UnityEngine.Object.Destroy(m_textPrefab);
      m_textPrefab = null;
    }
  }

  /**
    選択アイコン表示
  */
  public void SetSelect(int num, Color color)
  {
    // Thumbnailの表示
    if (m_selectIcon == null)
    {
      // Created once; later calls only change its colour.
      GameObject lSelect = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("SelectIcon", typeof(GameObject), m_tagName)) as GameObject;
      lSelect.transform.SetParent(this.gameObject.transform);
      lSelect.transform.localPosition = new Vector3(-4.0f, 4.0f, 0.0f);
      lSelect.name = "selectIconPrefab." + num.ToString();
      m_selectIcon = lSelect;
    }

    m_selectIconColor = color;
    // 色変更
    m_selectIcon.GetComponent<Image>().color = color;
  }

  /**
    選択アイコン色変更
  */
  public void SetSelectColor(Color color)
  {
    // Does nothing until SetSelect has created the icon.
    if (m_selectIcon == null)
    {
      return;
    }

    // 色変更
    m_selectIconColor = color;
    m_selectIcon.GetComponent<Image>().color = color;
  }

  /**
    選択アイコン削除
  */
  public void DeleteSelect()
  {
    if (m_selectIcon != null)
    {
      UnityEngine.Object.Destroy(m_selectIcon);
      m_selectIcon = null;
    }
  }

  /**
    キャンペーンラベル設定
  */
  public void SetCampaign(int num, int itemNo, int epNo)
  {
    // キャンペーン中か判定
    List<CampaignDetail> lCampaignList = new List<CampaignDetail>();
    string lComment = string.Empty;
    // When no quest campaign is running, any existing label is removed. Otherwise the label is
    // always shown, with empty text if no campaign matches.
    if (CampaignUtil.IsQuestCampaignRunning(ref lCampaignList, null))
    {
      foreach (CampaignDetail lItem in lCampaignList)
      {
        if (lItem.EpisodeNo == epNo)
        {
          // Builds a query string such as "itemNo == 123" for the master table lookup.
          string lWhere = "itemNo == " + itemNo;
          List<CampaignCharaBoostDetail> lCharaBoosts = SingletonBehaviour<Master>.Instance.FindEntity<CampaignCharaBoostEntity>().FindCollection(lWhere);

          // キャンペーン対象かどうか
          bool lTemp = false;
          foreach (CampaignCharaBoostDetail lCharaBoost in lCharaBoosts)
          {
            // The results are checked again against itemNo; a campaign counts only if at least one
            // boost row matches.
            if (lCharaBoost.ItemNo == itemNo)
            {
              lTemp = true;
              break;
            }
          }

          // 対象でない場合は除外
          if (!lTemp)
          {
            // Skips campaigns that do not boost this character and moves on to the next one.
            continue;
          }

          if (lItem.CampaignType == CampaignType.QuestAttackUp)
          {
            // 攻撃力
            lComment = LocalizedString.Get("campaignQuestAttackUp");
            // The first matching campaign of a known type sets the label and ends the search. A
            // matching campaign of any other type leaves the text empty and the scan continues.
            break;
          }
          else if (lItem.CampaignType == CampaignType.QuestHpUP)
          {
            // HP
            lComment = LocalizedString.Get("campaignQuestHpUP");
            break;
          }
          else if (lItem.CampaignType == CampaignType.QuestRecoverUP)
          {
            // 回復力
            lComment = LocalizedString.Get("campaignQuestRecoverUP");
            break;
          }
          else if (lItem.CampaignType == CampaignType.QuestAllParamUP)
          {
            // 全ステータス
            lComment = LocalizedString.Get("campaignQuestAllParamUP");
            break;
          }
        }
      }
    }
    else
    {
      DeleteCampaign();
      return;
    }

    // CampaignLabelの表示
    if (m_campainParam == null)
    {
      GameObject lCampaignParam = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("CampainParamText", typeof(GameObject), m_tagName)) as GameObject;
      lCampaignParam.transform.SetParent(this.gameObject.transform);
      lCampaignParam.transform.localPosition = new Vector3(0.0f, 55.0f, 0.0f);
      lCampaignParam.name = "campainParam." + num.ToString();
      m_campainParam = lCampaignParam;
    }

    m_campainParam.GetComponent<Text>().text = lComment;
    m_campainParam.GetComponent<Text>().color = CampaignUtil.TextColor;

    // Moving the label to the last sibling draws it above the frame's other children.
    m_campainParam.transform.SetAsLastSibling();
  }

  /**
    キャンペーンラベル削除
  */
  public void DeleteCampaign()
  {
    if (m_campainParam != null)
    {
      UnityEngine.Object.Destroy(m_campainParam);
      m_campainParam = null;
    }
  }

  /**
    テンプ設定
  */
  public void SetTeamp(bool value)
  {
    // true creates the badge once, and false destroys it.
    if(value)
    {
      // テンプの表示
      if (m_temp == null)
      {
        GameObject lTemp = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ImageTemp", typeof(GameObject), m_tagName)) as GameObject;
        lTemp.transform.SetParent(this.gameObject.transform);
        lTemp.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 5.0f);
        lTemp.name = "tempPrefab";
        m_temp = lTemp;
      }
    }
    else
    {
      // テンプの表示
      if (m_temp != null)
      {
        UnityEngine.Object.Destroy(m_temp);
        m_temp = null;
      }
    }
  }

  /**
    タッチ禁止を変更する値
  */
  public void SetNoTouchColor(bool value)
  {
    // This flag is read only in OnPointerDown, where it makes presses ignored.
    m_noTouchColor = value;
  }


  // 画面遷移
  // キャラクター詳細画面への遷移
  private void openCharaDetail(long serial)
  {
    // Opens the detail dialog for an owned card, using its serial and fixed option flags.
    PRIROVEL.CharaDetail.CharaDetail.OpenDialog(serial, false, false, true, null, true);
  }

  private void openCharaDetailFromItemNo(int itemNo)
  {
    int lItemNo = itemNo;
    // Returns without opening a dialog if the item number is not in master data.
    CardDetail lCard = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find(lItemNo);
    if (lCard == null)
    {
      return;
    }

    // キャラスタイル
    int lCharaStyleNo = 0;
    // The style comes from the first emission row's StyleSelectNo1. If that is positive, the first
    // returned style weight row's CharaStyleNo is used; otherwise the style stays 0.
    List<EmissionItemDetail> lEmissions = SingletonBehaviour<Master>.Instance.FindEntity<EmissionItemEntity>().FindCollection("itemNo == " + lCard.ItemNo);
    if (lEmissions != null && lEmissions.Count > 0)
    {
        int lStyleSelectNo = lEmissions[0].StyleSelectNo1;
        if (lStyleSelectNo > 0)
        {
          // スタイル抽選を持ってスタイル決定
          List<StyleWeightDetail> lStyles = SingletonBehaviour<Master>.Instance.FindEntity<StyleWeightEntity>().FindCollection("styleSelectNo == " + lStyleSelectNo);
          if (lStyles != null && lStyles.Count > 0)
          {
             lCharaStyleNo = lStyles[0].CharaStyleNo;
          }
        }
    }

    // Opens the detail dialog for an item number, using the card's maximum level and the maximum
    // and limit-break stats from master data.
    PRIROVEL.CharaDetail.CharaDetail.OpenDialog(
      lCard.ItemNo,
      lCard.CardLevelMax,
      1,
      lCharaStyleNo,
      1,
      0,
      0,
      lCard.HpMax,
      lCard.AttackMax,
      lCard.RecoverMax,
      lCard.LimitbreakHpMax,
      lCard.LimitbreakAttackMax,
      lCard.LimitbreakRecoverMax,
      false,
      false,
      false,
      null,
      true);
  }

}
