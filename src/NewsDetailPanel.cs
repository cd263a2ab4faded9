using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// お知らせの本文部分
/// Closed at first; ToggleDetail opens or closes it and tells the News screen, which closes the
/// other panels (CloseDetailSub) and scrolls to the title.
/// </summary>
public class NewsDetailPanel : MonoBehaviour
{
	public RectTransform Body;
	public Image BodyImage1;
	public Text BodyText1;
	public Text BodyText2;
	public Button LinkButton;

	private bool isOpen = false;

	void Awake()
	{
		if (this.Body != null) {
			this.Body.gameObject.SetActive(false);
		}
	}

	public bool IsOpen()
	{
		return this.isOpen;
	}

	public void ToggleDetail()
	{
		News news = this.GetComponentInParent<News>();
		if (this.isOpen) {
			this.CloseDetailSub();
			if (news != null) {
				news.CloseDetail(this);
			}
		} else {
			this.isOpen = true;
			this.Body.gameObject.SetActive(true);
			LayoutRebuilder.MarkLayoutForRebuild(this.Body);
			if (news != null) {
				news.OpenDetail(this);
			}
		}
	}

	/// <summary>
	/// Closes without telling the News screen.
	/// </summary>
	public void CloseDetailSub()
	{
		this.isOpen = false;
		this.Body.gameObject.SetActive(false);
	}
}
