/*
 * Draws falling snow as one mesh of textured triangles, one per flake, drifting through a
 * precomputed noise field. Create places the layer at depth znear and calls init, which fills the
 * noise table, scatters flakes and builds mesh and material; Update moves and respawns flakes and
 * re-uploads the mesh every frame. Several instances with different depth ranges can be layered.
 */
using UnityEngine;
public class WeatherSnow : MonoBehaviour
{
	public int		numParticle = 700;
	public float	gravity = 5f;
	public float	sideWind = 2f;
	public float	nscale = 3f;
	public float	psize = 35;
	public float	znear = 200;
	public float	zfar = 600;

	private	const float zmin = 200f;
	private	const float zmax = 600f;
	private	const float zrange	= 400f;
	private const int nsize	= 768 ;

	int				maxParticle;
	int				xofs, yofs;
	float[]			noise;
	float			nhalf;
	float			deltaT;
	int				deltaC;
	Vector3			[]velocity;
	Vector3			[]vertices;
	Vector2			[]texCoords;
	Color32			[]vcolors;
	int				[]indices;
	MeshRenderer	meshRenderer;
	Mesh			mesh;
	Material		material;

	public static WeatherSnow Create(float znear_, float zfar_)
	{
		var go = new GameObject("snow");
		go.layer = 8;
		go.transform.localPosition = new Vector3(0, 0, znear_);
		var dr = go.AddComponent<WeatherSnow>();
		dr.init(znear_, zfar_);
		return dr;
	}

	void init(float znear_, float zfar_)
	{
		// Buffers are sized here, so numParticle must stay at or below this count afterwards,
		// since Update indexes by it.
		maxParticle = numParticle;
		znear = znear_;
		zfar = zfar_;
		nhalf = nscale / 2;
		noise = new float[nsize * nsize];
		makeNoise();

		velocity = new Vector3[maxParticle];
		vertices = new Vector3[maxParticle * 3];
		texCoords = new Vector2[maxParticle * 3];
		vcolors = new Color32[maxParticle * 3];
		indices = new int[maxParticle * 3];
		for (var i = 0; i < maxParticle; i++) {
			// x starts within plus or minus sideWind and y falls between 1 and gravity units per
			// step.
			velocity[i] = new Vector3(Random.Range(-sideWind, sideWind), Random.Range(-1f, -gravity), 0);
			texCoords[i * 3 + 0] = new Vector2(0f, 1f);
			texCoords[i * 3 + 1] = new Vector2(0f, 0);
			texCoords[i * 3 + 2] = new Vector2(1f, 1f);
			// Each flake is one triangle, anchor vertex 0 with vertex 1 below and vertex 2 to the
			// right, covering the upper-left half of the texture.
			indices[i * 3 + 0] = i * 3 + 1;
			indices[i * 3 + 1] = i * 3 + 0;
			indices[i * 3 + 2] = i * 3 + 2;
			setParticle(i, new Vector3(Random.Range(-484, 484), Random.Range(-512,512), Random.Range(0, zfar - znear)));
		}

		MeshFilter filter = gameObject.AddComponent<MeshFilter>();
		meshRenderer = gameObject.AddComponent<MeshRenderer>();
		meshRenderer.castShadows = false;
		meshRenderer.receiveShadows = false;
		mesh = new Mesh();
		mesh.subMeshCount = 1;
		mesh.vertices = vertices;
		mesh.uv = texCoords;
		mesh.colors32 = vcolors;
		mesh.name = "snow";
		mesh.SetTriangles(indices, 0);
		filter.mesh = mesh;
		var shader = Shader.Find("Particle");
		if (shader == null) {
			Debug.LogError("ParticleShader not found");
		}
		var tex = Resources.Load("snow") as Texture2D;
		material = new Material(shader);
		material.name = "snow";
		material.SetTexture("_MainTex", tex);
		meshRenderer.material = material;
	}

	/// <summary>
	/// Two Perlin octaves are averaged and recentered on zero, giving about -1.5 to 1.5 with nscale
	/// 3; random offsets give each layer its own field.
	/// </summary>
	void makeNoise()
	{
		var sx = (float)Random.Range(0, 9999);
		var sy = (float)Random.Range(0, 9999);
		for (var y = 0; y < nsize; y++) {
			for (var x = 0; x < nsize; x++) {
				noise[y * nsize + x] = Mathf.PerlinNoise( sx + x / (float)nsize, sy + y / (float)nsize);
			}
		}
		for (var y = 0; y < nsize; y++) {
			for (var x = 0; x < nsize; x++) {
				noise[y * nsize + x] += Mathf.PerlinNoise( sx + x / (float)nsize * 3f, sy + y / (float)nsize * 5f);
				noise[y * nsize + x] /= 2f;
				noise[y * nsize + x] = noise[y * nsize + x] * nscale - nhalf;
			}
		}
	}

