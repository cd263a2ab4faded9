/*
 * Manages one on-screen element of a scripted scene: a frame animation, a sprite, a full-area fade
 * overlay, a speech bubble with typed text, or a caption line, chosen by whichever Set method runs
 * and recorded in m_objKind. Callers first fill in position, turn and action list through
 * SetParam, then call one Set method to build the objects, then Init to apply each action's
 * starting state. After that, Update runs once per frame to type out text and step the actions,
 * and returns 1 only when nothing is still moving. End jumps every action to its final state, Tap
 * cancels actions and counts down to destruction, and Delete destroys the objects. All placement
 * goes through m_localPosition plus a shake offset, with m_priority as the z value and m_defoPos
 * naming a slot that getDefPos turns into coordinates.
 */
namespace Demo
{
    using System;
    using System.Collections.Generic;
    using PRIROVEL.Engine;
    using UnityEngine;

    /// <summary>
    /// Derives from UnityEngine.Object so Instantiate, Destroy and DestroyObject can be called
    /// without a class prefix. An instance holds at most one animation, one sprite GameObject and
    /// one text object at a time, and most methods branch on m_objKind to decide which of them to
    /// touch.
    /// </summary>
    public class demoObject : UnityEngine.Object
    {
        // ディフォルトの配置
        private enum DEMO_POSITION
        {
            /// <summary>
            /// getDefPos reads values 0 to 14 as a five-column, three-row grid. Values 0–4 use y =
            /// +high, 5–9 use y = 0 and 10–14 use y = -high. Within each row the columns run x =
            /// -2·buf, -buf, 0, +buf, +2·buf, where buf comes from m_Position.x.
            /// </summary>
            DEMO_POSITION_0 = 0,    // 左枠外
            DEMO_POSITION_1 ,    // 左
            DEMO_POSITION_2 ,    // 中央
            DEMO_POSITION_3 ,    // 右
            DEMO_POSITION_4 ,    // 右枠外
            DEMO_POSITION_5 ,    // 左下枠外
            DEMO_POSITION_6 ,    // 左下
            DEMO_POSITION_7 ,    // 中央下
            DEMO_POSITION_8 ,    // 右下
            DEMO_POSITION_9 ,    // 右下枠外
            DEMO_POSITION_10 ,   // 左下枠外
            DEMO_POSITION_11 ,   // 左下
            DEMO_POSITION_12 ,   // 中央下
            DEMO_POSITION_13 ,   // 右下
            DEMO_POSITION_14 ,   // 右下枠外
            /// <summary>
            /// Values 100 to 170 do not use the grid. They place the object just past its own
            /// extent as reported by getWidth and getHigh, for example 150 gives (-getWidth(),
            /// -getHigh(), 0) and 110 gives (0, getHigh(), 0).
            /// </summary>
            DEMO_POSITION_100 = 100,  // 左枠外
            DEMO_POSITION_110 = 110,  // 中央
            DEMO_POSITION_120 = 120,  // 右枠外
            DEMO_POSITION_130 = 130,  // 左枠外
            DEMO_POSITION_140 = 140,  // 右枠外
            DEMO_POSITION_150 = 150,  // 左下枠外
            DEMO_POSITION_160 = 160,  // 中央下
            DEMO_POSITION_170 = 170,  // 右下枠外
        }

        // 上下左右
        private enum DEMO_DIRECTION
        {
            /// <summary>
            /// Compared with parameter 0 of MOVE_IN and MOVE_OUT actions. Any other value matches
            /// no branch, so the object stays put and the action neither finishes nor holds
            /// Update's result at 0.
            /// </summary>
            DEMO_DIRECTION_UP = 0,
            DEMO_DIRECTION_RIGHT,
            DEMO_DIRECTION_DOWN,
            DEMO_DIRECTION_LEFT,
        }

        /// <summary>
        /// Slot index into DEMO_POSITION and -1 until SetParam runs. MOVE, CHANGE_OFFSET, MOVE_IN,
        /// MOVE_OUT and JUMP read this slot as the home position. A finished MOVE action, or End,
        /// replaces it with the move's target slot.
        /// </summary>
        int m_defoPos;              // ディフォルト位置
        OBJECT_KIND m_objKind;      // オブジェクト種別
        string m_name;              // 名前
        string m_imageName;         // 画像名
        /// <summary>
        /// Holds the pos vector passed to SetParam and is treated as an area size. getDefPos takes
        /// its grid column spacing from x, SetFade scales the overlay by x and y, and getWidth and
        /// getHigh start from half of each.
        /// </summary>
        Vector2 m_Position;
        /// <summary>
        /// Base position without shake. Its z is kept equal to m_priority by setPosition and
        /// setPriority.
        /// </summary>
        Vector3 m_localPosition;    // ディフォルトの位置
        /// <summary>
        /// Shake offset produced by setShake. It is added on top of m_localPosition when transforms
        /// are written and is never folded into the base, so setting it back to zero restores the
        /// base position exactly.
        /// </summary>
        Vector3 m_localAddPosition;
        Vector3 m_localScale;
        float m_rot;                 // 回転量
        int m_priority;            // 前後関係
        /// <summary>
        /// Counts down in Tap. With the default of 2 from Reset, the second tap destroys the
        /// visuals.
        /// </summary>
        int m_endTapNo;             // オブジェクト削除するまでのタップ数
        int m_turnNo;               // 登録したターン数
        bool m_isBG;                // BG(背景)か？
        bool m_isFade;              // フェードイン、アウト中FadeImage，FadeAnimation
        bool m_isGray;              // グレー中か？
        /// <summary>
        /// Set by setNeverGray. Only Tap checks it, so it stops tap-driven graying, while a GRAY_IN
        /// action still calls setGray directly.
        /// </summary>
        bool m_isNeverGray;             // 有り得ない
        UIFont m_Text;              // テキスト
        GameObject m_Image;        // 画像
        SpriteStudio m_Animation;      // アニメ
        /// <summary>
        /// The caller's list, stored by reference. AddAction appends to that same list and Tap
        /// clears it.
        /// </summary>
        List<Action> m_actionList;  // 動きリスト
        /// <summary>
        /// False while a DELAY action is waiting and after Delete. Update returns early while it is
        /// false.
        /// </summary>
        bool m_isActive;
        /// <summary>
        /// Delay length in seconds (DELAY's millisecond parameter × 0.001); m_waitTimer accumulates
        /// frame time against it.
        /// </summary>
        float m_waitTime;
        float m_waitTimer;
        /// <summary>
        /// Base tint. SetFade and new SetSerif bubbles capture it from the renderer, setGray
        /// multiplies it by 0.4, and setWhite writes it back.
        /// </summary>
        Color m_color;
        string m_message;           // テキストメッセージ
        /// <summary>
        /// Prefix of m_message shown so far. Update grows it one character, or one whole markup
        /// tag, at a time.
        /// </summary>
        string m_message_s;       
        /// <summary>
        /// m_messageLengthMax is the full length of m_message, set in Init, and m_messageLength is
        /// the index of the next character to reveal.
        /// </summary>
        int m_messageLengthMax;
        int m_messageLength;
        float m_timer;
        /// <summary>
        /// Typing rate. Update divides it by 3, so the default of 3 gives a factor of 1. Zero or
        /// less shows the whole text at once.
        /// </summary>
        float m_fontSpeed;          // テキスト表示スピード
        /// <summary>
        /// Which markup tag is open in the typed prefix: 0 none, 1 color, 2 b. Update uses it to
        /// append a matching closing tag so a half-typed prefix still renders.
        /// </summary>
        int m_htmlTag;

        /// <summary>
        /// When true, getDefPos spaces the grid rows 280 units apart instead of 140.
        /// </summary>
        bool m_isNavi;
        /// <summary>
        /// Paired jitter tables read by setShake with one random index. Both lists must stay the
        /// same length.
        /// </summary>
        List<float> m_addXList;
        List<float> m_addYList;

        // コンストラクト
        public demoObject()
        {
            // Starts every field at its default, so the object can be configured straight away.
            Reset();
        }

        // 変数初期化
        public void Reset()
        {
            // A value of -1 means no slot has been set yet. SetParam falls back to slot 7 in that
            // case.
            m_defoPos = -1;
            m_objKind = OBJECT_KIND.OBJECT_KIND_NONE;
            m_name = string.Empty;
            m_imageName = string.Empty;
            m_Position = new Vector2(0f, 0f);
            m_localPosition = new Vector3(0f, 0f, 0f);
            m_localAddPosition = new Vector3(0f, 0f, 0f);
            m_localScale = Vector3.one;
            m_rot = 0f;
            m_priority = 0;
            // A tap count of 2 means the visuals survive the first Tap and are destroyed on the
            // second.
            m_endTapNo = 2;
            m_turnNo = 0;
            m_Text = null;
            m_Image = null;
            m_Animation = null;
            m_isActive = true;
            m_isBG = false;
            m_isFade = false;
            m_isGray = false;
            m_isNeverGray = false;
            m_message = string.Empty;
            m_message_s = string.Empty;
            m_messageLength = 0;
            m_messageLengthMax = 0;
            m_timer = 0f;
            m_waitTime = 0f;
            m_waitTimer = 0f;
            // A typing speed of 3 gives Update's speed factor (m_fontSpeed / 3) a value of exactly
            // 1.
            m_fontSpeed = 3f;
            m_htmlTag = 0;
            m_color = Color.white;

            m_isNavi = false;

            // Ten x offsets matched index-for-index with the ten y offsets below. For example,
            // index 8 gives the pair (-0.5, 1), which setShake multiplies by 5 and adds to its
            // fixed pattern.
            List<float> buf_x = new List<float>();
            buf_x.Add(1f);
            buf_x.Add(-1f);
            buf_x.Add(0.5f);
            buf_x.Add(0f);
            buf_x.Add(1f);
            buf_x.Add(-1f);
            buf_x.Add(0.5f);
            buf_x.Add(0f);
            buf_x.Add(-0.5f);
            buf_x.Add(-0.5f);

            m_addXList = buf_x;

            List<float> buf_y = new List<float>();
            buf_y.Add(0.5f);
            buf_y.Add(0f);
            buf_y.Add(-0.5f);
            buf_y.Add(0.5f);
            buf_y.Add(0f);
            buf_y.Add(-0.5f);
            buf_y.Add(1f);
            buf_y.Add(-1f);
            buf_y.Add(1f);
            buf_y.Add(-1f);

            m_addYList = buf_y;
        }


        public void setPosition(Vector3 position)
        {
            // The caller's z is discarded in favour of m_priority, so draw order is controlled
            // only through setPriority.
            position.z = m_priority;
            m_localPosition = position;

            // Each transform gets the base plus the current shake offset. Text is placed here only
            // when there is no image, because a speech bubble's text is a child of its image and
            // moves with it.
            if (m_Animation != null)
                m_Animation.gameObject.transform.localPosition = position + m_localAddPosition;
            if (m_Image != null)
                m_Image.transform.localPosition= position + m_localAddPosition;
            if (m_Text != null && m_Image == null)
                m_Text.transform.localPosition = position + m_localAddPosition;
        }

        public void setRotate(float rot)
        {
            // m_rot is kept so rotate actions in Update can step from the last angle. Rotation is
            // written as world euler angles about z only.
            m_rot = rot;

            if (m_Animation != null)
                m_Animation.gameObject.transform.eulerAngles = new Vector3(0f, 0f, rot);
            if (m_Image != null)
                m_Image.transform.eulerAngles  = new Vector3(0f, 0f, rot);
            if (m_Text != null)
                m_Text.transform.eulerAngles = new Vector3(0f, 0f, rot);
        }

