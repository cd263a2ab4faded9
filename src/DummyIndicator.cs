/*
 * Shows a loading indicator. Start is a coroutine that loads three PNGs from StreamingAssets one
 * after another and turns each into the sprite of the Chara, Ring or Loading child. Update spins
 * the ring every frame, including while the images are still loading.
 */
using UnityEngine;
using System.Collections;

public class DummyIndicator : MonoBehaviour {
	IEnumerator Start()
	{
		// 顔
		GameObject face = transform.Find("Chara").gameObject;
		const int FaceWidth = 128;
		const int FaceHeight = 128;

		// A file URL built with the platform's path separator; each yield waits for its load to
		// finish before the next one starts.
		WWW loadFace = new WWW("file:///" + Application.streamingAssetsPath + System.IO.Path.DirectorySeparatorChar + "ui_loading_mark_chara" + ".png");
		yield return loadFace;
		// A pixels-per-unit of 1 makes the 128-pixel face 128 world units wide; the Rect crops
		// from the texture's bottom-left corner.
		face.GetComponent<SpriteRenderer>().sprite = Sprite.Create(loadFace.texture, new Rect(0, 0, FaceWidth, FaceHeight), new Vector2(0.5f, 0.5f), 1);
		// Sorting order 11 draws the face above the ring and the text, which both use 10.
		face.GetComponent<SpriteRenderer>().sortingOrder = 11;
		
		// 輪
		GameObject ring = transform.Find("Ring").gameObject;
		const int RingWidth = 128;
		const int RingHeight = 128;

		WWW loadRing = new WWW("file:///" + Application.streamingAssetsPath + System.IO.Path.DirectorySeparatorChar + "ui_loading_mark_ring" + ".png");
		yield return loadRing;
		ring.GetComponent<SpriteRenderer>().sprite = Sprite.Create(loadRing.texture, new Rect(0, 0, RingWidth, RingHeight), new Vector2(0.5f, 0.5f), 1);
		ring.GetComponent<SpriteRenderer>().sortingOrder = 10;
		
		GameObject loading = transform.Find("Loading").gameObject;
		const int LoadingWidth = 96;
		const int LoadingHeight = 15;
		
		WWW loadLoading = new WWW("file:///" + Application.streamingAssetsPath + System.IO.Path.DirectorySeparatorChar + "ui_loading_word_loading" + "_3" + ".png");
		yield return loadLoading;
		loading.GetComponent<SpriteRenderer>().sprite = Sprite.Create(loadLoading.texture, new Rect(0, 0, LoadingWidth, LoadingHeight), new Vector2(0.5f, 0.5f), 1);
		loading.GetComponent<SpriteRenderer>().sortingOrder = 10;
	}

	void OnDestroy()
	{
	}

	void Update ()
	{
		// Scaling by deltaTime turns the ring 200 degrees per second about z at any frame rate.
		transform.Find("Ring").Rotate(-200 * Vector3.forward * Time.deltaTime);
	}
}
