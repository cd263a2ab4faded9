/*
 * Draws a screen wipe of crows as one dynamic mesh of square quads that Update moves every frame.
 * Quads 0 to 2 serve as the wipe band and two edge boxes. Quads 3 onward are crows, each with its
 * own velocity and a four-frame animation. Create builds the object and starts the covering wipe
 * (step 0), which stops at step 1 once wipeX passes 1024. Open then starts the revealing wipe
 * (step 2), which ends at step 3 past 2048 and can destroy the object; callers poll GetStep to see
 * when each phase is done.
 */
using UnityEngine;

// カラスを使ったワイプ演出
public class CrowsWipe : MonoBehaviour
{
	
	/// <summary>
	/// Distance the band edge and boxes move on each Update call. It is not scaled by
	/// Time.deltaTime, so the wipe's length is counted in frames: 54 * 19 = 1026 &gt; 1024, so
	/// covering takes 19 frames.
	/// </summary>
	private const float wipeSpeed = 54.0f;

	/// <summary>
	/// Per-crow animation clock, advanced by animSpeed per second; its integer part, masked to
	/// 0..3, picks the frame.
	/// </summary>
	private float[] animTimer;
	private float[] animSpeed;
	/// <summary>
	/// Per-quad movement per frame. initWipe overwrites entries 1 and 2 for the boxes, and the
	/// crows use entries 3 onward.
	/// </summary>
	private Vector3[] velocity;

	// メッシュ関連
	private Vector3[] vertices;
	private Vector2[] texCoords;
	private Color32[] vcolors;
	/// <summary>
	/// Six indices per quad: two triangles that share vertices 1 and 2.
	/// </summary>
	private int[] indices;

	private MeshRenderer meshRenderer;
	private Mesh mesh;
	private Material material;

	/// <summary>
	/// 50 in battle, 150 otherwise; the first three quads are not crows.
	/// </summary>
	private int numParticle;

	//ワイプ処理
	private float wipeX;

	// 0:1枚目ワイプ(隠蔽)
	// 1:隠蔽終了
	// 2:2枚目ワイプ(開示)
	// 3:開示終了
	private int step;

	// GetStep と比べる step の名前
	public enum WipeStep { WAIT = 1, END = 3 }
	/// <summary>
	/// WipeStep.WAIT and Step.FadeOut both equal 1, the covered state after the first wipe;
	/// WipeStep.END equals 3.
	/// </summary>
	public static class Step { public const int FadeOut = 1; }

	private bool battle;

