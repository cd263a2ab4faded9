using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ライブラリのメインページ
/// </summary>
public class LibSelect : MonoBehaviour
{
    /// <summary>
    /// タイトル文言
    /// </summary>
    public Text Title;

    //---------------------------------------
    // Private 変数.
    //---------------------------------------
    /// <summary>
    /// 演出用アニメーションデータ
    /// </summary>
    private ComWindowAnimation startAnm;

    //---------------------------------------
    // MonoBehaviour ビルトインメソッド.
    //---------------------------------------

    /// <summary>
    /// 作成時初期化
    /// </summary>
    public void Awake()
    {
        // Title is optional; only the localized text needs it.
        if(Title)
        {
            Title.text = LocalizedString.Get("libraryTitle");
        }
        // May be null, in which case the page opens without the in animation.
        startAnm = GetComponent<ComWindowAnimation>();   
    }
    /// <summary>
    /// 有効時初期化
    /// </summary>
    private void OnEnable()
    {
        // 演出開始
        if (startAnm)
        { 
            // Runs every time the page is activated, so each return to the main page replays the
            // animation.
            startAnm.StartInAnimation(null);
        }
    }
}
