// The engine stand-in (not Unity): cameras, canvases, renderers, materials, textures, sprites, meshes, fonts and animation.
// Nothing is drawn or played here: these hold the values the scripts set and read back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4,
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2,
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1,
	}

	public enum TextureFormat
	{
		RGBA32 = 4,
		DXT1 = 10,
		DXT5 = 12,
		PVRTC_RGBA2 = 31,
		PVRTC_RGBA4 = 33,
		ETC_RGB4 = 34,
	}

	public enum MeshTopology
	{
		Triangles = 0,
		Lines = 3,
	}

	public enum TextAlignment
	{
		Left = 0,
		Center = 1,
		Right = 2,
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8,
	}

	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3,
	}

	public enum HorizontalWrapMode
	{
		Wrap = 0,
		Overflow = 1,
	}

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 _sp, Camera _eventCamera);
	}

	// World and screen map as Unity's camera does, centred on the camera's position: a perspective camera (Unity's default, a
	// camera that code adds) projects through its field of view; an orthographic one (the first scene's cameras, set by host/)
	// maps orthographicSize units to half the screen height.
	public sealed class Camera : Behaviour
	{
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public float depth;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture;
		public bool orthographic;
		public float fieldOfView = 60f;
		/// <summary>
		/// Defaults to half the screen height, 320, where Unity's default is 5, so an orthographic
		/// camera left at the default maps one world unit to one pixel (320 * 2 / 640).
		/// </summary>
		public float orthographicSize = Screen.height / 2f;

		private float pixelWidth { get { return Screen.width * rect.width; } }
		private float pixelHeight { get { return Screen.height * rect.height; } }
		// world units a pixel covers at depth _z
		private float unitsPerPixel(float _z) { return (orthographic ? orthographicSize : _z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f)) * 2f / pixelHeight; }

		public Vector3 WorldToScreenPoint(Vector3 _p)
		{
			Vector3 local = transform.InverseTransformPoint(_p);
			float upp = unitsPerPixel(local.z);
			return new Vector3(local.x / upp + pixelWidth / 2f, local.y / upp + pixelHeight / 2f, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 _p)
		{
			float upp = unitsPerPixel(_p.z);
			Vector3 local = new Vector3((_p.x - pixelWidth / 2f) * upp, (_p.y - pixelHeight / 2f) * upp, _p.z);
			return transform.TransformPoint(local);
		}

		public Vector3 WorldToViewportPoint(Vector3 _p)
		{
			Vector3 s = WorldToScreenPoint(_p);
			return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
		}
	}

	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera;
		public float planeDistance = 100f;
		public float scaleFactor = 1f;
		public int sortingOrder;
	}

	public sealed class CanvasGroup : Component
	{
		public float alpha = 1f;
		public bool interactable = true;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		internal Material m_material;
		public Material[] materials = new Material[0];
		public bool castShadows;
		public bool receiveShadows;
		public string sortingLayerName = "Default";
		public int sortingOrder;

		// a renderer always has a material: a blank one until one is set
		public Material material
		{
			get { if (m_material == null) m_material = new Material(Shader.Find("Default")); return m_material; }
			set { m_material = value; }
		}

		/// <summary>
		/// A zero-size box at the transform's position; Unity's bounds enclose the rendered mesh or
		/// sprite in world space.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class MeshRenderer : Renderer
	{
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public sealed class Shader : Object
	{
		/// <summary>
		/// Returns a new named shader for any name, so it is never null and two calls never give
		/// the same object; Unity returns null for a shader it doesn't know.
		/// </summary>
		public static Shader Find(string _name)
		{
			Shader s = new Shader();
			s.name = _name;
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		private List<string> m_keywords = new List<string>();
		private Dictionary<string, object> m_properties = new Dictionary<string, object>();

		public Material(Shader _shader) { shader = _shader; if (_shader != null) name = _shader.name; }

		public Material(Material _source)
		{
			shader = _source.shader;
			color = _source.color;
			m_keywords = new List<string>(_source.m_keywords);
			m_properties = new Dictionary<string, object>(_source.m_properties);
			name = _source.name;
		}

		public void SetInt(string _name, int _value) { m_properties[_name] = _value; }
		public int GetInt(string _name) { object v; return m_properties.TryGetValue(_name, out v) && v is int ? (int)v : 0; }
		public void SetColor(string _name, Color _value) { if (_name == "_Color") color = _value; m_properties[_name] = _value; }
		public void SetTexture(string _name, Texture _value) { m_properties[_name] = _value; }
		public void EnableKeyword(string _keyword) { if (!m_keywords.Contains(_keyword)) m_keywords.Add(_keyword); }
		public void DisableKeyword(string _keyword) { m_keywords.Remove(_keyword); }
	}

	public class Texture : Object
	{
		internal int m_width;
		internal int m_height;
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;

		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
	}

	// A blank texture: pixels and raw data are kept but nothing decodes images; LoadImage reads the size from a PNG header.
	public sealed class Texture2D : Texture
	{
		public TextureFormat format = TextureFormat.RGBA32;
		private Color32[] m_pixels;
		private byte[] m_raw;

		public Texture2D(int _width, int _height) { m_width = _width; m_height = _height; }
		public Texture2D(int _width, int _height, TextureFormat _format, bool _mipmap) { m_width = _width; m_height = _height; format = _format; }

		public bool LoadImage(byte[] _data)
		{
			// Any data of 24 bytes or more is accepted, where Unity returns false for data that
			// isn't a PNG or JPG image; a PNG's size comes from the big-endian width and height in
			// bytes 16 to 23, and other data keeps the size given at construction.
			if (_data == null || _data.Length < 24) return false;
			if (_data[0] == 0x89 && _data[1] == 0x50 && _data[2] == 0x4E && _data[3] == 0x47)
			{
				m_width = (_data[16] << 24) | (_data[17] << 16) | (_data[18] << 8) | _data[19];
				m_height = (_data[20] << 24) | (_data[21] << 16) | (_data[22] << 8) | _data[23];
			}
			m_raw = _data;
			return true;
		}

		public void LoadRawTextureData(byte[] _data) { m_raw = _data; }
		public void SetPixels32(Color32[] _colors) { m_pixels = _colors; }
		public void Apply() { }
		public void Apply(bool _updateMipmaps, bool _makeNoLongerReadable) { }
	}

	public sealed class RenderTexture : Texture
	{
		public void Release() { }
	}

	public sealed class Sprite : Object
	{
		private Texture2D m_texture;
		private Rect m_rect;

		public Texture2D texture { get { return m_texture; } }
		public Rect rect { get { return m_rect; } }

		public static Sprite Create(Texture2D _texture, Rect _rect, Vector2 _pivot) { return Create(_texture, _rect, _pivot, 100f); }

		public static Sprite Create(Texture2D _texture, Rect _rect, Vector2 _pivot, float _pixelsPerUnit)
		{
			// The pivot and pixels-per-unit are not kept in this stub, unlike Unity's sprite.
			Sprite s = new Sprite();
			s.m_texture = _texture;
			s.m_rect = _rect;
			if (_texture != null) s.name = _texture.name;
			return s;
		}
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Vector2[] uv2 = new Vector2[0];
		public Color32[] colors32 = new Color32[0];
		private List<int[]> m_indices = new List<int[]>();
		private List<MeshTopology> m_topology = new List<MeshTopology>();

		public int subMeshCount
		{
			get { return Math.Max(1, m_indices.Count); }
			set
			{
				while (m_indices.Count < value) { m_indices.Add(new int[0]); m_topology.Add(MeshTopology.Triangles); }
				while (m_indices.Count > value) { m_indices.RemoveAt(m_indices.Count - 1); m_topology.RemoveAt(m_topology.Count - 1); }
			}
		}

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			uv2 = new Vector2[0];
			colors32 = new Color32[0];
			m_indices.Clear();
			m_topology.Clear();
		}

		public void MarkDynamic() { }

		public void SetTriangles(int[] _triangles, int _submesh) { SetIndices(_triangles, MeshTopology.Triangles, _submesh); }

		public void SetIndices(int[] _indices, MeshTopology _topology, int _submesh)
		{
			if (m_indices.Count <= _submesh) subMeshCount = _submesh + 1;
			m_indices[_submesh] = _indices;
			m_topology[_submesh] = _topology;
		}
	}

	public sealed class MeshFilter : Component
	{
		private Mesh m_mesh;

		public Mesh mesh
		{
			get { if (m_mesh == null) m_mesh = new Mesh(); return m_mesh; }
			set { m_mesh = value; }
		}
	}

	public sealed class Font : Object
	{
	}

	public sealed class TextMesh : Component
	{
		public string text = "";
		public Font font;
		public int fontSize;
		public float characterSize = 1f;
		public TextAlignment alignment;
		public TextAnchor anchor;
		public Color color = Color.white;
	}

	// The clips of the missing art have no length: a state plays for 0 s.
	public sealed class AnimationState
	{
		public float time;
		public float length;
	}

	public sealed class Animation : Behaviour
	{
		private Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();

		public AnimationState this[string _name]
		{
			get
			{
				AnimationState s;
				// An unknown name makes a new state of length 0 here; Unity's indexer gives null
				// for a clip the Animation lacks.
				if (!m_states.TryGetValue(_name, out s))
				{
					s = new AnimationState();
					m_states[_name] = s;
				}
				return s;
			}
		}

		public bool Play() { return true; }
		public bool Play(string _name) { this[_name].time = 0f; return true; }
		public void Stop() { }
	}

	// Parameters are kept and read back; no state machine runs.
	public sealed class Animator : Behaviour
	{
		private Dictionary<string, int> m_integers = new Dictionary<string, int>();

		public void SetInteger(string _name, int _value) { m_integers[_name] = _value; }
		public int GetInteger(string _name) { int v; return m_integers.TryGetValue(_name, out v) ? v : 0; }
	}
}

namespace UnityEngine.Rendering
{
	public enum BlendMode
	{
		Zero = 0,
		One = 1,
		DstColor = 2,
		SrcColor = 3,
		OneMinusDstColor = 4,
		SrcAlpha = 5,
		OneMinusSrcColor = 6,
		DstAlpha = 7,
		OneMinusDstAlpha = 8,
		SrcAlphaSaturate = 9,
		OneMinusSrcAlpha = 10,
	}
}
