/*
 * Shows a popup for typing a team name that grows in from zero size; the caller calls Create with
 * a starting name and then polls IsClose, IsDecide and GetText. Create wires the close and OK
 * buttons, which only set flags, and hooks the end of editing to onEndEdit, which cleans the text
 * and cuts it to 8 characters. Update grows the popup, enables OK only when there is text and the
 * field has no focus, and turns a back key press into a close when nothing else is blocking it.
 */
using UnityEngine;
using UnityEngine.UI;


public class TeamNamePopup : MonoBehaviour
{
    private GameObject m_buttonClose = null;
    private GameObject m_buttonOK = null;
    private GameObject m_teamNamePopup = null;
    private bool m_isClose = false;
    private bool m_isDecide = false;
    private InputField m_nameInputField = null;
    private bool m_textOk = false;
    private string m_text = string.Empty;
    private bool m_editing = true;

	/// <summary>
	/// These flags are set by the buttons and the back key but are never reset in this class.
	/// </summary>
	public bool IsClose()
    {
        return m_isClose;
    }

    public bool IsDecide()
    {
        return m_isDecide;
    }

    public string GetText()
    {
        return m_text;
    }
    /// <summary>
    /// Update reads m_teamNamePopup and m_buttonOK without null checks, so Create must run before
    /// the first Update; each call to Create adds another listener to both buttons.
    /// </summary>
    public void Create(string firstName)
    {
        this.gameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        if (m_buttonClose == null)
        {
            m_buttonClose = this.gameObject.transform.FindChild("ButtonClose").gameObject;
        }
        // ボタンにリスナーを設定

        m_buttonClose.GetComponent<Button>().onClick.AddListener(
            delegate ()
            {
                // ダミーインディケータが見つかった場合は処理しない
                if (PFSceneManager.Instance.GetScene("DummyIndicator"))
                {
                    // Presses made while the "DummyIndicator" scene exists are ignored and change
                    // no flag.
                    return;
                }

                // 押下SE
                if (!m_isClose)
                {
                    // The sound plays only on the first press; later presses just set the flag
                    // true again.
                    SoundManager.Play(278, -1, 100, false, false);
                }
                m_isClose = true;
            }
        );

        if (m_buttonOK == null)
        {
            m_buttonOK = this.gameObject.transform.FindChild("TeamNamePopup/ButtonParent/ImageBack/ButtonOK").gameObject;
        }
        // ボタンにリスナーを設定
        m_buttonOK.GetComponent<Button>().onClick.AddListener(
            delegate ()
            {
                // ダミーインディケータが見つかった場合は処理しない
                if (PFSceneManager.Instance.GetScene("DummyIndicator"))
                {
                    return;
                }

                // 押下SE
                if (!m_isDecide)
                {
                    SoundManager.Play(275, -1, 100, false, false);
                }
                m_isDecide = true;
            }
        );

        if (m_teamNamePopup == null)
        {
            m_teamNamePopup = this.gameObject.transform.FindChild("TeamNamePopup").gameObject;
        }
        // ポップアップサイズ0に設定
        m_teamNamePopup.transform.localScale = Vector2.zero;

        // タッチ無効化
        Menu.SetInvalidTouch(true);

        GameObject inputField = this.gameObject.transform.FindChild("TeamNamePopup/TextParent/InputField").gameObject;
        m_nameInputField = inputField.GetComponent<InputField>();
        // Cleaning is deferred to onEndEdit, which runs only when editing ends.
        m_nameInputField.onEndEdit.AddListener((string _event) =>
        {
            // ここに処理を入れると編集中に操作できてしまいエラーになるのでコール
            onEndEdit();
        });

        // 初期テキストを設定
        m_text = firstName;
        m_nameInputField.text = m_text;

        // A non-empty starting name allows OK right away; an empty one leaves it disabled until
        // text is entered.
        if (m_text.Length > 0)
        {
            m_textOk = true;
        }
    }
    // Use this for initialization
    void Start()
    {
        // Setting both offsets to zero stretches the popup to its anchors.
        this.gameObject.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        this.gameObject.GetComponent<RectTransform>().offsetMin = Vector2.zero;

        GameObject label = this.gameObject.transform.FindChild("TeamNamePopup/Text").gameObject;

        label.GetComponent<Text>().text = LocalizedString.Get("setTeamName");
    }
    // 入力終了時
    private void onEndEdit()
    {
        string tmpText = m_nameInputField.text;

        // リッチテキストやタグを排除
        tmpText = PRIROVEL.Utility.Text.RemoveRichTextTags(tmpText);

        // 入力チェック
        tmpText = UIFont.ValidateString(tmpText);

        // 文字列が一定の文字数を超えないかチェック
        int maxLength = 8;
        // Names longer than 8 characters are cut to the first 8 UTF-16 characters, and an alert
        // reports the limit; e.g. a 10-character name keeps its first 8.
        if (tmpText.Length > maxLength)
        {
            // 文字数が多いので絞る
            tmpText = tmpText.Substring(0, maxLength);

            // localize適正化
            string overMoji = LocalizedString.Get("overMoji");
            overMoji = string.Format(overMoji, maxLength);

            CommonAlert.Show(overMoji, CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);
        }

        // 作業用文字列に格納しておく
        m_text = tmpText;

        // UIの入力エリアに書き戻す
        m_nameInputField.text = tmpText;

        int num = m_text.Length;
        // Empty text disables OK; non-empty text also clears m_editing, although Update overwrites
        // it with the focus state.
        if(num == 0)// 文字列なしの場合
        {
            m_textOk = false;
        }
        else
        {
            m_textOk = true;
            m_editing = false;
        }
    }
    // Update is called once per frame
    void Update()
    {
        // ポップアプ表示
        float scale = m_teamNamePopup.transform.localScale.x;
        if (scale < 1.0f)
        {
            // Grows by 10 per second, e.g. 0.16 per frame at a deltaTime of 0.016, reaching the
            // 1.0 cap after 7 frames.
            scale += Time.deltaTime * 10.0f;
            if (scale >= 1.0f)
            {
                scale = 1.0f;
            }
        }
        m_teamNamePopup.transform.localScale = new Vector2(scale, scale);

        if(m_nameInputField != null)
        {
            // Editing is read from the field's focus every frame.
            m_editing = m_nameInputField.isFocused;
        }

        // ボタンの有効と無効
        if(m_textOk && !m_editing)
        {
            m_buttonOK.GetComponent<Button>().interactable = true;
        }
        else
        {
            m_buttonOK.GetComponent<Button>().interactable = false;
        }

        if (!m_isClose)
        {
            // もし編集中ならばキャンセル出来ないようにして終了
            // ポップアップを閉じさせないように
            if(m_nameInputField.isFocused)
            {
                return;
            }

            // The back key closes the popup only if the close button is active and interactable,
            // and only while none of the listed scenes, character details or common alerts are
            // open.
            bool bClose = m_buttonClose.activeSelf && m_buttonClose.GetComponent<Button>().interactable;
            if(bClose)
            {
                if (PFSceneManager.Instance.GetScene("Tips")) return;
                if (PFSceneManager.Instance.GetScene("DummyIndicator")) return;
                if (PFSceneManager.Instance.GetScene("CharaMaxPopup")) return;
                if (PFSceneManager.Instance.GetScene("UmehoshiPopup")) return;
                if (PFSceneManager.Instance.GetScene("Demo")) return;
                if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable()) return;
                if (CommonAlert.CheckEnable()) return;

                bool isBackPressed = PFSceneManager.Instance.IsBackPressed(this.gameObject);
                if (isBackPressed)
                {
                    // 押下SE
                    SoundManager.Play(278, -1, 100, false, false);
                    m_isClose = true;
                }
            }
        }
    }
}
