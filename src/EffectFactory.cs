using UnityEngine;
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// Pool of battle effects (SpriteStudio animations). MakeEffect hands out a stopped copy of the
/// same file and animation when one was recycled, else loads a new one. An effect made with
/// autoRecycle is taken back by DoUpdate once it has finished; the others come back through
/// Recycle. Dispose destroys every effect the factory holds.
/// </summary>
public class EffectFactory : SingletonBehaviour<EffectFactory>
{
	class Entry {
		public SpriteStudio ss;
		public string key;
		public bool autoRecycle;
	}

	Dictionary<string, Stack<SpriteStudio>> freeList = new Dictionary<string, Stack<SpriteStudio>>();
	List<Entry> active = new List<Entry>();

	static string makeKey(string filename, int animationNo)
	{
		return filename + "#" + animationNo;
	}

	public SpriteStudio MakeEffect(string filename, int animationNo, bool autoRecycle)
	{
		string key = makeKey(filename, animationNo);
		SpriteStudio ss = null;
		Stack<SpriteStudio> stack;
		if (freeList.TryGetValue(key, out stack)) {
			// 破棄済みのものは飛ばす
			while (stack.Count > 0 && ss == null) {
				ss = stack.Pop();
			}
		}
		if (ss != null) {
			ss.SetTime(0);
			ss.SetSpeed(1.0f);
			ss.SetVisible(true);
			ss.SetTransparency(1.0f);
			ss.SetPseudoPerspective(1.0f, 1.0f);
			ss.SetMasterHFlip(false);
			ss.xofs = 0;
			ss.yofs = 0;
			ss.transform.localPosition = Vector3.zero;
			ss.gameObject.SetActive(true);
		} else {
			ss = SpriteStudio.Create(filename, animationNo, true, "SS");
			if (ss == null) {
				return null;
			}
			ss.transform.SetParent(transform, false);
		}
		var e = new Entry();
		e.ss = ss;
		e.key = key;
		e.autoRecycle = autoRecycle;
		active.Add(e);
		return ss;
	}

	public void Recycle(SpriteStudio ss)
	{
		if (ss == null) {
			return;
		}
		int idx = active.FindIndex(e => e.ss == ss);
		if (idx < 0) {
			// 工場で作ったものではない
			Destroy(ss.gameObject);
			return;
		}
		string key = active[idx].key;
		active.RemoveAt(idx);
		ss.gameObject.SetActive(false);
		Stack<SpriteStudio> stack;
		if (!freeList.TryGetValue(key, out stack)) {
			stack = new Stack<SpriteStudio>();
			freeList.Add(key, stack);
		}
		stack.Push(ss);
	}

	/// <summary>
	/// Called each battle frame: finished auto-recycle effects go back to the pool, and effects
	/// destroyed from outside are forgotten.
	/// </summary>
	public void DoUpdate()
	{
		for (int i = active.Count - 1; i >= 0; i--) {
			var e = active[i];
			if (e.ss == null) {
				active.RemoveAt(i);
			} else if (e.autoRecycle && e.ss.IsFinished()) {
				Recycle(e.ss);
			}
		}
	}

	public int GetActiveCount()
	{
		return active.Count;
	}

	public void Dispose()
	{
		foreach (var e in active) {
			if (e.ss != null) {
				Destroy(e.ss.gameObject);
			}
		}
		active.Clear();
		foreach (var stack in freeList.Values) {
			foreach (var ss in stack) {
				if (ss != null) {
					Destroy(ss.gameObject);
				}
			}
		}
		freeList.Clear();
	}
}