	/// <summary>
	/// When true, Update destroys the GameObject as soon as the reveal wipe ends.
	/// </summary>
	private bool autoDestroy;
//==============================================================================
	public static CrowsWipe Create(bool battle = false)
	{
		GameObject gobj = new GameObject("crows");
		if ( battle )
			gobj.layer = 8;
		else
			gobj.layer = 13;

		gobj.transform.localPosition = new Vector3(0f, 0f ,0f);

		// AddComponent does no setup here; init builds the arrays and mesh that Update relies on.
		CrowsWipe wipe = gobj.AddComponent<CrowsWipe>();

		wipe.init(battle);
		return(wipe);
	}

//==============================================================================
	private void init(bool battle_)
	{
		battle = battle_;

		if ( battle )
			numParticle = 50;
		else
			numParticle = 150;

		animTimer = new float[numParticle];
		animSpeed = new float[numParticle];
		velocity = new Vector3[numParticle];

		vertices = new Vector3[4 * numParticle];
		texCoords = new Vector2[4 * numParticle];
		vcolors = new Color32[4 * numParticle];
		indices = new int[6 * numParticle];

		for ( int i = 0 ; i < numParticle ; i++ ) {
			// A random start of 0 to 3.9 gives each crow a different first frame, and a speed of
			// 10 to 20 gives 10 to 20 frame changes per second.
			animTimer[i] = Random.Range(0.0f, 3.9f);
			animSpeed[i] = Random.Range(10.0f, 20.0f);

			// Later crows fly faster. With 150 crows outside battle, crow 75 gets bv = 54 + 108 *
			// 0.5 = 108, so its x step is drawn between -55 and -108 per frame.
			float bv = wipeSpeed + 54.0f * (battle ? 1 : 2) * ((float)i / (float)numParticle);

			velocity[i] = new Vector3(Random.Range(-55.0f,-bv), Random.Range(-10.0f,10.0f), 0);

			setAnim(i);

			// The tint rises with the index but never exceeds 0.05, so crows are nearly black;
			// initWipe resets quads 0 to 2 to white.
			Color color = new Color(0.05f * ((float)i/(float)numParticle), 0.05f * ((float)i/(float)numParticle), 0.05f * ((float)i/(float)numParticle), 1.0f);
			vcolors[i * 4] = vcolors[i * 4 + 1] = vcolors[i * 4 + 2] = vcolors[i * 4 + 3] = color;
			// Triangles (0,1,2) and (1,2,3) cover the square laid out by setParticle.
			indices[i * 6]     = (i * 4);
			indices[i * 6 + 1] = (i * 4) + 1;
			indices[i * 6 + 2] = (i * 4) + 2;
			indices[i * 6 + 3] = (i * 4) + 1;
			indices[i * 6 + 4] = (i * 4) + 2;
			indices[i * 6 + 5] = (i * 4) + 3;

			// Crows start right of center at x 462 to 562 and spread over y -512 to 512, or -100
			// to 512 in battle.
			setParticle(i, new Vector3(Random.Range(462,562), ((float)Random.Range(battle ? -100 : -512, 512)), 0));
		}

		// Runs after the loop so it overwrites the crow data given to quads 0 to 2.
		initWipe(true);
		step = 0;

		MeshFilter mf = gameObject.AddComponent(typeof(MeshFilter)) as MeshFilter;
		meshRenderer = gameObject.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
		meshRenderer.castShadows = false;
		meshRenderer.receiveShadows = false;

		mesh = new Mesh();
		mesh.subMeshCount = 1;
		mesh.vertices = vertices;
		mesh.uv = texCoords;
		mesh.colors32 = vcolors;
		mesh.name = "crows";
		mesh.SetTriangles(indices, 0);
		mf.mesh = mesh;

		Shader shader = Shader.Find("Particle");
		if ( shader == null ) {
			Debug.LogError("ParticleShader not found");
		}
		Texture2D tex = Resources.Load("crows_64") as Texture2D;
		material = new Material(shader);
		material.name = "crows";
		material.SetTexture("_MainTex", tex);
		meshRenderer.material = material;
	}

//==============================================================================
	private void setParticle(int idx, Vector3 pos)
	{
		// Builds a square with a random side a of 100 to 150 whose top-left corner is pos; vertex
		// order is top-left, bottom-left, top-right, bottom-right.
		float a = Random.Range(100.0f, 150.0f);
		vertices[idx * 4].x = pos.x;
		vertices[idx * 4].y = pos.y;
		vertices[idx * 4].z = pos.z;
		vertices[idx * 4 + 1].x = pos.x;
		vertices[idx * 4 + 1].y = pos.y - a;
		vertices[idx * 4 + 1].z = pos.z;
		vertices[idx * 4 + 2].x = pos.x + a;
		vertices[idx * 4 + 2].y = pos.y;
		vertices[idx * 4 + 2].z = pos.z;
		vertices[idx * 4 + 3].x = pos.x + a;
		vertices[idx * 4 + 3].y = pos.y - a;
		vertices[idx * 4 + 3].z = pos.z;
	}

//==============================================================================
	private void setAnim(int i)
	{
		// Frame n maps v from anim[n] to anim[n+1] in the rightmost quarter of the texture. A
		// timer of 5.7 gives n = 5 & 3 = 1, so v runs from 0.25 to 0.5.
		float[] anim = {0.0f, 0.25f, 0.5f, 0.75f, 1.0f};
		int n = ((int)animTimer[i]) & 0x03;

		texCoords[i * 4] = new Vector2(0.75f, anim[n]);
		texCoords[i * 4 + 1] = new Vector2(0.75f, anim[n + 1]);
		texCoords[i * 4 + 2] = new Vector2(1.0f, anim[n]);
		texCoords[i * 4 + 3] = new Vector2(1.0f, anim[n + 1]);
	}

