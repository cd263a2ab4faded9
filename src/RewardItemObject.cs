using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;

/// <summary>
/// 報酬アイコン
/// The icon of a reward: a character (item numbers below 2000000) or an item, with an optional
/// count and the "emit" glow of a reward not yet taken.
/// </summary>
public class RewardItemObject : MonoBehaviour
{
	public Image IconImage;			// アイコン
	public Text CountText;			// 個数
	public GameObject EmitObject;	// 未獲得の光

	private Color color = Color.white;

	public void SetIcon(int _itemNo, string _tag)
	{
		this.SetIcon(_itemNo, _tag, false);
	}

	/// <summary>
	/// _isIconOnly hides the count.
	/// </summary>
	public void SetIcon(int _itemNo, string _tag, bool _isIconOnly)
	{
		string imageName = string.Empty;
		if (_itemNo < 2000000) {
			CardDetail card = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find(_itemNo);
			if (card != null) {
				imageName = card.ImageBaseName + "_th";
			}
		} else {
			ItemDetail item = SingletonBehaviour<Master>.Instance.FindEntity<ItemEntity>().Find(_itemNo);
			if (item != null) {
				imageName = item.ImageName;
			}
		}
		if (_isIconOnly && this.CountText != null) {
			this.CountText.gameObject.SetActive(false);
		}
		if (imageName.Length <= 0) {
			Debug.LogWarning("RewardItemObject: item not found. " + _itemNo);
			return;
		}
		SingletonBehaviour<ResourceManager>.Instance.LoadAsync(imageName, typeof(Sprite), _tag, this.loadEndIcon, null);
	}

	/// <summary>
	/// Shows the item an emission (reward) number gives, _count times; _isShowCount shows "×count",
	/// _isEmit the glow.
	/// </summary>
	public void SetEmissionItem(int _emissionItemNo, int _count, string _tag, bool _isShowCount, bool _isEmit)
	{
		EmissionItemDetail emission = SingletonBehaviour<Master>.Instance.FindEntity<EmissionItemEntity>().Find(_emissionItemNo);
		if (emission == null) {
			Debug.LogWarning("RewardItemObject: emission item not found. " + _emissionItemNo);
			return;
		}
		this.SetIcon(emission.ItemNo, _tag, !_isShowCount);
		if (this.CountText != null) {
			this.CountText.gameObject.SetActive(_isShowCount && _count > 0);
			this.CountText.text = "×" + _count;
		}
		if (this.EmitObject != null) {
			this.EmitObject.SetActive(_isEmit);
		}
	}

	public void SetColor(Color _color)
	{
		this.color = _color;
		if (this.IconImage != null) {
			this.IconImage.color = _color;
		}
	}

	public void SetScale(float _scale)
	{
		this.transform.localScale = new Vector3(_scale, _scale, 1.0f);
	}

	private void loadEndIcon(LoadParameter _parameter)
	{
		if (_parameter.IsFailed || this == null || this.IconImage == null) {
			return;
		}
		this.IconImage.sprite = _parameter.ResultObject as Sprite;
		this.IconImage.color = this.color;
	}
}
