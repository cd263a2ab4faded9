/*
 * Keeps the loaded scenes as prefab instances under Canvas, in load order, and makes sure each
 * root carries its scene script. loadScene instantiates the prefab and records it. It then
 * attaches the script named by the scene, or by sceneClassNames, and stamps SceneName on the
 * root's PFScene components. Every lookup first calls refresh, which drops entries whose root was
 * destroyed elsewhere, so the list reports only live scenes. LoadScene closes everything except
 * residentScenes before loading; LoadSceneAdditive refuses a name that is already loaded.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// シーン管理。シーンはシーン名のプレハブで、ResourceManager から読み込んで Canvas の下に生成する。
/// 読み込んだ順に並べて持ち、最後に読み込んだものが最前面になる。
/// </summary>
public class PFSceneManager : SingletonBehaviour<PFSceneManager>
{
	/// <summary>
	/// シーン名とそのシーンのスクリプトのクラス名が異なるもの。
	/// "子の名前:クラス名" は、その子がスクリプトを持つ。
	/// </summary>
	private static readonly Dictionary<string, string> sceneClassNames = new Dictionary<string, string>()
	{
		{ "MOUI", "Menu" },
		{ "MOUI_Header", "MOUIHeader" },
		{ "NewsFrame", "News:News" },
		{ "GiftsFrame", "Gifts:Gifts" },
		{ "ResultCanvas4", "ResultUIController" },
		{ "BattleStatusUICanvas", "BattleStatusController" },
		{ "CharaDetail", "PRIROVEL.CharaDetail.CharaDetail" },
		{ "Demo", "Demo.Demo" },
		{ "Tutorial", "DebugTutorialBase" },
	};

	/// <summary>
	/// LoadScene で閉じないシーン。BattleController は自分で Battle を LoadScene した後も GetScene で引かれ、
	/// 戦闘後は FieldMap を LoadScene してから自分を UnloadScene する。Tips は読み込み先のシーンが Finish で閉じる。
	/// </summary>
	private static readonly List<string> residentScenes = new List<string>() { "BattleController", "Tips" };

	private class SceneInfo
	{
		public string Name;
		public GameObject Root;
	}

	// 読み込み済みシーン（読み込み順）。
	private List<SceneInfo> sceneList;

	protected override void initialize()
	{
		base.initialize();
		// Created here, so every other method depends on initialize having run first.
		this.sceneList = new List<SceneInfo>();
	}

	/// <summary>
	/// 今のシーンを全て閉じてからシーンを読み込む。
	/// </summary>
	public GameObject LoadScene(string _sceneName)
	{
		this.refresh();
		// Walks from the end so removing entry i leaves the lower, unvisited indices in place.
		for (int i = this.sceneList.Count - 1; i >= 0; --i)
		{
			if (residentScenes.Contains(this.sceneList[i].Name))
			{
				continue;
			}
			// Object.Destroy takes effect at the end of the frame, so the old scenes' objects
			// still exist beside the new one until then.
			this.UnloadScene(this.sceneList[i].Name);
		}

		return this.loadScene(_sceneName, null);
	}

	/// <summary>
	/// シーンを追加で読み込む。既に読み込まれていれば null を返す。
	/// </summary>
	public GameObject LoadSceneAdditive(string _sceneName)
	{
		return this.LoadSceneAdditive(_sceneName, null);
	}

	/// <summary>
	/// シーンを追加で読み込み、_subSceneName のシーンのスクリプトも同じルートで動かす（例：CharaDetailFrame と CharaDetail）。
	/// 既に読み込まれていれば null を返す。
	/// </summary>
	public GameObject LoadSceneAdditive(string _sceneName, string _subSceneName)
	{
		// Null here means already open, but loadScene also returns null for a missing prefab, so
		// callers can't tell the two apart.
		if (this.GetScene(_sceneName) != null)
		{
			return null;
		}

		return this.loadScene(_sceneName, _subSceneName);
	}

	/// <summary>
	/// 読み込み済みのシーンのルートを返す。無ければ null。
	/// </summary>
	public GameObject GetScene(string _sceneName)
	{
		this.refresh();
		// Find returns the first entry with that name.
		SceneInfo info = this.sceneList.Find(x => x.Name == _sceneName);
		return info != null ? info.Root : null;
	}

	/// <summary>
	/// シーンを閉じる。
	/// </summary>
	public void UnloadScene(string _sceneName)
	{
		this.refresh();
		SceneInfo info = this.sceneList.Find(x => x.Name == _sceneName);
		if (info == null)
		{
			return;
		}

		this.sceneList.Remove(info);
		// The entry leaves the list at once, although the object is destroyed only at frame end.
		UnityEngine.Object.Destroy(info.Root);
	}

	/// <summary>
	/// 戻るキーが押され、_scene が最前面のシーンなら true。
	/// </summary>
	public bool IsBackPressed(GameObject _scene)
	{
		// Checked first, so the list is not touched on frames without the Escape key (the Android
		// back key in Unity).
		if (Input.GetKeyDown(KeyCode.Escape) == false)
		{
			return false;
		}

		this.refresh();
		if (this.sceneList.Count <= 0)
		{
			return false;
		}

		// Example: with [FieldMap, MOUI, Gacha] loaded, only Gacha's root gets true, so one press
		// is handled by one screen.
		return this.sceneList[this.sceneList.Count - 1].Root == _scene;
	}

	/// <summary>
	/// シーンのプレハブを先に読み込んでおく。
	/// </summary>
	public void PreloadScene(string _sceneName, LoadEndDelegate _delegate)
	{
		// Uses the same name for both arguments as loadScene's synchronous Load, so the later load
		// refers to the same resource.
		SingletonBehaviour<ResourceManager>.Instance.LoadAsync(_sceneName, typeof(GameObject), _sceneName, _delegate, null);
	}

	/// <summary>
	/// 先読みを取り消す。
	/// </summary>
	public void CancelPreload(string _sceneName)
	{
		// Unload is skipped while the scene is loaded, because its instance came from that prefab.
		if (this.GetScene(_sceneName) != null)
		{
			return;
		}
		SingletonBehaviour<ResourceManager>.Instance.Unload(_sceneName);
	}

	/// <summary>
	/// 破棄されたシーンを一覧から外す。
	/// </summary>
	private void refresh()
	{
		// Unity's overloaded equality makes a destroyed root compare equal to null.
		this.sceneList.RemoveAll(x => x.Root == null);
	}

	private GameObject loadScene(string _sceneName, string _subSceneName)
	{
		UnityEngine.Object prefab = SingletonBehaviour<ResourceManager>.Instance.Load(_sceneName, typeof(GameObject), _sceneName);
		if (prefab == null)
		{
			// A missing prefab is logged and nothing is added to the list.
			Debug.LogError("scene not found : " + _sceneName);
			return null;
		}

		GameObject root = UnityEngine.Object.Instantiate(prefab) as GameObject;
		GameObject canvas = GameObject.Find("Canvas");
		if (canvas != null)
		{
			root.transform.SetParent(canvas.transform, false);
		}
		// Activates prefabs saved inactive, so their components' Awake and Start run.
		if (root.activeSelf == false)
		{
			root.SetActive(true);
		}

		SceneInfo info = new SceneInfo();
		info.Name = _sceneName;
		info.Root = root;
		this.sceneList.Add(info);

		// AddComponent on the active root runs Awake at once, before SceneName is set below; Start
		// runs later and sees it.
		attachSceneScript(root, _sceneName);
		if (string.IsNullOrEmpty(_subSceneName) == false)
		{
			attachSceneScript(root, _subSceneName);
		}

		// Only components on the root get SceneName; a script attached to a child through
		// "child:Class" keeps it empty.
		foreach (PFScene scene in root.GetComponents<PFScene>())
		{
			scene.SceneName = _sceneName;
		}

		return root;
	}

	/// <summary>
	/// シーンのスクリプトがルート（または決まった子）に無ければ付ける。
	/// </summary>
	private static void attachSceneScript(GameObject _root, string _sceneName)
	{
		string className = _sceneName;
		// Example: "NewsFrame" maps to "News:News", so child "News" gets the News script; "MOUI"
		// puts Menu on the root; an unlisted name uses itself as the class.
		if (sceneClassNames.ContainsKey(_sceneName))
		{
			className = sceneClassNames[_sceneName];
		}

		GameObject target = _root;
		int separator = className.IndexOf(':');
		if (separator >= 0)
		{
			Transform child = _root.transform.Find(className.Substring(0, separator));
			if (child == null)
			{
				// A missing child means no script is attached, without any log.
				return;
			}
			target = child.gameObject;
			className = className.Substring(separator + 1);
		}

		// Assembly.GetType needs the full namespaced name, hence entries such as "Demo.Demo"; an
		// unknown name gives null and nothing is attached.
		Type type = typeof(PFSceneManager).Assembly.GetType(className);
		if (type == null || type.IsAbstract || type.IsSubclassOf(typeof(MonoBehaviour)) == false)
		{
			return;
		}

		// An existing component is kept, so a prefab that already carries the script doesn't get a
		// second one.
		if (target.GetComponent(type) == null)
		{
			target.AddComponent(type);
		}
	}
}