        public void setScale(float w, float h)
        {
            // m_localScale is stored so zoom actions can read the current x scale as their
            // starting point. The z scale stays 1.
            m_localScale = new Vector3(w, h, 1f);

            if (m_Animation != null)
                m_Animation.gameObject.transform.localScale = m_localScale;
            if (m_Image != null)
                m_Image.transform.localScale = m_localScale;
            if (m_Text != null)
                m_Text.transform.localScale = m_localScale;
        }

        public void setPriority(int priority)
        {
            // z takes the new priority. For a speech bubble, the text's z is pinned at -0.5 inside
            // its parent image so it stays in front of the bubble whatever the priority. For a
            // caption, the text's z takes the priority directly.
            m_priority = priority;
            m_localPosition.z = m_priority;
            if (m_objKind == OBJECT_KIND.OBJECT_KIND_ANIME)
            {
                if (m_Animation != null)
                    m_Animation.gameObject.transform.localPosition = m_localPosition + m_localAddPosition;
            }
            else if (m_objKind == OBJECT_KIND.OBJECT_KIND_IMAGE || m_objKind == OBJECT_KIND.OBJECT_KIND_FADE)
            {
                if (m_Image != null)
                    m_Image.transform.localPosition = m_localPosition + m_localAddPosition;
            }
            else if(m_objKind == OBJECT_KIND.OBJECT_KIND_SERIF)
            {
                if (m_Image != null)
                    m_Image.transform.localPosition = m_localPosition + m_localAddPosition;

                if (m_Text != null)
                    m_Text.transform.localPosition = new Vector3(m_Text.transform.localPosition.x, m_Text.transform.localPosition.y, -0.5f);
            }
            else if(m_objKind == OBJECT_KIND.OBJECT_KIND_TELOP)
            {
                if (m_Text != null && m_Text != null)
                    m_Text.transform.localPosition = new Vector3(m_Text.transform.localPosition.x, m_Text.transform.localPosition.y, m_localPosition.z);
            }
        }


        // ダイコマンドでパラメータ設定
        public void SetParam(
            int turn,
            string name,
            Vector2 pos,
            int defoPos,
            List<Action> action_list,
            int tap_no = 0)
        {
            // Must be stored before getDefPos runs below, because the grid spacing is derived from
            // m_Position.x.
            m_Position = pos;

            // A tap_no of 0 keeps the current tap count (2 from Reset, or a value set earlier).
            if (tap_no != 0)
                m_endTapNo = tap_no;
    
            m_turnNo = turn;
            
            // An empty name keeps the earlier one, so the object can be reconfigured without
            // renaming it.
            if (name != string.Empty)
                m_name = name;

            // A negative defoPos leaves both the slot and the position as they were. SetNavi must
            // be called before this if the row spacing should be 280, because getDefPos reads
            // m_isNavi now.
            if (defoPos >= 0)
            {
                m_defoPos = defoPos;
                m_localPosition = getDefPos( defoPos );
            }

            // Falls back to slot 7 (grid centre, (0,0)). m_localPosition is not changed here;
            // after Reset it is already (0,0,0).
            if (m_defoPos < 0)
                m_defoPos = (int)DEMO_POSITION.DEMO_POSITION_7;

            // Stored by reference, not copied, so later changes the caller makes to the list reach
            // Init, Update and End.
            m_actionList = action_list;
        }


        // アクションを追加
        public void AddAction(Action action)
        {
            // m_actionList must be set by SetParam first. The action joins the caller's list, so
            // Init must run again for its starting state to be applied.
            m_actionList.Add( action );
        }


        // ナビ画面か？
        public void SetNavi(bool value)
        {
            // Changes the row height only for getDefPos calls made after it. Positions already
            // computed are not refreshed.
            m_isNavi = value;
        }


        //-------------------------------------------------------------------------
        // 揺れ
        public void setShake(int shake_no , float point)
        {
            // Worked example: shake_no 7 gives count 7 % 6 = 1, so the fixed offsets are (-5, 5).
            // A random pick of index 2 adds (0.5·5, -0.5·5) = (2.5, -2.5). The int casts give (-2,
            // 2), and with point 6 (add_point 2) the offset becomes (-4, 4, 0).
            int no = UnityEngine.Random.Range(0, m_addXList.Count);
            float x = m_addXList[no];
            float y = m_addYList[no];

            int[] add_x = new int[] { 5, -5, 0, -5, 5, 0};
            int[] add_y = new int[] { -5, 5, 0, -5, 5, 0};

            int maxCount = add_x.Length;

            // The six-step pattern repeats every six counts. Update advances the count every 0.04
            // s for a timed shake and every 0.02 s for an endless one.
            int count = shake_no % maxCount;
            float add_point = point / 3f;

            int add_xx = (int)(add_x[count] + x * 5);
            int add_yy = (int)(add_y[count] + y * 5);

            // Only the offset changes. m_localPosition stays as it was, so clearing the offset
            // returns the object exactly to its base.
            m_localAddPosition = new Vector3(add_xx * add_point, add_yy * add_point, 0f);


            // Text is not moved here. A speech bubble's text follows its image as a child, and a
            // caption's text does not shake.
            if (m_Animation != null)
                m_Animation.gameObject.transform.localPosition = m_localPosition + m_localAddPosition;
            if (m_Image != null)
                m_Image.transform.localPosition = m_localPosition + m_localAddPosition;
        }


        // アニメ作成
        public void SetAnimation(
            GameObject parent,
            string imageName)
        {
            m_objKind = OBJECT_KIND.OBJECT_KIND_ANIME;

            // An empty name reuses the last one, so the call becomes a refresh of the existing
            // animation.
            if (imageName == string.Empty)
                imageName = m_imageName;

            bool isNew = false;

            // 名前が違う場合は新規作成
            if (m_imageName != imageName)
            {
                if (m_Animation != null)
                {
                    Destroy(m_Animation.gameObject);
                    m_Animation = null;
                }
            }

            if (m_Animation == null)
                isNew = true;


            // 作成
            if (isNew)
            {
                // The resource name is imageName + ".dss", and the animation is attached under
                // parent.
                m_Animation = SpriteStudio.Create(imageName + ".dss", 0, true, "SS");
                m_Animation.gameObject.transform.SetParent(parent.transform);
            }

            m_Animation.gameObject.SetActive(true);
            m_Animation.name = m_name;
            m_imageName = imageName;

            m_Animation.gameObject.layer = LayerMask.NameToLayer("Default");
            // Placed at the base position without the shake offset; the next setPosition or
            // setShake adds the offset.
            m_Animation.gameObject.transform.localPosition = m_localPosition;

            // The transform's scale is reset to one, while m_localScale keeps its value for later
            // zoom actions.
            m_Animation.transform.localScale = Vector4.one;
        }


        // 画像作成
        public void SetImage(
            GameObject parent,
            string imageName)
        {
            m_objKind = OBJECT_KIND.OBJECT_KIND_IMAGE;

            // An empty name reuses the previous image, which lets the call act as a re-show
            // without reloading.
            if (imageName == string.Empty)
                imageName = m_imageName;

            bool isNew = false;

            // 名前が違う場合は新規作成
            if (m_imageName != imageName)
            {
                // A different name destroys the old sprite object so a new one is built below. The
                // same name keeps the current object.
                if (m_Image != null)
                {
                    Destroy(m_Image);
                    m_Image = null;
                }
            }

            if (m_Image == null)
                isNew = true;

            // 作成
            if (isNew)
            {
                // With no name given and none remembered, the image falls back to "df_maru".
                if (imageName == string.Empty)
                    imageName = "df_maru";

                // Clones the "DemoImage" prefab, then loads the sprite by name and assigns it to
                // the clone's SpriteRenderer.
                m_Image = Instantiate(ResourceManager.Instance.Load("DemoImage", typeof(GameObject), "Demo")) as GameObject;
                m_Image.name = imageName;

                Sprite image = ResourceManager.Instance.Load(imageName, typeof(Sprite), "Demo") as Sprite;

                SpriteRenderer spriteRend = m_Image.GetComponent<SpriteRenderer>();
                spriteRend.sprite = image;
                
                m_Image.layer = LayerMask.NameToLayer("Default");

                m_Image.transform.SetParent(parent.transform);
            }

            m_Image.SetActive(true);

            // The GameObject takes the element's name. m_imageName keeps the resource name, which
            // the next call compares against to decide whether to rebuild.
            m_Image.name = m_name;
            m_imageName = imageName;

            m_Image.transform.localPosition = m_localPosition;
            // Position and scale come from stored state, so settings made before the image existed
            // take effect here.
            m_Image.transform.localScale = m_localScale;

        }

        /// <summary>
        /// Callback for an asynchronous sprite load. p.Data carries the target GameObject. If the
        /// load failed, or the sprite, target or renderer is missing, the method returns without
        /// changing anything. Otherwise it assigns the sprite and activates the target.
        /// </summary>
        private void LoadEndDelegateSprite(LoadParameter p)
        {
            if (!p.IsFailed)
            {
                Sprite image = p.ResultObject as Sprite;
                if (image == null)
                {
                    return;
                }

                GameObject buf = p.Data as GameObject;
                if (buf == null)
                {
                    return;
                }

                SpriteRenderer spriteRend = buf.GetComponent<SpriteRenderer>();
                
                if (spriteRend == null)
                {
                    return;
                }

                spriteRend.sprite = image;
                buf.SetActive(true);
            }
        }

        // BGのスケール取得
        public float GetBGScale()
        {
            // Scale that makes the background image 500 units tall. For example, a sprite 1000 px
            // high gives 0.5. Without an image or sprite the scale is 1.
            if (m_Image != null)
            {
                float scale = 1f;

                SpriteRenderer spriteRend = m_Image.GetComponent<SpriteRenderer>();
                Sprite image = spriteRend.sprite;
                if (image == null)
                    return scale;

                // The height guard avoids dividing by zero, and a zero-height sprite keeps scale
                // 1.
                if (image.rect.size.y > 0f)
                    scale = 500.0f / image.rect.size.y;

                return scale;
            }

            return 1f;
        }

        // 画像作成
        public void SetFade(
            GameObject parent,
            demoCommand command)
        {
            string imageName = "Fade";
            m_objKind = OBJECT_KIND.OBJECT_KIND_FADE;

            // The overlay is built only once. Later calls only show it again and recolour it.
            if (m_Image == null)
            {
                m_Image = Instantiate(ResourceManager.Instance.Load("DemoBlack", typeof(GameObject), "Demo")) as GameObject;

                // The overlay is scaled by the area size held in m_Position, so it grows with that
                // width and height.
                float width = m_Position.x;
                float height = m_Position.y;

                m_Image.layer = LayerMask.NameToLayer("Default");
                m_Image.transform.SetParent(parent.transform);
                m_Image.SetActive(true);
                m_Image.name = "backBlack";

                m_Image.transform.localScale = new Vector3(width, height, 1f);
                // z is fixed at -119 for the overlay. The names set here are replaced by m_name
                // below.
                m_Image.transform.localPosition = new Vector3(0, 0f, -119f);
                m_Image.name = imageName;
            }

            m_Image.SetActive(true);

            m_Image.name = m_name;
            m_imageName = imageName;

            SpriteRenderer spriteRend = m_Image.GetComponent<SpriteRenderer>();

            // command.m_color picks the overlay colour: 1 white, 2 red, anything else black.
            if (command.m_color == 1)
                spriteRend.color = Color.white;
            else if (command.m_color == 2)
                spriteRend.color = Color.red;
            else
                spriteRend.color = Color.black;

            // The chosen colour is remembered as the base tint.
            m_color = spriteRend.color;
            // Marking the element as a fade keeps Tap from graying it, and isFade reports this
            // flag.
            m_isFade = true;
        }


