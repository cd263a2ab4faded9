/*
 * Drives a battle HP gauge in which CurrentHp and MaxHp are target values and Update does all the
 * drawing. Each frame it moves a displayed HP toward CurrentHp and sets a green bar's fill from
 * that value. It sets a red bar's fill from a trailing value that follows only after a short wait.
 * It also writes every digit of both numbers into two sprite animations by shifting UV offsets.
 * Awake must run before anything else, because it finds the child images and texts and creates
 * both sprite objects under a separate root that OnDestroy removes. SetHp and Add only change the
 * target (SetHp also restarts the damage sprite and can snap the display), and under a set share
 * of MaxHp the digits flash red and the green bar turns red.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PRIROVEL.BattleStatus
{
    public class HpGauge : MonoBehaviour
    {
        public int CurrentHp;                                       /// 現在のHP
        /// <summary>
        /// Eased toward CurrentHp each frame; feeds the green bar, the current digits and the pinch
        /// check.
        /// </summary>
        [SerializeField] private int currentDisplayHp;              /// 表示HP
        /// <summary>
        /// Trailing value for the red bar; after each Update it is never below currentDisplayHp.
        /// </summary>
        [SerializeField] private int prevDisplayHp;                 /// 前の表示HP
        public int MaxHp;                                           /// 最大HP

        private Text currentHpText;         /// 現在HP用テキスト
        private Text maxHpText;             /// 最大HP用テキスト

        [SerializeField] private Image hpGreenGaugeImage;           /// HPグリーン画像
        [SerializeField] private Image hpRedGaugeImage;             /// HPレッド画像

        private SpriteStudio ss;
        private SpriteStudio ss2;
        private Transform parent_transform;

        public float HpPinchRateThreshold = 0.35f;                  /// HPピンチになるときの長さの割合
        /// <summary>
        /// Below this HP share the bar fill is scaled into [0, HpGaugeFillChangePoint]; above it,
        /// into [HpGaugeFillChangePoint, 1].
        /// </summary>
        public float HpGaugeRateChangeThreshold = 0.35f;            /// HPゲージの描画に切り替える最大HP比
        public float HpGaugeFillChangePoint = 0.27f;                /// 実測実装値 画像の右下と左下の切り替え点の位置（画像の回転率）

        private bool isAnimating = false;                           /// 演出中
        public bool IsAnimating
        {
            get { return isAnimating; }
            private set { isAnimating = value; }
        }

        [SerializeField] float hpOfsX = 28.0f;
        [SerializeField] float hpTotalOfsX = 23.0f;
        [SerializeField] float flashingSpeed = 5.0f;
        [SerializeField] float waitTime = 0.5f;
        /// <summary>
        /// Entry k is the largest k-digit number, so the first entry not below a value gives its
        /// digit count.
        /// </summary>
        static readonly int[] digits = { 0, 9, 99, 999, 9999, 99999, 999999 };
        int hpTotalDigitMax = 6;
        /// <summary>
        /// Set once the red trail's wait time has run out; the trail only drains while this is
        /// true.
        /// </summary>
        bool isWaitFinished = false;
        float timer;

        void Awake()
        {
            currentHpText = this.transform.FindChild("value/current").GetComponent<Text>();
            maxHpText = this.transform.FindChild("value/max").GetComponent<Text>();
            // Font size follows screen width, e.g. 1280 px wide gives 80.
            currentHpText.fontSize = Screen.width / 16;
            maxHpText.fontSize = Screen.width / 16;
            currentHpText.text = CurrentHp.ToString();
            maxHpText.text = "/" + MaxHp.ToString();

            currentDisplayHp = CurrentHp;
            prevDisplayHp = CurrentHp;

            hpGreenGaugeImage = this.transform.FindChild("hp_green").GetComponent<Image>();
            hpRedGaugeImage = this.transform.FindChild("hp_red").GetComponent<Image>();

            IsAnimating = false;
            isWaitFinished = false;
            timer = waitTime;
            ss = SpriteStudio.Create("ui_hp_01.dss", "hp_damage", true, "SS");
            ss.gameObject.name = ss.GetAnimname();
            ss2 = SpriteStudio.Create("ui_hp_01.dss", "hp_total", true, "SS");
            ss2.gameObject.name = ss2.GetAnimname();
            // The sprites hang under a new root outside this object's hierarchy, so they are not
            // destroyed with it; OnDestroy removes this root explicitly.
            parent_transform = new GameObject("HpGaugeEffectPool").transform;
            ss.transform.SetParent(parent_transform, true);
            ss.gameObject.layer = 5;
            ss.SetLoop(true);
            ss2.transform.SetParent(parent_transform, true);
            ss2.gameObject.layer = 5;
            ss.xofs = 320.0f;
            ss.yofs = 120.0f;
            ss2.xofs = 250.0f;
            ss2.yofs = 150.0f;
            parent_transform.position = new Vector3(-40, -20, 10);
        }

        void OnDestroy() {
            if (parent_transform != null) {
                Destroy(parent_transform.gameObject);
            }
        }

        void Update()
        {
            IsAnimating = true;
            // Steps a fifth of the gap, at least 1, e.g. 100 toward 50 gives 90, 82, 74. Only a
            // falling value counts as animating, and only then does the damage sprite loop.
            if (currentDisplayHp > CurrentHp)
            {
                currentDisplayHp -= Mathf.Max((currentDisplayHp - CurrentHp) / 5, 1);
            }
            else if (CurrentHp > currentDisplayHp)
            {
                currentDisplayHp += Mathf.Max((CurrentHp - currentDisplayHp) / 5, 1);
                IsAnimating = false;
            }
            else
            {
                IsAnimating = false;
            }

            ss.SetLoop(IsAnimating);

            // While the value is not falling and the trail is above it, the timer counts down
            // waitTime and then lets the trail drain by fifths.
            if (!IsAnimating)
            {
                if (isWaitFinished)
                {
                    // Once the trail reaches the display, this step of 1 drops it below the
                    // display, and the check further down snaps it back and clears isWaitFinished.
                    prevDisplayHp -= Mathf.Max((prevDisplayHp - currentDisplayHp) / 5, 1);
                }
                else
                {
                    if (prevDisplayHp > currentDisplayHp)
                    {
                        timer -= Time.deltaTime;
                        if (timer < 0)
                        {
                            timer = waitTime;
                            isWaitFinished = true;
                        }
                    }
                }
            }

            if (currentDisplayHp < 0)
            {
                currentDisplayHp = 0;
            }

            // Healing or an immediate set can leave the trail under the display; it is raised at
            // once and the wait restarts.
            if (prevDisplayHp < currentDisplayHp)
            {
                prevDisplayHp = currentDisplayHp;
                isWaitFinished = false;
            }

            if (MaxHp > 0)
            {
                float ratio = (float)currentDisplayHp / (float)MaxHp;

                if (ratio > HpGaugeRateChangeThreshold)
                {
                    // Maps with the defaults: ratio 1 gives 1, ratio 0.675 gives 0.635, ratio 0.35
                    // gives 0.27, and ratio 0.1 gives about 0.077.
                    ratio = (ratio - HpGaugeRateChangeThreshold) / (1f - HpGaugeRateChangeThreshold) * (1f - HpGaugeFillChangePoint) + HpGaugeFillChangePoint;
                }
                else
                {
                    ratio = ratio / HpGaugeRateChangeThreshold * HpGaugeFillChangePoint;
                }
                // 小さすぎると画像が描画されない時があるため、極小値を設定
                if (ratio > 0 && ratio < 0.01f)
                {
                    ratio = 0.01f;
                }
                hpGreenGaugeImage.fillAmount = ratio;
                // The red bar uses the same mapping, applied to the trailing value.
                ratio = (float)prevDisplayHp / (float)MaxHp;
                if (ratio > HpGaugeRateChangeThreshold)
                {
                    ratio = (ratio - HpGaugeRateChangeThreshold) / (1f - HpGaugeRateChangeThreshold) * (1f - HpGaugeFillChangePoint) + HpGaugeFillChangePoint;
                }
                else
                {
                    ratio = ratio / HpGaugeRateChangeThreshold * HpGaugeFillChangePoint;
                }
                // 小さすぎると画像が描画されない時があるため、極小値を設定
                if (ratio > 0 && ratio < 0.01f)
                {
                    ratio = 0.01f;
                }
                hpRedGaugeImage.fillAmount = ratio;
            }

            int offset_x = (int)hpOfsX;
            int digit = 0;
            // Counts the digits of the displayed HP, e.g. 350 gives 3 and 0 gives 0.
            while (true)
            {
                if (currentDisplayHp <= digits[digit])
                {
                    break;
                }
                ++digit;
            }
            for (int i = 0; i < hpTotalDigitMax; ++i)
            {
                if (i < digit)
                {
                    // Part hp_1 holds the ones digit; for 350 the offsets of hp_1 to hp_3 are 0, 5
                    // and 3 cells of hpOfsX.
                    ss.SetUVOffset("hp_" + (i + 1), offset_x * ((currentDisplayHp / (int)Mathf.Pow(10, i)) % 10), 0);
                }
                else
                {
                    // With zero digits, hp_1 still shows cell 0 so zero HP is drawn; higher unused
                    // parts get cell 10.
                    if (i == 0)
                    {
                        ss.SetUVOffset("hp_" + (i + 1), offset_x * 0, 0);
                    }
                    else
                    {
                        ss.SetUVOffset("hp_" + (i + 1), offset_x * 10, 0);
                    }
                }
            }

            offset_x = (int)hpTotalOfsX;
            digit = 0;
            while (true)
            {
                if (MaxHp <= digits[digit])
                {
                    break;
                }
                ++digit;
            }
            for (int i = 0; i < hpTotalDigitMax; ++i)
            {
                if (i < digit)
                {
                    // Max HP parts are numbered in reverse, so hp_total_6 holds the ones digit.
                    ss2.SetUVOffset("hp_total_" + (hpTotalDigitMax - i), offset_x * ((MaxHp / (int)Mathf.Pow(10, i)) % 10), 0);
                }
                else if (i == digit)
                {
                        // The part just past the highest digit gets this fixed offset.
                        ss2.SetUVOffset("hp_total_" + (hpTotalDigitMax - i), 253, 0);
                }
                else
                {
                    ss2.SetUVOffset("hp_total_" + (hpTotalDigitMax - i), offset_x * 10, 0);
                }
            }
            // The slash part takes a different offset only when MaxHp uses all six digit parts.
            if(digit >= hpTotalDigitMax)
            {
                ss2.SetUVOffset("hp_slash", 253, 0);
            }
            else
            {
                ss2.SetUVOffset("hp_slash", 230, 0);
            }

            // HP比が一定以下になった時に、画像に赤み掛けつつ数値を明滅する
            if (currentDisplayHp < MaxHp * HpPinchRateThreshold)
            {
                for(int i = 0; i < hpTotalDigitMax; ++i)
                {
                    // The red channel swings between -0.5 and 1.5 with the frame count and is
                    // added to the sprite colour.
                    ss.OverrideColor("hp_"+(i+1), 0.5f + Mathf.Sin(Time.frameCount * 0.1f * flashingSpeed), 0.0f, 0.0f, 1.0f, DSS.BLEND_TYPE.ADD);
                }
                hpGreenGaugeImage.color = Color.red;
            }
            else
            {
                for (int i = 0; i < hpTotalDigitMax; ++i)
                {
                    ss.OverrideColor("hp_" + (i + 1), 1.0f, 1.0f, 1.0f, 1.0f, DSS.BLEND_TYPE.MIX);
                }
                hpGreenGaugeImage.color = Color.white;
            }
        }

        /// <summary>
        /// 指定したHPをセットする
        /// </summary>
        /// <param name="hp">セットするHP</param>
        /// <param name="immediately">演出をせずに即時セットするかどうか</param>
        public void SetHp(int hp, bool immediately = false)
        {
            // A repeat of the same value is ignored unless immediately is set, so the damage
            // animation does not restart.
            if(immediately == false && hp == CurrentHp) { return; }

            Debug.Log("SetHp : " + hp.ToString());
            ss.StartInAnimation();
            CurrentHp = hp;

            // 演出せずに即時セットの場合は、表示HPを即時に変更する
            if(immediately)
            {
                // Only the display snaps; the trail stays higher and the red bar drains after the
                // wait as in a normal hit.
                currentDisplayHp = hp;
            }
        }

        public void Add(int add_value)
        {
            // CurrentHp is kept within [0, MaxHp].
            CurrentHp += add_value;

            // Unlike SetHp, this does not restart the damage sprite, though Update still eases the
            // display to the new value.
            if (CurrentHp > MaxHp)
            {
                CurrentHp = MaxHp;
            }
            if (CurrentHp < 0)
            {
                CurrentHp = 0;
            }
        }
    }
}
