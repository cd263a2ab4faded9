using UnityEngine;
using PRIROVEL.Engine;

/// <summary>
/// PFSceneManager が読み込むシーンの基底クラス。
/// SceneName は読み込み時にシーンマネージャが設定する。
/// </summary>
public class PFScene : MonoBehaviour
{
	private string sceneName = string.Empty;

	/// <summary>
	/// シーン名。
	/// </summary>
	public string SceneName
	{
		get { return this.sceneName; }
		set { this.sceneName = value; }
	}

	/// <summary>
	/// シーンマネージャを返す。
	/// </summary>
	public PFSceneManager GetPFSceneManager()
	{
		return SingletonBehaviour<PFSceneManager>.Instance;
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}
}