        // セリフ画像作成
        public void SetSerif(
            GameObject parent,
            demoCommand command)
        {
            m_objKind = OBJECT_KIND.OBJECT_KIND_SERIF;
            // 画像名
            string imageName = command.m_imageName;

            // An empty image name reuses the current bubble, so only position and scale are
            // refreshed below and the text is left as it was.
            if (imageName == string.Empty)
                imageName = m_imageName;

            bool isNew = false;

            // 名前が違う場合は新規作成
            if (m_imageName != imageName)
            {
                // A new bubble image name destroys the old bubble, together with its child text,
                // so that both are rebuilt.
                if (m_Image != null)
                {
                    Destroy(m_Image);
                    m_Image = null;
                }
            }

            if (m_Image == null)
                isNew = true;

            // 作成
            bool message_s = false;
            if (isNew)
            {
                float width = 0;        // 幅
                float height = 0;       // 高さ

                float telopWidth = 0;   // telop表示幅
                float telopHeight = 0;  // telop表示高さ
                float telopPosX = 0;
                float telopPosY = 0;

                bool isS;               // タグ内か？
                isS = false;

                // Automatic bubble sizing runs only for the bubble names tested here. Other names
                // keep width, height and telop size at 0.
                if (imageName == "df_maru" || imageName == "df_baku" || command.m_imageName == "df_kaku" || command.m_imageName == "df_kokoro" || command.m_imageName == "df_kuro")
                {
                    // The three bubble sizes are small 248×70, medium 292×94 and large 370×129.
                    // Only the small size is stored in width and height.
                    width = 248f;
                    height = 70f;
                    float width_m = 292f;
                    float height_m = 94f;
                    float width_l = 370f;
                    float height_l = 129f;

                    /*
                     * 小： 248x70
                     * 中： 292x94
                     * 大： 370x129
                     */
                    if (imageName == "df_maru")
                        telopPosY = 0;
                    else if (imageName == "df_baku")
                        telopPosY = 5;

                    // Left-aligned text is shifted 5 units right inside the bubble.
                    if (command.m_fontAline == 0)   // 左揃え
                        telopPosX = 5;

                    // Estimates each line's width in full-width character units. Characters
                    // matching the half-width pattern count 0.5 and all others count 1; characters
                    // inside a tag are skipped and "\n" starts a new entry. For example,
                    // "Hello\nこんにちは" gives [2.5, 5].
                    List<float> widthList = new List<float>();  //  行数計算用リスト
                    string text = command.m_text;
                    int line = 0;
                    float buf = 0;

                    widthList.Add(0);
                    for (int i = 0; i < text.Length; i++)
                    {
                        string buf2 = string.Empty;
                        buf2 += text[i];
                        // A "<" starts a skipped tag and the matching ">" ends it. isS is cleared
                        // before the width test, so the ">" itself is counted, as a half-width
                        // character.
                        if (buf2 == "<")
                        {
                            isS = true;
                        }
                        else if (buf2 == ">" && isS)
                        {
                            isS = false;
                        }

                        if (buf2 == "\n")
                        {
                            line++;
                            widthList.Add( 0 );
                            buf = 0;
                        }
                        else if (!isS)
                        {
                            // The pattern matches ASCII letters, digits and the listed symbol
                            // ranges, which are counted as half width.
                            if (System.Text.RegularExpressions.Regex.IsMatch(buf2, "^[a-zA-Z0-9!?･ -/:-@¥[-`{-~]+$"))
                            {
                                buf += 0.5f;
                            }
                            else
                            {
                                buf += 1;
                            }
                            widthList[line] = buf;
                        }
                    }

                        // Becomes true once a bubble size has been chosen, so the larger sizes are
                        // not tried.
                        bool change_tate = false;
                    // df_kaku bubbles never use the small size.
                    if (command.m_imageName != "df_kaku")
                    {
                        int lineBuf = 0;

                        foreach (float val in widthList)
                        {
                            if (width > 0)
                            {
                                // Each line adds 1 plus the number of extra wrapped lines,
                                // (int)(units × fontSize / width). For example, at fontSize 24 and
                                // width 248, 5 units give (int)0.48 = 0, so 1 line. Two such lines
                                // give heightBuf = 2·30 − 6 = 54, which is under 70, so the small
                                // bubble is chosen.
                                int countBuf = (int)(val * command.m_fontSize / width);
                                lineBuf += countBuf;
                            }
                            lineBuf++;
                        }
                        // Each line takes fontSize plus 6 of leading. The last line has no leading
                        // after it, hence the −6.
                        float heightBuf = lineBuf * (command.m_fontSize + 6) - 6; // m_fontSize + lineHeight(6)


                        // ダイアログ小
                        if (heightBuf < height)
                        {
                            // The "_s" suffix selects the small sprite, and the text box takes the
                            // full small bubble size.
                            imageName = imageName + "_s";
                            change_tate = true;
                            telopWidth = width;
                            telopHeight = height;
                            message_s = true;
                        }
                    }

                    // 中サイズで収まるか？
                    if (!change_tate)
                    {
                        int lineBuf = 0;

                        foreach (float val in widthList)
                        {
                            if (width_m > 0)
                            {
                                // The same estimate against the medium width. For example, three
                                // unwrapped lines at fontSize 24 give 3·30 − 6 = 84, which is not
                                // under 70 but is under 94, so the medium bubble is chosen.
                                int countBuf = (int)(val * command.m_fontSize / width_m);
                                lineBuf += countBuf;
                            }
                            lineBuf++;
                        }
                        float heightBuf = lineBuf * (command.m_fontSize + 6) - 6; // m_fontSize + lineHeight(6)


                        // ダイアログ中
                        if (heightBuf < height_m)
                        {
                            if (command.m_fontAline == 0)   // 左揃え
                            {
                                // Left-aligned text is shifted down by half the unused height. In
                                // the 84-in-94 example that is (94 − 84) / 2 = 5.
                                telopPosY -= (height_m - heightBuf) / 2;
                            }
                                imageName = imageName + "_m";
                            change_tate = true;

                            telopWidth = width_m;
                            telopHeight = height_m;
                        }
                    }

                    // それ以外は大サイズ
                    if (!change_tate)
                    {
                        int lineBuf = 0;

                        foreach (float val in widthList)
                        {
                            if (width_m > 0)
                            {
                                int countBuf = (int)(val * command.m_fontSize / width_l);
                                lineBuf += countBuf;
                            }
                            lineBuf++;
                        }
                        float heightBuf = lineBuf * (command.m_fontSize + 6) - 6; // m_fontSize + lineHeight(6)


                        if (command.m_fontAline == 0)   // 左揃え
                        {
                            telopPosY -= (height_l - heightBuf) / 2;
                        }

                        imageName = imageName + "_l";

                        telopWidth = width_l;
                        telopHeight = height_l;
                    }
                }

                // When a character is named, df_maru bubbles get a left or right variant from the
                // sign of the current x, and the text moves 10 units with it. At x = 0 no suffix
                // is added.
                if (command.m_chara != string.Empty)
                {
                    if (imageName == "df_maru_s" || imageName == "df_maru_m" || imageName == "df_maru_l")
                    {
                        // 　位置情報から向きを取得し、加算する
                        if (m_localPosition.x < 0)
                        {
                            imageName += "_left";
                            telopPosX -= 10f;
                        }
                        else if (m_localPosition.x > 0)
                        {
                            imageName += "_right";
                            telopPosX += 10f;
                        }
                    }
                }

                // Clones the shared "DemoImage" prefab, then fills it with the bubble sprite
                // loaded below.
                m_Image = Instantiate(ResourceManager.Instance.Load("DemoImage", typeof(GameObject), "Demo")) as GameObject;
                m_Image.name = imageName;
                m_Image.transform.SetParent(parent.transform);
                // The sprite folder is chosen from the requested image name. df_kuro shares the
                // df_baku folder and df_kaku shares the df_kokoro folder, and df_maru is the
                // default.
                string imageFolderName = "df_maru";
                if (command.m_imageName.Contains("df_maru"))
                {
                    imageFolderName = "df_maru";
                }
                else if (command.m_imageName.Contains("df_baku") || command.m_imageName.Contains("df_kuro"))
                {
                    imageFolderName = "df_baku";
                }
                else if (command.m_imageName.Contains("df_kokoro") || command.m_imageName.Contains("df_kaku"))
                {
                    imageFolderName = "df_kokoro";
                }

                // Looks up the sprite named imageName, suffixes included, inside the chosen
                // folder.
                Sprite image = ResourceManager.Instance.LoadAll(imageFolderName, imageName, typeof(Sprite), "Demo") as Sprite;

                SpriteRenderer spriteRend = m_Image.GetComponent<SpriteRenderer>();
                spriteRend.sprite = image;
                // command.m_color2 recolours the bubble: 1 gives opaque black, 2 gives opaque red.
                // Any other value leaves the prefab's colour in place.
                if (command.m_color2 == 1)
                {
                    spriteRend.color = new Color(0f, 0f, 0f, 1f);
                }
                else if (command.m_color2 == 2)
                {
                    spriteRend.color = new Color(1f, 0f, 0f, 1f);
                }

                // The bubble colour is captured after that tint, so setGray and setWhite work from
                // the tinted colour.
                m_color = spriteRend.color;

                m_Image.layer = LayerMask.NameToLayer("Default");

                // Alignment and line-feed settings are combined by bitwise OR into one flags
                // argument. Centre alignment (m_fontAline 1) sets two of the flags.
                int aliginBlock = 0;
                int linefeedBlock = 0;
                if (command.m_fontAline == 1)  // 中
                {
                    aliginBlock = 256;
                    linefeedBlock = 1024;
                }

                // The small bubble turns on the line-feed flag even when the text is not centred.
                if (message_s)
                {
                    linefeedBlock = 1024;
                }

                // The text box takes the chosen bubble size. Without a sized bubble it falls back
                // to 80 % × 60 % of width and height, which are zero for unsized names.
                Vector2 size;
                if (telopWidth > 0)
                {
                    size = new Vector2(telopWidth, telopHeight);
                }
                else
                {
                    size = new Vector2(width * 0.8f, height * 0.6f);
                }

                // The font name "RYUSHIN" adds another flag to the combined value.
                int fontBlock = 0;
                    if(command.m_fontName == "RYUSHIN")
                    {
                        fontBlock = 4096;
                    }
            
                // command.m_color picks among three packed text colours. A bubble tinted with
                // m_color2 1, or a df_kuro bubble, switches the default choice (m_color 0) to the
                // same value that m_color 1 gives.
                int font_type = command.m_color;
                uint text_color = 0xff;
                if (font_type == 1)
                    text_color = 0xffffffff;
                else if (font_type == 2)
                    text_color = 0xff0000ff;

                if (command.m_color2 == 1 && font_type == 0)
                {
                    text_color = 0xffffffff;
                }
                else if (command.m_imageName == "df_kuro" && font_type == 0)
                {
                    text_color = 0xffffffff;
                }

                // The text starts empty and Update types it in later. The offset (-size.x/2,
                // size.y/2) places the box's top-left corner relative to the bubble centre.
                m_Text = UIFont.Create(
                    string.Empty,
                    (float)command.m_fontSize,
                    text_color,
                    aliginBlock | linefeedBlock | fontBlock, // UIfont.Anchor
                    -size.x/2,
                    size.y/2,
                    telopWidth,  // 幅
                    telopHeight ); // 高さ

                // Parenting the text to the bubble makes it move, scale and hide with the bubble.
                // This is why setPosition skips the text when an image exists.
                m_Text.transform.SetParent(m_Image.transform);
                m_Text.gameObject.layer = LayerMask.NameToLayer("Default");

                // The message and typing speed are taken only when a bubble is created. Reusing
                // the current bubble keeps the old text.
                m_message = command.m_text;
                m_fontSpeed = command.m_speed;

                m_Text.transform.localPosition = new Vector3(telopPosX, telopPosY, 0f);
            }

            m_Image.SetActive(true);

            m_Image.name = m_name;
            m_imageName = imageName;

            // The bubble is placed at the base position without the shake offset, and takes the
            // stored scale.
            m_Image.transform.localPosition = m_localPosition;
            m_Image.transform.localScale = m_localScale;
        }
        