	private void initWipe(bool wipein)
	{
		// Quads 0 to 2 are drawn untinted, unlike the dark crows.
		vcolors[0] = vcolors[1] = vcolors[2] = vcolors[3] = Color.white;
		vcolors[4] = vcolors[5] = vcolors[6] = vcolors[7] = Color.white;
		vcolors[8] = vcolors[9] = vcolors[10] = vcolors[11] = Color.white;
		// ２、３箱を左に移動させるベクトル
		velocity[1] = new Vector3(-wipeSpeed, 0.0f, 0.0f);
		velocity[2] = new Vector3(-wipeSpeed, 0.0f, 0.0f);

		// Cover layout: quad 0 is a zero-width band at x 608 that Update widens leftward. Quads 1
		// and 2 are 192-wide boxes at x 416 to 608 on the upper and lower half, and they move left
		// at the same speed as the band's edge.
		if ( wipein ) {
			texCoords[0] = new Vector2(0.37109375f, 0.0f);
			texCoords[1] = new Vector2(0.37109375f, 1.0f);
			texCoords[2] = new Vector2(0.37890625f, 0.0f);
			texCoords[3] = new Vector2(0.37890625f, 1.0f);
			vertices[0] = new Vector3(608, 512, 0);
			vertices[1] = new Vector3(608, -512, 0);
			vertices[2] = new Vector3(608, 512, 0);
			vertices[3] = new Vector3(608, -512, 0);

			texCoords[4] = new Vector2(0.0f, 0.0f);
			texCoords[5] = new Vector2(0.0f, 1.0f);
			texCoords[6] = new Vector2(0.375f, 0.0f);
			texCoords[7] = new Vector2(0.375f, 1.0f);
			vertices[4] = new Vector3(416, 512, 0);
			vertices[5] = new Vector3(416, 0, 0);
			vertices[6] = new Vector3(608, 512, 0);
			vertices[7] = new Vector3(608, 0, 0);

			texCoords[8] = new Vector2(0.0f, 0.0f);
			texCoords[9] = new Vector2(0.0f, 1.0f);
			texCoords[10] = new Vector2(0.375f, 0.0f);
			texCoords[11] = new Vector2(0.375f, 1.0f);
			vertices[8] = new Vector3(416, 0, 0);
			vertices[9] = new Vector3(416, -512, 0);
			vertices[10] = new Vector3(608, 0, 0);
			vertices[11] = new Vector3(608, -512, 0);
		} else {
			// Reveal layout: quad 0 spans x -512 to 512, and Update moves its right edge left. The
			// boxes start at x 512 to 704 and use the texture region u 0.375 to 0.75.
			texCoords[0] = new Vector2(0.37109375f, 0.0f);
			texCoords[1] = new Vector2(0.37109375f, 1.0f);
			texCoords[2] = new Vector2(0.37890625f, 0.0f);
			texCoords[3] = new Vector2(0.37890625f, 1.0f);
			vertices[0] = new Vector3(-512, 512, 0);
			vertices[1] = new Vector3(-512, -512, 0);
			vertices[2] = new Vector3(512, 512, 0);
			vertices[3] = new Vector3(512, -512, 0);

			texCoords[4] = new Vector2(0.375f, 0.0f);
			texCoords[5] = new Vector2(0.375f, 1.0f);
			texCoords[6] = new Vector2(0.75f, 0.0f);
			texCoords[7] = new Vector2(0.75f, 1.0f);
			vertices[4] = new Vector3(512, 512, 0);
			vertices[5] = new Vector3(512, 0, 0);
			vertices[6] = new Vector3(704, 512, 0);
			vertices[7] = new Vector3(704, 0, 0);

			texCoords[8] = new Vector2(0.375f, 0.0f);
			texCoords[9] = new Vector2(0.375f, 1.0f);
			texCoords[10] = new Vector2(0.75f, 0.0f);
			texCoords[11] = new Vector2(0.75f, 1.0f);
			vertices[8] = new Vector3(512, 0, 0);
			vertices[9] = new Vector3(512, -512, 0);
			vertices[10] = new Vector3(704, 0, 0);
			vertices[11] = new Vector3(704, -512, 0);
		}
	}
//==============================================================================
	public void Hide()
	{
		// クリアーする
		mesh.Clear();
	}

//==============================================================================
	// 隠蔽済みの状態に戻す（Open で開示できるように）
	public void SetParameters()
	{
		initWipe(true);
		// Update draws nothing new in step 1; the mesh keeps its last upload until Open starts
		// step 2.
		step = 1;
	}

//==============================================================================
	public void SetAutoDestroy(bool f)
	{
		autoDestroy = f;
	}

//==============================================================================
	public void Open()
	{
		// 終了状態にある
		if ( step > 1 )
			return;

		// 開示ワイプ開始
		step = 2;
		initWipe(false);

		// The reset is needed because the cover phase left wipeX above 1024.
		wipeX = 0.0f;   // 0.0f ワイプ開始
		for ( int i = 3 ; i < numParticle ; i++ ) {
			// Reveal crows are slower: bv falls from 54 toward 27 as i grows. Crow 75 of 150 gets
			// 54 - 13.5 = 40.5, so its x step is drawn between -55 and -40.5, with y drift of at
			// most 5.
			float bv = wipeSpeed - 27.0f * ((float)i / (float)numParticle);

			velocity[i] = new Vector3(Random.Range(-55.0f,-bv), Random.Range(-5.0f,5.0f), 0);

			setParticle(i, new Vector3(Random.Range(462,562), ((float)Random.Range(battle ? -100 : -512, 512)), 0));
		}
	}

//==============================================================================
	public int GetStep()
	{
		return(step);
	}

//==============================================================================
	void Update()
	{
		// step==0 1枚目ワイプ
		// step==1 1枚目のワイプ終了
		// step==2 2枚目のワイプ開始
		// step==3 2枚目のワイプ終了

		if ( step == 0 || step == 2 ) {
			// When a phase ends, that frame returns before anything moves, so the last drawn
			// position stays on screen.
			wipeX+= wipeSpeed;
			if ( step == 0 ) {
				// １枚目の箱をワイプさせる
				// 箱は決め打ちである・・
				if ( wipeX > 1024.0f ) {
					step++;
					return;
				}
				vertices[0] = new Vector3(608 - wipeX, 512, 0);
				vertices[1] = new Vector3(608 - wipeX, -512, 0);
			} else {
				// ワイプの座標
				if ( wipeX > 2048.0f ) {
					// Past 2048, twice the cover distance, which takes 38 frames at 54 each.
					step++;
					if ( autoDestroy )
						GameObject.Destroy(gameObject);

					return;
				}

				// 箱は決め打ちである・・２枚目のワイプ
				vertices[2] = new Vector3(512 - wipeX, 512, 0);
				vertices[3] = new Vector3(512 - wipeX, -512, 0);
			}

			// 他の箱の座標を・・・

			float dx = velocity[1].x;
			// The boxes move only along x, at the -54 per frame that initWipe set.
			vertices[4].x += dx;
			vertices[5].x += dx;
			vertices[6].x += dx;
			vertices[7].x += dx;
			dx = velocity[2].x;
			vertices[8].x += dx;
			vertices[9].x += dx;
			vertices[10].x += dx;
			vertices[11].x += dx;
			// paticleが飛んでいく
			for ( int i = 3 ; i < numParticle ; i++ ) {
				//　アニメ進行
				animTimer[i] = animTimer[i] + animSpeed[i] * Time.deltaTime;
				setAnim(i);

				dx = velocity[i].x;
				float dy = velocity[i].y;
				vertices[i * 4].x += dx;
				vertices[i * 4].y += dy;
				vertices[i * 4 + 1].x += dx;
				vertices[i * 4 + 1].y += dy;
				vertices[i * 4 + 2].x += dx;
				vertices[i * 4 + 2].y += dy;
				vertices[i * 4 + 3].x += dx;
				vertices[i * 4 + 3].y += dy;
			}

			// The arrays are edited in place, so the mesh is refilled from them on every frame
			// that something moves.
			mesh.Clear();
			mesh.vertices = vertices;
			mesh.uv = texCoords;
			mesh.colors32 = vcolors;
			mesh.subMeshCount = 1;
			mesh.SetTriangles(indices, 0);
			meshRenderer.material = material;
		}
	}
}
