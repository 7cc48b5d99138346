// Stands in for UnityEngine's drawing, asset and collider types: plain data holders, nothing is drawn. Camera maps screen to world orthographically.
using System;

namespace UnityEngine
{
	public enum TextAnchor { MiddleLeft = 3 }

	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		Color[] m_pixels;

		public Texture2D(int _width, int _height)
		{
			width = _width;
			height = _height;
			m_pixels = new Color[_width * _height];
		}
		public int width { get; }
		public int height { get; }
		public void SetPixel(int _x, int _y, Color _color) { m_pixels[_y * width + _x] = _color; }
		/// <summary>
		/// Apply has an empty body here, whereas Unity's uploads the changed pixels to the graphics
		/// card; this stub reads pixels straight from its array, so nothing is lost by skipping it.
		/// </summary>
		public void Apply() { }
		// Nothing is drawn, so the screen reads black.
		public void ReadPixels(Rect _source, int _destX, int _destY)
		{
			for (int y = 0; y < (int)_source.height && _destY + y < height; y++)
				for (int x = 0; x < (int)_source.width && _destX + x < width; x++)
					m_pixels[(_destY + y) * width + _destX + x] = Color.black;
		}
		// An RGB PNG of the pixels, bottom row last as on screen.
		public byte[] EncodeToPNG()
		{
			System.IO.MemoryStream raw = new System.IO.MemoryStream();
			using (System.IO.Compression.ZLibStream z = new System.IO.Compression.ZLibStream(raw, System.IO.Compression.CompressionLevel.Fastest, true))
				for (int y = height - 1; y >= 0; y--)
				{
					z.WriteByte(0);
					for (int x = 0; x < width; x++)
					{
						Color c = m_pixels[y * width + x];
						z.Write(new[] { (byte)(Math.Clamp(c.r, 0f, 1f) * 255f), (byte)(Math.Clamp(c.g, 0f, 1f) * 255f), (byte)(Math.Clamp(c.b, 0f, 1f) * 255f) });
					}
				}
			System.IO.MemoryStream png = new System.IO.MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] header = new byte[13];
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header, width);
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
			header[8] = 8;
			// Colour type 2 is RGB with no alpha channel, so pixel alpha is dropped; Unity's
			// EncodeToPNG keeps alpha for textures that have it.
			header[9] = 2;
			pngChunk(png, "IHDR", header);
			pngChunk(png, "IDAT", raw.ToArray());
			pngChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void pngChunk(System.IO.MemoryStream _png, string _type, byte[] _data)
		{
			byte[] body = new byte[4 + _data.Length], word = new byte[4];
			System.Text.Encoding.ASCII.GetBytes(_type).CopyTo(body, 0);
			_data.CopyTo(body, 4);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(word, _data.Length);
			_png.Write(word);
			_png.Write(body);
			System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(word, ~crc);
			_png.Write(word);
		}
	}

	public class Sprite : Object
	{
		// Settable here so that code building a scene can size a sprite.
		public Bounds bounds { get; set; }
		// Unity's default of 100 pixels per world unit.
		public static Sprite Create(Texture2D _texture, Rect _rect, Vector2 _pivot) { return new Sprite { bounds = new Bounds(Vector3.zero, new Vector3(_rect.width / 100f, _rect.height / 100f, 0f)) }; }
	}

	public class Font : Object
	{
		public Material material { get; set; }
	}

	public class Mesh : Object
	{
		Vector2[] m_uv = new Vector2[0];
		Vector3[] m_vertices = new Vector3[0];

		public Vector2[] uv { get { return (Vector2[])m_uv.Clone(); } set { m_uv = (Vector2[])value.Clone(); } }
		public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = (Vector3[])value.Clone(); } }
	}

	public class Renderer : Component
	{
		Material m_material = new Material();
		[NonSerialized] bool m_ownMaterial;

		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get { return m_material; } set { m_material = value; m_ownMaterial = false; } }
		// As in Unity, the first read gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (!m_ownMaterial)
				{
					m_material = m_material == null ? new Material() : (Material)m_material.memberwiseClone();
					m_ownMaterial = true;
				}
				return m_material;
			}
			set { sharedMaterial = value; }
		}
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public override Bounds bounds
		{
			get
			{
				Vector3 s = sprite == null ? Vector3.zero : sprite.bounds.size, l = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(s.x * Math.Abs(l.x), s.y * Math.Abs(l.y), s.z * Math.Abs(l.z)));
			}
		}
	}

	public class MeshFilter : Component
	{
		Mesh m_mesh;
		[NonSerialized] bool m_ownMesh;

		// As in Unity, the first read gives this filter its own copy of the mesh.
		public Mesh mesh
		{
			get
			{
				if (!m_ownMesh)
				{
					m_mesh = m_mesh == null ? new Mesh() : (Mesh)m_mesh.memberwiseClone();
					m_ownMesh = true;
				}
				return m_mesh;
			}
			set { m_mesh = value; m_ownMesh = false; }
		}
	}

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public TextAnchor anchor { get; set; }
		public Font font { get; set; }
		public int fontSize { get; set; }
		public float lineSpacing { get; set; } = 1f;
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class Camera : Behaviour
	{
		float? m_aspect;

		public float orthographicSize { get; set; } = 5f;
		public float aspect { get { return m_aspect ?? (float)Screen.width / Screen.height; } set { m_aspect = value; } }

		public static Camera main
		{
			get
			{
				// Any enabled camera on an active object qualifies, taking the first in
				// EngineLoop.s_objects order; Unity's Camera.main only returns a camera tagged
				// MainCamera.
				foreach (GameObject g in EngineLoop.s_objects)
				{
					Camera c = g.GetComponent<Camera>();
					if (c != null && c.enabled && g.activeInHierarchy) return c;
				}
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 _p)
		{
			Vector3 c = transform.position;
			// This is always an orthographic mapping that ignores the camera's rotation, whereas
			// Unity's result depends on the camera's projection and its full transform.
			return new Vector3(c.x + (_p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect, c.y + (_p.y / Screen.height - 0.5f) * 2f * orthographicSize, c.z + _p.z);
		}

		public Ray ScreenPointToRay(Vector3 _p) { return new Ray(ScreenToWorldPoint(new Vector3(_p.x, _p.y, 0f)), Vector3.forward); }
	}
}
