using UnityEngine;

/// <summary>
/// Full-screen fade in front of the battle. The Out types cover the screen from clear up to
/// maxAlpha over the time given, the In types uncover it from maxAlpha down to clear; Fade* is
/// black and White* is white.
/// </summary>
public class Fade : MonoBehaviour
{
	public enum Type {
		FadeIn,
		FadeOut,
		WhiteIn,
		WhiteOut,
	};

	const float size = 2048f;

	Type type;
	float fadeTime;
	float time;
	float maxAlpha;
	bool autoDestroy;
	Color color;

	Mesh mesh;
	MeshRenderer meshRenderer;
	Color32[] vcolors = new Color32[4];

	public static Fade Create(Type type_, float time_, float z, float alpha)
	{
		var go = new GameObject("fade");
		go.layer = 8;
		go.transform.localPosition = new Vector3(0, 0, z);
		var f = go.AddComponent<Fade>();
		f.init(type_, time_, alpha);
		return f;
	}

	void init(Type type_, float time_, float alpha)
	{
		type = type_;
		fadeTime = time_;
		maxAlpha = alpha;
		time = 0;
		autoDestroy = false;

		var vertices = new Vector3[] {
			new Vector3(-size, -size, 0), new Vector3(-size, size, 0),
			new Vector3(size, size, 0), new Vector3(size, -size, 0),
		};
		var indices = new int[] { 0, 1, 2, 2, 3, 0 };
		MeshFilter filter = gameObject.AddComponent<MeshFilter>();
		meshRenderer = gameObject.AddComponent<MeshRenderer>();
		mesh = new Mesh();
		mesh.name = "fade";
		mesh.vertices = vertices;
		mesh.SetTriangles(indices, 0);
		filter.mesh = mesh;
		var shader = Shader.Find("DebugPrimitive");
		if (shader == null) {
			Debug.LogError("DebugPrimitiveShader not found");
		}
		var material = new Material(shader);
		material.name = "fade";
		meshRenderer.material = material;
		updateColor();
	}

	void Update()
	{
		time += Time.deltaTime;
		updateColor();
		if (autoDestroy && IsFinished()) {
			Destroy(gameObject);
		}
	}

	void updateColor()
	{
		// 0..1 over the fade time; a time of 0 or less ends at once.
		float rate = (fadeTime > 0) ? Mathf.Clamp01(time / fadeTime) : 1f;
		bool isOut = (type == Type.FadeOut || type == Type.WhiteOut);
		float alpha = isOut ? maxAlpha * rate : maxAlpha * (1f - rate);
		if (type == Type.WhiteIn || type == Type.WhiteOut) {
			color = new Color(1f, 1f, 1f, alpha);
		} else {
			color = new Color(0f, 0f, 0f, alpha);
		}
		for (int i = 0; i < 4; i++) {
			vcolors[i] = (Color32)color;
		}
		mesh.colors32 = vcolors;
	}

	public Type GetFadeType()
	{
		return type;
	}

	public Color GetColor()
	{
		return color;
	}

	public bool IsFinished()
	{
		return time >= fadeTime;
	}

	/// <summary>
	/// Turns the fade back the other way from where it stands (out becomes in, in becomes out)
	/// and runs it again over the time given.
	/// </summary>
	public void Reset(float time_)
	{
		switch (type) {
		case Type.FadeIn:	type = Type.FadeOut;	break;
		case Type.FadeOut:	type = Type.FadeIn;		break;
		case Type.WhiteIn:	type = Type.WhiteOut;	break;
		case Type.WhiteOut:	type = Type.WhiteIn;	break;
		}
		fadeTime = time_;
		time = 0;
		updateColor();
	}

	public void SetAutoDestroy(bool f)
	{
		autoDestroy = f;
	}
}
