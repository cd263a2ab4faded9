/*
 * Plays one-shot map effects. Entry builds a MapEffect under mapRoot and adds it to effectList.
 * Each frame, Update shows an effect and restarts it once its SpriteStudio has loaded, ends it
 * when the animation finishes, and forces it out after ten seconds or once its root is gone. Ended
 * effects get Final and leave the list, and Create and OnDestroy end everything still playing.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// フィールドマップのエフェクト(MapEffect)を出して、再生が終わったら消すクラス.
/// </summary>
public class FieldMapEffectAgent : SingletonBehaviour<FieldMapEffectAgent>
{
	/// <summary>
	/// 再生が終わらないエフェクトを消すまでの時間.
	/// </summary>
	private const float EffectLifeTime = 10f;

	private class EffectInfo
	{
		public MapEffect Effect;
		public float Time;
		public bool IsPlay;
	}

	private GameObject mapRoot = null;			// エフェクトの親
	private GameObject canvasRoot = null;		// UIの親
	private List<EffectInfo> effectList = new List<EffectInfo>();

	protected override void OnDestroy()
	{
		EndAll();
		base.OnDestroy();
	}

	/// <summary>
	/// 作成処理.
	/// </summary>
	public void Create(GameObject _mapRoot, GameObject _canvasRoot)
	{
		// Effects made under an earlier map root are ended first, so they never outlive that root.
		EndAll();
		mapRoot = _mapRoot;
		canvasRoot = _canvasRoot;
	}

	/// <summary>
	/// エフェクトを出す.
	/// </summary>
	/// <param name="_type">エフェクトの種類.</param>
	/// <param name="_localPosition">親からの位置.</param>
	public void Entry(FieldMapObjectType _type, Vector3 _localPosition)
	{
		// Before Create there is no parent, so requests are dropped.
		if (mapRoot == null)
		{
			return;
		}

		MapEffect effect = new MapEffect();
		effect.Init("MapEffect", mapRoot);
		effect.CanvasRoot = canvasRoot;
		effect.RootObject.transform.localPosition = _localPosition;
		effect.Create(_type, true);

		EffectInfo info = new EffectInfo();
		info.Effect = effect;
		info.Time = 0f;
		info.IsPlay = false;
		effectList.Add(info);
	}

	/// <summary>
	/// 全部消す.
	/// </summary>
	public void EndAll()
	{
		foreach (EffectInfo info in effectList)
		{
			info.Effect.Final();
		}
		effectList.Clear();
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;
		Camera camera = null;
		Camera uiCamera = null;
		if (SingletonBehaviour<FieldMapCameraAgent>.Instance != null)
		{
			camera = SingletonBehaviour<FieldMapCameraAgent>.Instance.MapCamera;
			uiCamera = SingletonBehaviour<FieldMapCameraAgent>.Instance.UiCamera;
		}

		// The loop runs backwards so that RemoveAt does not skip the next effect.
		for (int i = effectList.Count - 1; i >= 0; i--)
		{
			EffectInfo info = effectList[i];
			MapEffect effect = info.Effect;
			info.Time += deltaTime;

			// マップごと壊されたか、長く残りすぎたものは消す.
			bool isEnd = (effect.RootObject == null || info.Time > EffectLifeTime);
			// On the first frame after loading, the effect restarts at frame 0 and is not also
			// checked for finishing; the finish check applies from the next frame.
			if (!isEnd && !info.IsPlay && effect.SpriteStudio != null)
			{
				// 読み込みが終わったら表示して頭から再生する.
				effect.RootObject.SetActive(true);
				effect.SpriteStudio.SetFrame(0);
				info.IsPlay = true;
			}
			else if (!isEnd && info.IsPlay && effect.SpriteStudio != null && effect.SpriteStudio.IsFinished())
			{
				isEnd = true;
			}

			if (isEnd)
			{
				effect.Final();
				effectList.RemoveAt(i);
				continue;
			}
			// Only effects still playing are updated with the map and UI cameras, which may be
			// null without a camera agent.
			effect.Update(camera, uiCamera, deltaTime);
		}
	}
}
