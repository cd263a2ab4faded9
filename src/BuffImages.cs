using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;

/// <summary>
/// バフアイコン
/// The icon of a style or attack buff, loaded from the "common" sprites by the buff's icon number;
/// a buff without an icon hides it.
/// </summary>
public class BuffImages : MonoBehaviour
{
	public void SetBuffIcons(StyleBuffDetail _detail, string _tag)
	{
		this.setIcon((_detail != null) ? _detail.BuffTypeNo : 0, _tag);
	}

	public void SetBuffIcons(AttackBuffDetail _detail, string _tag)
	{
		this.setIcon((_detail != null) ? _detail.BuffTypeNo : 0, _tag);
	}

	private void setIcon(int _buffTypeNo, string _tag)
	{
		GameObject icon = this.transform.FindChild("Icon").gameObject;
		int iconIndex = (_buffTypeNo > 0) ? BuffDebuff.GetIconIndex((BuffDebuff.BuffId)_buffTypeNo) : 0;
		if (iconIndex <= 0) {
			icon.SetActive(false);
			return;
		}
		icon.SetActive(true);
		SingletonBehaviour<ResourceManager>.Instance.LoadAllAsync("common", "ui_icon_style_" + iconIndex.ToString("00"), typeof(Sprite), _tag, new LoadEndDelegate(this.loadSprite), icon);
	}

	private void loadSprite(LoadParameter _parameter)
	{
		if (_parameter.IsFailed) {
			return;
		}
		GameObject icon = _parameter.Data as GameObject;
		if (icon == null) {
			return;
		}
		icon.GetComponent<Image>().sprite = _parameter.ResultObject as Sprite;
	}
}
