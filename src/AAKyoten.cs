/*
 * Sets a label to an area's name from master data, with a fixed city line first when the area's
 * CityNo is 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class AAKyoten : MonoBehaviour {
	/* Objects */
	public Text Name;

	public void SetName(int areaNo) {
		var master = Master.Instance;
		if(master == null) {
			Debug.LogError("Master is not found.");
			return;
		}
		var areaDetail = master.FindEntity<AreaEntity>().Find(areaNo);
		if (areaDetail == null) {
			return;
		}
		if (areaDetail.CityNo == 1) {
			Name.text = "戸亜留市\n";
		}
		Name.text += areaDetail.Name;
	}
};
