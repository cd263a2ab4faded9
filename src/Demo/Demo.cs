using UnityEngine;
using System.IO;

using System.Collections.Generic;
using UnityEngine.UI;
using PRIROVEL.Engine;

namespace Demo
{
    public class Demo : PFScene
    {
        // 定義
        private const int m_defTapNo = 2;

        public enum DEMO_KIND
        {
            DEMO_KIND_NORMAL = 0,
            DEMO_KIND_BATTLE,
            DEMO_KIND_QUEST,
            DEMO_KIND_NAVI,
            DEMO_KIND_MAP,
            DEMO_KIND_TEST,
        }

        // 各種パラムファイル
        private List<demoCommand> m_demoCommandList;
        private List<demoCommand> m_nowCommandList;
        private List<demoObject> m_demoObjectList;
        private List<soundObject> m_soundObjectList;
        private DEMO_KIND m_demoKind;

        // メインステップ
        private enum DEMO_STEP
        {
            DEMO_STEP_INIT = 0,     // 初期化
            DEMO_STEP_LOAD,         // 読み込みチェック
            DEMO_STEP_SCRIPT_LOAD,		// 先読み込み(テキストファイルのチェック)
            DEMO_STEP_SCRIPT_LOAD_END,	// ダブりチェックなど
            DEMO_STEP_FADE_IN,      // フェードイン
            DEMO_STEP_LIST_READY,   // プレイリストの準備
            DEMO_STEP_PROCESS_READY,            // 解析データ準備
            DEMO_STEP_UPDATE_PROCESS,           // 解析データ実行
            DEMO_STEP_UNLOAD,        // アンロード
            DEMO_STEP_FADE_OUT,     // フェードアウト
            DEMO_STEP_END,          // 終了
        };

        private DEMO_STEP m_step;

        // サブステップ
        private enum DEMO_SUB_STEP
        {
            DEMO_SUB_STEP_PROCESS_INIT = 0,    // 処理初期化
            DEMO_SUB_STEP_TURN_INIT,           // ターン初期化
            DEMO_SUB_STEP_TURN_UPDATE,         // ターン実行
            DEMO_SUB_STEP_TURN_END,            // ターン終了
            DEMO_SUB_STEPPROCESS_END,          // 処理終了
            DEMO_SUB_STEPPROCESS_WAIT,         // 処理待ち
        };

        private DEMO_SUB_STEP m_subStep;

        // その他変数
        private int m_serialNo;           // シリアル番号
        private int m_TurnNo;             // 現在のターンNo
        private int m_maxTurnNo;          // 最大ターン数
        private int m_ProcessNo;          // 現在の処理No
        private int m_maxProcessNo;       // 最大処理No
        private int m_priority;           // 表示先後順
        private int m_lastSerifPos;       // セリフの位置
        private float m_timer;          // 待ちタイマー

        // ロード数
        private int m_textureLoadMax;         // ロード最大数
        private int m_textureLoadCnt;         // ロード済み数
        private int m_animeLoadMax;         // ロード最大数
        private int m_animeLoadCnt;         // ロード済み数

        // デモ名
        public string m_DemoName;
        public string m_DemoFileName;

        // デモリスト
        private string[] m_DemoList = null;

        // 親
        public GameObject m_Parent;

        // 途中黒塗り用
        private List<GameObject> m_backBlackList;

        // カーソル
        private GameObject m_cursor;
        private Vector3 m_cursorPosition;
        private float m_cursorAddY;

        // アクション中
        private bool m_isAction;

        // デモ用UIオブジェクト
        private GameObject m_demoUIObject;
        private GameObject m_skipButton;
        private GameObject m_skipButtonButton;
        private GameObject m_naviBackImage;

        // デバッグ用のテキスト
        private GameObject m_debugText;

        // タップされた
        private bool m_isTap;

        // スキップボタン
        private bool m_isSkip;

        private TouchHandler m_Touch;

        // デモ情報
        public TextAsset m_stageTextAsset;		// ステージテキストアセット
        public string m_stageData;				// ステージデータ

        // ラッパー用記録
        static string m_SetFileName;
        static string m_SetDemoName;
        static int m_SetDemoKind;

        // デモ終わりのフラグ
        static bool m_IsEndDemo;

        static bool m_IsNaviFadeoutEndDemo;

        // 再生リスト情報
        private int m_listIndex;
        private bool m_isDucking;

        private GameObject m_closeButton;
        private int m_addPriority;
        private string m_filePath_s = "./Assets/AssetBundleData/Demo/DemoScript/Resources";


        // フェード用
        private float m_alpha;

        // 記録用再生リスト
        static List<playListData> m_PlayList = new List<playListData>();

        // 終了コード
        static int m_outTurnNo = 0;
        static Dictionary<string, int> acm;

        /// <summary>
        /// パラメータを設定
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <param name="demoName">ハッシュ名</param>
        /// <param name="kind">デモ種類</param>
        public static void SetParam(string fileName, string demoName, DEMO_KIND kind = DEMO_KIND.DEMO_KIND_NORMAL)
        {
            m_outTurnNo = 0;
            m_SetDemoName = demoName;
            m_SetFileName = fileName;
            m_SetDemoKind = (int)kind;

            m_PlayList.Clear();
        }

        public static void SetFadeOutBGM()
        {
            // Only music category 0 is muted and paused, over 1000 ms. If it is already silent,
            // nothing changes.
            if (DNSound.GetCategoryVolume(0) > 0)
            {
                SoundManager.SetCategoryVolume(0, 0, 0);
                SoundManager.OnPauseCategory(0, 1000);
            }
        }

        /// <summary>
        /// プレイリストを初期化
        /// </summary>
        public static void ResetPlayeList()
        {
            m_PlayList.Clear();
        }

        /// <summary>
        /// プレイリストを設置
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <param name="keyName">ハッシュ名</param>
        public static void AddPlayeList(string fileName, string keyName)
        {
            playListData addData = new playListData();
            addData.fileName = fileName;
            addData.keyName = keyName;
            addData.isPlay = false;
            m_PlayList.Add(addData);
        }

        public static void SetKind(DEMO_KIND kind = DEMO_KIND.DEMO_KIND_NORMAL)
        {
            m_SetDemoKind = (int)kind;
        }

        /// <summary>
        /// デモ終わったのかをチェック
        /// </summary>
        /// <returns></returns>
        public static bool IsEndDemo()
        {
            return m_IsEndDemo;
        }

        public static bool IsNaviFadeoutEndDemo()
        {
            return m_IsNaviFadeoutEndDemo;
        }

        /// <summary>
        /// デモの種類を返す
        /// </summary>
        /// <returns>デモ種類</returns>
        public static DEMO_KIND GetDemoKind()
        {
            return (DEMO_KIND)m_SetDemoKind;
        }

        /// <summary>
        /// デモを強制終了させます
        /// </summary>
        public static void OnClose()
        {
            m_IsEndDemo = false;
            m_IsNaviFadeoutEndDemo = false;

            CameraUtil.Init();
            GameObject demoCanvas = GameObject.Find("DemoUICanvas(Clone)");
            if (demoCanvas != null)
            {
                // すべてのchildをアクティブをfalseにし、Destroyする
                foreach (Transform child in demoCanvas.transform)
                {
                    child.gameObject.SetActive(false);
                    GameObject.Destroy(child.gameObject);
                }
                GameObject.Destroy(demoCanvas);
            }

			LoadIndicator.Instance.Hide(false);
			ResourceManager.Instance.Unload("Demo");
			PFSceneManager.Instance.UnloadScene("Demo");
        }

        /// <summary>
        /// 現在のデモの開始直後のステップを返す
        /// </summary>
        /// <returns></returns>
        public static int GetStep()
        {
            return m_outTurnNo;
        }

        // 最初のセットアップ
        private void Reset()
        {
            m_demoKind = DEMO_KIND.DEMO_KIND_NORMAL;
            m_step = DEMO_STEP.DEMO_STEP_INIT;
            m_subStep = DEMO_SUB_STEP.DEMO_SUB_STEP_PROCESS_INIT;
            m_serialNo = 0;
            m_TurnNo = 0;
            m_ProcessNo = 0;
            m_demoCommandList = new List<demoCommand>();
            m_nowCommandList = new List<demoCommand>();
            m_demoObjectList = new List<demoObject>();
            m_backBlackList = new List<GameObject>();
            m_soundObjectList = new List<soundObject>();

            m_maxTurnNo = 0;
            m_maxProcessNo = 0;
            m_priority = 0;
            m_lastSerifPos = 0;
            m_timer = 0.0f;

            m_textureLoadMax = 0;
            m_textureLoadCnt = 0;
            m_animeLoadMax = 0;
            m_animeLoadCnt = 0;

            // テスト用
            m_DemoName = "DemoTest01";
            m_DemoFileName = "DemoTest";

            m_isAction = false;
            m_isTap = false;
            m_isSkip = false;

            m_cursor = null;
            m_cursorPosition = new Vector3(0.0f, 0.0f, 0.0f);
            m_cursorAddY = 0.0f;

            m_isDucking = false;
            m_listIndex = 0;

            m_alpha = 0.0f;

            m_debugText = null;

            m_addPriority = 0;

            m_closeButton = null;

            m_IsEndDemo = false;
            m_IsNaviFadeoutEndDemo = false;
        }

        // Use this for initialization
        void Start()
        {
            Reset();
            CameraUtil.Init();
        }

        private void setDemoList()
        {
            string searchFile = "*.txt";
            // This reads the editor asset folder with a Windows "\" separator, so names are
            // shortened only for paths of that form.
            m_DemoList = Directory.GetFiles(m_filePath_s, searchFile);

            if (m_DemoList.Length > 0)
            {
                // ファイルパスと拡張子を除去する
                string[] temp = new string[m_DemoList.Length];
                int i = 0;
                foreach (string path in m_DemoList)
                {
                    string tempString = path.Replace(m_filePath_s + "\\", string.Empty);
                    temp[i] = tempString.Replace(".txt", string.Empty);
                    i++;
                }
                m_DemoList = temp;
            }
        }

        /// <summary>
        /// Only a released touch counts as a tap, so holding a finger down does not advance the
        /// demo.
        /// </summary>
        private void TouchFunc(TouchInfo _info)
        {
            if (_info.TouchType == TouchEventType.Ended)
                m_isTap = true;
        }

