/*
 * Shows an additively loaded popup with the player's total gems and the paid and free split.
 * ShowPopup blocks menu touches and loads the scene; Start fills the texts and sets isShowing. The
 * OK button or the back key calls OnClose, which restores touches, unloads the resources and scene
 * and clears isShowing.
 */
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;
public class CurrentGemPopup : PFScene
{
    private static UnityEngine.Events.UnityAction ato;
    /// <summary>
    /// True from Start until OnClose; static, so other code can test it without a reference to the
    /// popup.
    /// </summary>
    public static bool isShowing = false;

    public static void ShowPopup()
    {
        Menu.SetInvalidTouch(true);
        PFSceneManager.Instance.LoadSceneAdditive("CurrentGemPopup");
    }

    public virtual void OnDestroy()
    {
        
    }

    public static void OnClose()
    {
        Menu.SetInvalidTouch(false);
        ResourceManager.Instance.Unload("CurrentGemPopup");
        PFSceneManager.Instance.UnloadScene("CurrentGemPopup");
        isShowing = false;
    }

    void Start()
    {
        isShowing = true;
        //タイトル
        transform.FindChild("ImageBg/TextParent/Title").GetComponent<Text>().text = string.Format(LocalizedString.Get("currentGemTitle"), PlayerParameterCache.GetTotalGem());
        //個数
        transform.FindChild("ImageBg/TextParent/Gem").GetComponent<Text>().text = string.Format(LocalizedString.Get("currentGemCount"), PlayerParameterCache.GetPaidGem(), PlayerParameterCache.GetFreeGem());
        //文言
        transform.FindChild("ImageBg/TextParent/Alert").GetComponent<Text>().text = LocalizedString.Get("currentGemText");   
        //OKボタン
        transform.FindChild("ImageBg/ButtonParent/ImageYesBack/ButtonYes").GetComponent<Button>().onClick.AddListener(() =>
        {
            Debug.Log("close");          
            playSe();
            OnClose();
        });

        //アニメーション
        transform.FindChild("ImageBg").GetComponent<WindowAnimation>().ScaleStartAnimation();

    }

    private void Update()
    {
        if (PFSceneManager.Instance.IsBackPressed(gameObject))
        {
            // The back key runs the OK button's handler, so both paths close the popup the same
            // way.
            transform.FindChild("ImageBg/ButtonParent/ImageYesBack/ButtonYes").GetComponent<Button>().onClick.Invoke();
        }
    }

    private static void playSe()
    {
        SoundManager.Play((int)SE_LIST.DECIDE);
    }
}
