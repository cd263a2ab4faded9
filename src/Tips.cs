/*
 * Shows a loading overlay of rotating tips or character cards between a closing and an opening
 * wipe transition. Awake gathers tip texts from numbered localized keys plus master data rows.
 * Callers may queue character numbers with SetCharacter or SetQuestCharacter before the first
 * panel appears. Update runs a step machine: it waits for the wipe to cover the screen, rotates
 * panels every cycleTime seconds, and after Finish either plays the opening wipe or unloads at
 * once. Character cards are filled through a chain of master lookups, and long texts are wrapped
 * by adhocKinsoku.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using PRIROVEL.Engine;

public class Tips : PFScene
{
    /// <summary>
    /// Set in Awake; ElapsedTime measures from here.
    /// </summary>
    private float startTime;
    /// <summary>
    /// 0 waits for the wipe to close, 1 rotates panels, 2 and 3 open the wipe and unload, 4 and 5
    /// unload after one skipped frame.
    /// </summary>
    private int step;
    public float cycleTime = 8f;

    /// <summary>
    /// Serves two roles: the last tip index in getTips, and the current character index while the
    /// character panel rotates. Starting at -1 lets the first random roll accept any index.
    /// </summary>
    private int oldIdx;
    /// <summary>
    /// Time of the last panel change; step 1 compares against it.
    /// </summary>
    private float timer;
    private List<string> tipsList;
    private List<int> charaList;
    /// <summary>
    /// While this is non-null, step 1 holds the current panel, and OnDestroy cancels the load.
    /// </summary>
    private PRIROVEL.Engine.LoadParameter iconLoading;

    private CrowsWipe crows;

    public bool debugViewer;
    public int debugIndex;

    //------------------------------------------------
    private void Awake()
    {
        step = 0;
        startTime = Time.realtimeSinceStartup;
        oldIdx = -1;
        transform.Find("Black").gameObject.SetActive(false);
        transform.Find("CharaPanel").gameObject.SetActive(false);
        transform.Find("TipsPanel").gameObject.SetActive(false);

        charaList = new List<int>();

        //固定枠
        tipsList = new List<string>();
        // Reads "tips1", "tips2" and so on until a key is missing or reads "END"; if "tips3" is
        // "END", two tips are kept.
        for (int i=1 ; ; i++)
        {
            string str = "tips" + i;
            string line = LocalizedString.Instance.GetValue(str);

            if (line == null || line == "END")
            {
                break;
            }
            tipsList.Add(line);
        }

        //ダウンロードしか枠
        var master = Master.Instance;
        TipsEntity tipsEntity = master.FindEntity<TipsEntity>();
        if (tipsEntity != null)
        {
            // Appends the text of the master rows matched by "tipsNo>0" after the fixed tips.
            List<TipsDetail> tipsCollection = tipsEntity.FindCollection("tipsNo>0");

            foreach(TipsDetail tips in tipsCollection)
            {
                tipsList.Add(tips.TipsText);
            }
        }
    }

    //------------------------------------------------
    private void Start()
    {
        // The timer starts here rather than when the first panel appears, so the first change can
        // come sooner than cycleTime after it shows.
        timer = Time.realtimeSinceStartup;

        // The leading slash finds only a root object; passing false keeps the popup's local
        // layout.
        GameObject windowCanvas = GameObject.Find("/AlertCanvas"); //シーン上のAlertCanvasへの親設定
        if (windowCanvas)
        {
            transform.SetParent(windowCanvas.transform, false);
        }

        step = 0;
        // Step 0 waits on this wipe reaching WAIT before any panel is shown.
        crows = CrowsWipe.Create();

        SoundManager.Play("SE_SYA_CLOSE", -1, 100, false, false);
    }

    //------------------------------------------------
    private void OnDestroy()
    {
        if (iconLoading != null)
        {
            ResourceManager.Instance.LoadAsyncCancel(iconLoading);
            iconLoading = null;
        }

        ResourceManager.Instance.Unload("Tips");
    }

    //----------	--------------------------------------
    private void showPanel()
    {
        // The first queued character is shown if all its data resolves; otherwise a random tip is
        // shown.
        if (charaList.Count > 0)
        {
            if (setCharaPanel(charaList[0]))
            {
                selectPanel(1);
                return;
            }
        }
        selectPanel(2);
        setText("TipsPanel/tips_text", getTips());
    }

    //------------------------------------------------
    private void Update()
    {
        switch (step)
        {
            case 0:	//wipeIn
                {
                    // The backdrop and first panel appear only once the wipe covers the screen,
                    // and then the wipe is hidden.
                    if (crows.GetStep() >= (int)CrowsWipe.WipeStep.WAIT)
                    {
                        transform.Find("Black").gameObject.SetActive(true);
                        showPanel();
                        crows.Hide();
                        step = 1;
                    }
                    break;
                }
            case 1:	//wait
                {
                    // Rotation also pauses while an icon load is pending.
                    if (Time.realtimeSinceStartup - timer > cycleTime && iconLoading == null)
                    {
                        changePanel();
                        timer = Time.realtimeSinceStartup;
                    }
                    break;
                }
            case 2: //wipeOut
                {
                    transform.Find("Black").gameObject.SetActive(false);
                    selectPanel(0);
                    SoundManager.Play("SE_SYA_OPEN", -1, 100, false, false);
                    // Runs once: Finish has already called Open, and step 3 then waits for the
                    // wipe to end.
                    step++;
                    break;
                }
            case 3: //wipeEnd
                {
                    if (crows.GetStep() >= (int)CrowsWipe.WipeStep.END)
                    {
                        Destroy(crows.gameObject);
                        PFSceneManager.Instance.UnloadScene("Tips");
                    }
                    break;
                }
            // Advancing to 5 delays the unload by one frame without waiting for any wipe.
            case 4: //即死	
                {
                    step++;
                    break;
                }
            case 5:
                {
                    //クロウズ処理の破棄
                    Destroy(crows.gameObject);
                    PFSceneManager.Instance.UnloadScene("Tips");
                    break;
                }
        }
    }

    /// <summary>
    /// Returns true when no wipe was ever created; otherwise it compares the wipe's step with 1.
    /// </summary>
    public bool IsClosed()
    {
        if (crows == null)
        {
            return true;
        }
        return (crows.GetStep() == 1);
    }

    //開始からの経過時間
    public float ElapsedTime()
    {
        return Time.realtimeSinceStartup - startTime;
    }

    /// <summary>
    /// Before Start has made the wipe, this unloads the scene at once and never touches step.
    /// </summary>
    public void Finish(bool immediately = false)
    {
        if (crows == null)
        {
            PFSceneManager.Instance.UnloadScene("Tips");
            return;
        }

        if (immediately)
        {
            step = 4;
        }
        else
        {
            crows.Open();
            step = 2;
        }
    }
    public void SetCharacter(int emissionItemNo)
    {
        // Only the first queued number is used for the first panel; the rest appear as the
        // character panel rotates.
        charaList.Add(emissionItemNo);
    }
    public void SetQuestCharacter(int questNo)
    {
        // Queues every EmissionItemNo from the quest tip rows for this quest, in row order.
        Master master = Master.Instance;
        string query = "questNo==" + questNo;
        List<QuestTipsDetail> tipsList = master.FindEntity<QuestTipsEntity>().FindCollection(query);
        foreach (var tips in tipsList)
        {
            charaList.Add(tips.EmissionItemNo);
            Debug.Log("Tips: add chara:" + tips.EmissionItemNo);
        }
    }

    //------------------------------------------------
    private string getTips()
    {
        // An empty list gives an empty string, so the tips panel shows blank text.
        if (tipsList.Count == 0)
        {
            return string.Empty;
        }
        int idx;
        do
        {
            // Rerolls until the index differs from the previous tip; with exactly one tip that
            // tip is used again.
            idx = (int)(UnityEngine.Random.Range(0, tipsList.Count));
        }while (idx == oldIdx && tipsList.Count > 1);
        oldIdx = idx;

        //adhocアジャスト
        Transform obj = transform.Find("TipsPanel/tips_text");   // Textコンポーネントを参照してくる
        if (obj != null)
        {
            Text text = obj.gameObject.GetComponent<Text>();
            return adhocKinsoku(text, tipsList[idx]);
        }

        return tipsList[idx];
    }

    //------------------------------------------------
    private void selectPanel(int mode)
    {
        // 1 shows the character panel, 2 shows the tips panel, any other value hides both.
        if (mode == 1)
        {
            transform.Find("CharaPanel").gameObject.SetActive(true);
            transform.Find("TipsPanel").gameObject.SetActive(false);
        }
        else if (mode == 2)
        {
            transform.Find("CharaPanel").gameObject.SetActive(false);
            transform.Find("TipsPanel").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("CharaPanel").gameObject.SetActive(false);
            transform.Find("TipsPanel").gameObject.SetActive(false);
        }
    }

    //------------------------------------------------
    private bool setCharaPanel(int emissionItemNo)
    {
        // Returns false when a required row or the card sprite is missing, and each such return
        // happens before any UI is written, so the panel keeps its previous content.
        var master = Master.Instance;

        EmissionItemDetail emissionItemDetail = master.FindEntity<EmissionItemEntity>().Find(emissionItemNo);
        if (emissionItemDetail == null)
        {
            return false;
        }
        int itemNo = emissionItemDetail.ItemNo;

        CardDetail carrdDetail = master.FindEntity<CardEntity>().Find(itemNo);
        if (carrdDetail == null)
        {
            return false;
        }
        ForceDetail forceDetail = master.FindEntity<ForceEntity>().Find(carrdDetail.ForceNo);
        string forceName = forceDetail.Name;
        int forceAttributeNo = forceDetail.ForceAttributeNo;
        string groupName = master.FindEntity<GroupEntity>().Find(carrdDetail.GroupNo).Name;

        // Takes the first style row for this emission item; an empty result gives null.
        List<StyleWeightDetail> styleWeights = master.FindEntity<StyleWeightEntity>().FindCollection("styleSelectNo==" + emissionItemNo);
        StyleWeightDetail styleWeightDetail = styleWeights.Count > 0 ? styleWeights[0] : null;
        if (styleWeightDetail == null)
        {
            return false;
        }
        CharaStyleDetail charaStyleDetail = master.FindEntity<CharaStyleEntity>().Find(styleWeightDetail.CharaStyleNo);
        if (charaStyleDetail == null)
        {
            return false;
        }

        StyleBuffDetail buff = master.FindEntity<StyleBuffEntity>().Find(charaStyleDetail.StyleBuffGroupNo);
        int iconNo = BuffDebuff.GetIconIndex((BuffDebuff.BuffId)buff.BuffTypeNo);
        float eft = buff.EffectVector;
        string styleName = charaStyleDetail.Name;

        SpecialAttackDetail specialAttackDetail = master.FindEntity<SpecialAttackEntity>().Find(carrdDetail.SpecialAttackNo);
        if (specialAttackDetail == null)
        {
            return false;
        }
        string deathBlowName = specialAttackDetail.Name;

        AttackBuffDetail atkBuff = master.FindEntity<AttackBuffEntity>().Find(specialAttackDetail.AttackBuffGroupNo);
        if (atkBuff == null)
        {
            return false;
        }
        int iconNo2 = BuffDebuff.GetIconIndex((BuffDebuff.BuffId)atkBuff.BuffTypeNo);
        float eft2 = atkBuff.EffectVector;

        //カードの情報を取得
        string cardName = carrdDetail.ImageBaseName + "_large";
        // Tries the asset bundle first and falls back to a direct load.
        Sprite _sprite = ResourceManager.Instance.LoadForAssetBundle(cardName, typeof(Sprite), "Tips") as Sprite;
        if (_sprite == null)
        {
            _sprite = ResourceManager.Instance.LoadDirect(cardName, typeof(Sprite), "Tips") as Sprite;
            if (_sprite == null)
            {
                Debug.LogError(cardName + " not found");
                return false;
            }
        }

        Texture2D _texture = _sprite.texture;

        Sprite _atlasSprite;
        // "{0:00}" pads to two digits, so attribute 3 selects "ui_charalist_filterbutton_03".
        _atlasSprite = ResourceManager.Instance.LoadAllDirect("before_download_atlas", string.Format("ui_charalist_filterbutton_{0:00}", forceAttributeNo), typeof(Sprite), "Tips") as Sprite;
        GameObject obj = transform.Find("CharaPanel/group/Force").gameObject;
        obj.GetComponent<Image>().sprite = _atlasSprite;
        obj.GetComponent<Image>().enabled = true;

        setText("CharaPanel/group/group_title/group_text", groupName);
        setText("CharaPanel/group/force_title/force_text", forceName);

        int lvMax = carrdDetail.CardLevelMax;
        setText("CharaPanel/status_panel/maxlv/lv_number", lvMax.ToString());

        // Shown values add the limit break bonus to the base maximum: HpMax 1000 with
        // LimitbreakHpMax 200 shows 1200.
        int hpMax = carrdDetail.HpMax + carrdDetail.LimitbreakHpMax;
        setText("CharaPanel/status_panel/HP_icon/HP_text", hpMax.ToString());

        int atkMax = carrdDetail.AttackMax + carrdDetail.LimitbreakAttackMax;
        setText("CharaPanel/status_panel/Attack_icon/Attack_text", atkMax.ToString());

        int recoverMax = carrdDetail.RecoverMax + carrdDetail.LimitbreakRecoverMax;
        setText("CharaPanel/status_panel/Recover_icon/Recover_text", recoverMax.ToString());

        setText("CharaPanel/deathblow_panel/deathblow_title/deathblow_text",deathBlowName);
        setText("CharaPanel/style01_panel/style01_title/style01_text",styleName);

        Transform t = transform.Find("CharaPanel/Chara/flavor_text");   // Textコンポーネントを参照してくる
        if (t != null)
        {
            Text text = t.gameObject.GetComponent<Text>();
            setText("CharaPanel/Chara/flavor_text", adhocKinsoku(text, carrdDetail.Info));
        }
        else
        {
            setText("CharaPanel/Chara/flavor_text", carrdDetail.Info);
        }
        setText("CharaPanel/rarity_panel/chara_name", carrdDetail.Name);
        setText("CharaPanel/rarity_panel/chara_name/chara_subname", carrdDetail.NickName);

        //大キャラ
        int Named_REGION = 512;
        // Crops a 512 by 512 region from the texture's bottom-left corner, pivoted at its centre.
        _sprite = Sprite.Create(_texture, new Rect(0, 0, Named_REGION , Named_REGION ), new Vector2(0.5f, 0.5f));
        GameObject obj2 = transform.Find("CharaPanel/Chara").gameObject; 
        obj2.GetComponent<Image>().sprite = _sprite;
        obj2.GetComponent<Image>().enabled = true;

        // Each star is lit when RareNo reaches its rank: RareNo 3 shows rarity1 to rarity3 and
        // hides rarity4 to rarity6.
        setRarity("rarity1", (carrdDetail.RareNo >= 1));
        setRarity("rarity2", (carrdDetail.RareNo >= 2));
        setRarity("rarity3", (carrdDetail.RareNo >= 3));
        setRarity("rarity4", (carrdDetail.RareNo >= 4));
        setRarity("rarity5", (carrdDetail.RareNo >= 5));
        setRarity("rarity6", (carrdDetail.RareNo >= 6));

        //デスブロウ効果と通常効果
        t = transform.Find("CharaPanel/deathblow_panel/deathblow_title");
        // A positive icon index shows the buff icon with a1 for a non-negative effect or b1 for a
        // negative one; zero or less hides all three images.
        if (iconNo2 > 0)
        {
            _atlasSprite = ResourceManager.Instance.LoadAllDirect("before_download_atlas", string.Format("ui_icon_style_{0:00}",iconNo2), typeof(Sprite), "Tips") as Sprite;
            t.Find("buff").GetComponent<Image>().sprite = _atlasSprite;
            t.Find("buff").gameObject.GetComponent<Image>().enabled = true;
            if (eft2 >= 0)
            {
                t.Find("a1").gameObject.GetComponent<Image>().enabled = true;
                t.Find("b1").gameObject.GetComponent<Image>().enabled = false;
            }
            else
            {
                t.Find("a1").gameObject.GetComponent<Image>().enabled = false;
                t.Find("b1").gameObject.GetComponent<Image>().enabled = true;
            }
        }
        else
        {
            t.Find("buff").gameObject.GetComponent<Image>().enabled = false;
            t.Find("a1").gameObject.GetComponent<Image>().enabled = false;
            t.Find("b1").gameObject.GetComponent<Image>().enabled = false;
        }

        t = transform.Find("CharaPanel/style01_panel/style01_title");
        if (iconNo > 0)
        {
            _atlasSprite = ResourceManager.Instance.LoadAllDirect("before_download_atlas", string.Format("ui_icon_style_{0:00}",iconNo), typeof(Sprite), "Tips") as Sprite;
            t.Find("buff").GetComponent<Image>().sprite = _atlasSprite;
            t.Find("buff").gameObject.GetComponent<Image>().enabled = true;
            if (eft >= 0)
            {
                t.Find("a1").gameObject.GetComponent<Image>().enabled = true;
                t.Find("b1").gameObject.GetComponent<Image>().enabled = false;
            }
            else
            {
                t.Find("a1").gameObject.GetComponent<Image>().enabled = false;
                t.Find("b1").gameObject.GetComponent<Image>().enabled = true;
            }
        }
        else
        {
            t.Find("buff").gameObject.GetComponent<Image>().enabled = false;
            t.Find("a1").gameObject.GetComponent<Image>().enabled = false;
            t.Find("b1").gameObject.GetComponent<Image>().enabled = false;
        }

        return true;
    }

    //------------------------------------------------
    private void setRarity(string name, bool f)
    {
        // Expects the named image under the rarity panel; the Find result is used without a check.
        Transform obj = transform.Find("CharaPanel/rarity_panel/" + name);
        obj.gameObject.GetComponent<Image>().enabled = f;
    }

    //------------------------------------------------
    private void setText(string name, string str)
    {
        Transform obj = transform.Find(name);   // Textコンポーネントを参照してくる
        if (obj != null)
        {
            Text text = obj.gameObject.GetComponent<Text>();
            if (text != null)
            {
                text.text = str;
                return;
            }
        }
        // Logs instead of throwing when the path or its Text component is missing.
        Debug.LogError(name + "not found or not text component");
    }

    //------------------------------------------------
    private void changePanel()
    {
        Transform t = transform.Find("TipsPanel");
        // With the tips panel showing, a working character replaces it and oldIdx becomes the
        // character index 0. The else branch never returns to tips, so once a character shows,
        // rotation only cycles characters.
        if (t.gameObject.activeSelf)
        {
            //Tipsに切り替え場合
            if (charaList.Count > 0)
            {
                if (setCharaPanel(charaList[0]))
                {
                    selectPanel(1);
                    oldIdx = 0;
                    return;
                }
            }
            // No character could be shown, so another random tip replaces the current one.
            setText("TipsPanel/tips_text", getTips());
        }
        else
        {
            //キャラパネル動作中
            if (charaList.Count > 0)
            {
                // Wraps around: with three characters, index 2 advances to 0.
                oldIdx++;
                if (oldIdx >= charaList.Count)
                {
                    oldIdx = 0;
                }
                setCharaPanel(charaList[oldIdx]);
            }
        }
    }

    //------------------------------------------------
    private string adhocKinsoku(Text txt, string str)
    {
        string[] lines = str.Split('\n');
        string line;

        string kinsoku = LocalizedString.Get("kinsoku");
        string result = string.Empty;
        bool isError = false;

        foreach (string target in lines)
        {
            line = string.Empty;
            foreach (char chr in target)
            {
                txt.text = line + chr;
                if (txt.preferredWidth > txt.rectTransform.sizeDelta.x)
                {
                    string add = string.Empty;
                    if (kinsoku.Contains(chr.ToString()))
                    {
                        add += line[line.Length - 1];
                        line = line.Remove(line.Length - 1);
                        isError = true;
                    }
                    result = result + line + "\n";
                    line = add;
                }
                line += chr;
            }
            result += line + "\n";
        }
        // Drops the newline added after the last line; an empty input gives an empty string.
        result = result.Remove(result.Length - 1);
        if (isError)
        {
            Debug.LogWarning(result);
        }
        return result;
    }


}
