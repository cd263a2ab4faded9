using UnityEngine;
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// ガチャ演出
/// The draw movie: one scene per card drawn (or one for a change), each shown for SceneTime
/// seconds; a tap on the movie skips to its end. The art is loaded as "GachaMovie" (tag
/// "GachaMovie").
/// </summary>
public class GachaMovie : MonoBehaviour
{
	private const string resourceTag = "GachaMovie";

	/// <summary>
	/// 1枚あたりの演出時間(秒)
	/// </summary>
	public float SceneTime = 1.0f;

	private LoadParameter preloadParameter = null;
	private bool isPreloadEnd = false;

	private GameObject movieObject = null;
	private float time = 0.0f;
	private float endTime = 0.0f;
	private bool isPlaying = false;
	private bool isSkip = false;

	/// <summary>
	/// 演出素材の先読み
	/// </summary>
	public void PreLoadGachaMovie(List<Gacha.gachaChara> _charaList)
	{
		this.isPreloadEnd = false;
		this.preloadParameter = SingletonBehaviour<ResourceManager>.Instance.LoadAsync("GachaMovie", typeof(GameObject), resourceTag, this.preloadEnd, null);
	}

	private void preloadEnd(LoadParameter _parameter)
	{
		this.preloadParameter = _parameter;
		this.isPreloadEnd = true;
	}

	public bool IsPreloadEnd()
	{
		return this.isPreloadEnd;
	}

	/// <summary>
	/// 排出演出の開始 (one scene per card drawn)
	/// </summary>
	public void MovieStart(List<Gacha.gachaChara> _charaList, List<int> _resultList)
	{
		this.play((_charaList != null) ? _charaList.Count : 0);
	}

	/// <summary>
	/// 変化演出の開始
	/// </summary>
	public void ChangeStart(Gacha.gachaChara _chara)
	{
		this.play(1);
	}

	private void play(int _sceneCount)
	{
		this.createMovieObject();
		this.time = 0.0f;
		this.endTime = this.SceneTime * _sceneCount;
		this.isSkip = false;
		this.isPlaying = true;
	}

	private void createMovieObject()
	{
		if (this.movieObject != null) {
			return;
		}
		GameObject prefab = null;
		if (this.preloadParameter != null && !this.preloadParameter.IsFailed) {
			prefab = this.preloadParameter.ResultObject as GameObject;
		}
		if (prefab == null) {
			prefab = SingletonBehaviour<ResourceManager>.Instance.Load("GachaMovie", typeof(GameObject), resourceTag) as GameObject;
		}
		this.movieObject = Instantiate(prefab) as GameObject;
		this.movieObject.name = "GachaMovie";
		this.movieObject.transform.SetParent(this.transform, false);
		this.movieObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => {
			this.isSkip = true;
		});
	}

	/// <summary>
	/// Advances the movie by a frame (Gacha calls it each frame).
	/// </summary>
	public void UpdateDoGachaMovie()
	{
		if (!this.isPlaying) {
			return;
		}
		this.time += Time.deltaTime;
		if (this.isSkip || this.time >= this.endTime) {
			this.isPlaying = false;
		}
	}

	public bool IsFinished()
	{
		return !this.isPlaying;
	}

	public void OnClose()
	{
		this.isPlaying = false;
		if (this.movieObject != null) {
			Destroy(this.movieObject);
			this.movieObject = null;
		}
	}
}