	/// <summary>
	/// For the layer with znear 500 and zfar 600, local z 0 to 100 gives rates 0.75 to 1.
	/// </summary>
	float getZrate(float posz)
	{
		return (posz + znear - zmin) / zrange;
	}

	void setParticle(int idx, Vector3 pos)
	{
		var zr = getZrate(pos.z);
		// Size and alpha shrink with depth: at rate 1 the flake is 17.5 units and alpha 0.5.
		var psz = psize * (1f - zr * 0.5f);
		vertices[idx * 3 + 0].x = pos.x;
		vertices[idx * 3 + 0].y = pos.y;
		vertices[idx * 3 + 0].z = pos.z;
		vertices[idx * 3 + 1].x = pos.x;
		vertices[idx * 3 + 1].y = pos.y - psz;
		vertices[idx * 3 + 1].z = pos.z;
		vertices[idx * 3 + 2].x = pos.x + psz;
		vertices[idx * 3 + 2].y = pos.y;
		vertices[idx * 3 + 2].z = pos.z;
		vcolors[idx*3] = new Color(0.95f, 0.95f, 1f, 1f - zr*0.5f);
		vcolors[idx*3+1] = vcolors[idx*3+2] = vcolors[idx*3];
	}

	void Update()
	{
		// スクロール。
		xofs += 7;
		yofs += 9;

		// Drawn again each frame, so the side exit edge jitters between 700 and 800.
		var clippingX = Random.Range(700f, 800f);
		// At 60 frames per second this is 0.5.
		var deltaT = Time.deltaTime * 60f / 2;
		var pos = vertices;
		for (var i = 0; i < numParticle; i++) {
			var posx = pos[i*3+0].x;
			var posy = pos[i*3+0].y;
			// 画面から出たパーティクルはランダムで再生成。
			if (posy < -100f || posy > zmax || posx < -clippingX || posx > clippingX) {
				velocity[i] = new Vector3(Random.Range(-sideWind, sideWind), Random.Range(-1f, -gravity), 0);
				var curZrate = getZrate(pos[i*3+0].z);
				var psz = psize * (1f - curZrate * 0.5f);
				pos[i*3+0].x = Random.Range(-584, 584);
				pos[i*3+0].y = Random.Range(512+8f, 512+58f);
				pos[i*3+0].z = Random.Range(0, zfar - znear);
				pos[i*3+1].x = pos[i*3+0].x;
				pos[i*3+1].y = pos[i*3+0].y - psz;
				pos[i*3+2].x = pos[i*3+0].x + psz;
				pos[i*3+2].y = pos[i*3+0].y;
			} else {
				// ノイズによる力学計算。
				int ny = Mathf.Abs((int)posx + yofs) % nsize;
				int nx = Mathf.Abs((int)posy + xofs) % nsize;
				var curZrate = getZrate(pos[i*3+0].z);
				velocity[i].x += noise[nx * nsize + ny] * deltaT / (curZrate + 1);
				// Far flakes feel half the noise push, and near ones also get a downward pull of
				// up to 0.2 per frame.
				velocity[i].y += noise[ny * nsize + nx] * deltaT / (curZrate + 1) - (1 - curZrate) * 0.2f;
				pos[i*3+0].x += velocity[i].x * deltaT;
				pos[i*3+0].y += velocity[i].y * deltaT;
				// All three vertices shift by the same amount, so flakes keep their shape and
				// never rotate.
				pos[i*3+1].x += velocity[i].x * deltaT;
				pos[i*3+1].y += velocity[i].y * deltaT;
				pos[i*3+2].x += velocity[i].x * deltaT;
				pos[i*3+2].y += velocity[i].y * deltaT;
			}
		}

		// メッシュの設定。
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.uv = texCoords;
		mesh.colors32 = vcolors;
		mesh.subMeshCount = 1;
		mesh.SetTriangles(indices, 0);
		meshRenderer.material = material;
	}
}
