using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// お知らせのタイトル部分; its detail panel opens and closes with a tap on the title.
/// </summary>
public class NewsTitlePanel : MonoBehaviour
{
	public Image HeadImage;			// 種別画像
	public Image TopImage;			// バナー画像
	public Image NewImage;			// NEWマーク
	public Text NoticeText;			// タイトル
	public Text LimitText;			// 期限
	public Text UpdateDate;			// 更新日
	public LayoutElement layoutElement;

	public NewsDetailPanel newsDetail;
}
