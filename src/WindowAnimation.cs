/*
 * Animates a window's position, its scale, or a full-screen fade image over Duration seconds,
 * shaped by Curve. Each public method sets the starting state, stores the change to the target in
 * subPosition or subScale, stores its callback, and starts a coroutine. The coroutine moves from
 * its starting value by the change times Curve(elapsed / Duration) each frame. It then snaps to
 * the exact end value and calls the callback that matches its state. subPosition, subScale and
 * animMode are shared, so a new call overwrites them while an earlier coroutine may still be
 * running.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using GameObjectExtensions;

public class WindowAnimation : MonoBehaviour
{
	/// <summary>
	/// The PosAndScale and Fade values share numbers with Pos and Scale. Each coroutine checks only
	/// its own pair, so the shared numbers never mix up callbacks.
	/// </summary>
	private enum Anim
	{
		PosStart,
		PosEnd,
		ScaleStart,
		ScaleEnd,
		PosAndScaleStart = PosStart,
		PosAndScaleEnd = PosEnd,
		FadeStart = ScaleStart,
		FadeEnd = ScaleEnd,
	}
	
	public AnimationCurve Curve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
	public Vector3 StartPosition = new Vector3(-800, 0, 0);
	public Vector3 ShowPosition = Vector3.zero;
	public Vector3 EndPosition = new Vector3(-800, 0, 0);
	public Vector3 StartScale = new Vector3(0, 0, 0);
	public Vector3 ShowScale = new Vector3(1, 1, 1);
	public Vector3 EndScale = new Vector3(0, 0, 0);
	public float Duration = 0.5f;	// アニメーション時間
	public Image FadeImage;			// フェードイン／アウト イメージ
	
	private Vector3 subPosition;
	private Vector3 subScale;
	private UnityAction posStartCallBack;
	private UnityAction posEndCallBack;
	private UnityAction scaleStartCallBack;
	private UnityAction scaleEndCallBack;
	private UnityAction posAndScaleStartCallBack;
	private UnityAction posAndScaleEndCallBack;
	private UnityAction fadeStartCallBack;
	private UnityAction fadeEndCallBack;
	private int animMode;

	/// <summary>
	/// Copies the Canvas planeDistance into the z of all three positions, so the window moves in
	/// that plane. If no "Canvas" is found the positions stay as they are. The scale-only methods
	/// do not call this.
	/// </summary>
	private void setup()
	{
		// 件PF参照(通知Popup・Canvasの設定)
		GameObject canvas = GameObject.Find("Canvas");
		if(canvas != null)
		{
			float planeDistance = canvas.GetComponent<Canvas>().planeDistance;
			StartPosition.z = ShowPosition.z = EndPosition.z = planeDistance;
		}
	}

	// 画面位置移動（開く）
	public void PosStartAnimation(UnityAction action = null, int mode = 0)
	{
		// A mode of 0 makes PosCoroutine write the world position. Any other value makes it write
		// localPosition, while the starting point is still read from the world position.
		animMode = mode;
		setup();
		posStartCallBack = action;
		transform.position = StartPosition;
		// With the defaults after setup, StartPosition (-800, 0, z) and ShowPosition (0, 0, z)
		// give a subPosition of (800, 0, 0).
		subPosition = ShowPosition - StartPosition;
		StartCoroutine(PosCoroutine((int)Anim.PosStart));
	}

	// 画面位置移動（閉じる）
	public void PosEndAnimation(UnityAction action, int mode = 0)
	{
		animMode = mode;
		setup();
		posEndCallBack = action;
		transform.position = ShowPosition;
		subPosition = EndPosition - ShowPosition;
		StartCoroutine(PosCoroutine((int)Anim.PosEnd));
	}

	// 画面拡大縮小（開く）
	public void ScaleStartAnimation(UnityAction action = null)
	{
		scaleStartCallBack = action;
		transform.localScale = StartScale;
		subScale = ShowScale - StartScale;
		StartCoroutine(ScaleCoroutine((int)Anim.ScaleStart));
	}

	// 画面拡大縮小（閉じる）
	public void ScaleEndAnimation(UnityAction action)
	{
		scaleEndCallBack = action;
		transform.localScale = ShowScale;
		subScale = EndScale - ShowScale;
		StartCoroutine(ScaleCoroutine((int)Anim.ScaleEnd));
	}

	// 画面位置移動＋拡大縮小（開く）
	public void PosAndScaleStartAnimation(UnityAction action)
	{
		setup();
		posAndScaleStartCallBack = action;
		transform.position = StartPosition;
		transform.localScale = StartScale;
		subPosition = ShowPosition - StartPosition;
		subScale = ShowScale - StartScale;
		StartCoroutine(PosAndScaleCoroutine((int)Anim.PosAndScaleStart));
	}
	
	// 画面位置移動＋拡大縮小（閉じる）
	public void PosAndScaleEndAnimation(UnityAction action)
	{
		setup();
		// This stores posAndScaleEndCallBack and runs PosAndScaleCoroutine, so position and scale
		// animate together.
		posAndScaleEndCallBack = action;
		transform.position = ShowPosition;
		transform.localScale = ShowScale;
		subPosition = EndPosition - ShowPosition;
		subScale = EndScale - ShowScale;
		StartCoroutine(PosAndScaleCoroutine((int)Anim.PosAndScaleEnd));
	}
	
	// フェードアウト
	public void FadeStartAnimation(UnityAction action)
	{
		// Without a FadeImage the callback runs at once, so callers waiting for completion still
		// continue.
		if (FadeImage == null)
		{
			if (action != null)
				action();
			return;
		}
		fadeStartCallBack = action;
		// The image starts inactive and fully transparent. The coroutine activates it and raises
		// the alpha.
		FadeImage.gameObject.SetActive(false);
		FadeImage.color = new Color(1, 1, 1, 0);
		StartCoroutine(FadeStartCoroutine((int)Anim.FadeStart));
	}
	
	// フェードイン
	public void FadeEndAnimation(UnityAction action)
	{
		if (FadeImage == null)
		{
			if (action != null)
				action();
			return;
		}
		fadeEndCallBack = action;
		FadeImage.gameObject.SetActive(true);
		FadeImage.color = new Color(1, 1, 1, 1);
		StartCoroutine(FadeEndCoroutine((int)Anim.FadeEnd));
	}
	
	// 画面位置移動
	IEnumerator PosCoroutine(int state)
	{
		float startTime = Time.time;
		Vector3 initPosition = transform.position;
		// t goes from 0 up to just under 1. With Duration 0.5 and 0.25 s elapsed, the default ease
		// curve gives 0.5, which is halfway. If Duration is 0 the loop is skipped and the window
		// jumps straight to the end.
		while (Time.time - startTime < Duration)
		{
			if (animMode == 0)
				transform.position = initPosition + subPosition * Curve.Evaluate((Time.time - startTime) / Duration);
			else
				gameObject.transform.localPosition = initPosition + subPosition * Curve.Evaluate((Time.time - startTime) / Duration);
			yield return 0;
		}
		// The last frame usually stops short of t = 1, so the end value is set exactly here.
		if (animMode == 0)
			transform.position = initPosition + subPosition;
		else
			gameObject.transform.localPosition = initPosition + subPosition;
		switch (state)
		{
		case (int)Anim.PosStart:
			if (posStartCallBack != null)
				posStartCallBack();
			break;
		case (int)Anim.PosEnd:
			if (posEndCallBack != null)
				posEndCallBack();
			break;
		}
	}
	
	// 画面拡大縮小
	IEnumerator ScaleCoroutine(int state)
	{
		float startTime = Time.time;
		Vector3 initScale = transform.localScale;
		while (Time.time - startTime < Duration)
		{
			// Same timing as PosCoroutine, applied to localScale instead. Scale is not affected by
			// setup or animMode.
			transform.localScale = initScale + subScale * Curve.Evaluate((Time.time - startTime) / Duration);
			yield return 0;
		}
		transform.localScale = initScale + subScale;
		switch (state)
		{
		case (int)Anim.ScaleStart:
			if (scaleStartCallBack != null)
				scaleStartCallBack();
			break;
		case (int)Anim.ScaleEnd:
			if (scaleEndCallBack != null)
				scaleEndCallBack();
			break;
		}
	}
	
	// 画面位置移動＋拡大縮小
	IEnumerator PosAndScaleCoroutine(int state)
	{
		float startTime = Time.time;
		Vector3 initScale = transform.localScale;
		Vector3 initPosition = transform.position;
		while (Time.time - startTime < Duration)
		{
			// Position and scale share one evaluated time, so they stay in step.
			float time = (Time.time - startTime) / Duration;
			transform.position = initPosition + subPosition * Curve.Evaluate(time);
			transform.localScale = initScale + subScale * Curve.Evaluate(time);
			yield return 0;
		}
		transform.position = initPosition + subPosition;
		transform.localScale = initScale + subScale;
		switch (state)
		{
		case (int)Anim.PosAndScaleStart:
			if (posAndScaleStartCallBack != null)
				posAndScaleStartCallBack();
			break;
		case (int)Anim.PosAndScaleEnd:
			if (posAndScaleEndCallBack != null)
				posAndScaleEndCallBack();
			break;
		}
	}
	
	// フェードアウト
	IEnumerator FadeStartCoroutine(int state)
	{
		float startTime = Time.time;
		Color initColor = new Color(1, 1, 1, 0);
		FadeImage.gameObject.SetActive(true);
		while (Time.time - startTime < Duration)
		{
			if (FadeImage != null)
			{
				float alpha = Curve.Evaluate((Time.time - startTime) / Duration);
				// A custom curve can go above 1, so alpha is capped there.
				if (alpha > 1.0f)
					alpha = 1.0f;
				initColor.a = alpha;
				FadeImage.color = initColor;                                                                             
			}
			yield return 0;
		}
		// After the fade-out the image is set to opaque black, not the white used during the ramp.
		FadeImage.color = new Color(0, 0, 0, 1);
		if (fadeStartCallBack != null)
			fadeStartCallBack();
	}
	
	// フェードイン
	IEnumerator FadeEndCoroutine(int state)
	{
		float startTime = Time.time;
		Color initColor = new Color(1, 1, 1, 1);
		while (Time.time - startTime < Duration)
		{
			if (FadeImage != null)
			{
				// Alpha runs from 1 down to 0 as the curve rises. It is floored at 0 in case the
				// curve goes past 1.
				float alpha = 1.0f - Curve.Evaluate((Time.time - startTime) / Duration);
				if (alpha < 0.0f)
					alpha = 0.0f;
				initColor.a = alpha;
				FadeImage.color = initColor;
			}
			yield return 0;
		}
		FadeImage.color = new Color(0, 0, 0, 1);
		// The image is deactivated at the end, so the faded overlay no longer stays active in the
		// scene.
		FadeImage.gameObject.SetActive(false);
		if (fadeEndCallBack != null)
			fadeEndCallBack();
	}
}