        // テロップ作成
        public void SetTelop(
            GameObject parent,
            demoCommand command)
        {
            m_objKind = OBJECT_KIND.OBJECT_KIND_TELOP;

            // Needs a GameObject named "DemoCanvas" with a RectTransform. The caption spans its
            // full width.
            GameObject canvas = GameObject.Find("DemoCanvas");
            RectTransform canvasTransform = canvas.GetComponent<RectTransform>();

            float width = 0;        // 幅
            float height = 0;       // 高さ
            float telopWidth = canvasTransform.rect.width;  // telop表示幅
            float telopHeight = 0;  // telop表示高さ
            float telopPosX = 0;
            float telopPosY = 0;

            int aliginBlock = 0;
            int linefeedBlock = 0;
            // Alignment shifts the text's origin by the canvas width. For example, on a 1280-wide
            // canvas, centre alignment gives an x of −640 and right alignment gives −1280, both
            // relative to the parent.
            if(command.m_fontAline == 1 )  // 中
            {
                aliginBlock = 256;
                linefeedBlock = 0 ;
                telopPosX = telopWidth / 2;
            }
            else if( command.m_fontAline == 2 ) // 右
            {
                aliginBlock = 512;
                linefeedBlock = 0 ;
                telopPosX = telopWidth;
            }

            // command.m_color picks the caption colour; the default (0) differs from the values
            // chosen for 1 and 2.
            int text_color = command.m_color;
            uint color = 0xffffffff; 
            if (text_color == 1)
                color = 0xff;
            else if (text_color == 2)
                color = 0xff0000ff;

            // The height is passed as 0, and x is the negated alignment offset computed above.
            m_Text = UIFont.Create(
                    string.Empty,
                    (float)command.m_fontSize,
                    color,
                    aliginBlock | linefeedBlock , // UIfont.Anchor
                    width - telopPosX,   //    基本右へ流れる カウントは左から
                    height + telopPosY,   // 基本右へ流れる カウントは左から
                    telopWidth,     // 幅
                    telopHeight ); // 縦はからっぽ

            m_Text.transform.SetParent(parent.transform);
            m_Text.gameObject.layer = LayerMask.NameToLayer("Default");

            m_message = command.m_text;
            m_fontSpeed = command.m_speed;

            // The caption's priority becomes −119, which later setPosition and setPriority calls
            // use as the text's z. The text's z is not changed at this point.
            m_priority = -119;
            
            // The caption starts at the base position and stored scale, so SetParam and Init
            // decide where it appears.
            m_Text.transform.localPosition = m_localPosition;
            m_Text.transform.localScale = m_localScale;
        }
        
    
        // オブジェクト削除
        public void Delete()
        {
            // アニメーション
            if (m_objKind == OBJECT_KIND.OBJECT_KIND_ANIME)
            {
                // Each branch destroys only what its kind owns. For a speech bubble, the child
                // text is destroyed explicitly as well as its image.
                if (m_Animation != null)
                {
                    Destroy(m_Animation.gameObject);
                    m_Animation = null;
                }
            }
            //  画像 FadeはImage
            else if (m_objKind == OBJECT_KIND.OBJECT_KIND_IMAGE || m_objKind == OBJECT_KIND.OBJECT_KIND_FADE)
            {
                if (m_Image != null)
                {
                    Destroy(m_Image);
                    m_Image = null;
                }
            }
            // セリフ
            else if (m_objKind == OBJECT_KIND.OBJECT_KIND_SERIF)
            {
                if (m_Image != null)
                {
                    Destroy(m_Image);
                    m_Image = null;
                }
                if (m_Text != null)
                {
                    // The text is blanked before the object is destroyed.
                    m_Text.SetString(string.Empty);
                    Destroy(m_Text.gameObject);
                    m_Text = null;
                }
            }
            // テロップ
            else if (m_objKind == OBJECT_KIND.OBJECT_KIND_TELOP)
            {
                if (m_Text != null)
                {
                    m_Text.SetString(string.Empty);
                    Destroy(m_Text.gameObject);
                    m_Text = null;
                }
            }
            // BG
            else if (m_objKind == OBJECT_KIND.OBJECT_KIND_BG)
            {
                if (m_Image != null)
                {
                    Destroy(m_Image);
                    m_Image = null;
                }
            }

            // Once the element is inactive and no delay time is set, Update returns 1 straight
            // away, so a deleted element counts as finished.
            m_isActive = false;
        }


        // アルファ設定
        public void setAlpha(float alpha)
        {
            // Only the alpha changes; RGB comes from the renderer's current colour. The animation
            // and caption kinds have no branch here, so this call leaves them unchanged.
            if (m_objKind == OBJECT_KIND.OBJECT_KIND_IMAGE || m_objKind == OBJECT_KIND.OBJECT_KIND_FADE)
            {
                if (m_Image != null)
                {
                    SpriteRenderer spriteRend = m_Image.GetComponent<SpriteRenderer>();
                    Color color = spriteRend.color;
                    Color newColor = new Color(color.r, color.g, color.b, alpha);
                    spriteRend.color = newColor;
                }
            }
            else if (m_objKind == OBJECT_KIND.OBJECT_KIND_SERIF)
            {
                if (m_Image != null)
                {
                    // SpriteRendrer
                    Color color = m_Image.GetComponent<SpriteRenderer>().color;
                    Color newColor = new Color(color.r, color.g, color.b, alpha);
                    m_Image.GetComponent<SpriteRenderer>().color = newColor;
                }
            }
            else if (m_objKind == OBJECT_KIND.OBJECT_KIND_BG)
            {
                if (m_Image != null)
                {
                    // SpriteRendrer
                    Color color = m_Image.GetComponent<SpriteRenderer>().color;
                    Color newColor = new Color(color.r, color.g, color.b, alpha);
                    m_Image.GetComponent<SpriteRenderer>().color = newColor;
                }
            }
        }

        // Active設定
        public void setActive(bool active)
        {
            // Shows or hides the image and animation. The text object stays active but is blanked
            // when hidden, and showing it again does not restore the string; Update's typing
            // rewrites it on later frames.
            if (m_Image != null)
            {
                m_Image.SetActive(active);
            }

            if (m_Animation != null)
            {
                m_Animation.gameObject.SetActive(active);
            }

            if (m_Text != null && active == false)
            {
                m_Text.SetString( string.Empty );
            }
        }

        // アルファ取得
        public float getAlpha()
        {
            // Returns 0 for kinds without a branch here, or when the object is missing. The
            // animation kind reads its alpha from the renderer's material rather than from a
            // SpriteRenderer.
            if (m_objKind == OBJECT_KIND.OBJECT_KIND_ANIME)
            {
                if (m_Animation != null)
                {
                    return m_Animation.gameObject.renderer.material.color.a;
                }
            }
            else if (m_objKind == OBJECT_KIND.OBJECT_KIND_IMAGE || m_objKind == OBJECT_KIND.OBJECT_KIND_FADE)
            {
                if (m_Image != null)
                {
                    return m_Image.GetComponent<SpriteRenderer>().color.a;
                }
            }
            else if (m_objKind == OBJECT_KIND.OBJECT_KIND_SERIF)
            {
                if (m_Image != null)
                {
                    // SpriteRider
                    return m_Image.GetComponent<SpriteRenderer>().color.a;
                }
            }
            else if (m_objKind == OBJECT_KIND.OBJECT_KIND_BG)
            {
                if (m_Image != null)
                {
                    // SpriteRider
                    return m_Image.GetComponent<SpriteRenderer>().color.a;
                }
            }

            return 0f;
        }
    
        // リストの種類を返す
        public int getObjKind()
        {
            // Returns the kind as its underlying integer value.
            return (int)m_objKind;
        }

        // オブジェクト名の取得
        public string getName()
        {
            return m_name;
        }
    
        // ターン番号を取得
        public int getTurnNo()
        {
            return m_turnNo;
        }
    
        // ディフォルト位置を取得
        public int getDefoPos()
        {
            return m_defoPos;
        }
        
        // BGか？
        public bool isBG()
        {
            return m_isBG;
        }
    
        // FadeInOutか？
        public bool isFade()
        {
            return m_isFade;
        }
    
        // BG(背景)に設定
        public void setBG(bool value)
        {
            m_isBG = value;
        }

        // 画面外に移動するときの幅
        public int getWidth()
        {
            // Distance to push the element fully off-screen. For a sprite, (int)1280/2 +
            // (int)300/2 + 50 = 840 for an area 1280 wide and a sprite 300 px wide. The animation
            // kind uses only the half area width, and any other kind returns 0.
            if (m_objKind == OBJECT_KIND.OBJECT_KIND_ANIME)
            {
                if (m_Animation != null)
                {
                    // The cast applies before the division, so the result is integer division:
                    // 1281 becomes 640.
                    return (int)m_Position.x / 2;
                }
            }
            else if (m_objKind == OBJECT_KIND.OBJECT_KIND_IMAGE)
            {
                if (m_Image != null)
                {
                    SpriteRenderer spriteRend = m_Image.GetComponent<SpriteRenderer>();
                    if (spriteRend.sprite == null)
                        return 0;

                    return (int)m_Position.x / 2 + (int)spriteRend.sprite.rect.width / 2 + 50;
                }
            }
            else if (m_objKind == OBJECT_KIND.OBJECT_KIND_SERIF)
            {
                if (m_Image != null)
                {
                    // SpriteRider
                    SpriteRenderer spriteRend = m_Image.GetComponent<SpriteRenderer>();
                    if (spriteRend.sprite == null)
                        return 0;

                    return (int)m_Position.x / 2 + (int)spriteRend.sprite.rect.width / 2 + 50;
                }
            }
            return 0;
        }
    
