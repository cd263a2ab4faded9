/*
 * Runs a popup that edits one player value (the name, the comment or, in inheritance mode, a
 * password typed twice) and sends it to the server. SetParam or SetInheritance must run before
 * Start, because Start reads the popup child they look up. Update then drives everything from
 * m_step: it scales the popup in, lets the user edit, sends a request when OK is pressed and waits
 * until a response delegate moves the step on. Buttons and alerts only raise flags that the next
 * Update acts on. The owner polls IsClose to learn when the popup is finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerParameterPopup : MonoBehaviour
{
    private GameObject m_text;
	private GameObject m_buttonOK;
	private GameObject m_playerParameterPopup;
	private GameObject m_buttonClose;

	/// <summary>
	/// Maximum text length. Input longer than this is cut to this many characters and triggers an
	/// alert.
	/// </summary>
	private int m_limitNum = 0;
	/// <summary>
	/// Minimum accepted length. SetParam resets it to 0, so in name and comment modes only an empty
	/// value is rejected.
	/// </summary>
	private int m_smallNum = 0;

	/// <summary>
	/// Current state of the Update state machine. POPUP_CONNECT has no case, so the machine idles
	/// there until a response delegate sets the next step.
	/// </summary>
	private POPUP_STEP m_step = POPUP_STEP.POPUP_INIT;
	/// <summary>
	/// Raised by the close button, the back key, a successful save or the final OK. The owner reads
	/// it through IsClose.
	/// </summary>
	private bool m_isClose = false;
	private bool m_isAllClose = false;
	/// <summary>
	/// Code returned by the password request. POPUP_OK_INIT shows it in TextParent3.
	/// </summary>
	private string m_code = string.Empty;
	/// <summary>
	/// Raised by the OK button and consumed once in POPUP_UPDATE.
	/// </summary>
	private bool m_isSetText = false;
	/// <summary>
	/// Shared flag: a Yes on the retry alert sets it and POPUP_ERROR reads it; the final OK button
	/// sets it and POPUP_OK_WAIT reads it.
	/// </summary>
	private bool m_isDecide = false;
	/// <summary>
	/// Raised when an alert is dismissed. It returns POPUP_ERROR to POPUP_UPDATE.
	/// </summary>
	private bool m_isBack = false;
	/// <summary>
	/// Validity of each field's last ended edit. The OK button is enabled only when the required
	/// flags are true.
	/// </summary>
	private bool m_text1Ok = false;
	private bool m_text2Ok = false;
	/// <summary>
	/// Field focus as seen on the previous frame. POPUP_UPDATE overwrites these each frame.
	/// </summary>
	private bool m_editing1 = true;
	private bool m_editing2 = true;
	/// <summary>
	/// Last cleaned and trimmed field texts. These are what gets sent.
	/// </summary>
	private string m_text1 = string.Empty;
	private string m_text2 = string.Empty;

	private InputField m_nameInputField1 = null;
	private InputField m_nameInputField2 = null;

	private POPUP_MODE m_mode = POPUP_MODE.MODE_NAME;

	public enum POPUP_MODE
	{
		MODE_NAME = 0,
		MODE_COMMENT,
		MODE_INHERITANCE,
	}

	private enum POPUP_STEP
	{
		POPUP_INIT,
		POPUP_SCALE,
		POPUP_UPDATE,
		POPUP_ERROR,
		POPUP_CONNECT_INIT,
		POPUP_CONNECT,
		POPUP_SET_TEXT_INIT,
		POPUP_SET_TEXT_WAIT,
		POPUP_SET_ERROR_INIT,
		POPUP_SET_ERROR_INIT2,
		POPUP_SET_ERROR_WAIT,
		POPUP_OK_INIT,
		POPUP_OK_SCALE,
		POPUP_OK_WAIT,
		POPUP_END,
	}

	/// <summary>
	/// Prepares name or comment mode. text becomes the heading; text2 only decides whether OK
	/// starts disabled. It hides the explanation and the second field, then resets to POPUP_INIT so
	/// the popup scales in again.
	/// </summary>
	public void SetParam(string text, string text2, int limitNum, POPUP_MODE mode)
	{
		m_smallNum = 0;
		m_limitNum = limitNum;
		if (m_playerParameterPopup == null)
		{
			m_playerParameterPopup = gameObject.transform.FindChild("PlayerParameterPopup").gameObject;
		}
		if( m_text == null )
		{
			m_text = m_playerParameterPopup.transform.FindChild("Text").gameObject;
		}
		m_text.GetComponent<Text>().text = text;

		GameObject explain = m_playerParameterPopup.transform.FindChild("Explain").gameObject;
		explain.SetActive(false);

		if( m_buttonOK == null )
		{
			m_buttonOK = m_playerParameterPopup.transform.FindChild("ButtonParent/ImageBack/ButtonOK").gameObject;
		}
        // Each call adds a click listener. Clicks are ignored while the DummyIndicator scene is
        // loaded, and the sound plays only for the click that first raises m_isSetText.
        m_buttonOK.GetComponent<Button>().onClick.AddListener(
        () =>
        {
            if (PRIROVEL.Engine.SingletonBehaviour<PFSceneManager>.Instance.GetScene("DummyIndicator")) return ;

            if (!m_isSetText)
            {
                SoundManager.Play(275, -1, 100, false, false);
            }
            m_isSetText = true;
        }
        );

		GameObject text2obj = m_playerParameterPopup.transform.FindChild("Text2").gameObject;
		text2obj.SetActive(false);

		GameObject textparent2 = m_playerParameterPopup.transform.FindChild("TextParent2").gameObject;
		textparent2.SetActive(false);
		
		// Disabled at setup only. In name and comment modes POPUP_SCALE turns the button back on,
		// and POPUP_UPDATE then sets it from the validity flags.
		if( text2 == string.Empty )
		{
			m_buttonOK.GetComponent<Button>().interactable = false;
		}

		m_mode = mode;
		m_step = POPUP_STEP.POPUP_INIT;
	}

	/// <summary>
	/// Prepares password mode with an explanation, a heading, a label for the second field and a
	/// minimum and maximum length. The second field is shown, and OK stays disabled until both
	/// fields are valid and equal.
	/// </summary>
	public void SetInheritance(string explain, string text, string textS, int limitNum, int smallNum)
	{
		m_limitNum = limitNum;
		m_smallNum = smallNum;
		if (m_playerParameterPopup == null)
		{
			m_playerParameterPopup = gameObject.transform.FindChild("PlayerParameterPopup").gameObject;
		}
		if( m_text == null )
		{
			m_text = m_playerParameterPopup.transform.FindChild("Text").gameObject;
		}
		m_text.GetComponent<Text>().text = text;
		
		if (m_buttonOK == null)
		{
			m_buttonOK = m_playerParameterPopup.transform.FindChild("ButtonParent/ImageBack/ButtonOK").gameObject;
		}

        m_buttonOK.GetComponent<Button>().onClick.AddListener(
        () =>
        {
            if (PRIROVEL.Engine.SingletonBehaviour<PFSceneManager>.Instance.GetScene("DummyIndicator")) return;

            if (!m_isSetText)
            {
                SoundManager.Play(275, -1, 100, false, false);
            }
            m_isSetText = true;
        }
        );

		GameObject explainobj = m_playerParameterPopup.transform.FindChild("Explain").gameObject;
		explainobj.GetComponent<Text>().text = explain;

		GameObject text2obj = m_playerParameterPopup.transform.FindChild("Text2").gameObject;
		text2obj.SetActive(true);

		GameObject textparent2 = m_playerParameterPopup.transform.FindChild("TextParent2").gameObject;
		textparent2.SetActive(true);
		text2obj.GetComponent<Text>().text = textS;

		m_buttonOK.GetComponent<Button>().interactable = false;

		m_mode = POPUP_MODE.MODE_INHERITANCE;
		m_step = POPUP_STEP.POPUP_INIT;
	}
	
	public bool IsClose()
	{
		return m_isClose;
	}

	public bool IsAllClose()
	{
		return m_isAllClose;
	}

	void Start()
	{
        // Zeroing both offsets stretches this rect to fill its parent.
        gameObject.GetComponent<RectTransform>().offsetMax = Vector2.zero ;
        gameObject.GetComponent<RectTransform>().offsetMin = Vector2.zero ;

        // Relies on m_playerParameterPopup having been found by SetParam or SetInheritance before
        // this runs.
        GameObject text1parent = m_playerParameterPopup.transform.FindChild("TextParent/Text1Parent").gameObject;
		m_nameInputField1 = text1parent.GetComponent<InputField>();
		// The listener ignores the passed string and onEndEdit1 rereads the field text itself.
		m_nameInputField1.onEndEdit.AddListener((string _event) => {onEndEdit1();});

		GameObject text2parent = m_playerParameterPopup.transform.FindChild("TextParent2/Text2Parent").gameObject;
		m_nameInputField2 = text2parent.GetComponent<InputField>();
		m_nameInputField2.onEndEdit.AddListener((string _event) => {onEndEdit2();});

		GameObject textparent3 = m_playerParameterPopup.transform.FindChild("TextParent3").gameObject;
		// TextParent3 holds the returned code and is shown only in POPUP_OK_INIT.
		textparent3.SetActive(false);

		if( m_buttonClose == null )
		{
			m_buttonClose = gameObject.transform.FindChild("ButtonClose").gameObject;
		}
        m_buttonClose.GetComponent<Button>().onClick.AddListener(
        () =>
        {
            if (PRIROVEL.Engine.SingletonBehaviour<PFSceneManager>.Instance.GetScene("DummyIndicator")) return;

            if (!m_isClose)
            {
                SoundManager.Play(278, -1, 100, false, false);
            }
            m_isClose = true;
        }
        );
		
		// Starts at zero scale so nothing is visible before POPUP_SCALE grows the popup.
		Vector3 scale = m_playerParameterPopup.transform.localScale;
		scale = new Vector3(0f,0f,1f);
		m_playerParameterPopup.transform.localScale = scale;
	}

	/// <summary>
	/// Cleans the first field by removing rich-text tags and then applying UIFont.ValidateString,
	/// trims it, and validates it. For example, with a limit of 10, a 12-character entry keeps its
	/// first 10 characters and shows an alert. The step then sits in POPUP_ERROR until the alert is
	/// dismissed.
	/// </summary>
	void onEndEdit1()
	{
		string moji1 = m_nameInputField1.text;
		moji1 = PRIROVEL.Utility.Text.RemoveRichTextTags(moji1);
		moji1 = UIFont.ValidateString(moji1);

        int limit = m_limitNum;
        if (moji1.Length > limit)
        {
			moji1 = moji1.Substring(0, limit);

			string messageOther = LocalizedString.Get("overMoji");
			messageOther = string.Format(messageOther, limit);

			if(	messageOther != null )
			{
				CommonAlert.Show(
					messageOther, 
					CommonAlert.CA_YES, 
                    new UnityEngine.Events.UnityAction(onDecidePopupNo),
                    new UnityEngine.Events.UnityAction(onDecidePopupNo),
					null
				);
			}

			m_step = POPUP_STEP.POPUP_ERROR;
        }

		m_text1 = moji1;
		// Writes the cleaned text back, so the field shows exactly what would be sent.
		m_nameInputField1.text = moji1;
		int mojiLength = m_text1.Length;
		// With m_smallNum 8, "abc" fails here. With m_smallNum 0, only an empty text fails.
		if( mojiLength < m_smallNum || mojiLength == 0 )
		{
			m_text1Ok = false;
			return;
		}
		m_text1Ok = true;

		if( m_mode == POPUP_MODE.MODE_INHERITANCE )
		{
			// Password rule: at least one lowercase letter, one uppercase letter and one digit,
			// and every character must be an ASCII letter or digit. "Abc12345" passes. "abc12345"
			// fails because it has no uppercase letter. "Abc 1234" fails because its 7
			// alphanumeric matches differ from its length of 8.
			if (System.Text.RegularExpressions.Regex.Matches(m_text1, "[a-z]").Count == 0 ||
				System.Text.RegularExpressions.Regex.Matches(m_text1, "[A-Z]").Count == 0 ||
				System.Text.RegularExpressions.Regex.Matches(m_text1, "[0-9]").Count == 0 ||
				System.Text.RegularExpressions.Regex.Matches(m_text1, "[a-zA-Z0-9]").Count != mojiLength)
			{
				m_text1Ok = false;
				return;
			}

			// Both flags are set together, so correcting either field can make both valid at once.
			if( m_text1 != m_text2 )
			{
				m_text1Ok = false;
				m_text2Ok = false;
			}
			else
			{
				m_text1Ok = true;
				m_text2Ok = true;
			}
		}
		// Early returns leave this flag unchanged, but POPUP_UPDATE replaces it with the field's
		// focus state on every frame.
		m_editing1 = false;
	}

	/// <summary>
	/// Mirrors onEndEdit1 for the second field, with the same cleaning, trimming, length and
	/// password rules.
	/// </summary>
	void onEndEdit2()
	{
		string moji2 = m_nameInputField2.text;
		moji2 = PRIROVEL.Utility.Text.RemoveRichTextTags(moji2);
		moji2 = UIFont.ValidateString(moji2);

		int limit = m_limitNum;
		if (moji2.Length > limit)
		{
			moji2 = moji2.Substring(0, limit);

			string messageOther = LocalizedString.Get("overMoji");
			messageOther = string.Format(messageOther, limit);

			if(	messageOther != null )
			{
				CommonAlert.Show(
					messageOther, 
					CommonAlert.CA_YES, 
					new UnityEngine.Events.UnityAction(onDecidePopupNo),
					new UnityEngine.Events.UnityAction(onDecidePopupNo),
					null
				);
			}

			m_step = POPUP_STEP.POPUP_ERROR;
		}

		m_text2 = moji2;
		m_nameInputField2.text = moji2;
		int mojiLength = m_text2.Length;
		if( mojiLength < m_smallNum || mojiLength == 0 )
		{
			m_text2Ok = false;
			return;
		}
		m_text2Ok = true;

		if( m_mode == POPUP_MODE.MODE_INHERITANCE )
		{
			if (System.Text.RegularExpressions.Regex.Matches(m_text2, "[a-z]").Count == 0 ||
			    System.Text.RegularExpressions.Regex.Matches(m_text2, "[A-Z]").Count == 0 ||
			    System.Text.RegularExpressions.Regex.Matches(m_text2, "[0-9]").Count == 0 ||
			    System.Text.RegularExpressions.Regex.Matches(m_text2, "[a-zA-Z0-9]").Count != mojiLength)
			{
				m_text2Ok = false;
				return;
			}

			if( m_text1 != m_text2 )
			{
				m_text1Ok = false;
				m_text2Ok = false;
			}
			else
			{
				m_text1Ok = true;
				m_text2Ok = true;
			}
		}
		m_editing2 = false;
	}

	void Update()
	{
        switch( m_step )
		{
			case POPUP_STEP.POPUP_INIT :
				// Resets the scale to zero each time this step is entered, including after a
				// second SetParam call.
				Vector3 scal = m_playerParameterPopup.transform.localScale;
				scal = new Vector3(0f,0f,1f);
				m_playerParameterPopup.transform.localScale = scal;

				// Prefills the field from PlayerParameterCache. A non-empty cached value counts as
				// valid, so OK can be pressed without editing.
				if( m_mode == POPUP_MODE.MODE_NAME )
				{
					m_text1 = PlayerParameterCache.GetPlayerName();
					m_nameInputField1.text = m_text1;
					if( m_text1.Length > 0 )
					{
						m_text1Ok = true;
					}
				}
				else if( m_mode == POPUP_MODE.MODE_COMMENT )
				{
					m_text1 = PlayerParameterCache.GetComment();
					m_nameInputField1.text = m_text1;
					if( m_text1.Length > 0 )
					{
						m_text1Ok = true;
					}
				}
				else
				{
					// Password mode starts with both fields empty and restricts them to
					// alphanumeric content.
					m_text1 = string.Empty;
					m_text2 = string.Empty;
					m_nameInputField1.text = string.Empty;
					m_nameInputField2.text = string.Empty;

					m_nameInputField1.contentType = InputField.ContentType.Alphanumeric;
					m_nameInputField2.contentType = InputField.ContentType.Alphanumeric;
				}

				m_step = POPUP_STEP.POPUP_SCALE;
			break;
			case POPUP_STEP.POPUP_SCALE :
				Vector3 scal2 = m_playerParameterPopup.transform.localScale;
				// Scale grows by deltaTime times 10. At 60 fps that is about 0.167 per frame, so
				// it reaches 1 after about 6 frames, is clamped to 1 and moves to POPUP_UPDATE. y
				// and z copy x so the scaling stays uniform.
				if( scal2.x < 1f )
				{
					scal2.x += Time.deltaTime * 10f;
					if( scal2.x >= 1f )
					{
						scal2.x = 1f;
						m_step = POPUP_STEP.POPUP_UPDATE;
					}
					scal2.y = scal2.x;
					scal2.z = scal2.x;
					m_playerParameterPopup.transform.localScale = scal2;
					
					// In name and comment modes, OK is enabled while the popup scales in.
					if( m_mode != POPUP_MODE.MODE_INHERITANCE )
					{
						m_buttonOK.GetComponent<Button>().interactable = true;
					}
				}
			break;
			case POPUP_STEP.POPUP_UPDATE :
				
				if( m_mode == POPUP_MODE.MODE_INHERITANCE )
				{

					// The editing flags still hold last frame's focus here. So a field that has
					// just gained focus is refilled with its last validated text, discarding
					// rejected input left in it.
					if(!m_editing1 && m_nameInputField1.isFocused )
					{
						m_nameInputField1.text = m_text1;
					}

					if(!m_editing2 && m_nameInputField2.isFocused )
					{
						m_nameInputField2.text = m_text2;
					}

					// The second field's focus is tracked only in password mode.
					if( m_nameInputField2 != null )
					{
						m_editing2 = m_nameInputField2.isFocused;
					}
				}				

				if( m_nameInputField1 != null )
				{
					m_editing1 = m_nameInputField1.isFocused;
				}

				if( m_mode != POPUP_MODE.MODE_INHERITANCE )
				{
					if( m_text1Ok == true && m_editing1 == false )
					{
						m_buttonOK.GetComponent<Button>().interactable = true;
					}
					else
					{
						m_buttonOK.GetComponent<Button>().interactable = false;
					}
				}
				else
				{
					if( m_text1Ok == true && m_editing1 == false && m_text2Ok == true && m_editing2 == false )
					{
						m_buttonOK.GetComponent<Button>().interactable = true;
					}
					else
					{
						m_buttonOK.GetComponent<Button>().interactable = false;
					}
				}

				if( m_isSetText )
				{
					m_isSetText = false;

					// Rechecks the length of m_text1 at submit. An over-limit text shows an alert
					// and waits in POPUP_ERROR instead of sending. In password mode only m_text1
					// is sent, since OK was enabled only while both texts matched.
					string moji = m_text1;
					int mojiNum = moji.Length;
					
					if( mojiNum > m_limitNum )
					{
						string messageOther = LocalizedString.Get("overMoji");
						messageOther = string.Format(messageOther, m_limitNum);

						if(	messageOther != null )
						{
							CommonAlert.Show(
								messageOther, 
								CommonAlert.CA_YES, 
								new UnityEngine.Events.UnityAction(onDecidePopupNo),
								new UnityEngine.Events.UnityAction(onDecidePopupNo),
								null
							);
						}

						m_step = POPUP_STEP.POPUP_ERROR;
						return;
					}
					else
					{

						m_step = POPUP_STEP.POPUP_CONNECT_INIT;
					}
				}
			break;
			case POPUP_STEP.POPUP_CONNECT_INIT:

                // The indicator is shown before the request, and each response delegate hides it
                // first.
                LoadIndicator.Instance.Show(false, false);
				
				if( m_mode == POPUP_MODE.MODE_NAME )
				{
					// POPUP_CONNECT has no case, so Update does nothing until setNameDelegate sets
					// the next step.
					GameRequest.User.SetPlayerName(m_text1, setNameDelegate);
					m_step = POPUP_STEP.POPUP_CONNECT;
					return;
				}
				else if( m_mode == POPUP_MODE.MODE_COMMENT )
				{
					GameRequest.User.SetComment(m_text1, setCommentDelegate);
					m_step = POPUP_STEP.POPUP_CONNECT;
					return;
				}
				else if( m_mode == POPUP_MODE.MODE_INHERITANCE )
				{
					GameRequest.User.SetPassword(m_text1, setPasswordDelegate);
					m_step = POPUP_STEP.POPUP_CONNECT;
					return;
				}
			break;

			case POPUP_STEP.POPUP_ERROR :
				// m_isBack, from an alert's No or single button, returns to editing. m_isDecide,
				// from a retry alert's Yes, resends the same text.
				if( m_isBack )
				{
					m_isBack = false;
					m_step = POPUP_STEP.POPUP_UPDATE;
					return;
				}
				else if( m_isDecide )
				{
					m_isDecide = false;
					m_step = POPUP_STEP.POPUP_CONNECT_INIT;
					return;
				}
			break;
			
			case POPUP_STEP.POPUP_OK_INIT :
				// Turns the popup into a code display. It hides the inputs and explanation,
				// changes the heading and labels, and shows m_code. Hiding the close button also
				// stops back-key closing below, which checks activeSelf. The scale restarts from
				// zero.
				GameObject explain = m_playerParameterPopup.transform.FindChild("Explain").gameObject;
				explain.SetActive(false);

				GameObject textparent = m_playerParameterPopup.transform.FindChild("TextParent").gameObject;
				textparent.SetActive(false);

				GameObject buttonText = m_buttonOK.transform.FindChild("Text").gameObject;
				buttonText.GetComponent<Text>().text = "O K";

                GameObject text2obj = m_playerParameterPopup.transform.FindChild("TextParent2").gameObject;
                text2obj.SetActive(false);

				m_text.GetComponent<Text>().text = LocalizedString.Get("PassMessage");

				GameObject textparent3 = m_playerParameterPopup.transform.FindChild("TextParent3").gameObject;
				textparent3.SetActive(true);

				GameObject text3obj = textparent3.transform.FindChild("Text").gameObject;				
				text3obj.GetComponent<Text>().text = m_code;

				GameObject text4obj = m_playerParameterPopup.transform.FindChild("Text2").gameObject;
				text4obj.GetComponent<Text>().text = LocalizedString.Get("PassTitle");

				m_buttonClose.SetActive(false);

				m_playerParameterPopup.transform.localScale = Vector3.zero;

				m_step = POPUP_STEP.POPUP_OK_SCALE;
			break;
			case POPUP_STEP.POPUP_OK_SCALE :
				Vector3 scal3 = m_playerParameterPopup.transform.localScale;
				if( scal3.x < 1f )
				{
					scal3.x += Time.deltaTime * 10f;
					if( scal3.x >= 1f )
					{
						scal3.x = 1f;
						m_step = POPUP_STEP.POPUP_OK_WAIT;
					}
					scal3.y = scal3.x;
					scal3.z = scal3.x;
					m_playerParameterPopup.transform.localScale = scal3;
                    // A listener is added on each frame of this scale-in. Its click raises
                    // m_isDecide for POPUP_OK_WAIT.
                    m_buttonOK.GetComponent<Button>().onClick.AddListener(
                    () =>
                    {
                        if (PRIROVEL.Engine.SingletonBehaviour<PFSceneManager>.Instance.GetScene("DummyIndicator")) return ;

                        if (!m_isDecide)
                        {
                            SoundManager.Play(275, -1, 100, false, false);
                        }
                        m_isDecide = true;
                    }
                    );
				}
			break;
			case POPUP_STEP.POPUP_OK_WAIT :
				// The final OK closes the popup.
				if( m_isDecide )
				{
					m_isDecide = false;
					m_isClose = true;
					m_step = POPUP_STEP.POPUP_END;
				}
			break;
		}
		
        // Back-key handling is skipped while either field is focused, or while the close button is
        // hidden or disabled. It is also skipped while any listed overlay scene, the character
        // detail or a common alert is open, so the back key closes only the topmost UI.
        if(!m_isClose)
        {
            if( m_nameInputField1.isFocused || m_nameInputField2.isFocused )
            {
                return ;
            }

            if(m_buttonClose.activeSelf && m_buttonClose.GetComponent<UnityEngine.UI.Button>().interactable)
            {
                if (PRIROVEL.Engine.SingletonBehaviour<PFSceneManager>.Instance.GetScene("Tips"))
				{
					return;
				}

                if (PRIROVEL.Engine.SingletonBehaviour<PFSceneManager>.Instance.GetScene("DummyIndicator"))
				{
					return;
				}

                if (PRIROVEL.Engine.SingletonBehaviour<PFSceneManager>.Instance.GetScene("CharaMaxPopup"))
				{
					return;
				}

                if (PRIROVEL.Engine.SingletonBehaviour<PFSceneManager>.Instance.GetScene("UmehoshiPopup"))
				{
					return;
				}

				if (PRIROVEL.Engine.SingletonBehaviour<PFSceneManager>.Instance.GetScene("Demo"))
				{
					return;
				}

				if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
				{
					return;
				}

				if (CommonAlert.CheckEnable())
				{
					return;
				}

                // On a back press this uses the same sound as the close button and closes the
                // popup.
                bool result = PRIROVEL.Engine.SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed(this.gameObject);
                if(result)
                {
                    SoundManager.Play(278, -1, 100, false, false);
                    m_isClose =true;
                }
            }
        }
	}

	/// <summary>
	/// Passed to IsForceMoving as its callback. It destroys the popup base clone under AlertCanvas,
	/// then unloads the PlayerParameter resources and scene.
	/// </summary>
	void yesCall()
	{
		GameObject canvas = GameObject.Find("AlertCanvas");
		if( canvas != null )
		{
			GameObject parentobj = canvas.transform.FindChild("PlayerParameterPopupBase(Clone)").gameObject;
			if( parentobj != null )
			{
				GameObject.Destroy(parentobj);
				parentobj = null;
			}
		}

		PRIROVEL.Engine.SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.Unload("PlayerParameter");
		PRIROVEL.Engine.SingletonBehaviour<PFSceneManager>.Instance.UnloadScene("PlayerParameter");
	}

	/// <summary>
	/// Handles the name response. The order is: hide the indicator, let IsForceMoving take over and
	/// return early, handle failure, then read the result.
	/// </summary>
	private void setNameDelegate(PRIROVEL.Engine.RequestParameter _parameter)
	{
		LoadIndicator.Instance.Hide(false);
		
		if (GameRequest.AppRequestHandling.IsForceMoving(_parameter, yesCall)) return;

		// A retryable failure shows a Yes/No alert: Yes resends through m_isDecide and No returns
		// to editing. Other failures show a single-button alert that returns to editing.
		if (_parameter != null && _parameter.IsFailed)
		{			
            m_step = POPUP_STEP.POPUP_ERROR;

            if(_parameter.EnableRetry)
            {
            string errorMessage = string.Format(LocalizedString.Get("errorMessageRetry"), _parameter.UserError);            
            CommonAlert.Show(   errorMessage, 
                                CommonAlert.CA_YESNO,
                                new UnityEngine.Events.UnityAction(onDecidePopupYes),
                                new UnityEngine.Events.UnityAction(onDecidePopupNo),
                                null,
                                string.Empty);

            Debug.LogWarning(_parameter.Error);
            }
            else
            {
                CommonAlert.Show(_parameter.UserError, CommonAlert.CA_YES,
                    new UnityEngine.Events.UnityAction(onDecidePopupNo), null, null,
                    string.Empty);
            }
			return ;
		}

		Hashtable response = _parameter.Response;

		// Result code 1 means accepted. The returned playerName is written to the cache whatever
		// code came back. Any other code puts the server's name back into the field and shows the
		// server's error message. A response without a result table is treated as success.
		if (response["result"] is IDictionary)
		{
			int result = 0;
			var resultTable = response["result"] as IDictionary;
			// If parsing fails, result stays 0, which takes the default error branch.
			int.TryParse( resultTable["result"].ToString(), out result);

			string resultName = resultTable["playerName"].ToString();
            PlayerParameterClass param = PlayerParameterCache.GetAll();
			if( param != null )
			{
                param.PlayerName = resultName;
			}

			switch( result )
			{
				case 1 :		
				break;
				default:

					m_text1 = resultName;
					m_nameInputField1.text = resultName;

					string messageOther = response["errorMessage"] as string;
					CommonAlert.Show(
						messageOther, 
						CommonAlert.CA_YES, 
                        new UnityEngine.Events.UnityAction(onDecidePopupNo),
						new UnityEngine.Events.UnityAction(onDecidePopupNo),
						null
					);	

					m_step = POPUP_STEP.POPUP_ERROR ;
				return;
			}
		}

        // Success closes the popup and ends the state machine.
        m_isClose = true;
		m_step = POPUP_STEP.POPUP_END;
	}

	/// <summary>
	/// Handles the comment response the same way as setNameDelegate, using the returned comment
	/// field.
	/// </summary>
	private void setCommentDelegate(PRIROVEL.Engine.RequestParameter _parameter)
	{
        LoadIndicator.Instance.Hide(false);

		if (GameRequest.AppRequestHandling.IsForceMoving(_parameter, yesCall)) return;

		if (_parameter != null && _parameter.IsFailed)
		{			
            m_step = POPUP_STEP.POPUP_ERROR;

            if(_parameter.EnableRetry)
            {
            string errorMessage = string.Format(LocalizedString.Get("errorMessageRetry"), _parameter.UserError);            
            CommonAlert.Show(   errorMessage, 
                                CommonAlert.CA_YESNO,
                                new UnityEngine.Events.UnityAction(onDecidePopupYes),
                                new UnityEngine.Events.UnityAction(onDecidePopupNo),
                                null,
                                string.Empty);

            Debug.LogWarning(_parameter.Error);
            }
            else
            {
                CommonAlert.Show(_parameter.UserError, CommonAlert.CA_YES,
                    new UnityEngine.Events.UnityAction(onDecidePopupNo), null, null,
                    string.Empty);
            }
			return ;
		}

		Hashtable response = _parameter.Response;

		if (response["result"] is IDictionary)
		{
			int result = 0;
			var resultTable = response["result"] as IDictionary;
			int.TryParse( resultTable["result"].ToString(), out result);
			
			int commresult = result;

			string resultComment = resultTable["comment"].ToString();
			PlayerParameterClass param = PlayerParameterCache.GetAll();
			if( param != null )
			{
				param.Comment = resultComment;
			}

			switch( commresult )
			{
				case 1 :
				break;
				default:
					m_text1 = resultComment;
					m_nameInputField1.text = resultComment;		

					string messageOther = response["errorMessage"] as string;
					CommonAlert.Show(
						messageOther, 
						CommonAlert.CA_YES, 
                        new UnityEngine.Events.UnityAction(onDecidePopupNo),
						new UnityEngine.Events.UnityAction(onDecidePopupNo),
						null
					);	

					m_step = POPUP_STEP.POPUP_ERROR;
				return;
			}
		}

        m_isClose = true;
        m_step = POPUP_STEP.POPUP_END;
	}

	/// <summary>
	/// Handles the password response with the same failure handling. On success it stores transCode
	/// and moves to POPUP_OK_INIT instead of closing. Without a result table, m_code keeps its
	/// previous value.
	/// </summary>
	private void setPasswordDelegate(PRIROVEL.Engine.RequestParameter _parameter)
	{
		LoadIndicator.Instance.Hide(false);
		
		if (GameRequest.AppRequestHandling.IsForceMoving(_parameter, yesCall)) return;

		if (_parameter != null && _parameter.IsFailed)
		{			
            m_step = POPUP_STEP.POPUP_ERROR;

            if(_parameter.EnableRetry)
            {
            string errorMessage = string.Format(LocalizedString.Get("errorMessageRetry"), _parameter.UserError);            
            CommonAlert.Show(   errorMessage, 
                                CommonAlert.CA_YESNO,
                                new UnityEngine.Events.UnityAction(onDecidePopupYes),
                                new UnityEngine.Events.UnityAction(onDecidePopupNo),
                                null,
                                string.Empty);

            Debug.LogWarning(_parameter.Error);
            }
            else
            {
                CommonAlert.Show(_parameter.UserError, CommonAlert.CA_YES,
                    new UnityEngine.Events.UnityAction(onDecidePopupNo), null, null,
                    string.Empty);
            }
			return ;
		}

		Hashtable response = _parameter.Response;

		if (response["result"] is IDictionary)
		{
			var resultTable = response["result"] as IDictionary;
			string code = resultTable["transCode"].ToString();

			m_code = code;
		}

		m_step = POPUP_STEP.POPUP_OK_INIT;
	}

	/// <summary>
	/// Yes callback for the retry alerts. POPUP_ERROR turns it into a resend.
	/// </summary>
	void onDecidePopupYes()
	{
		m_isDecide = true;
	}

	/// <summary>
	/// No or single-button callback for every alert here. POPUP_ERROR turns it into a return to
	/// editing.
	/// </summary>
	void onDecidePopupNo()
	{
		m_isBack = true;
	}
}
