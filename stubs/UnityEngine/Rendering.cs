// Stands in for the Unity engine: cameras, renderers, materials, shaders, meshes, sprites,
// textures and text meshes. Nothing is drawn; each keeps what is set on it and reports it back.
// Camera point conversions are real math for an orthographic camera filling the Screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
	}

	public enum ScreenOrientation
	{
		Portrait = 1,
		LandscapeLeft = 3,
		AutoRotation = 5,
	}

	public enum FontStyle
	{
		Normal = 0,
	}

	public enum MeshTopology
	{
		Triangles = 0,
	}

	public class Camera : Behaviour
	{
		[SerializeField] private float m_OrthographicSize = 5f;

		public Camera() { }

		public float orthographicSize
		{
			get { return m_OrthographicSize; }
			set { m_OrthographicSize = value; }
		}

		public int pixelWidth { get { return Math.Max(1, Screen.width); } }
		public int pixelHeight { get { return Math.Max(1, Screen.height); } }
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }

		// Screen x, y in pixels from the bottom left; z is the distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			// The camera is always treated as orthographic and filling the whole screen, so
			// perspective and any viewport rect, which Unity's camera takes into account, are
			// ignored.
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfH = m_OrthographicSize;
			float halfW = m_OrthographicSize * aspect;
			return new Vector3(
				(local.x / halfW + 1f) * 0.5f * pixelWidth,
				(local.y / halfH + 1f) * 0.5f * pixelHeight,
				local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float halfH = m_OrthographicSize;
			float halfW = m_OrthographicSize * aspect;
			Vector3 local = new Vector3(
				(position.x / pixelWidth * 2f - 1f) * halfW,
				(position.y / pixelHeight * 2f - 1f) * halfH,
				position.z);
			return transform.position + transform.rotation * local;
		}
	}

	public static class GL
	{
		/// <summary>
		/// Does nothing, since nothing is drawn, while Unity clears the active render target.
		/// </summary>
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
	}

	public static class Graphics
	{
		// Reported as the device's tier.
		public static Rendering.GraphicsTier activeTier { get; } = Rendering.GraphicsTier.Tier3;
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
		static readonly Dictionary<string, Color> s_GlobalColors = new Dictionary<string, Color>();
		static readonly Dictionary<string, Vector4> s_GlobalVectors = new Dictionary<string, Vector4>();
		static readonly Dictionary<string, Texture> s_GlobalTextures = new Dictionary<string, Texture>();

		public Shader() { }

		public static int globalMaximumLOD { set { } }

		// The same name always gives the same id.
		public static int PropertyToID(string name)
		{
			lock (s_Ids)
			{
				int id;
				if (!s_Ids.TryGetValue(name, out id))
				{
					id = s_Ids.Count + 1;
					s_Ids[name] = id;
				}
				return id;
			}
		}

		internal static string NameOfID(int id)
		{
			lock (s_Ids)
			{
				foreach (KeyValuePair<string, int> kv in s_Ids)
					if (kv.Value == id) return kv.Key;
			}
			return null;
		}

		/// <summary>
		/// Global values are only stored and never reach any material here.
		/// </summary>
		public static void SetGlobalColor(string name, Color value) { s_GlobalColors[name] = value; }
		public static void SetGlobalVector(string name, Vector4 value) { s_GlobalVectors[name] = value; }
		public static void SetGlobalTexture(string name, Texture value) { s_GlobalTextures[name] = value; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

		public Material() { }

		public Material(Material source)
		{
			if (ReferenceEquals(source, null)) return;
			name = source.name;
			foreach (KeyValuePair<string, float> kv in source.m_Floats) m_Floats[kv.Key] = kv.Value;
			foreach (KeyValuePair<string, Color> kv in source.m_Colors) m_Colors[kv.Key] = kv.Value;
			foreach (KeyValuePair<string, Vector4> kv in source.m_Vectors) m_Vectors[kv.Key] = kv.Value;
			foreach (KeyValuePair<string, Texture> kv in source.m_Textures) m_Textures[kv.Key] = kv.Value;
		}

		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public void SetFloat(int nameID, float value) { m_Floats[Shader.NameOfID(nameID) ?? ("#" + nameID)] = value; }
		public void SetColor(string name, Color value) { m_Colors[name] = value; }
		public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
		public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
	}

	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector2[] m_UV = new Vector2[0];
		int[] m_Indices = new int[0];
		MeshTopology m_Topology = MeshTopology.Triangles;

		public Mesh() { }

		/// <summary>
		/// Both do nothing, while Unity flags the mesh for frequent updates and recomputes its
		/// bounds.
		/// </summary>
		public void MarkDynamic() { }
		public void RecalculateBounds() { }

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_UV = new Vector2[0];
			m_Indices = new int[0];
		}

		public void SetVertices(List<Vector3> inVertices) { m_Vertices = inVertices.ToArray(); }

		/// <summary>
		/// Only channel 0 is kept and other channels are dropped, whereas Unity stores several UV
		/// channels.
		/// </summary>
		public void SetUVs(int channel, List<Vector2> uvs)
		{
			if (channel == 0) m_UV = uvs.ToArray();
		}

		/// <summary>
		/// The submesh argument is ignored and a single index list is kept, whereas Unity keeps one
		/// list per submesh.
		/// </summary>
		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			m_Indices = (int[])indices.Clone();
			m_Topology = topology;
		}
	}

	public class MeshFilter : Component
	{
		[SerializeField] private Mesh m_Mesh;

		public MeshFilter() { }

		public Mesh mesh { set { m_Mesh = value; } }
	}

	public class Renderer : Component
	{
		[SerializeField] private bool m_Enabled = true;
		[SerializeField] private Material m_Material;
		[SerializeField] private string m_SortingLayerName = "Default";
		[SerializeField] private int m_SortingOrder;

		public Renderer() { }

		public bool enabled { set { m_Enabled = value; } }

		// Never null: a renderer without one gets a blank material.
		public Material material
		{
			// Unity's getter gives the renderer its own copy of the shared material on first use.
			// Here the stored material itself comes back, so changes reach every renderer that
			// shares it.
			get
			{
				if (ReferenceEquals(m_Material, null)) m_Material = new Material();
				return m_Material;
			}
			set { m_Material = value; }
		}

		public string sortingLayerName { set { m_SortingLayerName = value; } }
		public int sortingOrder { set { m_SortingOrder = value; } }
	}

	public class MeshRenderer : Renderer
	{
		public MeshRenderer() { }
	}

	public class Texture : Object
	{
		[SerializeField] protected int m_Width = 4;
		[SerializeField] protected int m_Height = 4;

		public Texture() { }

		public virtual int width { get { return m_Width; } }
		public virtual int height { get { return m_Height; } }
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;

		public Texture2D() { }

		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}

		// A blank texture is white.
		Color[] Pixels
		{
			get
			{
				int n = Math.Max(0, m_Width) * Math.Max(0, m_Height);
				if (m_Pixels == null || m_Pixels.Length != n)
				{
					m_Pixels = new Color[n];
					for (int i = 0; i < n; i++) m_Pixels[i] = Color.white;
				}
				return m_Pixels;
			}
		}

		/// <summary>
		/// Out-of-range coordinates always clamp here, whereas Unity clamps or repeats them
		/// according to the texture's wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y)
		{
			Color[] p = Pixels;
			if (p.Length == 0) return Color.white;
			x = Mathf.Clamp(x, 0, m_Width - 1);
			y = Mathf.Clamp(y, 0, m_Height - 1);
			return p[y * m_Width + x];
		}

		// Row by row from the bottom left.
		public Color[] GetPixels() { return (Color[])Pixels.Clone(); }

		public void SetPixels(Color[] colors)
		{
			Color[] p = Pixels;
			Array.Copy(colors, p, Math.Min(colors.Length, p.Length));
		}

		public void Apply() { }

		// Nothing is drawn, so there is nothing to read: the pixels stay as they are.
		public void ReadPixels(Rect source, int destX, int destY) { }

		// A PNG (8-bit RGBA) of this texture's pixels.
		public byte[] EncodeToPNG()
		{
			int w = Math.Max(1, m_Width), h = Math.Max(1, m_Height);
			Color[] px = Pixels;
			byte[] raw = new byte[h * (w * 4 + 1)];
			int o = 0;
			for (int row = h - 1; row >= 0; row--)   // PNG rows run top to bottom
			{
				raw[o++] = 0; // no filter
				for (int x = 0; x < w; x++)
				{
					int i = row * m_Width + x;
					Color32 c = i < px.Length ? (Color32)px[i] : new Color32(0, 0, 0, 0);
					raw[o++] = c.r; raw[o++] = c.g; raw[o++] = c.b; raw[o++] = c.a;
				}
			}

			System.IO.MemoryStream zipped = new System.IO.MemoryStream();
			using (System.IO.Compression.ZLibStream z = new System.IO.Compression.ZLibStream(zipped, System.IO.Compression.CompressionLevel.Fastest, true))
				z.Write(raw, 0, raw.Length);

			System.IO.MemoryStream png = new System.IO.MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] ihdr = new byte[13];
			PutBE(ihdr, 0, (uint)w);
			PutBE(ihdr, 4, (uint)h);
			ihdr[8] = 8;  // bit depth
			ihdr[9] = 6;  // RGBA
			WriteChunk(png, "IHDR", ihdr);
			WriteChunk(png, "IDAT", zipped.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void PutBE(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}

		static void WriteChunk(System.IO.Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			PutBE(head, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFFu;
			for (int i = 4; i < 8; i++) crc = Crc(crc, head[i]);
			foreach (byte d in data) crc = Crc(crc, d);
			byte[] tail = new byte[4];
			PutBE(tail, 0, ~crc);
			s.Write(tail, 0, 4);
		}

		static uint Crc(uint crc, byte b)
		{
			crc ^= b;
			for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			return crc;
		}
	}

	public class Sprite : Object
	{
		[SerializeField] private Texture2D m_Texture;
		[SerializeField] private Rect m_Rect;
		[SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		[SerializeField] private float m_PixelsPerUnit = 100f;

		public Sprite() { }

		// Every sprite has a texture; a blank sprite gets a blank one.
		public Texture2D texture
		{
			get
			{
				if (ReferenceEquals(m_Texture, null)) m_Texture = new Texture2D { name = name };
				return m_Texture;
			}
		}

		/// <summary>
		/// Takes any rect and pivot without checks, while Unity rejects a rect that does not fit
		/// inside the texture.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite s = new Sprite();
			s.m_Texture = texture;
			s.m_Rect = rect;
			s.m_Pivot = pivot;
			s.m_PixelsPerUnit = pixelsPerUnit;
			return s;
		}
	}

	public class SpriteRenderer : Renderer
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private Color m_Color = Color.white;

		public SpriteRenderer() { }

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public class Font : Object
	{
		public Font() { }
	}

	public class TextMesh : Component
	{
		[SerializeField] private string m_Text = "";

		public TextMesh() { }

		public string text { set { m_Text = value; } }
	}
}

namespace UnityEngine.Rendering
{
	public enum GraphicsTier
	{
		Tier1 = 0,
		Tier3 = 2,
	}
}
