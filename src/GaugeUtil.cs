/*
 * Returns a fixed maximum of 10000 for character parameter gauges.
 */
using UnityEngine;

public class GaugeUtil : MonoBehaviour {
	//DEBUG
	public static int GetCharaParamMaxValue(){
		return 10000;
	}
}