        // 画面外に移動するときの高さ
        public int getHigh()
        {
            // Same rule as getWidth, applied to y and the sprite height.
            if (m_objKind == OBJECT_KIND.OBJECT_KIND_ANIME)
            {
                if (m_Animation != null)
                {
                    return (int)m_Position.y / 2;
                }
            }
            else if (m_objKind == OBJECT_KIND.OBJECT_KIND_IMAGE)
            {
                if (m_Image != null)
                {
                    SpriteRenderer spriteRend = m_Image.GetComponent<SpriteRenderer>();
                    if (spriteRend.sprite == null)
                        return 0;

                    return (int)m_Position.y / 2 + (int)spriteRend.sprite.rect.height / 2 + 50;
                }
            }
            else if (m_objKind == OBJECT_KIND.OBJECT_KIND_SERIF)
            {
                if (m_Image != null)
                {
                    // SpriteRider
                    SpriteRenderer spriteRend = m_Image.GetComponent<SpriteRenderer>();
                    if (spriteRend.sprite == null)
                        return 0;

                    return (int)m_Position.y / 2 + (int)spriteRend.sprite.rect.height / 2 + 50;
                }
            }

            return 0;
        }



        // 初期化
        public void Init()
        {
            // Must run after a Set method, because both the typing reset and the action setup
            // branch on m_objKind.
            m_timer = 0f;

            if (m_objKind == OBJECT_KIND.OBJECT_KIND_TELOP || m_objKind == OBJECT_KIND.OBJECT_KIND_SERIF)
            {
                m_message_s = string.Empty;
                // Only text kinds restart typing from an empty prefix; m_message was filled by
                // SetSerif or SetTelop.
                m_messageLengthMax = m_message.Length;
                m_messageLength = 0;
            }

            // Reactivates the element, which undoes an earlier Delete or delay; a DELAY action
            // below can turn it off again.
            m_isActive = true;

            // 動き初期化
            List<Action> action_list = m_actionList;
            if (action_list == null)
                return;

            foreach (Action pAction in action_list)
            {
                switch (pAction.m_actionKind)
                {
                    // 指定方向から移動で出てくる
                    case ACTION_KIND.ACTION_KIND_MOVE_IN:
                    {
                        // Moves the element off-screen on the side named by parameter 0, and
                        // Update later slides it back to its home slot. For example, direction 3
                        // sets x = −getWidth().
                        int direction = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0);

                        // 画面外から
                        if (direction == (int)DEMO_DIRECTION.DEMO_DIRECTION_UP)
                        {
                            int high = getHigh();
                            m_localPosition.y = high;
                            setPosition(m_localPosition);
                        }
                        else if (direction == (int)DEMO_DIRECTION.DEMO_DIRECTION_RIGHT)
                        {
                            int width = getWidth();
                            m_localPosition.x = width;
                            setPosition(m_localPosition);
                        }
                        else if (direction == (int)DEMO_DIRECTION.DEMO_DIRECTION_DOWN)
                        {
                            int high = getHigh();
                            m_localPosition.y = -high;
                            setPosition(m_localPosition);
                        }
                        else if (direction == (int)DEMO_DIRECTION.DEMO_DIRECTION_LEFT)
                        {
                            int width = getWidth();
                            m_localPosition.x = -width;
                            setPosition(m_localPosition);
                        }

                        // Parameter 2 greater than 0 plays a sound effect, but only for the sprite
                        // kind.
                        int param = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 2);
                        if (m_objKind == OBJECT_KIND.OBJECT_KIND_IMAGE && param > 0)
                        {
                            SoundManager.Play("SE_DEMO_0001", -1, 100, false, false);
                        }


                        break;
                    }
                    // ポイント間で移動
                    case ACTION_KIND.ACTION_KIND_CHANGE_POINT:
                    {
                        // Jumps to absolute coordinates (params 0 and 1) and keeps the current z.
                        float x = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0);
                        float y = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 1);

                        Vector3 position = new Vector3(x, y, m_localPosition.z);
                        setPosition(position);

