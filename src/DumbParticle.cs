using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A plain particle pool (rain splashes and the like): every particle is a small square that
/// moves by vec and changes vec by dvec each 60 Hz frame, changes colour by dcol per second, and
/// is gone when its life runs out or it fades to nothing. One mesh draws them all.
/// </summary>
public class DumbParticle : MonoBehaviour
{
	public class Particle {
		public float	life;
		public Vector2	pos;
		public Vector2	vec;
		public Vector2	dvec;
		public Color	col;
		public Color	dcol;
		public float	scale = 1f;
	}

	const float size = 8f;

	List<Particle>	particles = new List<Particle>();
	MeshRenderer	meshRenderer;
	Mesh			mesh;
	Material		material;

	public static DumbParticle Create()
	{
		var go = new GameObject("dumbparticle");
		go.layer = 8;
		var dp = go.AddComponent<DumbParticle>();
		dp.init();
		return dp;
	}

	void init()
	{
		MeshFilter filter = gameObject.AddComponent<MeshFilter>();
		meshRenderer = gameObject.AddComponent<MeshRenderer>();
		meshRenderer.castShadows = false;
		meshRenderer.receiveShadows = false;
		mesh = new Mesh();
		mesh.name = "dumbparticle";
		filter.mesh = mesh;
		var shader = Shader.Find("DebugPrimitive");
		if (shader == null) {
			Debug.LogError("DebugPrimitiveShader not found");
		}
		material = new Material(shader);
		material.name = "dumbparticle";
		meshRenderer.material = material;
	}

	/// <summary>
	/// Starts one particle that lives life seconds; the caller may set dvec, dcol and scale on
	/// the particle returned.
	/// </summary>
	public Particle Emit(float life, Vector2 pos, Vector2 vec, Color col)
	{
		var p = new Particle();
		p.life = life;
		p.pos = pos;
		p.vec = vec;
		p.dvec = Vector2.zero;
		p.col = col;
		p.dcol = new Color(0, 0, 0, 0);
		particles.Add(p);
		return p;
	}

	public int GetCount()
	{
		return particles.Count;
	}

	void Update()
	{
		float delta = Time.deltaTime;
		var deltaT = delta * 60f;
		for (int i = particles.Count - 1; i >= 0; i--) {
			var p = particles[i];
			p.life -= delta;
			p.pos += p.vec * deltaT;
			p.vec += p.dvec * deltaT;
			p.col += p.dcol * delta;
			if (p.life <= 0 || p.col.a <= 0) {
				particles.RemoveAt(i);
			}
		}
		updateMesh();
	}

	void updateMesh()
	{
		int num = particles.Count;
		var vertices = new Vector3[num * 4];
		var vcolors = new Color32[num * 4];
		var indices = new int[num * 6];
		for (int i = 0; i < num; i++) {
			var p = particles[i];
			float h = size * p.scale * 0.5f;
			vertices[i*4+0] = new Vector3(p.pos.x - h, p.pos.y - h, 0);
			vertices[i*4+1] = new Vector3(p.pos.x - h, p.pos.y + h, 0);
			vertices[i*4+2] = new Vector3(p.pos.x + h, p.pos.y + h, 0);
			vertices[i*4+3] = new Vector3(p.pos.x + h, p.pos.y - h, 0);
			for (int j = 0; j < 4; j++) {
				vcolors[i*4+j] = (Color32)p.col;
			}
			indices[i*6+0] = i*4+0;
			indices[i*6+1] = i*4+1;
			indices[i*6+2] = i*4+2;
			indices[i*6+3] = i*4+2;
			indices[i*6+4] = i*4+3;
			indices[i*6+5] = i*4+0;
		}
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.colors32 = vcolors;
		mesh.SetTriangles(indices, 0);
	}
}