        /// <summary>
        /// A tap is used once. Reading it clears it, so one tap advances one step.
        /// </summary>
        private bool isTap()
        {
            if (m_isTap)
            {
                m_isTap = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// The black sprites use the kind's darkness times the fade alpha: battle 0.7, map 0.5,
        /// navi 0, others 1. The skip button and cursor use the plain fade alpha.
        /// </summary>
        private void setChildColor()
        {
            float alpha = m_alpha;
            if (m_demoKind == DEMO_KIND.DEMO_KIND_BATTLE)
            {
                alpha = m_alpha * 0.7f;
            }
            else if (m_demoKind == DEMO_KIND.DEMO_KIND_NAVI)
            {
                alpha = m_alpha * 0.0f;
            }
            else if (m_demoKind == DEMO_KIND.DEMO_KIND_MAP)
            {
                alpha = m_alpha * 0.5f;
            }

            Color blackColor = new Color(0.0f, 0.0f, 0.0f, alpha);
            Color allColor = new Color(1.0f, 1.0f, 1.0f, m_alpha);

            // 全部の子にも適用する
            foreach (GameObject child in m_backBlackList)
            {
                if (child != null)
                {
                    child.GetComponent<SpriteRenderer>().color = blackColor;
                }
            }

            if (m_skipButton != null)
            {
                // ナビではスキップボタンを出さない
                if (m_demoKind == DEMO_KIND.DEMO_KIND_NAVI)
                {
                    m_skipButton.SetActive(false);
                }
                else
                {
                    m_skipButton.SetActive(true);
                }
                GameObject button = m_skipButton.transform.FindChild("SkipButton").gameObject;
                button.GetComponent<Image>().color = allColor;
            }

            if (m_cursor != null)
            {
                m_cursor.GetComponent<Image>().color = allColor;
            }
        }

        // Update is called once per frame
        private void Update()
        {
            // step によってローディング後の動作を進める
            updateDemo();

            // 見た目を更新
            updateDemoView();

            if (m_Touch != null)
                m_Touch.Update();

            // The skip button is disabled while the "DummyIndicator" scene is open.
            if (m_skipButtonButton != null)
            {
                if (PFSceneManager.Instance.GetScene("DummyIndicator") != null)
                {
                    m_skipButtonButton.GetComponent<Button>().interactable = false;
                }
                else
                {
                    m_skipButtonButton.GetComponent<Button>().interactable = true;
                }
            }
        }
        // コマンド初期化
        private void commandInit(demoCommand command)
        {
            // オブジェクトの初期化
            demoObject srvObject = null;
            string srvObjectName = command.m_name;
            if (command.m_commandKind == COMMAND_KIND.COMMAND_KIND_ANIME ||
                command.m_commandKind == COMMAND_KIND.COMMAND_KIND_IMAGE ||
                command.m_commandKind == COMMAND_KIND.COMMAND_KIND_ENTRY_IMAGE ||
                command.m_commandKind == COMMAND_KIND.COMMAND_KIND_ENTRY_ANIME ||
                command.m_commandKind == COMMAND_KIND.COMMAND_KIND_SERIF)
            {
                // Visual commands with neither a name nor an image do nothing.
                if (command.m_name == string.Empty && command.m_imageName == string.Empty)
                {
                    return;
                }
            }

            bool isExist = m_demoObjectList.Exists(x => x.getName() == srvObjectName);
            demoObject srObject = null;
            if (isExist)
            {
                // 既存の制御に回す
                srObject = m_demoObjectList.Find(x => x.getName() == srvObjectName);

                if (m_demoKind == DEMO_KIND.DEMO_KIND_NAVI)
                {
                    srObject.SetNavi(true);
                }
            }
            else
            {
                srvObject = new demoObject();

                if (m_demoKind == DEMO_KIND.DEMO_KIND_NAVI)
                {
                    srvObject.SetNavi(true);
                }
            }

            // Every object is sized from the parent canvas rectangle, so m_Parent must already be
            // set by DEMO_STEP_INIT.
            RectTransform parentRectTransform = m_Parent.GetComponent<RectTransform>();
            Vector2 rectSize = new Vector2(parentRectTransform.rect.width, parentRectTransform.rect.height);

            switch (command.m_commandKind)
            {

                case COMMAND_KIND.COMMAND_KIND_ANIME:
                    // 通常表示
                    if (isExist == false)
                    {
                        // isDelete 2 marks an unnamed object to be removed when its animation or
                        // action ends. A named object stays on screen until a delete command, so a
                        // later command can reach it by name.
                        int isDelete = -1;
                        if (srvObjectName == string.Empty)
                        {
                            string serialNo = command.m_serialNo.ToString();
                            srvObjectName = "Animation" + serialNo;
                            isDelete = 2; // アニメーションの終わりで消す
                        }

                        srvObject.SetParam(command.m_turnNo, srvObjectName, rectSize, command.m_defoPos, command.m_actionList, isDelete);
                        srvObject.SetAnimation(this.gameObject, command.m_imageName);
                        // The draw order goes down by one for each command in the same turn. Later
                        // commands in a turn are drawn on top. Fades use -119 and backgrounds use
                        // -1, which keeps them at the ends of the range.
                        srvObject.setPriority(-13 - m_addPriority);
                        srvObject.Init();
                        m_demoObjectList.Add(srvObject);
                    }
                    else // 編集状態に置く
                    {
                        srObject.SetParam(command.m_turnNo, srvObjectName, rectSize, command.m_defoPos, command.m_actionList);
                        srObject.SetAnimation(this.gameObject, command.m_imageName);
                        srObject.setPriority(-13 - m_addPriority);
                        srObject.Init();
                    }
                    break;

                case COMMAND_KIND.COMMAND_KIND_IMAGE:
                    // 通常表示

                    // この中にいれる
                    if (isExist == false)
                    {
                        int isDelete = -1;
                        if (srvObjectName == string.Empty)
                        {
                            string serialNo = command.m_serialNo.ToString();
                            srvObjectName = "Image" + serialNo;
                            isDelete = 2; // 計算後に画像が終わりで消す
                        }

                        srvObject.SetParam(command.m_turnNo, srvObjectName, rectSize, command.m_defoPos, command.m_actionList, isDelete);
                        srvObject.SetImage(this.gameObject, command.m_imageName);
                        srvObject.setPriority(-13 - m_addPriority);
                        srvObject.Init();
                        srvObject.setWhite();
                        m_demoObjectList.Add(srvObject);

                    }
                    else // 編集状態に置く
                    {
                        srObject.SetParam(command.m_turnNo, srvObjectName, rectSize, command.m_defoPos, command.m_actionList);
                        srObject.SetImage(this.gameObject, command.m_imageName);
                        srObject.setPriority(-13 - m_addPriority);
                        srObject.Init();
                        srObject.setWhite();
                    }

                    break;
                case COMMAND_KIND.COMMAND_KIND_ENTRY_IMAGE:
                    // An entry object needs a name, because it is created and marked for deletion
                    // at once. It is only reached later, by name, through another command.
                    if (srvObjectName == string.Empty)
                    {
                        return;
                    }

                    // この中にいれて、消す
                    if (isExist == false)
                    {
                        int isDelete = -1;
                        srvObject.SetParam(command.m_turnNo, srvObjectName, rectSize, command.m_defoPos, command.m_actionList, isDelete);
                        srvObject.SetImage(this.gameObject, command.m_imageName);
                        srvObject.setPriority(-13 - m_addPriority);
                        srvObject.Init();
                        srvObject.setWhite();
                        // リストへの参照を追加
                        m_demoObjectList.Add(srvObject);

                        // 削除
                        srvObject.Delete();
                    }
                    else // 編集状態に置く
                    {
                        srObject.SetParam(command.m_turnNo, srvObjectName, rectSize, command.m_defoPos, command.m_actionList);
                        srObject.SetImage(this.gameObject, command.m_imageName);
                        srObject.setPriority(-13 - m_addPriority);
                        srObject.Init();
                        srObject.setWhite();
                        // 削除
                        srObject.Delete();
                    }

                    break;
                case COMMAND_KIND.COMMAND_KIND_ENTRY_ANIME:
                    if (srvObjectName == string.Empty)
                    {
                        return;
                    }

                    // この中にいれて、消す
                    if (isExist == false)
                    {
                        int isDelete = -1;
                        srvObject.SetParam(command.m_turnNo, srvObjectName, rectSize, command.m_defoPos, command.m_actionList, isDelete);
                        srvObject.SetAnimation(this.gameObject, command.m_imageName);
                        srvObject.setPriority(-13 - m_addPriority);
                        srvObject.Init();
                        // リストへの参照を追加
                        m_demoObjectList.Add(srvObject);

                        // 削除
                        srvObject.Delete();
                    }
                    else // 編集状態に置く
                    {
                        srObject.SetParam(command.m_turnNo, srvObjectName, rectSize, command.m_defoPos, command.m_actionList);
                        srObject.SetAnimation(this.gameObject, command.m_imageName);
                        srObject.setPriority(-13 - m_addPriority);
                        srObject.Init();
                        // 削除
                        srObject.Delete();
                    }
                    break;
                case COMMAND_KIND.COMMAND_KIND_BG:
                    // 通常表示
                    if (isExist == false)
                    {
                        int isDelete = -1;
                        if (srvObjectName == string.Empty)
                        {
                            string serialNo = command.m_serialNo.ToString();
                            srvObjectName = "BG" + serialNo;
                        }

                        srvObject.setBG(true);

                        srvObject.SetParam(command.m_turnNo, srvObjectName, rectSize, command.m_defoPos, command.m_actionList, isDelete);
                        srvObject.SetImage(this.gameObject, command.m_imageName);
                        srvObject.setPriority(-1);
                        srvObject.Init();
                        srvObject.setWhite();
                        // The background gets a zoom action set to its computed fit scale as a
                        // percentage. The zoom runs with 0 as its last value. Example: a fit scale
                        // of 0.98 gives 98.
                        float scale = srvObject.GetBGScale() * 100.0f;
                        // 100%以上にはならないが100%につくらいまでは拡大
                        Action action = new Action();
                        action.m_actionKind = ACTION_KIND.ACTION_KIND_ZOOM;
                        action.m_statusList = new List<int>();
                        action.m_statusList.Add((int)scale);
                        action.m_statusList.Add((int)scale);
                        action.m_statusList.Add(0);
                        srvObject.AddAction(action);
                        m_demoObjectList.Add(srvObject);
                    }
                    else // 編集状態に置く
                    {
                        srObject.SetParam(command.m_turnNo, srvObjectName, rectSize, command.m_defoPos, command.m_actionList);
                        srObject.SetImage(this.gameObject, command.m_imageName);
                        srObject.setPriority(-1);
                        srObject.Init();
                        srObject.setWhite();
                        srObject.setBG(true);
                        float scale = srObject.GetBGScale() * 100.0f;
                        // 100%以上にはならないが100%につくらいまでは拡大
                        Action action = new Action();
                        action.m_actionKind = ACTION_KIND.ACTION_KIND_ZOOM;
                        action.m_statusList = new List<int>();
                        action.m_statusList.Add((int)scale);
                        action.m_statusList.Add((int)scale);
                        action.m_statusList.Add(0);
                        srObject.AddAction(action);
                    }
                    break;

                case COMMAND_KIND.COMMAND_KIND_SERIF:
                    // セリフ
                    int defo_pos = -1;
                    int defoOrg_pos = command.m_defoPos;
                    // With no position given, the balloon slot is looked up from the speaking
                    // character's position. Example: a character at 4 speaks from slot 1, and one
                    // at 12 from slot 7. Positions not in the table leave m_defoPos negative.
                    if (command.m_defoPos < 0)
                    {
                        //位置が指定されていない
                        bool isFind = m_demoObjectList.Exists(x => x.getName() == command.m_chara);
                        if (isFind)
                        {
                            demoObject findObject = m_demoObjectList.Find(x => x.getName() == command.m_chara);
                            defo_pos = findObject.getDefoPos();
                            if (defo_pos == 0)
                            {
                                command.m_defoPos = 3;
                            }
                            else if (defo_pos == 1 ||
                                defo_pos == 2 ||
                                defo_pos == 5 ||
                                defo_pos == 11)
                            {
                                command.m_defoPos = 8;
                            }
                            else if (defo_pos == 3 ||
                                defo_pos == 9 ||
                                defo_pos == 13)
                            {
                                command.m_defoPos = 6;
                            }
                            else if (defo_pos == 4)
                            {
                                command.m_defoPos = 1;
                            }
                            else if (defo_pos == 6 ||
                                defo_pos == 10)
                            {
                                command.m_defoPos = 13;
                            }
                            else if (defo_pos == 8 ||
                                defo_pos == 14)
                            {
                                command.m_defoPos = 11;
                            }
                            else if (defo_pos == 7)
                            {
                                command.m_defoPos = 2;
                            }
                            else if (defo_pos == 12)
                            {
                                command.m_defoPos = 7;
                            }
                        }
                        else
                        {
                            // A speaker with no object on screen, such as a narrator, uses slot 7.
                            command.m_defoPos = 7;
                        }
                    }

                    if (isExist == false)
                    {
                        int isDelete = -1;
                        if (srvObjectName == string.Empty)
                        {
                            string serialNo = command.m_serialNo.ToString();
                            srvObjectName = "Serif" + serialNo;
                            isDelete = 2; // 計算後に画像が終わりで消す
                        }

                        srvObject.SetParam(command.m_turnNo, srvObjectName, rectSize, command.m_defoPos, command.m_actionList, isDelete);
                        srvObject.SetSerif(this.gameObject, command);
                        srvObject.setPriority(-18 - m_addPriority);
                        // 大きさを変えてから横移動させる
                        Action rZoomAction = new Action();
                        rZoomAction.m_actionKind = ACTION_KIND.ACTION_KIND_ZOOM_IN;
                        srvObject.AddAction(rZoomAction);

                        // defoOrg_pos keeps the position as the script wrote it, because m_defoPos
                        // was changed just above. An automatic offset is added only for balloons
                        // that were placed automatically.
                        if (defoOrg_pos < 0)
                        {
                            Action action = setSpeakOffset(srvObject, command, defo_pos);
                            srvObject.AddAction(action);
                        }
                        srvObject.Init();
                        srvObject.setWhite();
                        m_demoObjectList.Add(srvObject);
                    }
                    else
                    {
                        srObject.SetParam(command.m_turnNo, srvObjectName, rectSize, command.m_defoPos, command.m_actionList);
                        srObject.SetSerif(this.gameObject, command);
                        srObject.setPriority(-18 - m_addPriority);
                        // 大きさを変えてから横移動させる
                        Action rZoomAction = new Action();
                        rZoomAction.m_actionKind = ACTION_KIND.ACTION_KIND_ZOOM_IN;
                        srObject.AddAction(rZoomAction);
                        srObject.Init();
                        srObject.setWhite();
                        Action action = setSpeakOffset(srObject, command, defo_pos);
                        srObject.AddAction(action);
                    }

                    // The jump is added to the speaker's own object as an extra turn action. The
                    // empty name and image keep its current name and picture.
                    if (command.m_chara != string.Empty && command.m_isJump > 0)
                    {
                        bool isFind = m_demoObjectList.Exists(x => x.getName() == command.m_chara);
                        // 話しているキャラを飛び跳ねさせる
                        if (isFind)
                        {
                            demoObject findObject = m_demoObjectList.Find(x => x.getName() == command.m_chara);
                            List<Action> addActionList = new List<Action>();
                            Action action = new Action();
                            action.m_actionKind = ACTION_KIND.ACTION_KIND_JUMP;
                            addActionList.Add(action);
                            findObject.SetParam(command.m_turnNo, string.Empty, rectSize, -1, addActionList, -1);
                            findObject.SetImage(this.gameObject, string.Empty);
                            findObject.setPriority(-13 - m_addPriority);
                            findObject.Init();
                            findObject.setWhite();
                        }
                    }
                    break;

                case COMMAND_KIND.COMMAND_KIND_TELOP:
                    // テロップ
                    if (command.m_defoPos < 0)
                    {
                        int lastserifPos = m_lastSerifPos;
                        if(lastserifPos == 7)
                        {
                            command.m_defoPos = 12;
                        }
                        else
                        {
                            command.m_defoPos = 12;
                        }
                    }
                    // この中にいれる
                    if (isExist == false)
                    {
                        int isDelete = -1;
                        if (srvObjectName == string.Empty)
                        {
                            string serialNo = command.m_serialNo.ToString();
                            srvObjectName = "Telop" + serialNo;
                            isDelete = 1; // 計算後に画像が終わりで消す
                        }
                        srvObject.SetParam(command.m_turnNo, srvObjectName, rectSize, command.m_defoPos, command.m_actionList, isDelete);
                        srvObject.SetTelop(this.gameObject, command);
                        srvObject.setPriority(-18);
                        srvObject.Init();
                        m_demoObjectList.Add(srvObject);
                    }
                    else
                    {
                        srObject.SetParam(command.m_turnNo, srvObjectName, rectSize, command.m_defoPos, command.m_actionList);
                        srObject.SetTelop(this.gameObject, command);
                        srObject.setPriority(-18);
                        srObject.Init();
                    }
                    break;

                case COMMAND_KIND.COMMAND_KIND_FADEIN:

                    if (isExist == false)
                    {
                        int isDelete = -1;
                        if (srvObjectName == string.Empty)
                        {
                            // All fades share the object name "Fade". A fade-in and a fade-out in
                            // one scene reuse the same object.
                            srvObjectName = "Fade";
                        }

                        srvObject.SetParam(command.m_turnNo, srvObjectName, rectSize, command.m_defoPos, command.m_actionList, isDelete);
                        srvObject.SetFade(this.gameObject, command);
                        srvObject.setPriority(-119);
                        // アクションを登録
                        Action action = new Action();
                        // FADEIN uses a FADE_OUT action and FADEOUT uses a FADE_IN action. The
                        // fade object is a cover, so the cover fading out is the scene fading in.
                        action.m_actionKind = ACTION_KIND.ACTION_KIND_FADE_OUT;
                        action.m_statusList = new List<int>();
                        action.m_statusList.Add((int)command.m_time);
                        srvObject.AddAction(action);
                        srvObject.Init();
                        m_demoObjectList.Add(srvObject);
                    }
                    else // 編集状態に置く
                    {
                        srObject.SetParam(command.m_turnNo, srvObjectName, rectSize, command.m_defoPos, command.m_actionList);
                        srObject.SetFade(this.gameObject, command);
                        srObject.setPriority(-119);
                        // アクションを追加
                        Action action = new Action();
                        action.m_actionKind = ACTION_KIND.ACTION_KIND_FADE_OUT;
                        action.m_statusList = new List<int>();
                        action.m_statusList.Add((int)command.m_time);
                        srObject.AddAction(action);
                        srObject.Init();
                    }
                    break;

                case COMMAND_KIND.COMMAND_KIND_FADEOUT:

                    if (isExist == false)
                    {
                        int isDelete = -1;
                        if (srvObjectName == string.Empty)
                        {
                            srvObjectName = "Fade";
                        }

                        srvObject.SetParam(command.m_turnNo, srvObjectName, rectSize, command.m_defoPos, command.m_actionList, isDelete);
                        srvObject.SetFade(this.gameObject, command);
                        srvObject.setPriority(-119);
                        srvObject.Init();
                        // アクションを登録
                        Action action = new Action();
                        action.m_actionKind = ACTION_KIND.ACTION_KIND_FADE_IN;
                        action.m_statusList = new List<int>();
                        action.m_statusList.Add((int)command.m_time);
                        srvObject.AddAction(action);
                        srvObject.Init();
                        m_demoObjectList.Add(srvObject);
                    }
                    else // 編集状態に置く
                    {
                        srObject.SetParam(command.m_turnNo, srvObjectName, rectSize, command.m_defoPos, command.m_actionList);
                        srObject.SetFade(this.gameObject, command);
                        srObject.setPriority(-119);
                        // アクションを追加
                        Action action = new Action();
                        action.m_actionKind = ACTION_KIND.ACTION_KIND_FADE_IN;
                        action.m_statusList = new List<int>();
                        action.m_statusList.Add((int)command.m_time);
                        srObject.AddAction(action);
                        srObject.Init();
                    }
                    break;

                case COMMAND_KIND.COMMAND_KIND_DELETE:
                    // 指定オブジェクトを消す
                    if (isExist == true)
                    {
                        srObject.Delete();
                    }
                    break;

                case COMMAND_KIND.COMMAND_KIND_ALLDELETE:
                    // 全オブジェクトを消す 背景とフェード以外
                    foreach (var obj in m_demoObjectList)
                    {
                        // Backgrounds and the fade cover survive [alldelete], so the screen does
                        // not flash to empty.
                        if (obj.isBG() == false && obj.isFade() == false)
                        {
                            obj.Delete();
                        }
                    }
                    break;

                case COMMAND_KIND.COMMAND_KIND_DELETEBG:
                    // 背景を消す
                    foreach (var obj in m_demoObjectList)
                    {
                        if (obj.isBG() == true)
                        {
                            obj.Delete();
                        }
                    }
                    break;

                case COMMAND_KIND.COMMAND_KIND_WAIT:
                    // 待ち時間を設定する
                    float waitTimer = command.m_time * 0.001f;
                    m_timer = waitTimer;
                    break;

                case COMMAND_KIND.COMMAND_KIND_PLAY_SOUND:
                    // 音を鳴らす
                    int defaultSize = command.m_fontSize;
                    if (defaultSize < 0)
                    {
                        defaultSize = 100;
                    }

                    // Starting any track whose name contains "BGM_" mutes and pauses the game's
                    // own music, sound category 0, first. The pause uses the command's time as its
                    // fade length.
                    int iningIndex = command.m_name.LastIndexOf("BGM_");
                    if (iningIndex >= 0)
                    {
                        if (DNSound.GetCategoryVolume(0) > 0)
                        {
                            SoundManager.SetCategoryVolume(0, 0, 0);
                            SoundManager.OnPauseCategory(0, (int)command.m_time);
                        }
                    }

                    int waiteNo = SoundManager.Play(command.m_name, (int)command.m_time, defaultSize);
                    m_soundObjectList.Add(soundObject.Create(waiteNo, command.m_name));
                    break;

                case COMMAND_KIND.COMMAND_KIND_STOP_SOUND:
                    // 音を止める
                    if (m_soundObjectList.Exists(x => x.getName() == command.m_name))
                    {
                        soundObject findObject = m_soundObjectList.Find(x => x.getName() == srvObjectName);
                        int stopHandle = findObject.m_handle;
                        SoundManager.Stop(stopHandle, (int)command.m_time);
                        findObject.m_name = string.Empty;
                    }
                    break;

                case COMMAND_KIND.COMMAND_KIND_STOP_SOUND_CATE:
                    // 音を止める

                    if (command.m_name == "ALL" || command.m_name == "BGM")
                    {
                        // The category is found from the name of each sound this scene played, so
                        // only sounds started by this scene are stopped. A cleared name marks a
                        // handle as already stopped.
                        foreach (var sound in m_soundObjectList)
                        {
                            // _xxxをつけてる
                            int sendbackIndex = sound.getName().LastIndexOf("BGM_");
                            if (sendbackIndex >= 0)
                            {
                                int stopHandle = sound.m_handle;
                                SoundManager.Stop(stopHandle, (int)command.m_time);
                                sound.m_name = string.Empty;
                            }
                        }
                    }

                    if (command.m_name == "ALL" || command.m_name == "SE")
                    {
                        foreach (var sound in m_soundObjectList)
                        {
                            // _xxxをつけてる
                            int sendbackIndex = sound.getName().LastIndexOf("SE_");
                            if (sendbackIndex >= 0)
                            {
                                int stopHandle = sound.m_handle;
                                SoundManager.Stop(stopHandle, (int)command.m_time);
                                sound.m_name = string.Empty;
                            }
                        }
                    }

                    if (command.m_name == "ALL" || command.m_name == "ENV")
                    {
                        foreach (var sound in m_soundObjectList)
                        {
                            // _xxxをつけてる
                            int sendbackIndex = sound.getName().LastIndexOf("ENV_");
                            if (sendbackIndex >= 0)
                            {
                                int stopHandle = sound.m_handle;
                                SoundManager.Stop(stopHandle, (int)command.m_time);
                                sound.m_name = string.Empty;
                            }
                        }
                    }
                    break;

                case COMMAND_KIND.COMMAND_KIND_VOLUME_SOUND:
                    // 音の大きさを変える
                    if (m_soundObjectList.Exists(x => x.getName() == command.m_name))
                    {
                        soundObject findObject = m_soundObjectList.Find(x => x.getName() == srvObjectName);
                        int volHandle = findObject.m_handle;
                        SoundManager.SetInstanceVolume(volHandle, command.m_fontSize, (int)command.m_time);
                    }
                    break;

                case COMMAND_KIND.COMMAND_KIND_VOLUME_DUCKING:
                    // 音のダッキング

                    m_isDucking = true;
                    // Ducking lowers music category 0 to the given volume. The flag makes
                    // DEMO_STEP_UNLOAD put the volume back.
                    SoundManager.SetCategoryVolume(0, command.m_fontSize, (int)command.m_time);
                    break;

                case COMMAND_KIND.COMMAND_KIND_SOUND_A_STOP:
                    // 常に鳴っている音を止める
                    if (DNSound.GetCategoryVolume(0) > 0)
                    {
                        SoundManager.SetCategoryVolume(0, 0, 0);
                        SoundManager.OnPauseCategory(0, (int)command.m_time);
                    }
                    break;

                case COMMAND_KIND.COMMAND_KIND_SET_STEP:
                    // ステップを設定
                    m_outTurnNo = command.m_defoPos;
                    break;

            }
        }
        // プロセス初期化 デモスクリプト取得
        private void processReady()
        {
            m_demoCommandList.Clear();
            
            string filePath = m_DemoFileName;
			ResourceManager.Instance.LoadAsync(filePath, typeof(TextAsset), "Demo", LoadEndScriptDelegate);
        }

        // セリフの位置をセットする
        private Action setSpeakOffset(demoObject obj, demoCommand command, int defo_pos)
        {
            Action action = new Action();
            action.m_actionKind = ACTION_KIND.ACTION_KIND_CHANGE_OFFSET;
            action.m_statusList = new List<int>();
            // Balloon slots 0 to 4 that repeat the previous speaker's slot are shifted so the two
            // balloons do not overlap. Slot 7 speakers move 75 sideways, others move 50 down.
            // m_lastSerifPos is then set to -1 so a third repeat is not shifted.
            if (command.m_defoPos <= 4 && m_lastSerifPos == command.m_defoPos)
            {
                //前回と同じ
                m_lastSerifPos = -1;
                if (defo_pos == 7)
                {
                    // The sign of the x shift is chosen by the slot: slots 0 to 2 move right by 75
                    // and slots 3 to 4 move left by 75.
                    if (command.m_defoPos <= 2)
                    {
                        //右寄り
                        action.m_statusList.Add(75);
                    }
                    else
                    {
                        //左寄り
                        action.m_statusList.Add(-75);
                    }
                    action.m_statusList.Add(0);
                }
                else
                {
                    action.m_statusList.Add(0);
                    action.m_statusList.Add(-50);
                }
            }
            else
            {
                if (command.m_defoPos == 5 ||
                    command.m_defoPos == 6)
                {
                    // 同軸
                    if (m_lastSerifPos == command.m_defoPos)
                    {
                        m_lastSerifPos = -1;
                        action.m_statusList.Add(0);
                        // Speaker positions below 10 push a repeated balloon down by 50, and
                        // positions 10 and above push it up by 50.
                        if(defo_pos < 10)
                        {
                            action.m_statusList.Add(-50);
                        }
                        else
                        {
                            action.m_statusList.Add(50);
                        }
                    }
                    else
                    {
                        m_lastSerifPos = command.m_defoPos;
                    }
                }
                else
                {
                    if (command.m_defoPos == 8 ||
                        command.m_defoPos == 9)
                    {
                        if (m_lastSerifPos == command.m_defoPos)
                        {
                            m_lastSerifPos = -1;
                            action.m_statusList.Add(0);
                            if (defo_pos < 10)
                            {
                                action.m_statusList.Add(-50);
                            }
                            else
                            {
                                action.m_statusList.Add(50);
                            }
                        }
                        else
                        {
                            m_lastSerifPos = command.m_defoPos;
                        }
                    }
                    else if (command.m_defoPos == 7)
                    {
                        // Slot 7 is also the default when no speaker is found. A repeat there
                        // moves 50 left as well as up or down.
                        if (m_lastSerifPos == command.m_defoPos)
                        {
                            m_lastSerifPos = -1;
                            action.m_statusList.Add(-50);
                            if (defo_pos < 10)
                            {
                                action.m_statusList.Add(-50);
                            }
                            else
                            {
                                action.m_statusList.Add(50);
                            }
                        }
                        else
                        {
                            m_lastSerifPos = command.m_defoPos;
                        }
                    }
                    else if (command.m_defoPos >= 10)
                    {
                        // 同軸
                        if (m_lastSerifPos == command.m_defoPos)
                        {
                            m_lastSerifPos = -1;
                            action.m_statusList.Add(0);
                            action.m_statusList.Add(50);
                        }
                        else
                        {
                            m_lastSerifPos = command.m_defoPos;
                        }
                    }
                    else
                    {
                        m_lastSerifPos = command.m_defoPos;
                    }
                }

            }
            // When nothing is shifted, the returned action has an empty status list. It is still
            // added to the object.
            return action;
        }

        // デモスクリプト挿入
        private void setDemoScript(string demo_text)
        {
            // m_isAction carries no state between lines. Every line starts in command-header mode.
            m_isAction = false;

            int max = demo_text.Length;
            max = demo_text.Length;
            if (demo_text == string.Empty)
            {
                return;
            }

            int j = 0;
            demoCommand command = new demoCommand();
            command.m_serialNo = m_serialNo;
            command.m_processNo = m_ProcessNo;
            command.m_commandText = demo_text;

            // Everything from the first "##" onward is treated as a comment and is not parsed.
            int lastPos = demo_text.IndexOf("##");
            if(lastPos >= 0)
            {
                max = lastPos;
            }

            bool isFirst = false;
            command.m_actionList = new List<Action>();

            Action action = new Action();
            string temp_text = string.Empty;
            int bundle_count = 0;

            // The parser reads one character at a time as a state machine. The first "[name]"
            // picks the command kind. Comma-separated fields follow, counted by bundle_count, then
            // optional "[action]arg,arg" groups. Example: "[wait]2,1500" sets turn 2 and a wait of
            // 1500 ms.
            for (int i = j; i < max; i++)
            {
               string work = string.Empty;
                work += demo_text[i];
                if (m_isAction == false)
                {
                    if (isFirst == false)
                    {
                        if (work == "]")
                        {
                            temp_text += work;
                            if (temp_text == "[speak]")
                            {
                                command.m_commandKind = COMMAND_KIND.COMMAND_KIND_SERIF;
                                command.m_imageName = "df_maru";
                                isFirst = true;
                                temp_text = string.Empty;
                            }
                            else if (temp_text == "[image]")
                            {
                                command.m_commandKind = COMMAND_KIND.COMMAND_KIND_IMAGE;
                                isFirst = true;
                                temp_text = string.Empty;
                            }
                            else if (temp_text == "[entryImage]")
                            {
                                command.m_commandKind = COMMAND_KIND.COMMAND_KIND_ENTRY_IMAGE;
                                isFirst = true;
                                temp_text = string.Empty;
                            }
                            else if (temp_text == "[entryAnime]")
                            {
                                command.m_commandKind = COMMAND_KIND.COMMAND_KIND_ENTRY_ANIME;
                                isFirst = true;
                                temp_text = string.Empty;
                            }
                            else if (temp_text == "[anime]")
                            {
                                command.m_commandKind = COMMAND_KIND.COMMAND_KIND_ANIME;
                                isFirst = true;
                                temp_text = string.Empty;
                            }
                            else if (temp_text == "[bg]")
                            {
                                command.m_commandKind = COMMAND_KIND.COMMAND_KIND_BG;
                                isFirst = true;
                                temp_text = string.Empty;
                            }
                            else if (temp_text == "[telop]")
                            {
                                command.m_commandKind = COMMAND_KIND.COMMAND_KIND_TELOP;
                                isFirst = true;
                                temp_text = string.Empty;
                            }
                            else if (temp_text == "[wait]")
                            {
                                command.m_commandKind = COMMAND_KIND.COMMAND_KIND_WAIT;
                                isFirst = true;
                                temp_text = string.Empty;
                            }
                            else if (temp_text == "[delete]")
                            {
                                command.m_commandKind = COMMAND_KIND.COMMAND_KIND_DELETE;
                                isFirst = true;
                                temp_text = string.Empty;
                            }
                            else if (temp_text == "[alldelete]")
                            {
                                command.m_commandKind = COMMAND_KIND.COMMAND_KIND_ALLDELETE;
                                isFirst = true;
                                temp_text = string.Empty;
                            }
                            else if (temp_text == "[deleteBG]")
                            {
                                command.m_commandKind = COMMAND_KIND.COMMAND_KIND_DELETEBG;
                                isFirst = true;
                                temp_text = string.Empty;
                            }
                            else if (temp_text == "[fadein]")
                            {
                                command.m_commandKind = COMMAND_KIND.COMMAND_KIND_FADEIN;
                                isFirst = true;
                                temp_text = string.Empty;
                            }
                            else if (temp_text == "[fadeout]")
                            {
                                command.m_commandKind = COMMAND_KIND.COMMAND_KIND_FADEOUT;
                                isFirst = true;
                                temp_text = string.Empty;
                            }
                            else if (temp_text == "[soundPlay]")
                            {
                                command.m_commandKind = COMMAND_KIND.COMMAND_KIND_PLAY_SOUND;
                                isFirst = true;
                                temp_text = string.Empty;
                            }
                            else if (temp_text == "[soundStop]")
                            {
                                command.m_commandKind = COMMAND_KIND.COMMAND_KIND_STOP_SOUND;
                                isFirst = true;
                                temp_text = string.Empty;
                            }
                            else if (temp_text == "[soundStopMaster]")
                            {
                                command.m_commandKind = COMMAND_KIND.COMMAND_KIND_STOP_SOUND_CATE;
                                isFirst = true;
                                temp_text = string.Empty;
                            }
                            else if (temp_text == "[soundVolume]")
                            {
                                command.m_commandKind = COMMAND_KIND.COMMAND_KIND_VOLUME_SOUND;
                                isFirst = true;
                                temp_text = string.Empty;
                            }
                            else if (temp_text == "[soundDuckingVolume]")
                            {
                                command.m_commandKind = COMMAND_KIND.COMMAND_KIND_VOLUME_DUCKING;
                                isFirst = true;
                                temp_text = string.Empty;
                            }
                            else if (temp_text == "[soundAStop]")
                            {
                                command.m_commandKind = COMMAND_KIND.COMMAND_KIND_SOUND_A_STOP;
                                isFirst = true;
                                temp_text = string.Empty;
                            }
                            else if (temp_text == "[touchImpossible]")
                            {
                                command.m_commandKind = COMMAND_KIND.COMMAND_KIND_TOUCH_IMPOSSIBLE;
                                isFirst = true;
                                temp_text = string.Empty;
                            }
                            else if(temp_text == "[naviBack]")
                            {
                                command.m_commandKind = COMMAND_KIND.COMMAND_KIND_NAVI_BACK;
                                isFirst = true;
                                temp_text = string.Empty;
                            }
                            else if(temp_text == "[firstExplain]")
                            {
                                command.m_commandKind = COMMAND_KIND.COMMAND_KIND_FIRST_EXPLAIN;
                                isFirst = true;
                                temp_text = string.Empty;
                            }
                            else if(temp_text == "[setStep]")
                            {
                                command.m_commandKind = COMMAND_KIND.COMMAND_KIND_SET_STEP;
                                isFirst = true;
                                temp_text = string.Empty;

                            }
                            else
                            {
                                Debug.LogError("無効な命令:" + temp_text);

                                if(m_debugText != null)
                                {
                                    Text debugText = m_debugText.GetComponent<Text>();
                                    debugText.text += "<color=red>無効な命令:" + temp_text + "</color>\n";
                                        
                                }
                                // An unknown "[tag]" stops parsing the line, but the half-filled
                                // command is still added below with its default kind.
                                break;
                            }
                        }
                        else
                        {
                            temp_text += work;
                            // A line whose first non-space token is "->" closes the current
                            // process block. Commands parsed after it get the next m_ProcessNo,
                            // which makes each "->" one tap-separated page. The line itself adds
                            // no command.
                            if (temp_text == "->")
                            {
                                m_ProcessNo++;
                                temp_text = string.Empty;
                                return;// 終わり
                            }
                        }
                    }
                    else
                    {
                        // A field ends at a comma, at the "[" that starts the first action, or at
                        // the last character before "##" or the end of the line. The last
                        // character is added to the field only when it is not itself a comma.
                        if (work == "," || work == "[" || i >= max - 1)
                        {
                            if (i >= max - 1 && work != ",")
                            {
                                temp_text += demo_text[i];
                            }
                            // リストを確定
                            if(command.m_commandKind == 0 && bundle_count == 3 ||
                                (command.m_commandKind == COMMAND_KIND.COMMAND_KIND_SERIF && bundle_count == 3))
                            {
                               // スペースを圧縮しない
                            }
                            else
                            {
                                temp_text = temp_text.Replace(" ", string.Empty);
                            }
                            if (command.m_commandKind == COMMAND_KIND.COMMAND_KIND_WAIT)
                            {
                                if (bundle_count == 0)
                                {
                                    int turnNo = 0;
                                    int.TryParse(temp_text, out turnNo);
                                    command.m_turnNo = turnNo;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                                else if (bundle_count == 1)
                                {
                                    int waitTime = 0;
                                    int.TryParse(temp_text, out waitTime);
                                    command.m_time = waitTime;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }

                            }
                            else if (command.m_commandKind == COMMAND_KIND.COMMAND_KIND_ALLDELETE)
                            {
                                if (bundle_count == 0)
                                {
                                    int turnNo = 0;
                                    int.TryParse(temp_text, out turnNo);
                                    command.m_turnNo = turnNo;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                            }
                            else if(command.m_commandKind == COMMAND_KIND.COMMAND_KIND_DELETEBG)
                            {
                                if (bundle_count == 0)
                                {
                                    int turnNo = 0;
                                    int.TryParse(temp_text, out turnNo);
                                    command.m_turnNo = turnNo;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                            }
                            else if (command.m_commandKind == COMMAND_KIND.COMMAND_KIND_FADEIN || command.m_commandKind == COMMAND_KIND.COMMAND_KIND_FADEOUT)
                            {
                                // The fade time defaults to 500 ms, set with field 0. A time given
                                // in field 1 replaces it, and later fields keep it.
                                if (bundle_count == 0)
                                {
                                    command.m_time = 500.0f;
                                    int turnNo = 0;
                                    int.TryParse(temp_text, out turnNo);
                                    command.m_turnNo = turnNo;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                                else if (bundle_count == 1)
                                {
                                    int time = 500;
                                    if (temp_text != string.Empty)
                                    {
                                        int.TryParse(temp_text, out time);
                                    }
                                    command.m_time = time;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                                else if (bundle_count == 2)
                                {
                                    int defo = 0;
                                    // Fade color codes: 0 is the default, 1 is white, 2 is red.
                                    // Any other text gives 0.
                                    if (temp_text == "white")
                                    {
                                        defo = 1;
                                    }
                                    else if (temp_text == "red")
                                    {
                                        defo = 2;
                                    }
                                    command.m_color = defo;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                                command.m_name = "Fade";

                            }
                            else if (command.m_commandKind == COMMAND_KIND.COMMAND_KIND_PLAY_SOUND)
                            {
                                // 再生するサウンド名などを取得する
                                if (bundle_count == 0)
                                {
                                    int turnNo = 0;
                                    int.TryParse(temp_text, out turnNo);
                                    command.m_turnNo = turnNo;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                                else if (bundle_count == 1)
                                {
                                    command.m_name = temp_text;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                                else if (bundle_count == 2)
                                {
                                    int time = 0;
                                    int.TryParse(temp_text, out time);
                                    command.m_time = time;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                                else if (bundle_count == 3)
                                {
                                    // -1 means no volume was given. commandInit changes it to 100
                                    // when the sound is played.
                                    int size = -1;
                                    if (temp_text != string.Empty)
                                    {
                                        int.TryParse(temp_text, out size);
                                    }
                                    command.m_fontSize = size;

                                    temp_text = string.Empty;
                                    bundle_count++;
                                }

                            }
                            else if (command.m_commandKind == COMMAND_KIND.COMMAND_KIND_STOP_SOUND)
                            {
                                // 停止するサウンド名などを取得する
                                if (bundle_count == 0)
                                {
                                    int turnNo = 0;
                                    int.TryParse(temp_text, out turnNo);
                                    command.m_turnNo = turnNo;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                                else if (bundle_count == 1)
                                {
                                    command.m_name = temp_text;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                                else if (bundle_count == 2)
                                {
                                    int time = 0;
                                    int.TryParse(temp_text, out time);
                                    command.m_time = time;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }

                            }
                            else if (command.m_commandKind == COMMAND_KIND.COMMAND_KIND_STOP_SOUND_CATE)
                            {
                                // 停止するカテゴリなどを取得する
                                if (bundle_count == 0)
                                {
                                    int turnNo = 0;
                                    int.TryParse(temp_text, out turnNo);
                                    command.m_turnNo = turnNo;

                                    
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                                else if (bundle_count == 1)
                                {
                                    // ALL BGM SE ENV
                                    command.m_name = temp_text;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                                else if (bundle_count == 2)
                                {
                                    int time = 0;
                                    int.TryParse(temp_text, out time);
                                    command.m_time = time;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }

                            }
                            else if (command.m_commandKind == COMMAND_KIND.COMMAND_KIND_VOLUME_SOUND)
                            {
                                // 音量を変えるサウンド名などを取得する
                                if (bundle_count == 0)
                                {
                                    int turnNo = 0;
                                    int.TryParse(temp_text, out turnNo);
                                    command.m_turnNo = turnNo;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                                else if (bundle_count == 1)
                                {
                                    command.m_name = temp_text;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                                else if (bundle_count == 2)
                                {
                                    int size = 0;
                                    int.TryParse(temp_text, out size);
                                    command.m_fontSize = size;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                                else if (bundle_count == 3)
                                {
                                    int time = 0;
                                    int.TryParse(temp_text, out time);
                                    command.m_time = time;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                            }
                            else if (command.m_commandKind == COMMAND_KIND.COMMAND_KIND_VOLUME_DUCKING)
                            {
                                if (bundle_count == 0)
                                {
                                    int turnNo = 0;
                                    int.TryParse(temp_text, out turnNo);
                                    command.m_turnNo = turnNo;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                                else if (bundle_count == 1)
                                {
                                    // The ducking volume defaults to 70 when the field is empty.
                                    // Non-numeric text gives 0.
                                    int size = 70;
                                    if (temp_text != string.Empty)
                                    {
                                        int.TryParse(temp_text, out size);
                                    }
                                    command.m_fontSize = size;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                                else if (bundle_count == 2)
                                {
                                    int time = 0;
                                    int.TryParse(temp_text, out time);
                                    command.m_time = time;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }

                            }
                            else if (command.m_commandKind == COMMAND_KIND.COMMAND_KIND_SOUND_A_STOP)
                            {
                                if (bundle_count == 0)
                                {
                                    int turnNo = 0;
                                    int.TryParse(temp_text, out turnNo);
                                    command.m_turnNo = turnNo;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                                else if (bundle_count == 1)
                                {
                                    int time = 0;
                                    int.TryParse(temp_text, out time);
                                    command.m_time = time;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                            }
                            else if (command.m_commandKind == COMMAND_KIND.COMMAND_KIND_TOUCH_IMPOSSIBLE)
                            {
                                if (bundle_count == 0)
                                {
                                    int turnNo = 0;
                                    int.TryParse(temp_text, out turnNo);
                                    command.m_turnNo = turnNo;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                                else if (bundle_count == 1)
                                {
                                    int impossiMode = 0;
                                    if (temp_text != string.Empty)
                                    {
                                        int.TryParse(temp_text, out impossiMode);
                                    }
                                    command.m_fontAline = impossiMode;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                            }
                            else if(command.m_commandKind == COMMAND_KIND.COMMAND_KIND_NAVI_BACK)
                            {
                                if (bundle_count == 0)
                                {
                                    int turnNo = 0;
                                    int.TryParse(temp_text, out turnNo);
                                    command.m_turnNo = turnNo;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                                else if (bundle_count == 1)
                                {
                                    // The navi backdrop position defaults to 7 when it is not
                                    // given.
                                    int centerPosi = 7;
                                    if (temp_text != string.Empty)
                                    {
                                        int.TryParse(temp_text, out centerPosi);
                                    }
                                    command.m_defoPos = centerPosi;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                            }
                            else if(command.m_commandKind == COMMAND_KIND.COMMAND_KIND_FIRST_EXPLAIN)
                            {
                                if (bundle_count == 0)
                                {
                                    int turnNo = 0;
                                    int.TryParse(temp_text, out turnNo);
                                    command.m_turnNo = turnNo;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                            }
                            else if (command.m_commandKind == COMMAND_KIND.COMMAND_KIND_SET_STEP)
                            {
                                if (bundle_count == 0)
                                {
                                    int turnNo = 0;
                                    int.TryParse(temp_text, out turnNo);
                                    command.m_turnNo = turnNo;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                                else if (bundle_count == 1)
                                {
                                    int centerPosi = 0;
                                    if (temp_text != string.Empty)
                                    {
                                        int.TryParse(temp_text, out centerPosi);
                                    }
                                    command.m_defoPos = centerPosi;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }

                            }
                            else
                            {
                                if (bundle_count == 0)
                                {
                                    int turnNo = 0;
                                    int.TryParse(temp_text, out turnNo);
                                    command.m_turnNo = turnNo;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                                else if (bundle_count == 1)
                                {
                                    command.m_name = temp_text;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                                else if (bundle_count == 2)
                                {
                                    // -1 means no position was given. For [speak], commandInit
                                    // then picks a balloon slot from the speaker's own position.
                                    int defo = -1;
                                    if (temp_text != string.Empty)
                                    {
                                        int.TryParse(temp_text, out defo);
                                    }
                                    command.m_defoPos = defo;
                                    temp_text = string.Empty;
                                    bundle_count++;
                                }
                                else
                                {
                                    switch (command.m_commandKind)
                                    {
                                        case COMMAND_KIND.COMMAND_KIND_TELOP:
                                            if (bundle_count == 3)
                                            {
                                                command.m_text = temp_text;
                                                temp_text = string.Empty;
                                                bundle_count++;
                                            }
                                            else if (bundle_count == 4)
                                            {
                                                command.m_fontName = temp_text;
                                                temp_text = string.Empty;
                                                bundle_count++;
                                            }
                                            else if (bundle_count == 5)
                                            {
                                                int size = 32;
                                                if (temp_text != string.Empty)
                                                {
                                                    int.TryParse(temp_text, out size);
                                                }
                                                command.m_fontSize = size;
                                                temp_text = string.Empty;
                                                bundle_count++;
                                            }
                                            else if (bundle_count == 6)
                                            {
                                                int speed = 0;
                                                int.TryParse(temp_text, out speed);
                                                if (temp_text != string.Empty)
                                                {
                                                    int.TryParse(temp_text, out speed);
                                                }
                                                command.m_speed = speed;
                                                temp_text = string.Empty;
                                                bundle_count++;
                                            }
                                            else if (bundle_count == 7)
                                            {
                                                int aline = 0;
                                                if (temp_text == "TopLeft")
                                                {
                                                    temp_text = "0";
                                                }
                                                else if (temp_text == "TopCenter")
                                                {
                                                    temp_text = "1";
                                                }
                                                else if (temp_text == "TopRight")
                                                {
                                                    temp_text = "2";
                                                }
                                                int.TryParse(temp_text, out aline);
                                                command.m_fontAline = aline;
                                                temp_text = string.Empty;
                                                bundle_count++;
                                            }
                                            else if (bundle_count == 8)
                                            {
                                                int font_color = 0;
                                                if (temp_text == "black")
                                                {
                                                    font_color = 1;
                                                }
                                                else if (temp_text == "red")
                                                {
                                                    font_color = 2;
                                                }
                                                command.m_color = font_color;
                                                temp_text = string.Empty;
                                                bundle_count++;
                                            }

                                            break;
                                        case COMMAND_KIND.COMMAND_KIND_SERIF:
                                            if (bundle_count == 3)
                                            {
                                                command.m_text = temp_text;
                                                temp_text = string.Empty;
                                                bundle_count++;
                                            }
                                            else if (bundle_count == 4)
                                            {
                                                command.m_chara = temp_text;
                                                temp_text = string.Empty;
                                                bundle_count++;
                                            }
                                            else if (bundle_count == 5)
                                            {
                                                if (temp_text != string.Empty)
                                                {
                                                    command.m_imageName = temp_text;
                                                }
                                                else
                                                {
                                                    command.m_imageName = "df_maru";
                                                }

                                                temp_text = string.Empty;
                                                bundle_count++;
                                            }
                                            else if (bundle_count == 6)
                                            {
                                                command.m_fontName = temp_text;
                                                temp_text = string.Empty;
                                                bundle_count++;
                                            }
                                            else if (bundle_count == 7)
                                            {
                                                int size = 32;
                                                if (temp_text != string.Empty)
                                                {
                                                    int.TryParse(temp_text, out size);
                                                }
                                                command.m_fontSize = size;
                                                temp_text = string.Empty;
                                                bundle_count++;
                                            }
                                            else if (bundle_count == 8)
                                            {
                                                // The text speed defaults to 3 for dialogue, while
                                                // telop defaults to 0.
                                                int speed = 3;
                                                if (temp_text != string.Empty)
                                                {
                                                    int.TryParse(temp_text, out speed);
                                                }
                                                command.m_speed = speed;
                                                temp_text = string.Empty;
                                                bundle_count++;
                                            }
                                            else if (bundle_count == 9)
                                            {
                                                int aline = 0;
                                                if (temp_text == "TopLeft")
                                                {
                                                    temp_text = "0";
                                                }
                                                else if (temp_text == "MiddleCenter")
                                                {
                                                    temp_text = "1";
                                                }
                                                int.TryParse(temp_text, out aline);
                                                command.m_fontAline = aline;
                                                temp_text="";
                                                bundle_count++;
                                            }
                                            else if (bundle_count == 10)
                                            {
                                                int font_color = 0;
                                                if (temp_text == "white")
                                                {
                                                    font_color = 1;
                                                }
                                                else if (temp_text == "red")
                                                {
                                                    font_color = 2;
                                                }
                                                command.m_color = font_color;
                                                temp_text = string.Empty;
                                                bundle_count++;
                                            }
                                            else if (bundle_count == 11)
                                            {
                                                int font_color = 0;
                                                if (temp_text == "black")
                                                {
                                                    font_color = 1;
                                                }
                                                else if (temp_text == "red")
                                                {
                                                    font_color = 2;
                                                }
                                                command.m_color2 = font_color;
                                                temp_text = string.Empty;
                                                bundle_count++;
                                            }
                                            else if (bundle_count == 12)
                                            {
                                                // A speaker jumps by default. Write 0 in this field
                                                // to stop it.
                                                int jump = 1;
                                                if (temp_text != string.Empty)
                                                {
                                                    int.TryParse(temp_text, out jump);
                                                }
                                                command.m_isJump = jump;
                                                temp_text = string.Empty;
                                                bundle_count++;
                                            }

                                            break;
                                        case COMMAND_KIND.COMMAND_KIND_BG:
                                            if (bundle_count == 3)
                                            {
                                                command.m_imageName = temp_text;
                                                temp_text = string.Empty;
                                                bundle_count++;
                                            }

                                            break;
                                        case COMMAND_KIND.COMMAND_KIND_IMAGE:
                                            if (bundle_count == 3)
                                            {
                                                command.m_imageName = temp_text;
                                                temp_text = string.Empty;
                                                bundle_count++;
                                            }

                                            break;
                                        case COMMAND_KIND.COMMAND_KIND_ENTRY_IMAGE:
                                            if (bundle_count == 3)
                                            {
                                                command.m_imageName = temp_text;
                                                temp_text = string.Empty;
                                                bundle_count++;
                                            }
                                            break;
                                        case COMMAND_KIND.COMMAND_KIND_ENTRY_ANIME:
                                            if (bundle_count == 3)
                                            {
                                                command.m_imageName = temp_text;
                                                temp_text = string.Empty;
                                                bundle_count++;
                                            }
                                            break;
                                        case COMMAND_KIND.COMMAND_KIND_ANIME:
                                            if (bundle_count == 3)
                                            {
                                                command.m_imageName = temp_text;
                                                temp_text = string.Empty;
                                                bundle_count++;
                                            }
                                            break;

                                    }
                                }
                                // A "[" switches the parser into action mode. bundle_count
                                // restarts at 0 and from then on counts an action's name followed
                                // by its arguments.
                                if (work == "[")
                                {
                                    m_isAction = true;
                                    bundle_count = 0;
                                }
                            }
                        }
                        else
                        {
                            temp_text += demo_text[i];
                        }
                    }


                }
                else
                {
                    if (bundle_count == 0)
                    {
                        if (work == "]")
                        {
                            // The action name was collected without its brackets, so they are put
                            // back here to match the "[aXxx]" case labels below. A name with no
                            // matching label leaves m_actionKind at its default value.
                            temp_text = "[" + temp_text + "]";
                            action = new Action();
                            // アクションの登録
                            action.m_statusList = new List<int>();
                            switch (temp_text)
                            {

                                case "[aMoveIn]":
                                    action.m_actionKind = ACTION_KIND.ACTION_KIND_MOVE_IN;
                                    break;
                                case "[aMoveOut]":
                                    action.m_actionKind = ACTION_KIND.ACTION_KIND_MOVE_OUT;
                                    break;
                                case "[aJump]":
                                    action.m_actionKind = ACTION_KIND.ACTION_KIND_JUMP;
                                    break;
                                case "[aMove]":
                                    action.m_actionKind = ACTION_KIND.ACTION_KIND_MOVE;
                                    break;
                                case "[aMovePoint]":
                                    action.m_actionKind = ACTION_KIND.ACTION_KIND_MOVE_POINT;
                                    break;
                                case "[aChangePoint]":
                                    action.m_actionKind = ACTION_KIND.ACTION_KIND_CHANGE_POINT;
                                    break;
                                case "[aChangeOffset]":
                                    action.m_actionKind = ACTION_KIND.ACTION_KIND_CHANGE_OFFSET;
                                    break;
                                case "[aZoom]":
                                    action.m_actionKind = ACTION_KIND.ACTION_KIND_ZOOM;
                                    break;
                                case "[aZoomIn]":
                                    action.m_actionKind = ACTION_KIND.ACTION_KIND_ZOOM_IN;
                                    break;
                                case "[aSmallOut]":
                                    action.m_actionKind = ACTION_KIND.ACTION_KIND_SMALL_OUT;
                                    break;
                                case "[aFadeIn]":
                                    action.m_actionKind = ACTION_KIND.ACTION_KIND_FADE_IN;
                                    break;
                                case "[aFadeOut]":
                                    action.m_actionKind = ACTION_KIND.ACTION_KIND_FADE_OUT;
                                    break;
                                case "[aGrayoutIn]":
                                    action.m_actionKind = ACTION_KIND.ACTION_KIND_GRAY_IN;
                                    break;
                                case "[aGrayoutOut]":
                                    action.m_actionKind = ACTION_KIND.ACTION_KIND_GRAY_OUT;
                                    break;
                                case "[aGrayoutNever]":
                                    action.m_actionKind = ACTION_KIND.ACTION_KIND_NEVER_GRAY;
                                    break;
                                case "[aRightRotate]":
                                    action.m_actionKind = ACTION_KIND.ACTION_KIND_RIGHT_ROTATE;
                                    break;
                                case "[aLeftRotate]":
                                    action.m_actionKind = ACTION_KIND.ACTION_KIND_LEFT_ROTATE;
                                    break;
                                case "[aShake]":
                                    action.m_actionKind = ACTION_KIND.ACTION_KIND_SHAKE;
                                    break;
                                case "[aAlpha]":
                                    action.m_actionKind = ACTION_KIND.ACTION_KIND_ALPHA;
                                    break;
                                case "[aDelay]":
                                    action.m_actionKind = ACTION_KIND.ACTION_KIND_DELAY;
                                    break;
                                case "[aTapCount]":
                                    action.m_actionKind = ACTION_KIND.ACTION_KIND_TAPCPOUNT;
                                    break;
                                case "[aPriority]":
                                    action.m_actionKind = ACTION_KIND.ACTION_KIND_PRIORITY;
                                    break;
                            }
                            temp_text = string.Empty;
                            bundle_count++;
                            // An action with no arguments that ends the line is added here,
                            // because the argument branch below never runs for it.
                            if (i >= max - 1)
                            {
                                command.m_actionList.Add(action);
                                bundle_count = 0;
                            }
                        }
                        else
                        {
                            temp_text += demo_text[i];
                        }
                    }
                    else
                    {
                        if (work == "," || work == "[" || i >= max - 1)
                        {
                            if (i >= max - 1)
                            {
                                temp_text += demo_text[i];
                            }
                            temp_text = temp_text.Replace(" ", string.Empty);
                            int param = 0;
                            if (temp_text == "up")
                            {
                                temp_text = "0";
                            }
                            else if (temp_text == "right")
                            {
                                temp_text = "1";
                            }
                            else if (temp_text == "down")
                            {
                                temp_text = "2";
                            }
                            else if (temp_text == "left")
                            {
                                temp_text = "3";
                            }
                            else if (temp_text == "front")
                            {
                                temp_text = "600";
                            }
                            // TryParse sets param to 0 when it fails. The keyword checks that
                            // follow then override that 0 for the names they know.
                            int.TryParse(temp_text, out param);
                            if (temp_text == "front")
                            {
                                param = -118;
                            }
                            else if (temp_text == "back")
                            {
                                param = -2;
                            }
                            else if (temp_text == string.Empty)
                            {
                                if (action.m_statusList == null)
                                {
                                    param = action.getActionParam(action.m_actionKind, action.m_statusList, 0);
                                }
                                else
                                {
                                    param = action.getActionParam(action.m_actionKind, action.m_statusList, action.m_statusList.Count);
                                }
                            }
                            else if (temp_text == "PriBack")
                            {
                                param = -2;
                            }
                            else if (temp_text == "PriFront")
                            {
                                param = -118;
                            }

                            temp_text = string.Empty;
                            action.m_statusList.Add(param);
                            // An action is added to the command only when the next "[" starts
                            // another action or the line ends. A comma only closes one argument.
                            if (work == "[" || i >= max - 1)
                            {
                                command.m_actionList.Add(action);
                                bundle_count = 0;
                            }

                        }
                        else
                        {
                            temp_text += demo_text[i];
                        }
                    }
                }

            }
            m_demoCommandList.Add(command);
            // シリアル番号インクリメント
            m_serialNo++;
        }

        /// <summary>
        /// デモで選択された文字列を抜き出す
        /// </summary>
        private string choiceDemoScript(string demo_text, int next_pos)
        {
            // next_pos points at the "[" of "[event]", so the tag length is added to start right
            // after it. Example: "[event]op01" gives "op01".
            next_pos += "[event]".Length;
            int max = demo_text.Length;
            // This uses LastIndexOf, while setDemoScript uses IndexOf, so a "##" inside a scene
            // name is treated differently in the two places.
            int lastPos = demo_text.LastIndexOf("##");
            if(lastPos >= 0)
            {
                max = lastPos;
            }
            string new_text = string.Empty;
            // 行末までの文字列を返す
            for (int i = next_pos; i < max; i++)
            {
                new_text += demo_text[i];
            }

            return new_text;
        }

        // デモスクリプトテキスト
            private void LoadEndScriptDelegate(LoadParameter _parameter)
        {
                if (_parameter.IsFailed)
                    {
                        //ここで失敗時の処理
                        m_step = DEMO_STEP.DEMO_STEP_UNLOAD;
                        return;
                    }
                    string demoData = m_DemoName;
                    // SCRIPT_LOAD_END is set before parsing. This is safe because the state
                    // machine only reads it on a later frame, after this callback has filled
                    // m_demoCommandList.
                    m_step = DEMO_STEP.DEMO_STEP_SCRIPT_LOAD_END;
                    // 指定したハッシュファイルを見つける
                    UnityEngine.Object task = _parameter.ResultObject;
                    if (task != null)
                    {
                        m_stageTextAsset = UnityEngine.Object.Instantiate(task) as TextAsset;
                        m_stageData = m_stageTextAsset.text;
                        // 改行変換
                        m_stageData = m_stageData.Replace("\r\n", "\n").Replace("\n", "\r\n");
                        m_stageData = m_stageData.Replace("\\n", "\n");
                        // タブを空にする
                        m_stageData = m_stageData.Replace("\t",string.Empty);
                    }
                    else
                    {
                    // If the asset is null, m_stageData keeps the value from the previous scene or
                    // stays null. The parse loop below would then read that value.
                    Debug.LogError("デモファイルがみつかりません:"+m_DemoFileName);
                    }
                    int max = m_stageData.Length;
                    List<string> m_data = new List<string>();
                    // 行を区別する
                    string temp_text = string.Empty;
                    bool isThis = false;
                    for (int i = 0; i < max; i++)
                    {
                        string work = string.Empty;
                        work += m_stageData[i];
                        // Lines are split only on the CR LF pair. LF-only line ends were turned
                        // into CR LF above, so a lone LF here comes from an escaped "\n" and is
                        // kept inside the current line, and a lone CR is dropped. A final line
                        // with no CR LF after it is added after the loop.
                        if (isThis == false && work == "\r")
                        {
                            isThis = true;
                        }
                        else if (isThis == true && work == "\n")
                        {
                            m_data.Add(temp_text);
                            temp_text = string.Empty;
                            isThis = false;
                        }
                        else
                        {
                            if (work != string.Empty)
                            {
                                // CRLF以外の文字列をつめる
                                temp_text += m_stageData[i];
                            }
                        }
                    }


                    if (temp_text != string.Empty)
                    {
                        m_data.Add(temp_text);
                    }

                    // デモデータ挿入
                    bool isFind = false;
                    foreach (string text in m_data)
                    {
                        if (text == string.Empty)
                        {
                            // なにもない
                            continue;
                        }
                        // 合致するパターンを探す
                        if (isFind == false)
                        {
                            // 登録データ
                            int eventStrPos = text.LastIndexOf("[event]");
                            // Lines are skipped until a "[event]" line whose name, after "[event]"
                            // and before any "##", exactly equals m_DemoName. Spaces count in the
                            // match.
                            if (eventStrPos >= 0)
                            {
                                // デモ情報があるとき
                                string getString = choiceDemoScript(text, eventStrPos);
                                if (getString == demoData)
                                {
                                    isFind = true;
                                }
                            }
                        }
                        else
                        {
                            int eventStrPos = text.LastIndexOf("[event]");
                            // The next "[event]" header ends the scene. Returning here skips the
                            // rest of the file.
                            if (eventStrPos >= 0)
                            {
                                // 次のデモ情報が来たら終わり
                                return;
                            }
                            // なにか文字列が入っているか
                            string text2 = text.Replace(" ", string.Empty);

                            if (text2.Length > 0)
                            {
                                // 処理挿入
                                setDemoScript(text);
                            }
                        }
                    }
        }


        private void loadDemo()
        {
            // リスト最大数と現在の数をリセット
            m_textureLoadCnt = 0;
            m_textureLoadMax = 0;
            m_animeLoadMax = 0;
            m_animeLoadCnt = 0;
            // リストを元に画像を用意し、ローディングし終わるまで全体をアクティブしない
            // また、成功したかどうかのチェックも行う
            List<string> textureFilePath = new List<string>();
            List<string> textureSerifFilePath = new List<string>();
            List<string> animeFilePath = new List<string>();
            foreach (demoCommand command in m_demoCommandList)
            {
                if (command.m_commandKind == COMMAND_KIND.COMMAND_KIND_ANIME ||
                    command.m_commandKind == COMMAND_KIND.COMMAND_KIND_ENTRY_ANIME)
                {
                    bool isFind = animeFilePath.Exists(x => x == command.m_imageName);
                    // ない場合は追加する
                    if (isFind == false)
                    {
                        if (command.m_imageName != string.Empty)
                        {
                            animeFilePath.Add(command.m_imageName);
                        }
                    }
                }
                else if (command.m_commandKind == COMMAND_KIND.COMMAND_KIND_IMAGE ||
                    command.m_commandKind == COMMAND_KIND.COMMAND_KIND_ENTRY_IMAGE ||
                    command.m_commandKind == COMMAND_KIND.COMMAND_KIND_SERIF)
                {
                    // Every balloon image whose name contains one of the five balloon tags is
                    // loaded as one shared sprite sheet. Example: "df_kaku" and "df_kokoro" both
                    // load "df_kokoro", and "df_kuro" loads "df_baku". Other images load as single
                    // sprites.
                    string texNmae = command.m_imageName;

                    if (texNmae.Contains("df_maru"))
                    {
                        texNmae = "df_maru";
                    }
                    else if (texNmae.Contains("df_baku"))
                    {
                        texNmae = "df_baku";
                    }
                    else if (texNmae.Contains("df_kaku"))
                    {
                        texNmae = "df_kaku";
                    }
                    else if (texNmae.Contains("df_kokoro"))
                    {
                        texNmae = "df_kokoro";
                    }
                    else if (texNmae.Contains("df_kuro"))
                    {
                        texNmae = "df_kuro";
                    }

                    if (texNmae == "df_maru" || texNmae == "df_baku" || texNmae == "df_kaku" || texNmae == "df_kokoro" || texNmae == "df_kuro")
                    {
                        string speakName = "df_maru";
                        if (texNmae == "df_maru")
                        {
                            speakName = "df_maru";
                        }
                        else if (texNmae == "df_baku" || texNmae == "df_kuro")
                        {
                            speakName = "df_baku";
                        }
                        else if (texNmae == "df_kokoro" || texNmae == "df_kaku")
                        {
                            speakName = "df_kokoro";
                        }

                        bool isFind = textureSerifFilePath.Exists(x => x == speakName);
                        // ない場合は追加する

                        if(isFind == false)
                        {
                            if (speakName != string.Empty)
                            {
                                textureSerifFilePath.Add(speakName);
                                // Each sheet and file is requested only once, and every request
                                // adds one to the matching maximum. Each callback adds one to the
                                // count, including failed loads, so loadWaitDemo cannot wait
                                // forever on a failed file.
                                ResourceManager.Instance.LoadAllAsync(speakName, typeof(Sprite), "Demo", LoadEndDelegate);
                                m_textureLoadMax++;
                            }
                        }
                    }
                    else
                    {
                        bool isFind = textureFilePath.Exists(x => x == texNmae);
                        // ない場合は追加する

                        if (isFind == false)
                        {
                            if (texNmae != string.Empty)
                            {
                                textureFilePath.Add(texNmae);

                            }
                        }
                    }

                }
            }

            // パスに書かれた画像を読み込む
            foreach (string imageName in textureFilePath)
            {
                // テクスチャロード開始
                ResourceManager.Instance.LoadAsync(imageName, typeof(Sprite), "Demo", LoadEndDelegate);
                m_textureLoadMax++;
            }

            // パスに書かれたアニメを読み込む
            foreach (string imageName in animeFilePath)
            {
                // アニメロード開始
                ResourceManager.Instance.LoadAsync(imageName + ".dss", typeof(TextAsset), "Demo", LoadAnimeEndDelegate);
                m_animeLoadMax++;
            }
        }

        // ロード終了時の処理
        public void LoadEndDelegate(LoadParameter _parameter)
        {
            if (_parameter.IsFailed)
            {
                Debug.LogError(_parameter.FileName + "のロードに失敗");

                if (m_debugText != null)
                {
                    Text debugText = m_debugText.GetComponent<Text>();
                    debugText.text += "<color=red>" + _parameter.FileName + "のロードに失敗</color>\n";
                }
            }
                // The count goes up on failure as well as success. The scene still starts, without
                // the missing image.
                m_textureLoadCnt++;
        }

        // ロード終了時の処理
        public void LoadAnimeEndDelegate(LoadParameter _parameter)
        {
            if (_parameter.IsFailed)
            {
                Debug.LogError(_parameter.FileName + "のロードに失敗");

                if (m_debugText != null)
                {
                    Text debugText = m_debugText.GetComponent<Text>();
                    debugText.text += "<color=red>" + _parameter.FileName + "のロードに失敗</color>\n";
                }
            }
            m_animeLoadCnt++;
        }

        private bool loadWaitDemo()
        {
            // 全てのロードが終わったかをチェックする
            if (m_textureLoadCnt >= m_textureLoadMax && m_animeLoadCnt >= m_animeLoadMax)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each object is deleted before the "Demo" resource group is unloaded.
        /// </summary>
        private void UnloadData()
        {
            // デモデータパラムをデリートする
            foreach (var demoFlame in m_demoObjectList)
            {
                demoFlame.Delete();
            }

			ResourceManager.Instance.Unload("Demo");
        }

        private void updateDemo()
        {
            switch (m_step)
            {
                case DEMO_STEP.DEMO_STEP_INIT:
                    {

                        //画面調整用
                        float uiTop = 0.078125f; //offset
                        // The camera viewport covers 0.48828125 of the screen height, with a
                        // 0.078125 offset from the top. Example: its bottom edge sits at 1 - 0.488
                        // - 0.078, about 0.434.
                        float viewHeight = 0.48828125f;
                        float uiBottom = 1.0f - viewHeight;

                        CameraUtil.SetManual(new Rect(0f, uiBottom - uiTop, 1f, viewHeight));

                        // The static values set through SetParam are used once and then cleared.
                        // The next scene without a SetParam call keeps the current instance's
                        // names.
                        if (m_SetDemoName != string.Empty)
                        {
                            m_DemoName = m_SetDemoName;
                            m_SetDemoName = string.Empty;
                        }

                        if (m_SetFileName != string.Empty)
                        {
                            m_DemoFileName = m_SetFileName;
                            m_SetFileName = string.Empty;
                        }

                        // The kind is not cleared, so it carries over between scenes until
                        // SetParam or SetKind changes it.
                        m_demoKind = (DEMO_KIND)m_SetDemoKind;
                        GameObject canvas = GameObject.Find("DemoCanvas");
                        // The demo object is parented under "DemoCanvas", so that object must
                        // exist when the demo starts.
                        this.gameObject.transform.SetParent(canvas.transform);
                        this.gameObject.transform.localScale = Vector3.one;

                        Vector3 locPos = this.gameObject.transform.localPosition;
                        locPos.y = 0.0f;
                        locPos.z = 0.0f;
                        this.gameObject.transform.localPosition = locPos;
                        m_Parent = canvas;
                        RectTransform parentRectTransform = m_Parent.GetComponent<RectTransform>();
                        Vector2 rectSize = new Vector2(parentRectTransform.rect.width, parentRectTransform.rect.height);

                        // タッチハンドラーを作る
                        m_Touch = new TouchHandler();
                        m_Touch.Init();
                        Rect checkRect = new Rect(0, 0, Screen.width, Screen.height);
                        m_Touch.AddRect(ref checkRect,TouchFunc);

                        if (m_demoUIObject == null)
                        {
                            // Any UI canvas left by an earlier demo is destroyed first, so two
                            // skip buttons or cursors never stack.
                            GameObject findUIObject = GameObject.Find("DemoUICanvas(Clone)");
                            if (findUIObject != null)
                            {
                                // すべてのchildをアクティブをfalseにし、Destroyする
                                foreach (Transform child in findUIObject.transform)
                                {
                                    child.gameObject.SetActive(false);
                                    GameObject.Destroy(child.gameObject);
                                }
                                GameObject.Destroy(findUIObject);
                            }

                            GameObject uiCanvas = Instantiate(ResourceManager.Instance.Load("DemoUICanvas",
                                typeof(GameObject), "DemoUICanvas")) as GameObject;
                            uiCanvas.GetComponent<Canvas>().worldCamera = GameObject.Find("UICamera").GetComponent<Camera>();
                            m_demoUIObject = uiCanvas;

                        }

                        if (m_demoKind == DEMO_KIND.DEMO_KIND_NAVI)
                        {
                            m_naviBackImage = Instantiate(ResourceManager.Instance.Load("NaviBackImage",
                                typeof(GameObject), "Demo")) as GameObject;
                            m_naviBackImage.transform.SetParent(m_demoUIObject.transform);

                            RectTransform naviImageTransform = m_naviBackImage.GetComponent<RectTransform>();

                            Vector2 naviDefVect = naviImageTransform.sizeDelta;
                            naviDefVect = Vector2.zero;
                            naviImageTransform.anchoredPosition = naviDefVect;
                            naviImageTransform.sizeDelta = naviDefVect;
                            naviImageTransform.offsetMax = naviDefVect;
                            m_naviBackImage.SetActive(false);
                        }

                        if (m_backBlackList.Count == 0)
                        {
                            // アルファ設定
                            float myAlpha = 0.7f;
                            // Three black sprites are made. Index 0 covers the full screen, and 1
                            // and 2 become the top and bottom bands. Later code uses these fixed
                            // indexes.
                            for (int i = 0; i < 3; i++)
                            {
                                GameObject myObject = Instantiate(ResourceManager.Instance.Load("DemoBlack",
                                    typeof(GameObject), "Demo")) as GameObject;
                                float width = rectSize.x;
                                float height = rectSize.y;
                                // レイヤー変更
                                myObject.layer = LayerMask.NameToLayer("UI");
                                myObject.transform.SetParent(m_demoUIObject.transform);
                                myObject.SetActive(true);
                                myObject.name = "backBlack";
                                myObject.transform.localScale = new Vector3(width, height, 1.0f);
                                myObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                                m_backBlackList.Add(myObject);
                            }

                            GameObject myUpObject = m_backBlackList[1];
                            if (myUpObject != null)
                            {
                                float width = rectSize.x;
                                float height = rectSize.y;

                                // The bands are half the canvas height. Their z of -119 matches
                                // the fade's draw order.
                                myUpObject.transform.localScale = new Vector3(width, height / 2.0f, 1.0f);
                                myUpObject.transform.localPosition = new Vector3(0.0f, 686.0f, -119.0f);
                                if (m_demoKind == DEMO_KIND.DEMO_KIND_BATTLE || m_demoKind == DEMO_KIND.DEMO_KIND_NAVI || m_demoKind == DEMO_KIND.DEMO_KIND_MAP)
                                {
                                    SpriteRenderer render = myUpObject.GetComponent<SpriteRenderer>();
                                    render.color = new Color(render.color.r, render.color.g, render.color.b, myAlpha);
                                }
                            }

                            GameObject myDownObject = m_backBlackList[2];
                            if (myDownObject != null)
                            {
                                float width = rectSize.x;
                                float height = rectSize.y;

                                myDownObject.transform.localScale = new Vector3(width, height / 2.0f, 1.0f);
                                // The bottom band is moved up by the status bar height so it lines
                                // up under it.
                                myDownObject.transform.localPosition = new Vector3(0.0f, -322.0f + UICamera.GetStatusBarSize(), -119.0f);
                                if (m_demoKind == DEMO_KIND.DEMO_KIND_BATTLE || m_demoKind == DEMO_KIND.DEMO_KIND_NAVI || m_demoKind == DEMO_KIND.DEMO_KIND_MAP)
                                {
                                    SpriteRenderer render = myDownObject.GetComponent<SpriteRenderer>();
                                    render.color = new Color(render.color.r, render.color.g, render.color.b, myAlpha);
                                }
                            }
                        }

                        // Battle scenes hide the full-screen black so the battle stays visible
                        // behind the dialogue.
                        if (m_demoKind == DEMO_KIND.DEMO_KIND_BATTLE)
                        {
                            //戦闘用 全面の黒は出さない
                            m_backBlackList[0].SetActive(false);
                        }

                        if (m_cursor == null)
                        {
                            m_cursor = Instantiate(ResourceManager.Instance.Load("Cursor",
                                    typeof(GameObject), "Demo")) as GameObject;
                            m_cursor.transform.SetParent(m_demoUIObject.transform);
                            m_cursor.name = "Cursor";
                            m_cursor.SetActive(false);
                            m_cursor.layer = LayerMask.NameToLayer("UI");
                            m_cursorPosition = new Vector3(220, -110, 0);
                            if (m_demoKind == DEMO_KIND.DEMO_KIND_NAVI)
                            {
                                m_cursorPosition = new Vector3(220, -470, 0);
                            }
                            m_cursor.GetComponent<RectTransform>().anchoredPosition = new Vector2(m_cursorPosition.x, m_cursorPosition.y);
                            m_cursor.transform.localScale = Vector3.one;
                        }

                        if (m_skipButton == null)
                        {
                            m_skipButton = Instantiate(ResourceManager.Instance.Load("SkipButton",
                                typeof(GameObject), "Demo")) as GameObject;
                            m_skipButton.transform.SetParent(m_demoUIObject.transform);
                            m_skipButton.name = "skipButton";
                            m_skipButton.layer = LayerMask.NameToLayer("UI");
                            m_skipButton.transform.localScale = Vector3.one;
                            m_skipButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 20);

                            GameObject subButton = m_skipButton.transform.FindChild("SkipButton").gameObject;
                            // The touch sound plays only on the first press. m_isSkip is cleared
                            // in updateDemoView, so it is one-shot.
                            subButton.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                if (m_isSkip == false)
                                {
                                    int waiteNo = SoundManager.Play(275, -1, 100);
                                    m_soundObjectList.Add(soundObject.Create(waiteNo, "SE_SYS_TOUCH"));
                                }
                                m_isSkip = true;
                            });
                            m_skipButtonButton = subButton;

                        }
                        m_skipButton.SetActive(false);


                        setChildColor();
                        m_listIndex = 0;
                        m_serialNo = 0;
                        m_priority = 0;

                        // Navi scenes reset the camera and hide the bands, so the guide draws over
                        // the normal screen.
                        if (m_demoKind == DEMO_KIND.DEMO_KIND_NAVI)
                        {
                            // 片付け
                            CameraUtil.Init();
                            m_backBlackList[1].SetActive(false);
                            m_backBlackList[2].SetActive(false);
                        }

                        if (m_demoKind == DEMO_KIND.DEMO_KIND_MAP)
                        {
                            CameraUtil.Init();
                            if (m_demoKind != DEMO_KIND.DEMO_KIND_MAP)
                            {
                                foreach (var black in m_backBlackList)
                                {
                                    black.SetActive(false);
                                }
                            }
                            else
                            {
                                // 上下を非表示にする
                                m_backBlackList[1].SetActive(false);
                                m_backBlackList[2].SetActive(false);
                            }
                        }

                        m_step = DEMO_STEP.DEMO_STEP_FADE_IN;
                        break;
                    }
                case DEMO_STEP.DEMO_STEP_FADE_IN:
                    {
                        float alpha = 1.0f;
                        // The fade takes about 0.2 seconds at 5 alpha per second. Example: at 60
                        // fps each frame adds about 0.083.
                        m_alpha += Time.deltaTime * 5.0f;
                        if (m_alpha > alpha)
                        {
                            m_alpha = alpha;

                            // An empty play list means a single scene from SetParam. Otherwise the
                            // list entries play in order.
                            if (m_PlayList.Count == 0)
                            {
                                m_step = DEMO_STEP.DEMO_STEP_PROCESS_READY;
                            }
                            else
                            {
                                m_step = DEMO_STEP.DEMO_STEP_LIST_READY;
                            }
                        }
                        setChildColor();
                        break;
                    }

                case DEMO_STEP.DEMO_STEP_PROCESS_READY:
                    {

                        m_ProcessNo = 0;
                        m_maxTurnNo = 0;
                        m_TurnNo = 0;
                        LoadIndicator.Instance.Show(true, false);
                        // シングルデモ用 デモスクリプトを取得し、文字列を分解して挿入
                        processReady();
                        m_step = DEMO_STEP.DEMO_STEP_SCRIPT_LOAD;
                        break;
                    }
                case DEMO_STEP.DEMO_STEP_LIST_READY:
                    {
                        m_ProcessNo = 0;
                        m_maxTurnNo = 0;
                        m_TurnNo = 0;
                        // リストデモ用 再生リストの内容を取得し、次に流す準備をする
                        if (m_listIndex >= m_PlayList.Count)
                        {
                            // リスト上終了なのでおしまい
                            m_step = DEMO_STEP.DEMO_STEP_UNLOAD;
                            break;
                        }

                        playListData hitData = m_PlayList[m_listIndex];
                        if (hitData == null)
                        {
                            // リスト上終了なのでおしまい
                            m_step = DEMO_STEP.DEMO_STEP_UNLOAD;
                            break;
                        }
                        m_DemoName = hitData.keyName; // サブルーチン名を記録
                        m_DemoFileName = hitData.fileName;  // 参照ファイル名を記録

                        // デモスクリプトを取得し、文字列を分解して挿入
                        processReady();

                        m_step = DEMO_STEP.DEMO_STEP_SCRIPT_LOAD;

                        break;
                    }
                case DEMO_STEP.DEMO_STEP_SCRIPT_LOAD_END:
                    {

                        // After parsing, m_ProcessNo holds the number of "->" lines. This becomes
                        // the last process index, and playback then restarts from 0.
                        m_maxProcessNo = m_ProcessNo;
                        m_ProcessNo = 0;
                        // -1 matches no balloon slot, so the first dialogue of a scene is never
                        // shifted.
                        m_lastSerifPos = -1;
                        loadDemo();
                        m_step = DEMO_STEP.DEMO_STEP_LOAD;

                        break;
                    }
                case DEMO_STEP.DEMO_STEP_LOAD:
                    {
                        if (loadWaitDemo())
                        {
                            LoadIndicator.Instance.Hide(false);
                            // Quest scenes close the tips screen only after all assets have
                            // loaded, which hides the loading wait.
                            if (m_demoKind == DEMO_KIND.DEMO_KIND_QUEST && PFSceneManager.Instance.GetScene("Tips") != null)
                            {
                                PFSceneManager.Instance.GetScene("Tips").GetComponent<Tips>().Finish(true);
                            }
                            m_subStep = DEMO_SUB_STEP.DEMO_SUB_STEP_PROCESS_INIT;
                        
                            m_step = DEMO_STEP.DEMO_STEP_UPDATE_PROCESS;
                    }
                        break;
                    }
                case DEMO_STEP.DEMO_STEP_UPDATE_PROCESS:
                {
                        switch (m_subStep)
                        {
                            case DEMO_SUB_STEP.DEMO_SUB_STEP_PROCESS_INIT:
                                {
                                    m_nowCommandList.Clear();
                                    // 現在の処理Noに当てはまるコマンドを全て集める
                                    foreach (var hitFinder in m_demoCommandList)
                                    {
                                        if (hitFinder.m_processNo == m_ProcessNo)
                                        {
                                            m_nowCommandList.Add(hitFinder);
                                            if (hitFinder.m_turnNo > m_maxTurnNo)
                                            {
                                                m_maxTurnNo = hitFinder.m_turnNo;
                                            }
                                        }
                                        else if (hitFinder.m_processNo > m_ProcessNo)
                                        {
                                            // 現在の処理Noより先ならループ終わり
                                            break;
                                        }
                                    }
                                    m_addPriority = 0;
                                    m_subStep = DEMO_SUB_STEP.DEMO_SUB_STEP_TURN_INIT;
                                }
                                break;
                            case DEMO_SUB_STEP.DEMO_SUB_STEP_TURN_INIT:
                                {
                                    // At the start of each process, objects left from the previous
                                    // process get Tap.
                                    if (m_TurnNo == 0)
                                    {
                                        foreach (var obj in m_demoObjectList)
                                        {
                                            obj.Tap();
                                        }
                                    }
                                    // ターンNoに合うコマンドを実行する
                                    foreach (var hitFinder in m_nowCommandList)
                                    {
                                        if (hitFinder.m_turnNo == m_TurnNo)
                                        {
                                            if (hitFinder.m_commandKind == COMMAND_KIND.COMMAND_KIND_TOUCH_IMPOSSIBLE)
                                            {
                                                // ナビの画面を黒く塗りつぶす
                                                if (m_naviBackImage != null)
                                                {
                                                    if (hitFinder.m_fontAline == 1)
                                                    {
                                                        m_naviBackImage.SetActive(true);
                                                    }
                                                    else
                                                    {
                                                        m_naviBackImage.SetActive(false);
                                                    }
                                                }
                                            }
                                            else if (hitFinder.m_commandKind == COMMAND_KIND.COMMAND_KIND_NAVI_BACK)
                                            {
                                                // 黒背景の設定をナビに合わせる
                                                if (m_backBlackList[0] != null)
                                                {
                                                    // The full-screen black becomes a 300-high band at
                                                    // the navi position. Its position is found through a
                                                    // temporary navi-mode demoObject.
                                                    Vector3 scale = m_backBlackList[0].transform.localScale;
                                                    scale.y = 300;
                                                    m_backBlackList[0].transform.localScale = scale;             

                                                    // 最初のデモ設定
                                                    demoObject tempConvDemoObject = new demoObject();
                                                    tempConvDemoObject.SetNavi(true);
                                                    Vector3 modPosi = tempConvDemoObject.getDefPos(hitFinder.m_defoPos);
                                                    m_backBlackList[0].transform.localPosition = modPosi;

                                                    Color color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
                                                    m_backBlackList[0].GetComponent<SpriteRenderer>().color = color;
                                                }
                                            }
                                            else if (hitFinder.m_commandKind == COMMAND_KIND.COMMAND_KIND_FIRST_EXPLAIN)
                                            {
                                                // 画面を暗くする
                                                if (m_backBlackList[0] != null)
                                                {
                                                    Color color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
                                                    m_backBlackList[0].GetComponent<SpriteRenderer>().color = color;
                                                }
                                            }
                                            commandInit(hitFinder);
                                            m_priority++;
                                            m_addPriority++;
                                        }
                                    }
                                    m_subStep = DEMO_SUB_STEP.DEMO_SUB_STEP_TURN_UPDATE;
                                }
                                break;
                            case DEMO_SUB_STEP.DEMO_SUB_STEP_TURN_UPDATE:
                                {
                                    // A tap during a turn skips the remaining turns of the process
                                    // and goes straight to PROCESS_END. Turns ending on their own
                                    // go through TURN_END.
                                    if (isTap())
                                    {
                                        m_subStep = DEMO_SUB_STEP.DEMO_SUB_STEPPROCESS_END;
                                    }
                                }
                                break;
                            case DEMO_SUB_STEP.DEMO_SUB_STEP_TURN_END:
                                {
                                    // 現在のターンがターン最終値なら処理終了
                                    if (m_TurnNo >= m_maxTurnNo)
                                    {
                                        m_maxTurnNo = 0;
                                        m_subStep = DEMO_SUB_STEP.DEMO_SUB_STEPPROCESS_END;
                                    }
                                    else
                                    {
                                        m_subStep = DEMO_SUB_STEP.DEMO_SUB_STEP_TURN_INIT;
                                        m_TurnNo++;
                                    }

                                }
                                break;
                            case DEMO_SUB_STEP.DEMO_SUB_STEPPROCESS_END:
                                {
                                    // 残りのターンのコマンドをまとめて実行する
                                    foreach (var hitFinder in m_nowCommandList)
                                    {
                                        // Commands for turns not yet reached run now, and every
                                        // object is ended after each one, so a tap shows the page
                                        // in its final state.
                                        if (hitFinder.m_turnNo > m_TurnNo)
                                        {
                                            if (hitFinder.m_commandKind == COMMAND_KIND.COMMAND_KIND_TOUCH_IMPOSSIBLE)
                                            {
                                                // ナビの画面を黒く塗りつぶす
                                                if (m_naviBackImage != null)
                                                {
                                                    if (hitFinder.m_fontAline == 1)
                                                    {
                                                        m_naviBackImage.SetActive(true);
                                                    }
                                                    else
                                                    {
                                                        m_naviBackImage.SetActive(false);
                                                    }
                                                }
                                            }
                                            commandInit(hitFinder);
                                            foreach (var obj in m_demoObjectList)
                                            {
                                                obj.End();
                                            }
                                            m_priority++;
                                        }
                                    }

                                    if (m_demoKind == DEMO_KIND.DEMO_KIND_MAP)
                                    {
                                        m_cursor.SetActive(false); // マップは消す
                                    }
                                    else if (m_ProcessNo < m_maxProcessNo)
                                    {
                                        m_cursor.transform.localScale = Vector3.one;
                                        m_cursor.SetActive(true); // まだ最後じゃないので、カーソルON
                                    }

                                    m_subStep = DEMO_SUB_STEP.DEMO_SUB_STEPPROCESS_WAIT;
                                }
                                break;
                            case DEMO_SUB_STEP.DEMO_SUB_STEPPROCESS_WAIT:
                                {
                                    // タップイベントがあれば次の処理へ、最後ならデモ終了
                                    if (m_ProcessNo >= m_maxProcessNo || isTap())
                                    {
                                        if (m_ProcessNo >= m_maxProcessNo)
                                        {
                                            // Navi scenes set the end flag right away but keep the
                                            // objects on screen. The full-screen black fades out
                                            // at 2 per second and then sets the navi end flag.
                                            // They never reach UNLOAD.
                                            if (m_demoKind == DEMO_KIND.DEMO_KIND_NAVI)
                                            {
                                                m_IsEndDemo = true;

                                                GameObject myUpObject = m_backBlackList[0];
                                                if (myUpObject != null)
                                                {
                                                    SpriteRenderer render = myUpObject.GetComponent<SpriteRenderer>();
                                                    Color color = render.color;
                                                    if (color.a >= 0)
                                                    {
                                                        color.a -= Time.deltaTime * 2.0f;
                                                        if (color.a <= 0)
                                                        {
                                                            color.a = 0;
                                                            myUpObject.SetActive(false);
                                                            m_IsNaviFadeoutEndDemo = true;
                                                            // カーソルも消す
                                                            m_cursor.SetActive(false);
                                                        }
                                                    }
                                                    render.color = color;
                                                }
                                                break;
                                            }

                                            //　デモ用の最終処理
                                            foreach (var obj in m_demoObjectList)
                                            {
                                                obj.Delete();
                                            }
                                            // プレイリストが残っていたら次を再生する
                                            m_listIndex++;
                                            if (m_PlayList.Count > 0 && m_listIndex < m_PlayList.Count)
                                            {
                                                // まだ読み込んでいないデータがある
                                                m_step = DEMO_STEP.DEMO_STEP_LIST_READY;
                                                break;
                                            }
                                            m_step = DEMO_STEP.DEMO_STEP_UNLOAD;
                                            break;
                                        }
                                        // SEを止める
                                        foreach (var sound in m_soundObjectList)
                                        {
                                            // _xxxをつけてる
                                            int sendbackIndex = sound.getName().LastIndexOf("SE_");
                                            if (sendbackIndex >= 0)
                                            {
                                                int stopHandle = sound.m_handle;
                                                SoundManager.Stop(stopHandle, 0);
                                                sound.m_name = string.Empty;
                                            }
                                        }

                                        int waiteNo = SoundManager.Play("SE_SYS_DEMO_NEXT", -1, 100);
                                        m_soundObjectList.Add(soundObject.Create(waiteNo, "SE_SYS_DEMO_NEXT"));
                                        m_ProcessNo++;
                                        m_TurnNo = 0;
                                        m_subStep = DEMO_SUB_STEP.DEMO_SUB_STEP_PROCESS_INIT;
                                    }
                                }
                                break;

                        }
                        break;
                }
                case DEMO_STEP.DEMO_STEP_UNLOAD:
                    {
                        foreach (var sound in m_soundObjectList)
                        {
                            if (sound.m_name != string.Empty)
                            {
                                int stopHandle = sound.m_handle;
                                SoundManager.Stop(stopHandle, 1000);
                                sound.m_name = string.Empty;
                            }
                        }
                        // The game's music category 0 is restored to full volume and resumed over
                        // one second, undoing the mutes from the sound commands.
                        SoundManager.SetCategoryVolume(0, 100, 0);
                        SoundManager.OffPauseCategory(0, 1000);

                        if (m_isDucking)
                        {
                            SoundManager.StopCategory(1, 1000);
                            SoundManager.SetCategoryVolume(0, 100, 0);
                            m_isDucking = false;
                        }

                        // Battle, navi and map scenes fade the UI out before unloading. Other
                        // kinds unload at once.
                        if (m_demoKind == DEMO_KIND.DEMO_KIND_BATTLE || m_demoKind == DEMO_KIND.DEMO_KIND_NAVI || m_demoKind == DEMO_KIND.DEMO_KIND_MAP)
                        {
                            // フェードアウト
                            m_step = DEMO_STEP.DEMO_STEP_FADE_OUT;
                            break;
                        }

                        // 画像などのメモリ開放
                        // 画面に存在してるデモパーツオブジェクトが消える
                        UnloadData();
                        //　終わり
                        m_step = DEMO_STEP.DEMO_STEP_END;
                        break;
                    }
                case DEMO_STEP.DEMO_STEP_FADE_OUT:
                    {
                        float alpha = 0.0f;
                        m_alpha -= Time.deltaTime * 5f;
                        if (m_alpha < alpha)
                        {
                            m_alpha = alpha;
                            UnloadData();
                            //　終わり
                            m_step = DEMO_STEP.DEMO_STEP_END;
                            break;
                        }
                        setChildColor();
                        break;
                    }
                case DEMO_STEP.DEMO_STEP_END:
                    {
                        // 終了通知
                        m_IsEndDemo = true;
                        if (m_demoKind == DEMO_KIND.DEMO_KIND_TEST)
                        {
                            if (isTap())
                            {
                                m_IsEndDemo = false;
                                // テスト用は最初からやり直す
                                m_step = DEMO_STEP.DEMO_STEP_INIT;
                            }
                        }

                        break;
                    }

            }
        }

        // ロード終了時の処理
        private void LoadEndDelegateSprite(LoadParameter p)
        {
            if (!p.IsFailed)
            {
                Sprite image = p.ResultObject as Sprite;
                if (image == null) return;

                GameObject listObject = p.Data as GameObject;
                if (listObject == null) return;

                SpriteRenderer myRenderer = listObject.GetComponent<SpriteRenderer>();
                if (myRenderer == null) return;

                myRenderer.sprite = image;
                listObject.SetActive(true);
            }
        }

        private bool updateObject()
        {
            bool isTurnEnd = true;
            // 現在のターンのオブジェクトを全て更新する
            foreach (var demo in m_demoObjectList)
            {
                if (demo.getTurnNo() == m_TurnNo)
                {
                    int isEnd = demo.Update();
                    // A turn is complete only when every object of that turn returns a positive
                    // value and any wait timer has run out.
                    if (isEnd <= 0)
                    {
                        // 終わってない
                        isTurnEnd = false;
                    }
                }
            }

            // デモ中にwaitを入れた場合、ここで処理を行う
            if (m_timer > 0)
            {
                m_timer -= Time.deltaTime;
                // 終わってない
                isTurnEnd = false;
            }
            else
            {
                m_timer = 0f;
            }
            return isTurnEnd;
        }

        private void updateDemoView()
        {
            // スキップボタンが押された場合、強制終了する
            if (m_isSkip)
            {
                // A skip counts only once playback has started. During loading it is dropped.
                if (m_step >= DEMO_STEP.DEMO_STEP_UPDATE_PROCESS)
                {
                    m_step = DEMO_STEP.DEMO_STEP_UNLOAD;
                }
                m_isSkip = false;
            }
            switch (m_step)
            {
                case DEMO_STEP.DEMO_STEP_UPDATE_PROCESS:
                    {
                        switch (m_subStep)
                        {
                            case DEMO_SUB_STEP.DEMO_SUB_STEP_TURN_UPDATE:
                                {
                                    // ターン内の処理を全て走る
                                    bool isEnd = updateObject();
                                    if (isEnd)
                                    {
                                        m_subStep = DEMO_SUB_STEP.DEMO_SUB_STEP_TURN_END;
                                    }
                                    m_cursor.SetActive(false);
                                    break;
                                }
                            case DEMO_SUB_STEP.DEMO_SUB_STEP_TURN_END:
                                {
                                    updateObject();
                                    m_cursor.SetActive(false);
                                    break;
                                }
                            case DEMO_SUB_STEP.DEMO_SUB_STEPPROCESS_WAIT:
                                {
                                    foreach (var obj in m_demoObjectList)
                                    {
                                        obj.End();
                                    }
                                    // カーソルを動かす

                                    m_cursorAddY -= 0.3f * Time.deltaTime * 60;
                                    if (m_cursorAddY <= -10.0f)
                                    {
                                        m_cursorAddY = 0;
                                    }
                                    Vector3 aPos = m_cursorPosition;
                                    aPos.y += m_cursorAddY;
                                    m_cursor.GetComponent<RectTransform>().anchoredPosition = new Vector2(aPos.x, aPos.y);
                                    break;

                                }
                        }
                        break;
                    }
            }
        }
    }
}
