/*
 * Drives a header display showing the player's name, level, gem and zeni counts, a stamina gauge
 * and an experience gauge with needles, a stamina recovery countdown, and an area point counter on
 * a mini map. Awake looks up the child UI objects by path and starts an asynchronous load of digit
 * sprites. The load callback stores the sprites, raises a flag and fills the display once from
 * PlayerParameterCache. After that flag is set, every frame reads the cache again and moves each
 * displayed value part of the way toward its real value, so numbers and needles animate instead of
 * jumping. Numbers are drawn with one Image per decimal digit, using the digit value as the index
 * into the sprite array; unused leading slots and separator images are switched off.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using PRIROVEL.Engine;


/// <summary>
/// Keeps a displayed value for each animated quantity, separate from the real value in the cache.
/// The displayed value is what gets drawn, and it moves toward the real one on every frame.
/// </summary>
public class MOUIHeader : PFScene
{
    // UnityEngine.Transform をキャッシュするためのメンバ
    private Transform cachedTransform;

    [SerializeField]
    private Text playerNameText = null;

    /// <summary>
    /// Held as a float so that steps smaller than one (the minimum step is 0.1) build up across
    /// frames; it is truncated to an int when drawn.
    /// </summary>
    [SerializeField]
    private float currentDisplayStamina = 0.0f;
    [SerializeField]
    private int currentStamina;
    [SerializeField]
    private int staminaMax;



    /// <summary>
    /// Displayed zeni, gem and area point values. updateZeni, updateGem and SetFamePnt move these
    /// toward the cached values; they all start at 0 in Awake.
    /// </summary>
    [SerializeField]
    private long currentDisplayZeni = 0;
    [SerializeField]
    private long currentDisplayGem = 0;
    [SerializeField]
    private float currentDisplayExp = 0.0f;
    [SerializeField]
    private int currentDisplayFamePnt = 0;

    /// <summary>
    /// Each needle has a sub transform that copies its rotation every frame.
    /// </summary>
    private Transform needle1;
    private Transform needle1sub;
    private Transform needle2;
    private Transform needle2sub;

    /// <summary>
    /// Replaced by loadMeterNumberCallback. Callers index it by digit value, so element n is drawn
    /// for the digit n.
    /// </summary>
    [SerializeField]
    private Sprite[] sprites = null;
    /// <summary>
    /// Each digit array is ordered from the ones digit upward, so element i shows the digit for
    /// 10^i.
    /// </summary>
    private Image[] levelImages;
    private Image[] currentStaminaImages;
    private Image[] maxStaminaImages;
    private Image[] gemImages;
    private Image[] zeniImages;

    /// <summary>
    /// Element 0 is empty and never read, so slot i (1 to 6) holds the digit for 10^(i-1).
    /// </summary>
    private string[] mMiniMapNumObjName = new string[] {string.Empty, "UI/MiniMap/Num1", "UI/MiniMap/Num2", "UI/MiniMap/Num3", "UI/MiniMap/Num4", "UI/MiniMap/Num5", "UI/MiniMap/Num6"};

    /// <summary>
    /// Countdown state. minute and second are taken from timer, which is recomputed every frame
    /// from server time.
    /// </summary>
    private RectTransform staminaRecoverTime;
    private Text minuteText;
    private Text secondText;
    private int minute = 0;
    private int second = 0;
    private float timer = 0;

    /// <summary>
    /// In SetCurrentStamina this switches the stamina digits to a red tint, and it widens the
    /// stamina needle jitter. In this class it is only set to false, in Awake.
    /// </summary>
    [SerializeField]
    private bool isLimitBreakStamina = false;

    /// <summary>
    /// Stays false until the digit sprites have loaded. It gates the per-frame update, SetZeni and
    /// SetFamePnt.
    /// </summary>
    private bool isLoadEndMeterNumImage = false;

    /// <summary>
    /// Found by name in Awake. If it is null, SetFamePnt does nothing.
    /// </summary>
    public GameObject FieldMapArea = null;

    /// <summary>
    /// 61 entries, which cover every value from 0 to 60 for getSecString.
    /// </summary>
    private string[] mSecString = new string[60 + 1];

    #region MonoBehaviour methods
    // 最大 0 ～ 9
    private readonly static int[] digits = new int[]
    {
        0,
        9,
        99,
        999,
        9999,
        99999,
        999999,
        9999999,
        99999999,
    };
    /// <summary>
    /// Same layout as digits, with one more entry. Element k is the largest k-digit number, and
    /// element 0 is 0 so that zero counts as zero digits. SetZeni and SetGem count digits against
    /// this table, and any value above the last entry counts as 10 digits.
    /// </summary>
    private readonly static long[] zeniDigits = new long[]
    {
        0,
        9,
        99,
        999,
        9999,
        99999,
        999999,
        9999999,
        99999999,
        999999999,
    };


    /// <summary>
    /// Resolves the transform on the first access and returns the stored reference after that.
    /// </summary>
    public Transform CachedTransform
    {
        get
        {
            if (null == this.cachedTransform)
            {
                this.cachedTransform = transform;
            }
            return this.cachedTransform;
        }
    }

    /// <summary>
    /// Negative values read as 0 and fractions are dropped, so 12.7 reads as 12.
    /// </summary>
    public int CurrentDisplayStamina
    {
        get
        {
            if(this.currentDisplayStamina < 0)
            {
                return 0;
            }
            return (int)this.currentDisplayStamina;
        }
    }

    // Use this for initialization
    void Awake()
    {
        // All lookups use fixed child paths. If a path is missing, FindChild returns null and the
        // GetComponent call on it throws, which stops the rest of Awake.
        playerNameText = CachedTransform.FindChild("Right/PlayerName").GetComponent<Text>();

        needle1 = CachedTransform.FindChild("Left/Needle1");
        needle1sub = CachedTransform.FindChild("Left/Needle1Sub");
        needle2 = CachedTransform.FindChild("Left/Needle2");
        needle2sub = CachedTransform.FindChild("Left/Needle2Sub");

        // For example, levelImages[2] is the hundreds digit.
        levelImages = new Image[]
        {
                CachedTransform.FindChild("Left/Level/Level1").GetComponent<Image>(),
                CachedTransform.FindChild("Left/Level/Level10").GetComponent<Image>(),
                CachedTransform.FindChild("Left/Level/Level100").GetComponent<Image>()
        };
        currentStaminaImages = new Image[]
        {
                CachedTransform.FindChild("Left/CurrentStamina/Stamina1").GetComponent<Image>(),
                CachedTransform.FindChild("Left/CurrentStamina/Stamina10").GetComponent<Image>(),
                CachedTransform.FindChild("Left/CurrentStamina/Stamina100").GetComponent<Image>()
        };
        maxStaminaImages = new Image[]
        {
                CachedTransform.FindChild("Left/MaxStamina/Stamina1").GetComponent<Image>(),
                CachedTransform.FindChild("Left/MaxStamina/Stamina10").GetComponent<Image>(),
                CachedTransform.FindChild("Left/MaxStamina/Stamina100").GetComponent<Image>()
        };

        gemImages = new Image[]
        {
                CachedTransform.FindChild("Right/Gem/Gem1").GetComponent<Image>(),
                CachedTransform.FindChild("Right/Gem/Gem10").GetComponent<Image>(),
                CachedTransform.FindChild("Right/Gem/Gem100").GetComponent<Image>(),
                CachedTransform.FindChild("Right/Gem/Gem1000").GetComponent<Image>(),
                CachedTransform.FindChild("Right/Gem/Gem10000").GetComponent<Image>(),
                CachedTransform.FindChild("Right/Gem/Gem100000").GetComponent<Image>(),
                CachedTransform.FindChild("Right/Gem/Gem1000000").GetComponent<Image>(),
                CachedTransform.FindChild("Right/Gem/Gem10000000").GetComponent<Image>(),
                CachedTransform.FindChild("Right/Gem/Gem100000000").GetComponent<Image>(),
                CachedTransform.FindChild("Right/Gem/Gem1000000000").GetComponent<Image>()
        };
        zeniImages = new Image[]
        {
                CachedTransform.FindChild("Right/Zeni/Zeni1").GetComponent<Image>(),
                CachedTransform.FindChild("Right/Zeni/Zeni10").GetComponent<Image>(),
                CachedTransform.FindChild("Right/Zeni/Zeni100").GetComponent<Image>(),
                CachedTransform.FindChild("Right/Zeni/Zeni1000").GetComponent<Image>(),
                CachedTransform.FindChild("Right/Zeni/Zeni10000").GetComponent<Image>(),
                CachedTransform.FindChild("Right/Zeni/Zeni100000").GetComponent<Image>(),
                CachedTransform.FindChild("Right/Zeni/Zeni1000000").GetComponent<Image>(),
                CachedTransform.FindChild("Right/Zeni/Zeni10000000").GetComponent<Image>(),
                CachedTransform.FindChild("Right/Zeni/Zeni100000000").GetComponent<Image>(),
                CachedTransform.FindChild("Right/Zeni/Zeni1000000000").GetComponent<Image>()
        };
        staminaRecoverTime = CachedTransform.FindChild("Left/StaminaRecoverTime").GetComponent<RectTransform>();
        // Puts the countdown panel at y = 0, the same position the slide logic returns it to when
        // stamina is full.
        staminaRecoverTime.anchoredPosition = new Vector2(92,0);
        minuteText = CachedTransform.FindChild("Left/StaminaRecoverTime/MinuteText").GetComponent<Text>();
        secondText = CachedTransform.FindChild("Left/StaminaRecoverTime/SecondText").GetComponent<Text>();

        // Digit sprites arrive later through loadMeterNumberCallback. Until then, the per-frame
        // update does nothing.
        ResourceManager.Instance.LoadAllAsync("ui_meter_num", typeof(Sprite), "ui_meter_num", loadMeterNumberCallback, null);
        this.currentDisplayStamina = 0;
        this.currentDisplayExp = 0;

        // Starting values only. The first frame after loading replaces them with values from the
        // cache.
        this.currentStamina = 50;
        this.staminaMax = 100;
        this.minute = 0;
        this.second = 0;

        this.isLimitBreakStamina = false;

        this.currentDisplayZeni = 0;
        this.currentDisplayGem = 0;
        this.currentDisplayFamePnt = 0;

        // GameObject.Find returns null when no object has this name, and that turns off the area
        // point display.
        FieldMapArea = GameObject.Find("FieldMapArea(Clone)");
        // Fills the strings that getSecString hands out for 0 to 60.
        InitSecString();
    }

    /// <summary>
    /// Copies the loaded objects into a new array sized to the result, in result order. An object
    /// that is not a Sprite leaves a null entry.
    /// </summary>
    private void loadMeterNumberCallback(LoadParameter param) {
        var objs = param.ResultObjects;
        this.sprites = new Sprite[objs.Length];
        var i = 0;
        foreach (var o in objs) {
            var sprite = o as Sprite;
            this.sprites[i] = sprite;
            i++;
        }
        // The flag is raised before init, so the SetZeni call inside init passes its load check.
        this.isLoadEndMeterNumImage = true;
        // call start.
        this.init();
    }

    /// <summary>
    /// Sets up level, gem, zeni, name and countdown once. Level is only drawn here, because the
    /// per-frame update never calls SetLevel.
    /// </summary>
    private void init() {
        // プレイヤーデータの取得
        PlayerParameterClass playerParameter = PlayerParameterCache.GetAll();

        // レベルの設定
        this.SetLevel(playerParameter.Level);

        // ジェムの設定
        this.SetGem(playerParameter.TotalGem);

        // ゼニーの設定
        this.SetZeni(playerParameter.Zeni);

        // 名前の設定
        playerNameText.text = playerParameter.PlayerName;


        // For example, 125 remaining seconds becomes minute 2 and second 5, shown as "02" and
        // "05".
        this.minute = playerParameter.RemainSecStamina / 60;
        this.second = playerParameter.RemainSecStamina % 60;
        this.minuteText.text = getSecString(this.minute);
        this.secondText.text = getSecString(this.second);
        this.timer = playerParameter.RemainSecStamina;


    }

    // Update is called once per frame
    private void Update()
    {
        this.updateMOUIHeader();
    }
    #endregion

    #region updatePlayerInfo methods
    /// <summary>
    /// プレイヤーのプロフィール情報を更新する.
    /// </summary>
    private void updateMOUIHeader()
    {
        // Every display below needs the digit sprites, so nothing happens until they have loaded.
        if (!this.isLoadEndMeterNumImage) {
            return;
        }
        PlayerParameterClass playerParameter = PlayerParameterCache.GetAll();

        // 名前を設定する
        playerNameText.text = playerParameter.PlayerName;

        // ゼニーの表示
        long currentZeni = playerParameter.Zeni;
        this.updateZeni(currentZeni);

        // ジェムの表示
        long currentGem = playerParameter.TotalGem;
        this.updateGem(currentGem);

        // 観光ポイントの表示
        this.SetFamePnt();

        // スタミナの取得・比較・更新処理
        currentStamina = PlayerParameterCache.GetDisplayStamina();
        // Both stamina values are read again every frame, so the fields only hold the values from
        // the latest frame.
        staminaMax = playerParameter.StaminaMax;
        if (currentStamina > currentDisplayStamina)
        {
            // Each step covers one twentieth of the gap, with a floor of 0.1. For example, going
            // from 0 toward 100 the first step is 5 and the next is 4.75. The check below stops it
            // from overshooting.
            currentDisplayStamina += Mathf.Max((currentStamina - currentDisplayStamina) / 20.0f, 0.1f);
            if (currentDisplayStamina > currentStamina)
            {
                currentDisplayStamina = currentStamina;
            }
        }
        else if (currentDisplayStamina > currentStamina)
        {
            currentDisplayStamina -= Mathf.Max((currentDisplayStamina - currentStamina) / 20.0f, 0.1f);
            if (currentDisplayStamina < currentStamina)
            {
                currentDisplayStamina = currentStamina;
            }
        }
        // The display is capped at the maximum only while the real stamina is below the maximum.
        // Stamina above the maximum can therefore be shown as it is.
        if (currentDisplayStamina < 0)
        {
            currentDisplayStamina = 0;
        }
        else if (currentDisplayStamina > staminaMax && currentStamina < staminaMax)
        {
            currentDisplayStamina = staminaMax;
        }

        // 経験値の取得・比較・更新処理
        if (playerParameter.Exp > currentDisplayExp)
        {
            // Uses the same one-twentieth easing as stamina. The gauge's full value is NeedExp +
            // Exp, which is also the upper clamp below.
            currentDisplayExp += Mathf.Max((playerParameter.Exp - currentDisplayExp) / 20.0f, 0.1f);
            if (currentDisplayExp > playerParameter.Exp)
            {
                currentDisplayExp = playerParameter.Exp;
            }
        }
        else if (currentDisplayExp > playerParameter.Exp)
        {
            currentDisplayExp -= Mathf.Max((currentDisplayExp - playerParameter.Exp) / 20.0f, 0.1f);
            if (currentDisplayExp < playerParameter.Exp)
            {
                currentDisplayExp = playerParameter.Exp;
            }
        }
        if (currentDisplayExp < 0)
        {
            currentDisplayExp = 0;
        }
        else if (currentDisplayExp > playerParameter.NeedExp + playerParameter.Exp)
        {
            currentDisplayExp = playerParameter.NeedExp + playerParameter.Exp;
        }

        // ランダムで針を震わせる効果
        float rand = UnityEngine.Random.Range(-5f, 5f) * UnityEngine.Random.Range(0, 2) * UnityEngine.Random.Range(0, 2);
        // Random.Range(0, 2) returns 0 or 1, so each extra factor halves how often the jitter is
        // nonzero. Without limit break, a jitter of up to ±5 degrees happens about one frame in
        // eight. With limit break, it happens about one in four and is tripled to up to ±15
        // degrees.
        if (isLimitBreakStamina)
        {
            rand *= 3.0f;
        }
        else
        {
            rand *= UnityEngine.Random.Range(0, 2);
        }
        if (needle2 != null)
        {
            // The 180 degree range turns the stamina ratio into an angle from -90 to +90. The
            // digits are redrawn every frame from the truncated displayed value.
            needle2.localRotation = Quaternion.Euler(0, 180, this.calcNeedleRotate((int)currentDisplayStamina, staminaMax, 180f) + rand);
            needle2sub.localRotation = needle2.localRotation;
            this.SetMaxStamina(staminaMax);
            this.SetCurrentStamina((int)currentDisplayStamina);
        }

        // Uses three random 0-or-1 factors, so the experience needle shakes on about one frame in
        // eight.
        rand = UnityEngine.Random.Range(-5f, 5f) * UnityEngine.Random.Range(0, 2) * UnityEngine.Random.Range(0, 2) * UnityEngine.Random.Range(0, 2);
        if (needle1 != null)
        {
            // Experience uses a 220 degree range, which gives -110 to +110 degrees.
            needle1.localRotation = Quaternion.Euler(0, 180, this.calcNeedleRotate((int)currentDisplayExp, playerParameter.NeedExp + playerParameter.Exp, 220f) + rand);
            needle1sub.localRotation = needle1.localRotation;
        }

        // スタミナ回復時間
        if (currentStamina < staminaMax)
        {
            // Moves the countdown panel down one unit per frame until it reaches y = -50 while
            // stamina is below the maximum. When stamina is full, it moves back up to y = 0.
            if (staminaRecoverTime.anchoredPosition.y > -50)
            {
                staminaRecoverTime.anchoredPosition -= Vector2.up;
                if (staminaRecoverTime.anchoredPosition.y < -50)
                {
                    staminaRecoverTime.anchoredPosition = new Vector2(92, -50);
                }
            }
        }
        else
        {
            if(staminaRecoverTime.anchoredPosition.y < 0)
            {
                staminaRecoverTime.anchoredPosition += Vector2.up;
                if (staminaRecoverTime.anchoredPosition.y > 0)
                {
                    staminaRecoverTime.anchoredPosition = new Vector2(92, 0);
                }
            }
        }

        // This runs after SetCurrentStamina in the same frame, so the red set here wins over the
        // colour that method just applied.
        if (currentStamina > staminaMax)
        {
            foreach (Image curret in currentStaminaImages)
            {
                curret.color = Color.red;
            }
        }
        
        // 残り時間算定（分・秒）
        int elapsedSecStamina = (int)(ServerTime.GetDateTime - PlayerParameterCache.GetStaminaLastUpdate()).TotalSeconds;

        // Before the first recovery, the countdown is the remaining time minus the elapsed time.
        // After that it repeats in 180-second cycles. For example, remaining 100 and elapsed 250
        // gives 180 - (150 % 180) = 30. An exact multiple of 180 shows 180, which is 03:00.
        if (playerParameter.RemainSecStamina > elapsedSecStamina)
        {
            timer = playerParameter.RemainSecStamina - elapsedSecStamina;
        }
        else
        {
            timer = 180 - ((elapsedSecStamina - playerParameter.RemainSecStamina) % 180);
        }

        // timer holds whole seconds here, so rounding up does not change it. For example, 150
        // becomes minute 2 and second 30.
        this.second = Mathf.CeilToInt(timer) % 60;
        this.minute = Mathf.CeilToInt(timer) / 60;
        this.minuteText.text = this.getSecString(this.minute);
        this.secondText.text = this.getSecString(this.second);
    }

    /// <summary>
    /// レベル
    /// </summary>
    /// <param name="level"></param>
    public void SetLevel(int level)
    {
        // Before any sprites are loaded there is nothing to draw. Each digit is (value / 10^i) %
        // 10, so level 123 sets the slots to 3, 2 and 1, and levels above 999 show only the last
        // three digits.
        if (this.sprites.Length <= 0)
        {
            return;
        }

        this.levelImages[0].sprite = this.sprites[(level / (int)Mathf.Pow(10, 0)) % 10];
        this.levelImages[1].sprite = this.sprites[(level / (int)Mathf.Pow(10, 1)) % 10];
        this.levelImages[2].sprite = this.sprites[(level / (int)Mathf.Pow(10, 2)) % 10];
    }

    public void SetCurrentStamina(int stamina)
    {
        if (this.sprites.Length <= 0)
        {
            return;
        }

        // This tint is used while limit break is on; otherwise the digits are white. Like the
        // level, only the lowest three digits are shown.
        Color color = new Color32(0xff, 0x44, 0x44, 0xff);
        if(this.isLimitBreakStamina)
        {
            currentStaminaImages[0].color = color;
            currentStaminaImages[1].color = color;
            currentStaminaImages[2].color = color;
        }
        else
        {
            currentStaminaImages[0].color = Color.white;
            currentStaminaImages[1].color = Color.white;
            currentStaminaImages[2].color = Color.white;
        }
        this.currentStaminaImages[0].sprite = this.sprites[(stamina / (int)Mathf.Pow(10, 0)) % 10];
        this.currentStaminaImages[1].sprite = this.sprites[(stamina / (int)Mathf.Pow(10, 1)) % 10];
        this.currentStaminaImages[2].sprite = this.sprites[(stamina / (int)Mathf.Pow(10, 2)) % 10];
    }
    public void SetMaxStamina(int stamina)
    {
        if (this.sprites.Length <= 0)
        {
            return;
        }
        this.maxStaminaImages[0].sprite = this.sprites[(stamina / (int)Mathf.Pow(10, 0)) % 10];
        this.maxStaminaImages[1].sprite = this.sprites[(stamina / (int)Mathf.Pow(10, 1)) % 10];
        this.maxStaminaImages[2].sprite = this.sprites[(stamina / (int)Mathf.Pow(10, 2)) % 10];
    }

    public void SetGem(long cnt)
    {
        // Counts the digits: cnt_keta ends at the first table entry that is at least cnt. For
        // example, 1234 stops at 9999, so cnt_keta is 4. Unlike SetZeni, this method neither
        // checks the load flag nor clamps the value.
        int cnt_keta = 0;
        while (zeniDigits.Length > cnt_keta)
        {
            if (cnt <= zeniDigits[cnt_keta])
            {
                break;
            }
            cnt_keta++;
        }
        // Turns on only the slots that hold significant digits, so no leading zeros are drawn.
        for (int i = 0; i < 10; i++)
        {
            if (cnt_keta > i)
            {
                this.gemImages[i].enabled = true;
                this.gemImages[i].sprite = this.sprites[(cnt / (int)Mathf.Pow(10, i)) % 10];
            }
            else
            {
                this.gemImages[i].enabled = false;
            }
        }
        // A value of zero has zero counted digits, so the ones slot is turned on here to show "0".
        if(cnt_keta == 0)
        {
            this.gemImages[0].sprite = this.sprites[cnt % 10];
            this.gemImages[0].enabled = true;
        }

        // Comma separators come after 3, 6 and 9 digits. Each else branch turns off that separator
        // and every higher one, then returns early.
        if (cnt_keta > 3)
        {
            CachedTransform.FindChild("Right/Gem/GemComma0").GetComponent<Image>().enabled = true;
        }
        else
        {
            CachedTransform.FindChild("Right/Gem/GemComma0").GetComponent<Image>().enabled = false;
            CachedTransform.FindChild("Right/Gem/GemComma1").GetComponent<Image>().enabled = false;
            CachedTransform.FindChild("Right/Gem/GemComma2").GetComponent<Image>().enabled = false;
            return;
        }
        if (cnt_keta > 6)
        {
            CachedTransform.FindChild("Right/Gem/GemComma0").GetComponent<Image>().enabled = true;
            CachedTransform.FindChild("Right/Gem/GemComma1").GetComponent<Image>().enabled = true;
        }
        else
        {
            CachedTransform.FindChild("Right/Gem/GemComma1").GetComponent<Image>().enabled = false;
            CachedTransform.FindChild("Right/Gem/GemComma2").GetComponent<Image>().enabled = false;
            return;
        }
        if (cnt_keta > 9)
        {
            CachedTransform.FindChild("Right/Gem/GemComma0").GetComponent<Image>().enabled = true;
            CachedTransform.FindChild("Right/Gem/GemComma1").GetComponent<Image>().enabled = true;
            CachedTransform.FindChild("Right/Gem/GemComma2").GetComponent<Image>().enabled = true;
        }
        else
        {
            CachedTransform.FindChild("Right/Gem/GemComma2").GetComponent<Image>().enabled = false;
            return;
        }
    }

    public void SetZeni(long cnt)
    {
        if (!this.isLoadEndMeterNumImage) {
            return;
        }

        // The upper limit is ten nines, which matches the ten digit slots.
        if (cnt > 9999999999L)
        {
            cnt = 9999999999L;
        }
        int cnt_keta = 0;
        while(zeniDigits.Length > cnt_keta)
        {
            if (cnt <= zeniDigits[cnt_keta])
            {
                break;
            }
            cnt_keta++;
        }
        for (int i = 0; i < 10; i++)
        {
            if (cnt_keta > i)
            {
                this.zeniImages[i].enabled = true;
                this.zeniImages[i].sprite = this.sprites[(cnt / (int)Mathf.Pow(10, i)) % 10];
            }
            else
            {
                this.zeniImages[i].enabled = false;
            }
        }
        if (cnt_keta == 0)
        {
            this.zeniImages[0].sprite = this.sprites[cnt % 10];
            this.zeniImages[0].enabled = true;
        }

        if (cnt_keta > 3)
        {
            CachedTransform.FindChild("Right/Zeni/ZeniComma0").GetComponent<Image>().enabled = true;
        }
        else
        {
            CachedTransform.FindChild("Right/Zeni/ZeniComma0").GetComponent<Image>().enabled = false;
            CachedTransform.FindChild("Right/Zeni/ZeniComma1").GetComponent<Image>().enabled = false;
            CachedTransform.FindChild("Right/Zeni/ZeniComma2").GetComponent<Image>().enabled = false;
            return;
        }
        if (cnt_keta > 6)
        {
            CachedTransform.FindChild("Right/Zeni/ZeniComma0").GetComponent<Image>().enabled = true;
            CachedTransform.FindChild("Right/Zeni/ZeniComma1").GetComponent<Image>().enabled = true;
        }
        else
        {
            CachedTransform.FindChild("Right/Zeni/ZeniComma1").GetComponent<Image>().enabled = false;
            CachedTransform.FindChild("Right/Zeni/ZeniComma2").GetComponent<Image>().enabled = false;
            return;
        }
        if (cnt_keta > 9)
        {
            CachedTransform.FindChild("Right/Zeni/ZeniComma0").GetComponent<Image>().enabled = true;
            CachedTransform.FindChild("Right/Zeni/ZeniComma1").GetComponent<Image>().enabled = true;
            CachedTransform.FindChild("Right/Zeni/ZeniComma2").GetComponent<Image>().enabled = true;
        }
        else
        {
            CachedTransform.FindChild("Right/Zeni/ZeniComma2").GetComponent<Image>().enabled = false;
            return;
        }
    }

    /// <summary>
    /// 現在の所持Zeni数の表示を更新する.
    /// </summary>
    /// <param name="currentZeni">現在の所持Zeni数.</param>
    private void updateZeni(long currentZeni) {
        if(currentZeni> 9999999999L) {
            currentZeni = 9999999999L;
        }
        if (currentZeni > this.currentDisplayZeni)
        {
            // Each step covers one tenth of the gap, with a minimum of 1. For example, a gap of
            // 1000 moves 100, and a gap of 5 moves 1 because 5 / 10 is 0. Before the int cast, the
            // gap is checked against int.MaxValue, and past that a fixed step is used instead.
            if((currentZeni - this.currentDisplayZeni) / 10 >= int.MaxValue) {
                this.currentDisplayZeni += 107374182L;
            }
            else {
                this.currentDisplayZeni += Mathf.Max((int)((currentZeni - this.currentDisplayZeni) / 10), 1);
            }
            if (this.currentDisplayZeni > currentZeni)
            {
                this.currentDisplayZeni = currentZeni;
            }
            this.SetZeni(this.currentDisplayZeni);
        }
        else if (this.currentDisplayZeni > currentZeni)
        {
            if ((this.currentDisplayZeni - currentZeni) / 10 >= int.MaxValue) {
                this.currentDisplayZeni -= 107374182L;
            }
            else {
                this.currentDisplayZeni -= Mathf.Max((int)((this.currentDisplayZeni - currentZeni) / 10), 1);
            }
            if (this.currentDisplayZeni < currentZeni)
            {
                this.currentDisplayZeni = currentZeni;
            }
            this.SetZeni(this.currentDisplayZeni);
        }
    }

    /// <summary>
    /// 現在の所持ジェム数の表示を更新する.
    /// </summary>
    /// <param name="currentGem">現在の所持ジェム数.</param>
    private void updateGem(long currentGem)
    {
        if (currentGem > this.currentDisplayGem)
        {
            // Uses the same one-tenth easing as zeni, but without the upper clamp or the int-range
            // check.
            this.currentDisplayGem += Mathf.Max((int)((currentGem - this.currentDisplayGem) / 10), 1);
            if (this.currentDisplayGem > currentGem)
            {
                this.currentDisplayGem = currentGem;
            }
            this.SetGem(this.currentDisplayGem);
        }
        else if (this.currentDisplayGem > currentGem)
        {
            this.currentDisplayGem -= Mathf.Max((int)((this.currentDisplayGem - currentGem) / 10), 1);
            if (this.currentDisplayGem < currentGem)
            {
                this.currentDisplayGem = currentGem;
            }
            this.SetGem(this.currentDisplayGem);
        }
    }

    public void SetFamePnt() {
        // loading.
        if (!this.isLoadEndMeterNumImage || FieldMapArea == null) {
            return;
        }
        // Reads the point count of the area that the found FieldMapArea reports, then draws into
        // that object's mini map children.
        int areaNo = FieldMapArea.GetComponent<FieldMapArea>().AreaNo;
        int currentFamePnt = PlayerParameterCache.FindAreaInfo(areaNo).FamePnt;

        // 表 の ゲームオブジェクト を 取得
        Transform parentObj = FieldMapArea.transform;

        // 数値更新アニメーション
        if (currentFamePnt > currentDisplayFamePnt) {
            // Integer one-tenth easing with a minimum step of 1, as for zeni.
            this.currentDisplayFamePnt += Mathf.Max((currentFamePnt - currentDisplayFamePnt) / 10, 1);
            if (this.currentDisplayFamePnt > currentFamePnt) {
                this.currentDisplayFamePnt = currentFamePnt;
            }
        }
        else if (this.currentDisplayFamePnt > currentFamePnt) {
            this.currentDisplayFamePnt -= Mathf.Max((this.currentDisplayFamePnt - currentFamePnt) / 10, 1);
            if (this.currentDisplayFamePnt < currentFamePnt) {
                this.currentDisplayFamePnt = currentFamePnt;
            }
        }

        // 桁数を合わせる
        int ketaNum = 0;
        // Counts the digits against the digits table, so 0 gives 0 and 1234 gives 4.
        while (currentDisplayFamePnt > digits[ketaNum]) {
            ketaNum++;
        }


        // Only six digit slots exist, so only the lowest six digits can be drawn. Each object is
        // looked up again by path on every frame.
        for(int i=1; i<=6; i++) {
            if(ketaNum>i-1) {
                parentObj.FindChild(this.mMiniMapNumObjName[i]).GetComponent<Image>().enabled = true;
                parentObj.FindChild(this.mMiniMapNumObjName[i]).GetComponent<Image>().sprite = this.sprites[(this.currentDisplayFamePnt / (int)Mathf.Pow(10, i-1)) % 10];
            }
            else {
                parentObj.FindChild(this.mMiniMapNumObjName[i]).GetComponent<Image>().enabled = false;
            }
        }
        // Zero has no counted digits, so slot 1 is turned on here to show "0".
        if(ketaNum==0) {
            parentObj.FindChild(this.mMiniMapNumObjName[1]).GetComponent<Image>().sprite = this.sprites[(this.currentDisplayFamePnt % 10)];
            parentObj.FindChild(this.mMiniMapNumObjName[1]).GetComponent<Image>().enabled = true;
        }

        // This display has a single comma, which is shown once the value has more than three
        // digits.
        if(ketaNum>3) {
            parentObj.FindChild("UI/MiniMap/Comma").GetComponent<Image>().enabled = true;
        }
        else {
            parentObj.FindChild("UI/MiniMap/Comma").GetComponent<Image>().enabled = false;
        }
    }
    #endregion

    #region private methods
    /// <summary>
    /// 針の回転角を求める.
    /// </summary>
    /// <param name="current_value">
    /// 現在値.
    /// </param>
    /// <param name="max_value">
    /// 最大値.
    /// </param>
    /// <param name="max_rotate">
    /// 最大値のときの角度.
    /// </param>
    /// <returns>
    /// 現在値に応じた針の回転角.
    /// </returns>
    private float calcNeedleRotate(int current_value, int max_value, float max_rotate)
    {
        // The value is clamped to 0..max_value before the zero check, so a zero maximum returns 0
        // degrees instead of dividing by zero.
        if (current_value < 0)
        {
            current_value = 0;
        }
        if (current_value > max_value)
        {
            current_value = max_value;
        }
        if (max_value == 0)
        {
            return 0f;
        }

        // Centres the needle's sweep on zero. For example, 50 of 100 with a 180 degree range gives
        // 0 degrees, 0 gives -90, and 100 gives +90.
        return ((float)current_value / (float)max_value) * max_rotate - max_rotate/2;
    }

    /// <summary>
    /// Builds two-digit strings once, such as "07" for 7, so the countdown can reuse them each
    /// frame.
    /// </summary>
    private void InitSecString() {
        for(int i=0; i<=60; i++) {
            this.mSecString[i] = i.ToString("00");
        }
    }

    private string getSecString(int sec) {
        // Values from 0 to 60 come from the cache. Any other value is formatted on each call with
        // the same "00" pattern.
        if (0 <= sec && sec <= 60) {
            return this.mSecString[sec];
        }
        else {
            return sec.ToString("00");
        }
    }

    #endregion
}