                        break;
                    }
                    // ポジション差分で移動
                    case ACTION_KIND.ACTION_KIND_CHANGE_OFFSET:
                    {
                        // Offsets from the home slot rather than from the current position. For
                        // example, slot 8 with params (10, −20) gives (buf + 10, −20).
                        Vector3 defPos = getDefPos(m_defoPos);

                        float x = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0);
                        float y = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 1);

                        Vector3 position = new Vector3(x, y, m_localPosition.z);

                        setPosition(defPos + position);

                        break;
                    }
                    // 拡大縮小
                    case ACTION_KIND.ACTION_KIND_ZOOM:
                    {
                        // Sets the starting scale from parameter 0 as a percentage, for example 50
                        // → 0.5. Update then animates toward parameter 1.
                        float zoom = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0);
                        setScale(zoom * 0.01f, zoom * 0.01f);

                        break;
                    }
                    // 指定サイズから大きくZOOM_IN
                    case ACTION_KIND.ACTION_KIND_ZOOM_IN:
                    {
                        // ZOOM_IN starts at scale 0 and SMALL_OUT at scale 1. Update grows the
                        // first and shrinks the second.
                        setScale(0, 0);
                        break;
                    }
                    // 指定サイズから小さくZOOM_OUT
                    case ACTION_KIND.ACTION_KIND_SMALL_OUT:
                    {
                        setScale(1f, 1f);
                        break;
                    }
                    // 揺れ
                    case ACTION_KIND.ACTION_KIND_SHAKE:
                    {
                        // Resets the shake timers and step count so a replayed shake starts from
                        // the first pattern step.
                        pAction.m_timer = 0f;
                        pAction.m_timer_s = 0f;
                        pAction.m_count = 0;
                        break;
                    }
                    // 透明指定
                    case ACTION_KIND.ACTION_KIND_ALPHA:
                    {
                        float alpha = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0);
                        setAlpha(alpha * 0.01f);
                        break;
                    }
                    // ジャンプ
                    case ACTION_KIND.ACTION_KIND_JUMP:
                    {
                        float param = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0);
                        // Initial upward speed per 60 Hz frame. For example, parameter 3 gives 5 ×
                        // 3 / 3 = 5.
                        pAction.m_add = 5 * (param / 3f);
                        break;
                    }
                    // オブジェクト割り込みタップ数
                    case ACTION_KIND.ACTION_KIND_TAPCPOUNT:
                    {
                        // Overrides the number of taps before destruction, replacing the value
                        // from SetParam.
                        int no = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0);
                        m_endTapNo = no;
                        break;
                    }
                    // フェードイン
                    case ACTION_KIND.ACTION_KIND_FADE_IN:
                    {
                        // FADE_IN starts invisible and FADE_OUT starts opaque. Only sprite, fade
                        // and bubble kinds respond to setAlpha.
                        setAlpha(0);
                        break;
                    }
                    // フェードアウト
                    case ACTION_KIND.ACTION_KIND_FADE_OUT:
                    {
                        setAlpha(1f);
                        break;
                    }
                    // グレー中
                    case ACTION_KIND.ACTION_KIND_GRAY_IN:
                    {
                        // GRAY_IN calls setGray directly, so it ignores m_isNeverGray and the Tap
                        // exclusions.
                        setGray();
                        break;
                    }
                    // グレー表示終了
                    case ACTION_KIND.ACTION_KIND_GRAY_OUT:
                    {
                        setWhite();
                        break;
                    }
                    // グレー中にならない
                    case ACTION_KIND.ACTION_KIND_NEVER_GRAY:
                    {
                        // After marking the element never-gray, setWhite undoes an existing gray.
                        // It does nothing if the element was not gray.
                        setNeverGray();
                        setWhite();
                        break;
                    }
                    // ウェイト
                    case ACTION_KIND.ACTION_KIND_DELAY:
                    {
                        // Converts the delay from milliseconds to seconds and hides the element.
                        // Update shows it again when the timer reaches the delay.
                        m_waitTime = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0)* 0.001f;
                        m_isActive = false;
                        m_waitTimer = 0f;
                        setActive(m_isActive);
                        break;
                    }
                    //priority指定
                    case ACTION_KIND.ACTION_KIND_PRIORITY:
                    {
                        // Applies the priority, which sets the z used for draw order.
                        int priority = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0);
                        setPriority(priority);
                        break;
                    }
                }
            }
        }

        // 戻り値：アクション終了した時のみ１
        public int Update()
        {
            // A hidden element either waits out its delay or, when no delay is set (as after
            // Delete), reports itself finished.
            if (m_isActive == false)
            {
                // 時間指定のみ
                if (m_waitTime <= 0f)
                {
                    return 1;
                }

                // When the delay completes, the element is shown again and the same frame carries
                // on into typing and actions.
                m_waitTimer += Time.deltaTime;
                if (m_waitTimer >= m_waitTime)
                {
                    m_isActive = true;
                    setActive(m_isActive);
                    setWhite();
                }
                else
                {
                    return 0;
                }
            }

            // Starts at 1 (finished), and any unfinished text or action clears it to 0.
            int action_end_flag = 1;  // アクション終了しているか？

                // テロップ進行中は終了しない
                if (m_objKind == OBJECT_KIND.OBJECT_KIND_TELOP || m_objKind == OBJECT_KIND.OBJECT_KIND_SERIF)
                {
                // Typing runs only while characters remain and the text object exists.
                if( m_messageLength < m_messageLengthMax &&  m_Text != null)
                {
                    if (m_fontSpeed > 0)
                    {
                        // At speed 3 and 60 fps, each frame adds 1/60 × 1 × 2 ≈ 0.033, so after
                        // two frames the 0.05 threshold is passed and one character appears. That
                        // gives about 30 characters per second.
                        m_timer += Time.deltaTime * (m_fontSpeed / 3f) * 2f;
                        if (m_timer >= 0.05f)
                        {
                            int i = m_messageLength;
                            // Takes the next character. A "<" makes the whole tag appear in one
                            // step, so markup is never shown half-typed.
                            string buf = m_message.Substring(i, 1);

                            // html構文のときはその文字の終わりまでをまとめて表示する
                            if (buf == "<")
                            {
                                // Copies characters from m_messageLength up to ">". For "<b>A",
                                // the first step appends "<b>" with m_htmlTag = 2 and shows
                                // "<b></b>"; the next step shows "<b>A</b>".
                                string buf2 = string.Empty;
                                for (int j = i; j < m_messageLengthMax; j++)
                                {
                                    int m_messageLength2 = m_messageLength;
                                    string buf3 = m_message.Substring(m_messageLength2, 1);
                                    if (buf3 == ">")
                                    {
                                        m_message_s += buf3;
                                        break;
                                    }
                                    else
                                    {
                                        m_message_s += buf3;
                                        buf2 += buf3;
                                        // Only color and b tags are tracked, and a closing tag
                                        // clears the state only when it matches the open one.
                                        if (buf2 == "<color")
                                        {
                                            m_htmlTag = 1;
                                        }
                                        else if (buf2 == "</color" && m_htmlTag == 1)
                                        {
                                            m_htmlTag = 0;
                                        }
                                        else if (buf2 == "<b")
                                        {
                                            m_htmlTag = 2;
                                        }
                                        else if (buf2 == "</b" && m_htmlTag == 2)
                                        {
                                            m_htmlTag = 0;
                                        }
                                        // Advances past every tag character except ">", which the
                                        // increment after this block accounts for.
                                        m_messageLength++;
                                    }
                                }
                            }
                            else
                            {
                                m_message_s += buf;
                            }

                                // html構文が残る場合の処理
                                if (m_htmlTag == 1)
                                {
                                    // Appends the matching closing tag so the typed prefix remains
                                    // valid markup.
                                    m_Text.SetString(m_message_s + "</color>");
                                }
                                else if (m_htmlTag == 2)
                                {
                                    m_Text.SetString(m_message_s + "</b>");
                                }
                                else
                                {
                                    m_Text.SetString(m_message_s);
                                }
                            // Steps past the character just shown, or past the tag's ">", and
                            // restarts the timer.
                            m_messageLength++;
                            m_timer = 0;
                        }
                        // While characters remain, the result stays 0 and the element is not
                        // finished.
                        if (m_messageLength < m_messageLengthMax)
                        {
                            action_end_flag = 0;    // アクション終了していない
                        }
                    }
                    else
                    {
                        // With speed zero or less, the full text is set each frame without
                        // advancing the counters, and this does not hold the result at 0.
                        m_Text.SetString(m_message);
                    }
                }
            }


            // Base movement amount used by MOVE_IN and MOVE_OUT.
            float high = 10f; // 移動量

            // 動き
            List<Action> action_list = m_actionList;
            // Without an action list the method returns 1, even if text is still being typed.
            if (action_list == null)
                return 1;

            foreach (Action pAction in action_list)
            {
                switch (pAction.m_actionKind)
                {
                    // 指定場所に移動するだけ
                    case ACTION_KIND.ACTION_KIND_MOVE:
                        {
                            // Moves from the home slot toward slot parameter 0 at speed parameter
                            // 1. The direction is measured from the home slot, not the current
                            // position.
                            if (pAction.m_end == false)
                            {
                                float speed = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 1); // スピード

                                Vector3 defPos = getDefPos(m_defoPos);
                                int endPointNo = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0); // 指定の場所
                                Vector3 endPos = getDefPos(endPointNo);

                                Vector3 direction = endPos - defPos;
                                Vector3 position = m_localPosition;
                                if (Math.Abs(direction.x) + Math.Abs(direction.y) != 0)
                                {
                                    // Scales the direction so that |x| + |y| = 1. For example,
                                    // (208, 140) becomes about (0.598, 0.402).
                                    float add = Math.Abs(direction.x) + Math.Abs(direction.y);
                                    direction.x = direction.x / add;
                                    direction.y = direction.y / add;
                                }

                                // At speed 3, each frame moves 1 × dt × 60 × 20 = 20 units of |x|
                                // + |y| at 60 fps.
                                position += direction * (speed / 3f) * Time.deltaTime * 60 * 20;

                                setPosition(position);

                                // Finished once both axes are at or past the target, taking the
                                // direction's sign into account. The element then snaps to the
                                // target.
                                if (((direction.x >= 0 && position.x >= endPos.x) || (direction.x < 0 && position.x <= endPos.x)) &&
                                    ((direction.y >= 0 && position.y >= endPos.y) || (direction.y < 0 && position.y <= endPos.y)))
                                {
                                    setPosition(endPos);
                                    // The target becomes the new home slot, so later offset, jump
                                    // and move actions start from it.
                                    m_defoPos = endPointNo;
                                    pAction.m_end = true;
                                }
                                else
                                {
                                    setPosition(position);
                                    action_end_flag = 0;
                                }
                            }
                            break;
                        }

                        // 指定場所に移動するだけ
                    case ACTION_KIND.ACTION_KIND_MOVE_POINT:
                        {
                            // Like MOVE, but the target is raw coordinates and there is no
                            // finished check. After arriving, each frame overshoots and snaps back
                            // to the target without holding the result at 0.
                            float posx = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0);
                            float posy = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 1);
                            float speed = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 2); // スピード

                            Vector3 defPos = getDefPos(m_defoPos);

                            Vector3 endPos = new Vector3(posx , posy , m_localPosition.z);
                            Vector3 direction = endPos - defPos;
                            Vector3 position = m_localPosition;
                            if (Math.Abs(direction.x) + Math.Abs(direction.y) != 0)
                            {
                                float add = Math.Abs(direction.x) + Math.Abs(direction.y);
                                direction.x = direction.x / add;
                                direction.y = direction.y / add;
                            }

                            position += direction * (speed / 3f) * Time.deltaTime * 60 * 20;

                            setPosition(position);

                            if (((direction.x >= 0 && position.x >= endPos.x) || (direction.x < 0 && position.x <= endPos.x)) &&
                                ((direction.y >= 0 && position.y >= endPos.y) || (direction.y < 0 && position.y <= endPos.y)))
                            {
                                setPosition(endPos);
                                pAction.m_end = true;
                            }
                            else
                            {
                                setPosition(position);
                                action_end_flag = 0;
                            }

                            break;
                        }

                    // 右回転
                    case ACTION_KIND.ACTION_KIND_RIGHT_ROTATE:
                        {
                            if (pAction.m_end == false)
                            {
                                // Rotates toward −angle. Each frame subtracts dt × 60 × speed / 3
                                // degrees, so speed 3 gives 1° per frame at 60 fps, and a target
                                // of 90 finishes at −90. Speed 0 jumps to the target at once.
                                float angle = -1 * pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0); // to angle
                                float speed = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 1); // speed

                                if (speed == 0)
                                {
                                    setRotate(angle);
                                    pAction.m_end = true;
                                }
                                else
                                {
                                    float add_rot = Time.deltaTime * 60 * (speed / 3f);
                                    m_rot -= add_rot;
                                    if (m_rot > angle)
                                    {
                                        setRotate(m_rot);
                                        action_end_flag = 0;
                                    }
                                    else
                                    {
                                        setRotate(angle);
                                        pAction.m_end = true;
                                    }
                                }
                            }
                            break;
                        }
                    // 左回転
                    case ACTION_KIND.ACTION_KIND_LEFT_ROTATE:
                        {
                            if (pAction.m_end == false)
                            {
                                // Mirror of the right rotation: m_rot grows toward +angle and
                                // stops once it reaches or passes it.
                                float angle = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0); // to angle
                                float speed = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 1); // speed

                                if (speed == 0)
                                {
                                    setRotate(angle);
                                    pAction.m_end = true;
                                }
                                else
                                {
                                    float add_rot = Time.deltaTime * 60 * (speed / 3f);
                                    m_rot += add_rot;
                                    if (m_rot < angle)
                                    {
                                        setRotate(m_rot);
                                        action_end_flag = 0;
                                    }
                                    else
                                    {
                                        setRotate(angle);
                                        pAction.m_end = true;
                                    }
                                }
                            }
                            break;
                        }
                    // 方向指示移動で出てくる
                    case ACTION_KIND.ACTION_KIND_MOVE_IN:
                        {
                            if (pAction.m_end == false)
                            {
                                // Slides back from the off-screen start that Init set to the home
                                // slot. Each frame moves dt × 50 × 10 × speed, so speed 1 at 60
                                // fps gives about 8.3 units.
                                int direction = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0);
                                float speed = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 1); // スピード

                                if (direction == (int)DEMO_DIRECTION.DEMO_DIRECTION_UP)
                                {
                                    Vector3 defPos = getDefPos(m_defoPos);
                                    m_localPosition.y -= Time.deltaTime * 50 * (high * speed);
                                    if (m_localPosition.y <= defPos.y)
                                    {
                                        setPosition(defPos);
                                        pAction.m_end = true;
                                    }
                                    else
                                    {
                                        setPosition(m_localPosition);
                                        action_end_flag = 0;
                                    }
                                }
                                else if (direction == (int)DEMO_DIRECTION.DEMO_DIRECTION_RIGHT)
                                {
                                    Vector3 defPos = getDefPos(m_defoPos);
                                    m_localPosition.x -= Time.deltaTime * 50 * (high * speed);
                                    if (m_localPosition.x <= defPos.x)
                                    {
                                        setPosition(defPos);
                                        pAction.m_end = true;
                                    }
                                    else
                                    {
                                        setPosition(m_localPosition);
                                        action_end_flag = 0;
                                    }
                                }
                                else if (direction == (int)DEMO_DIRECTION.DEMO_DIRECTION_DOWN)
                                {
                                    Vector3 defPos = getDefPos(m_defoPos);
                                    m_localPosition.y += Time.deltaTime * 50 * (high * speed);
                                    if (m_localPosition.y >= defPos.y)
                                    {
                                        setPosition(defPos);
                                        pAction.m_end = true;
                                    }
                                    else
                                    {
                                        setPosition(m_localPosition);
                                        action_end_flag = 0;
                                    }
                                }
                                else if (direction == (int)DEMO_DIRECTION.DEMO_DIRECTION_LEFT)
                                {
                                    Vector3 defPos = getDefPos(m_defoPos);
                                    m_localPosition.x += Time.deltaTime * 50 * (high * speed);
                                    if (m_localPosition.x >= defPos.x)
                                    {
                                        setPosition(defPos);
                                        pAction.m_end = true;
                                    }
                                    else
                                    {
                                        setPosition(m_localPosition);
                                        action_end_flag = 0;
                                    }
                                }
                            }
                            break;
                        }
                    // 方向指示移動で画面外に出ていく
                    case ACTION_KIND.ACTION_KIND_MOVE_OUT:
                        {
                            if (pAction.m_end == false)
                            {
                                int direction = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0);
                                float speed = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 1); // スピード

                                if (direction == (int)DEMO_DIRECTION.DEMO_DIRECTION_UP)
                                {
                                    // Moves away until the element reaches getHigh or getWidth on
                                    // the chosen side. Each frame moves dt × 60 × 10 × speed, so
                                    // speed 1 at 60 fps gives 10 units. The element stays
                                    // off-screen.
                                    int high2 = getHigh();
                                    Vector3 defPos = getDefPos(m_defoPos);
                                    defPos.y = high2;
                                    m_localPosition.y += Time.deltaTime * 60f * (high * speed);

                                    if (m_localPosition.y >= defPos.y)
                                    {
                                        setPosition(defPos);
                                        pAction.m_end = true;
                                    }
                                    else
                                    {
                                        setPosition(m_localPosition);
                                        action_end_flag = 0;
                                    }
                                }
                                else if (direction == (int)DEMO_DIRECTION.DEMO_DIRECTION_RIGHT)
                                {
                                    int width = getWidth();
                                    Vector3 defPos = getDefPos(m_defoPos);
                                    defPos.x = width;
                                    m_localPosition.x += Time.deltaTime * 60f * (high * speed);

                                    if (m_localPosition.x >= defPos.x)
                                    {
                                        setPosition(defPos);
                                        pAction.m_end = true;
                                    }
                                    else
                                    {
                                        setPosition(m_localPosition);
                                        action_end_flag = 0;
                                    }
                                }
                                else if (direction == (int)DEMO_DIRECTION.DEMO_DIRECTION_DOWN)
                                {
                                    int high2 = -getHigh();
                                    Vector3 defPos = getDefPos(m_defoPos);
                                    defPos.y = high2;
                                    m_localPosition.y -= Time.deltaTime * 60f * (high * speed);

                                    if (m_localPosition.y <= defPos.y)
                                    {
                                        setPosition(defPos);
                                        pAction.m_end = true;
                                    }
                                    else
                                    {
                                        setPosition(m_localPosition);
                                        action_end_flag = 0;
                                    }
                                }
                                else if (direction == (int)DEMO_DIRECTION.DEMO_DIRECTION_LEFT)
                                {
                                    int width = -getWidth();
                                    Vector3 defPos = getDefPos(m_defoPos);
                                    defPos.x = width;
                                    m_localPosition.x -= Time.deltaTime * 60f * (high * speed);

                                    if (m_localPosition.x <= defPos.x)
                                    {
                                        setPosition(defPos);
                                        pAction.m_end = true;
                                    }
                                    else
                                    {
                                        setPosition(m_localPosition);
                                        action_end_flag = 0;
                                    }
                                }
                            }
                            break;
                        }
                    //拡大縮小
                    case ACTION_KIND.ACTION_KIND_ZOOM:
                        {
                            if (pAction.m_end == false)
                            {
                                // Scales toward parameter 1 as a percentage, at speed parameter 2.
                                // Parameter 0 was the starting scale used in Init, and a speed of
                                // 0 or less jumps straight to the target.
                                float speed = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 2);
                                float zoom = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 1);
                                zoom = zoom * 0.01f; // 100%→1.0f

                                if (speed <= 0)
                                {
                                    setScale(zoom, zoom);
                                    pAction.m_end = true;
                                }
                                else
                                {
                                    // Each frame adds 0.1 × dt × 60 × speed / 3. At speed 3 and 60
                                    // fps that is 0.1 per frame, so going from 1.0 to 2.0 takes 10
                                    // frames.
                                    float add_scale = 0.1f * Time.deltaTime * 60 * (speed / 3f);
                                    float zoom_now = m_localScale.x;

                                    // The current x scale decides the direction: grow when below
                                    // the target, shrink otherwise. The final step is clamped to
                                    // the target.
                                    if (zoom > zoom_now) // 大きくなるパターン
                                    {
                                        zoom_now += add_scale;
                                        if (zoom_now >= zoom)
                                        {
                                            setScale(zoom, zoom);
                                            pAction.m_end = true;
                                        }
                                        else
                                        {
                                            setScale(zoom_now, zoom_now);
                                            action_end_flag = 0;
                                        }
                                    }
                                    else // 小さくなるパターン
                                    {
                                        zoom_now -= add_scale;
                                        if (zoom_now <= zoom)
                                        {
                                            setScale(zoom, zoom);
                                            pAction.m_end = true;
                                        }
                                        else
                                        {
                                            setScale(zoom_now, zoom_now);
                                            action_end_flag = 0;
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    // 指定サイズから大きくZOOM_IN
                    case ACTION_KIND.ACTION_KIND_ZOOM_IN:
                        {
                            if (pAction.m_end == false)
                            {
                                //パラメータ 0..ズーム速度 1..無し 2..色
                                float speed = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0);
                                // Grows from Init's scale 0 up to 1 using the same per-frame step
                                // as ZOOM, with the speed in parameter 0.
                                float add_scale = 0.1f * Time.deltaTime * 60 * (speed / 3f);
                                float zoom_now = m_localScale.x;

                                zoom_now += add_scale;
                                if (zoom_now >= 1f)
                                {
                                    setScale(1f, 1f);
                                    pAction.m_end = true;
                                }
                                else
                                {
                                    setScale(zoom_now, zoom_now);
                                    action_end_flag = 0;
                                }
                                
                            }
                            break;
                        }
                        // 指定サイズから小さくズームアウト
                    case ACTION_KIND.ACTION_KIND_SMALL_OUT:
                        {
                            if (pAction.m_end == false)
                            {
                                // Shrinks from Init's scale 1 down to 0. End deletes the element
                                // for this kind.
                                float speed = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0);
                                float add_scale = 0.1f * Time.deltaTime * 60 * (speed / 3f);
                                float zoom_now = m_localScale.x;

                                zoom_now -= add_scale;
                                if (zoom_now <= 0f)
                                {
                                    setScale(0f, 0f);
                                    pAction.m_end = true;
                                }
                                else
                                {
                                    setScale(zoom_now, zoom_now);
                                    action_end_flag = 0;
                                }
                            }
                            break;
                        }
                        // 揺れ
                    case ACTION_KIND.ACTION_KIND_SHAKE:
                        {
                            //パラメータ 0..揺れ幅 1..揺れ時間(ms) 2..無し 3..色
                            int point = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0);
                            // Parameter 0 is the amplitude and parameter 1 the duration in ms. A
                            // positive duration stops the shake and clears the offset when it runs
                            // out.
                            float shake_time = (pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 1)) * 0.001f;

                            if (shake_time > 0)
                            {
                                if (pAction.m_end == false)
                                {
                                    // When time is up, the shake offset is cleared and the image
                                    // and animation are put back on their base position.
                                    if (pAction.m_timer >= shake_time)
                                    {
                                        m_localAddPosition = new Vector3(0, 0f, 0f);
                                        pAction.m_end = true;

                                        if (m_Animation != null)
                                            m_Animation.gameObject.transform.localPosition = m_localPosition + m_localAddPosition;
                                        if (m_Image != null)
                                            m_Image.transform.localPosition = m_localPosition + m_localAddPosition;
                                    }
                                    else
                                    {
                                        pAction.m_timer += Time.deltaTime;
                                        pAction.m_timer_s += Time.deltaTime;
                                        // Advances the pattern step every 0.04 s. setShake also
                                        // draws a new random jitter every frame.
                                        if (pAction.m_timer_s >= 0.04f) // 次の揺れ振り時間
                                        {
                                            pAction.m_count++;
                                            pAction.m_timer_s = 0;
                                        }

                                        setShake(pAction.m_count, point);

                                        // Wraps the step count to keep it small. setShake only
                                        // uses the count modulo 6.
                                        if (pAction.m_count > 10000)
                                            pAction.m_count = 0;

                                        action_end_flag = 0;
                                    }
                                }
                            }
                            else
                            {
                                // 解除していないと永久に動く
                                pAction.m_timer_s += Time.deltaTime;

                                // A duration of 0 or less shakes forever at a faster 0.02 s step.
                                // It never finishes, and it does not hold the result at 0.
                                if (pAction.m_timer_s >= 0.02f) // 次の揺れ振り時間
                                {
                                    pAction.m_count++;
                                    pAction.m_timer_s = 0;
                                }

                                setShake(pAction.m_count, point);
                            }

                            break;
                        }
                        // ジャンプ
                    case ACTION_KIND.ACTION_KIND_JUMP:
                        {
                            if (pAction.m_end == false)
                            {
                                // The vertical speed falls by 1 per 60 Hz frame. For example,
                                // starting at 5, the element rises 5, 4, 3, 2, 1 (peak +15), then
                                // falls until it drops below the home y and snaps back.
                                Vector3 defPos = getDefPos(m_defoPos);

                                m_localPosition.y += pAction.m_add * Time.deltaTime * 60;

                                setPosition(m_localPosition);

                                pAction.m_add -= 1 * Time.deltaTime * 60;

                                if (m_localPosition.y < defPos.y)
                                {
                                    setPosition(defPos);
                                    pAction.m_end = true;
                                }
                                else
                                {
                                    action_end_flag = 0;
                                }
                            }
                            break;
                        }
                        // FadeIn
                    case ACTION_KIND.ACTION_KIND_FADE_IN:
                        {
                            // The duration is given in ms. With 500 ms, alpha rises by dt / 0.5,
                            // about 0.033 per frame at 60 fps, so the fade takes 30 frames.
                            float high2 = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0) * 0.001f;
                            if (pAction.m_end == false && high2 > 0)
                            {
                                float alpha = getAlpha();

                                alpha += Time.deltaTime / high2;
                                if (alpha >= 1.0f)
                                {
                                    alpha = 1.0f;
                                    pAction.m_end = true;
                                }
                                else
                                {
                                    action_end_flag = 0;
                                }
                                setAlpha(alpha);
                            }
                            else
                            {
                                // Once finished, or with no duration, alpha is forced to 1 every
                                // frame.
                                setAlpha(1.0f);
                            }
                            break;
                        }
                    // FadeOut
                    case ACTION_KIND.ACTION_KIND_FADE_OUT:
                        {
                            // Lowers alpha by dt / duration until it reaches 0, which finishes the
                            // action. End deletes the element for this kind.
                            float high2 = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0) * 0.001f;
                            if (pAction.m_end == false)
                            {
                                float alpha = getAlpha();
                                alpha -= Time.deltaTime / high2;
                                if (alpha <= 0f)
                                {
                                    alpha = 0f;
                                    pAction.m_end = true;
                                }
                                else
                                {
                                    action_end_flag = 0;
                                }
                                setAlpha(alpha);
                            }
                            break;
                        }
                    // グレー中
                    case ACTION_KIND.ACTION_KIND_GRAY_IN:
                        {
                            // Runs every frame, but setGray and setWhite do nothing when the state
                            // already matches.
                            setGray();
                            break;
                        }
                    // グレー解除
                    case ACTION_KIND.ACTION_KIND_GRAY_OUT:
                        {
                            setWhite();
                            break;
                        }
                    //priority指定
                    case ACTION_KIND.ACTION_KIND_PRIORITY:
                        {
                            // Applied every frame so the z stays at this priority.
                            int priority = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0);
                            setPriority( priority );
                            break;
                        }
                }
            }

            // Returns 1 when no typing or animation holds the element back, and 0 otherwise.
            return action_end_flag;
        }

        /// <summary>
        /// Forces the element to its final state when the sequence is skipped. It reveals a delayed
        /// element, restores full alpha, completes the text and finishes every action at once.
        /// </summary>
        public void End()
        {
            // ウェイト中にパラパラ送りを飛ばすと消えない不具合を解消
            if (m_isActive == false && m_waitTime> 0f)
            {
                // An element still waiting on a delay is shown immediately; otherwise it would
                // stay hidden.
                m_isActive = true;
                setActive(m_isActive);
                setWhite();
            }

            // Full alpha is set first, so later fade cases only need to delete or leave the
            // element as it is.
            setAlpha(1f);

            // テロップ進行中は終了しない
            if (m_objKind == OBJECT_KIND.OBJECT_KIND_TELOP || m_objKind == OBJECT_KIND.OBJECT_KIND_SERIF)
            {
                // Shows the whole message and marks typing as complete.
                if (m_Text != null && m_messageLength != m_messageLengthMax)
                {
                    m_Text.SetString(m_message);
                    m_messageLength = m_messageLengthMax;
                }
            }

            List<Action> action_list = m_actionList;
            if( action_list == null)
                return;

            foreach(Action pAction in action_list)
            {
                switch (pAction.m_actionKind)
                {
                    // 指定場所に移動するだけ
                    case ACTION_KIND.ACTION_KIND_MOVE:
                        {
                            // Sets the target as the new home slot and places the element there.
                            int endPointNo = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0); // 指定の場所
                            m_defoPos = endPointNo;
                            Vector3 endPos = getDefPos(endPointNo);
                            setPosition(endPos);
                            pAction.m_end = true;
                            break;
                        }
                        // 指定場所に移動するだけ
                    case ACTION_KIND.ACTION_KIND_MOVE_POINT:
                        {
                            float posx = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0);
                            float posy = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 1);

                            Vector3 position = new Vector3(posx, posy, m_localPosition.z);
                            setPosition(position);
                            pAction.m_end = true;
                            break;
                        }

                    case ACTION_KIND.ACTION_KIND_RIGHT_ROTATE:
                        {
                            // Snaps straight to the final angle. The right rotation's angle is
                            // negated, as it is in Update.
                            int angle = -1 * pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0); // to angle
                            setRotate(angle);
                            pAction.m_end = true;
                            break;
                        }
                        // 左回転
                    case ACTION_KIND.ACTION_KIND_LEFT_ROTATE:
                        {
                            int angle = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0); // to angle
                            setRotate(angle);
                            pAction.m_end = true;
                            break;
                        }
                        // 方向指示移動で出てくる
                    case ACTION_KIND.ACTION_KIND_MOVE_IN:
                        {
                            // MOVE_IN finishes at the home slot. JUMP below also lands on it.
                            Vector3 defPos = getDefPos(m_defoPos);
                            setPosition(defPos);
                            pAction.m_end = true;
                            break;
                        }
                        // 方向指示移動で画面外に出ていく
                    case ACTION_KIND.ACTION_KIND_MOVE_OUT:
                        {
                            // 途中でキャンセルして一気に移動して欲しい
                            Delete();

                            break;
                        }
                        //拡大縮小
                    case ACTION_KIND.ACTION_KIND_ZOOM:
                        {
                            // Sets the target scale from parameter 1; ZOOM_IN below ends at 1.
                            float zoom = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 1);
                            zoom = zoom * 0.01f; // 100%→1.0f

                            setScale(zoom, zoom);
                            break;
                        }
                    // 指定サイズから大きくZOOM_IN
                    case ACTION_KIND.ACTION_KIND_ZOOM_IN:
                        {
                            setScale(1, 1);
                            break;
                        }
                    // 指定サイズから小さくズームアウト
                    case ACTION_KIND.ACTION_KIND_SMALL_OUT:
                        {
                            // Outgoing kinds (SMALL_OUT here, MOVE_OUT above and FADE_OUT below)
                            // delete the element instead of animating it away.
                            Delete();
                            break;
                        }
                    // 揺れ
                    case ACTION_KIND.ACTION_KIND_SHAKE:
                        {
                            // A timed shake clears its offset. An endless shake takes one more
                            // step, so the element keeps a jitter offset.
                            int point = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0);
                            float shake_time = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 1);

                            if (shake_time > 0)
                            {
                                m_localAddPosition = new Vector3(0f, 0f, 0f);

                                if (m_Animation != null)
                                    m_Animation.gameObject.transform.localPosition =m_localPosition + m_localAddPosition;
                                if (m_Image != null)
                                    m_Image.transform.localPosition = m_localPosition + m_localAddPosition;
                            }
                            else
                            {
                                // 解除していないと永久に動く
                                pAction.m_timer_s += Time.deltaTime;

                                if (pAction.m_timer_s >= 0.02f) // 次の揺れ振り時間
                                {
                                    pAction.m_count++;
                                    pAction.m_timer_s = 0;
                                }

                                setShake(pAction.m_count, point);
                            }

                            break;
                        }
                    //透明度指定
                    case ACTION_KIND.ACTION_KIND_ALPHA:
                        {
                            // Applies the fixed alpha percentage last, so it overrides the full
                            // alpha set at the start.
                            float alpha = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0);
                            setAlpha(alpha * 0.01f);
                            break;
                        }
                    case ACTION_KIND.ACTION_KIND_JUMP:
                        {
                            Vector3 defPos = getDefPos(m_defoPos);
                            setPosition(defPos);
                            break;
                        }
                    // FadeIn
                    case ACTION_KIND.ACTION_KIND_FADE_IN:
                        {
                            setAlpha(1f);
                            break;
                        }
                    // FadeOut
                    case ACTION_KIND.ACTION_KIND_FADE_OUT:
                        {
                            // A fade-out ends by deleting the element's objects.
                            Delete();
                            break;
                        }
                    // グレー中
                    case ACTION_KIND.ACTION_KIND_GRAY_IN:
                        {
                            setGray();
                            break;
                        }
                    //priority指定
                    case ACTION_KIND.ACTION_KIND_PRIORITY:
                        {
                            // The priority is applied again so the final z matches the action.
                            int priority = pAction.getActionParam(pAction.m_actionKind, pAction.m_statusList, 0);
                            setPriority(priority);
                            break;
                        }
                }
            }
        }


        /// <summary>
        /// Cancels the remaining actions, uses up one tap and dims the element.
        /// </summary>
        public void Tap()
        {
            // Clearing the shared list means later Update and End calls do nothing for this
            // element. It also empties the caller's list.
            m_actionList.Clear();   // タップされたらキャンセルして一気に終わらせたい

            // The countdown stops at 0, and the visuals are destroyed on the tap that reaches it.
            if (m_endTapNo > 0)
            {
                m_endTapNo--;
                if (m_endTapNo <= 0)
                {
                    if (m_Animation != null)
                    {
                        Destroy(m_Animation.gameObject);
                        m_Animation = null;
                    }
                    if (m_Image != null)
                    {
                        DestroyObject(m_Image);
                        m_Image = null;
                    }
                    if (m_Text != null)
                    {
                        Destroy(m_Text.gameObject);
                        m_Text = null;
                    }
                }
            }

            // Elements already gray, background elements, fades and never-gray elements keep their
            // colour on a tap.
            if (m_isGray || m_isBG || m_isFade || m_isNeverGray)
            {
                // None
            }
            else
            {
                setGray();      // タップすると暗く
            }
        }

        /// <summary>
        /// Dims a bubble or sprite to 40 % of its base tint, keeps the current alpha, and pushes it
        /// back in draw order.
        /// </summary>
        public void setGray()
        {
            // Calls while already gray, or while hidden by a delay, are ignored. Update calls
            // setWhite after a delay ends.
            if (m_isGray)
                return;

            if (m_isActive == false)
                return;

            m_isGray = true;

            // Example: a white base tint becomes (0.4, 0.4, 0.4, a), where a is the renderer's
            // current alpha.
            float gray = 0.4f;

            if (m_objKind == OBJECT_KIND.OBJECT_KIND_SERIF)
            {
                Color color = new Color(gray * m_color.r, gray * m_color.g, gray * m_color.b, 1f);

                if (m_Image != null)
                {
                    color = new Color(gray * m_color.r, gray * m_color.g, gray * m_color.b, m_Image.GetComponent<SpriteRenderer>().color.a);
                }

                // Bubbles move to priority −8 and sprites to −3. setWhite does not restore the
                // earlier priority.
                int pri = -8;
                setPriority(pri);

                if (m_Image)
                    m_Image.GetComponent<SpriteRenderer>().color = color;
            }
            else if (m_objKind == OBJECT_KIND.OBJECT_KIND_IMAGE)
            {
                Color color = new Color(gray * m_color.r, gray * m_color.g, gray * m_color.b, 1f);

                if (m_Image != null)
                {
                    color = new Color(gray * m_color.r, gray * m_color.g, gray * m_color.b, m_Image.GetComponent<SpriteRenderer>().color.a);
                }

                int pri = -3;
                setPriority(pri);

                if (m_Image)
                    m_Image.GetComponent<SpriteRenderer>().color = color;
            }
        }



        /// <summary>
        /// Writes back the base tint saved in m_color, which includes its original alpha, and
        /// clears the gray flag. It does nothing when the element is not gray or is hidden.
        /// </summary>
        public void setWhite()
        {
            if (!m_isGray)
                return;

            if (m_isActive == false)
                return;

            m_isGray = false;

            if (m_objKind == OBJECT_KIND.OBJECT_KIND_SERIF)
            {
                if (m_Image)
                    m_Image.GetComponent<SpriteRenderer>().color = m_color;
            }
            else if (m_objKind == OBJECT_KIND.OBJECT_KIND_IMAGE)
            {
                if (m_Image)
                    m_Image.GetComponent<SpriteRenderer>().color = m_color;
            }
        }

        /// <summary>
        /// The flag lasts for the element's lifetime; Reset is the only code here that clears it.
        /// </summary>
        public void setNeverGray()
        {
            m_isNeverGray = true;
        }

        // 配置場所取得
        public Vector3 getDefPos(int no)
        {
            // Accepts any int. Values outside DEMO_POSITION fall through to (0,0,0).
            DEMO_POSITION pos = (DEMO_POSITION)no;

            // Column spacing is one sixth of the area width minus 5. For example, width 1280 gives
            // 208.33, so slot 1 is (−208.33, 140, 0), and with m_isNavi set it is (−208.33, 280,
            // 0).
            float buf = m_Position.x / 6f - 5f;
            float high = 140f;
            if (m_isNavi)
                high = 280f;

            switch (pos)
            {
                case DEMO_POSITION.DEMO_POSITION_0:
                    {
                        return new Vector3(-buf * 2f, high, 0f);
                    }
                case DEMO_POSITION.DEMO_POSITION_1:
                    {
                        return new Vector3(-buf, high, 0f);
                    }
                case DEMO_POSITION.DEMO_POSITION_2:
                    {
                        return new Vector3(0f, high, 0f);
                    }
                case DEMO_POSITION.DEMO_POSITION_3:
                    {
                        return new Vector3(buf, high, 0f);
                    }
                case DEMO_POSITION.DEMO_POSITION_4:
                    {
                        return new Vector3(buf * 2f, high, 0f);
                    }
                case DEMO_POSITION.DEMO_POSITION_5:
                    {
                        return new Vector3(-buf * 2f, 0f, 0f);
                    }
                case DEMO_POSITION.DEMO_POSITION_6:
                    {
                        return new Vector3(-buf, 0f, 0f);
                    }
                case DEMO_POSITION.DEMO_POSITION_7:
                    {
                        return new Vector3(0f, 0f, 0f);
                    }
                case DEMO_POSITION.DEMO_POSITION_8:
                    {
                        return new Vector3(buf, 0f, 0f);
                    }
                case DEMO_POSITION.DEMO_POSITION_9:
                    {
                        return new Vector3(buf * 2f, 0f, 0f);
                    }
                case DEMO_POSITION.DEMO_POSITION_10:
                    {
                        return new Vector3(-buf * 2f, -high, 0f);
                    }
                case DEMO_POSITION.DEMO_POSITION_11:
                    {
                        return new Vector3(-buf, -high, 0f);
                    }
                case DEMO_POSITION.DEMO_POSITION_12:
                    {
                        return new Vector3(0f, -high, 0f);
                    }
                case DEMO_POSITION.DEMO_POSITION_13:
                    {
                        return new Vector3(buf, -high, 0f);
                    }
                case DEMO_POSITION.DEMO_POSITION_14:
                    {
                        return new Vector3(buf * 2f, -high, 0f);
                    }
                case DEMO_POSITION.DEMO_POSITION_100:
                    {
                        // Off-screen slots depend on getWidth and getHigh, which depend on the
                        // current kind and sprite size. An animation uses only half the area size.
                        return new Vector3(-getWidth(), getHigh(), 0f);
                    }
                case DEMO_POSITION.DEMO_POSITION_110:
                    {
                        return new Vector3(0f, getHigh(), 0f);
                    }
                case DEMO_POSITION.DEMO_POSITION_120:
                    {
                        return new Vector3(getWidth(), getHigh(), 0f);
                    }
                case DEMO_POSITION.DEMO_POSITION_130:
                    {
                        return new Vector3(-getWidth(), 0f, 0f);
                    }
                case DEMO_POSITION.DEMO_POSITION_140:
                    {
                        return new Vector3(getWidth(), 0f, 0f);
                    }
                case DEMO_POSITION.DEMO_POSITION_150:
                    {
                        return new Vector3(-getWidth(), -getHigh(), 0f);
                    }
                case DEMO_POSITION.DEMO_POSITION_160:
                    {
                        return new Vector3(0f, -getHigh(), 0f);
                    }
                case DEMO_POSITION.DEMO_POSITION_170:
                    {
                        return new Vector3(getWidth(), -getHigh(), 0f);
                    }
            }

            // Unknown slot numbers resolve to the origin, the same point as slot 7.
            return new Vector3(0f, 0f, 0f);
        }

    };
}
