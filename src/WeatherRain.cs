/*
 * Draws rain as line segments in one mesh, each a head vertex leading downward and a tail trailing
 * behind it along vec. Update moves streaks, stops heads at a ground height that rises with depth,
 * emits a splash through the shared particle source when a head reaches it, and respawns streaks
 * whose tail has landed. SetNumParticle limits how many are moved and drawn.
 */
using UnityEngine;

public class WeatherRain : MonoBehaviour
{
    public	int		numParticle = 1000;
    public	float	len = 80f;
    public	Vector3	vec = new Vector3(-10, -50, 0);
    public	Color	head = new Color(.5f, .5f, .5f, 1f);
    public	Color	tail = new Color(.3f, .3f, .3f, 0.2f);
    public	float	znear = 200;
    public	float	zfar = 600;
	public	Color	splashColor = Color.white;

	const float zmin = 200f;
	const float zmax = 600f;
	const float zrange	= 400f;

	int				maxParticle;
	Vector3			[]vertices;
	Color32			[]vcolors;
	int				[]indices;
	MeshRenderer	meshRenderer;
	Mesh			mesh;
	Material		material;
	DumbParticle	dumbParticle;

	public static WeatherRain Create(float znear_, float zfar_, DumbParticle dp_)
	{
		var go = new GameObject("rain");
		go.layer = 8;
		go.transform.localPosition = new Vector3(0, 0, znear_);
		var dr = go.AddComponent<WeatherRain>();
		dr.init(znear_, zfar_, dp_);
		return dr;
	}

	void init(float znear_, float zfar_, DumbParticle dp_)
	{
		dumbParticle = dp_;
		maxParticle = numParticle;
		znear = znear_;
		zfar = zfar_;
		vertices = new Vector3[maxParticle * 2];
		vcolors = new Color32[maxParticle * 2];
		indices = new int[maxParticle * 2];
		for (var i = 0; i < maxParticle; i++) {
			indices[i*2] = i*2;
			indices[i*2+1] = i*2+1;
			// The tail sits len units back along vec; with the defaults that is about 16 right of
			// and 78 above the head.
			setParticle(i, new Vector3(Random.Range(-484, 484), Random.Range(-512, 512), Random.Range(0, zfar-znear)));
		}

		MeshFilter filter = gameObject.AddComponent<MeshFilter>();
		meshRenderer = gameObject.AddComponent<MeshRenderer>();
		meshRenderer.castShadows = false;
		meshRenderer.receiveShadows = false;
		mesh = new Mesh();
		mesh.subMeshCount = 1;
		mesh.vertices = vertices;
		mesh.colors32 = vcolors;
		mesh.name = "rain";
		mesh.SetIndices(indices, MeshTopology.Lines, 0);
		filter.mesh = mesh;
		var shader = Shader.Find("DebugPrimitive");
		if (shader == null) {
			Debug.LogError("DebugPrimitiveShader not found");
		}
		material = new Material(shader);
		material.name = "rain";
		meshRenderer.material = material;
	}

	void setParticle(int idx, Vector3 pos)
	{
		vertices[idx*2] = pos;
		vertices[idx*2+1] = pos - vec.normalized * len;
		vcolors[idx*2] = (Color32)head;
		vcolors[idx*2+1] = (Color32)tail;
	}

	float getZrate(float posz)
	{
		return (posz + znear - zmin) / zrange;
	}

	void Update()
	{
		// A fixed step of 0.016 gives deltaT 0.48 whatever the frame rate.
		float delt = 0.016f;
		if (delt > 0.16f) {
			delt = 0.016f;
		}
		var deltaT = delt * 60f / 2;

		var pos = vertices;
		for (var i = 0; i < numParticle; i++) {
			// Ground rises from btm at depth rate 0 to top at rate 1.
			var groundY = BattleController.btm + (BattleController.top - BattleController.btm) * getZrate(pos[i*2].z);
			// Respawn keeps z, so a streak stays at its depth.
			if (pos[i*2+1].y <= groundY) {
				// 画面から出たパーティクルはランダムで再生成。

				pos[i*2].x = Random.Range(-684, 684);
				pos[i*2].y = Random.Range(520f, 570f);
				pos[i*2+1] = pos[i*2] - vec.normalized * len;
				vcolors[i*2] = (Color32)head;
				vcolors[i*2+1] = (Color32)tail;
			}
			else if (pos[i*2].y <= groundY) {
				// 移動後に画面を下回ったらクランプ。
				pos[i*2] = pos[i*2+1] + (vec.normalized * (pos[i*2+1].y - groundY));
				pos[i*2+1] += vec * deltaT;
			}
			else {
				// 移動ベクトルで頭を進めて、尻尾を追う。
				pos[i*2+0] += (vec + Random.insideUnitSphere * 2) * deltaT;
				pos[i*2+1] += vec * deltaT;

				if (pos[i*2].y <= groundY) {
					// 可視領域内に跳ね返り配置。
					var v2 = (Vector2)(pos[i*2+1] + (vec.normalized * (pos[i*2+1].y - groundY)));
					var vlen = vec.magnitude;
					var s = dumbParticle.Emit(0.1f, new Vector2(v2.x, v2.y), new Vector2(Random.Range(-3f, 3f), Random.Range(0f, vlen*2f)), splashColor);
					s.dvec = -s.vec / 8f;
					s.dcol = new Color(0, 0, 0, -4f);
					s.scale = 0.3f;
				}
			}
		}

		// メッシュの設定。
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.colors32 = vcolors;
		mesh.subMeshCount = 1;
		mesh.SetIndices(indices, MeshTopology.Lines, 0);
		meshRenderer.material = material;
	}

	public void SetSplashColor(float r, float g, float b, float a)
	{
		splashColor = new Color(r, g, b, a);
	}

	/// <summary>
	/// Clamped to maxParticle, which init fixes; the rebuilt index array draws only the first num
	/// streaks, and Update moves only those.
	/// </summary>
	public void SetNumParticle(int num)
	{
		if (num > this.maxParticle) {
			num = maxParticle;
		}

		numParticle = num;

		this.indices = new int[num * 2];
		for (var i = 0; i < this.numParticle; i++) {
			indices[i*2] = i*2;
			indices[i*2+1] = i*2+1;
		}
		mesh.SetIndices(indices, MeshTopology.Lines, 0);
	}
}
