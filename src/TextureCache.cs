/*
 * Holds one static, process-wide list of loaded textures, keyed by filename, wrap byte and filter
 * byte. Load returns a matching entry if one exists. Otherwise it loads the asset through
 * SpriteStudio.load, applies name, wrap and filter settings, and appends it to the list. The
 * Unload overloads and UnloadAll remove entries, destroying the texture only for entries whose
 * needDestroy is set.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using PRIROVEL;

public static class TextureCache {
	public class CachedTex {
		public string filename;
		public byte wrapMode;
		public byte filterMode;
		public Texture2D tex;
		public bool needDestroy;
	}
	/// <summary>
	/// Created lazily by the first Load and null before that, which is why every other method
	/// checks for null first.
	/// </summary>
	static List<CachedTex> texList;

	public static Texture2D Load(string filename, byte wrap, byte filter, bool isDwt, bool hintDL = true, string tag = "SS") {
		if (texList == null) {
			texList = new List<CachedTex>();
		}
		// This is a linear scan, and a hit needs all three key parts to match. The same file
		// requested with a different wrap or filter therefore becomes a separate cached entry.
		foreach (CachedTex c in texList) {
			if (c.filename == filename && c.wrapMode == wrap && c.filterMode == filter) {
				return c.tex;
			}
		}
		CachedTex c2;
		if (isDwt) {
			c2 = new CachedTex();
			// The asset is requested as a TextAsset, and the result is cast with "as". That cast
			// yields null when the result is not a Texture2D, and null is then treated as not
			// found.
			c2.tex = SpriteStudio.load(filename, typeof(TextAsset), hintDL, tag) as Texture2D;
			if (c2.tex == null) {
				Debug.Log(filename + " not found.");
				return null;
			}
			c2.needDestroy = false;
		} else {
			c2 = new CachedTex();
			c2.tex = SpriteStudio.load(filename, typeof(Texture2D), hintDL, tag) as Texture2D;
			if (c2.tex == null) {
				// A missing file whose name ends in "_mask" returns null without logging anything.
				if (!filename.EndsWith("_mask")) {
					Debug.Log(filename + " not found.");
				}
				return null;
			}
			c2.needDestroy = false;
		}
		c2.filename = filename;
		c2.wrapMode = wrap;
		c2.filterMode = filter;
		c2.tex.name = filename;
		// Any nonzero byte picks Repeat or Bilinear, and only 0 picks Clamp or Point; for example,
		// wrap=2 gives Repeat.
		c2.tex.wrapMode = wrap == 0 ? TextureWrapMode.Clamp : TextureWrapMode.Repeat;
		c2.tex.filterMode = filter == 0 ? FilterMode.Point : FilterMode.Bilinear;
		texList.Add(c2);
		return c2.tex;
	}

	public static void Unload(string filename) {
		if (texList == null) {
			return;
		}
		// The loop runs backwards so that RemoveAt never shifts entries not yet visited. It
		// removes every entry with this filename, whatever its modes.
		for (int i=texList.Count-1; i >= 0; i--) {
			if (texList[i].filename == filename) {
				if (texList[i].needDestroy) {
					UnityEngine.Object.Destroy(texList[i].tex);
				}
				texList.RemoveAt(i);
			}
		}
	}

	public static void Unload(string filename, byte wrap, byte filter) {
		if (texList == null) {
			return;
		}
		for (int i=texList.Count-1; i >= 0; i--) {
			if (texList[i].filename == filename && 
				texList[i].wrapMode == wrap && texList[i].filterMode == filter) {
				if (texList[i].needDestroy) {
					UnityEngine.Object.Destroy(texList[i].tex);
				}
				texList.RemoveAt(i);
			}
		}
	}

	public static void UnloadAll() {
		if (texList == null) {
			return;
		}
		for (int i=texList.Count-1; i >= 0; i--) {
			if (texList[i].needDestroy) {
				UnityEngine.Object.Destroy(texList[i].tex);
			}
		}
		texList.Clear();
	}

	/// <summary>
	/// The header line is logged even when the cache was never created.
	/// </summary>
	public static void dump() {
		Debug.Log("Dump texture cache:");
		if (texList == null) {
			return;
		}
		foreach (CachedTex c in texList) {
			Debug.Log(c.filename);
		}
	}
}
