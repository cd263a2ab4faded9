/*
 * Holds two empty handlers, for ad start and ad visibility.
 */
using UnityEngine;
public class IchioshiButton : MonoBehaviour {
	void OnCurrentAdStart(string name){

	}
	void OnCurrentAdVisible(bool isVisible){

	}
}
