// Stand-in for the Unity engine (UnityEngine): assets (materials, shaders, textures, meshes, fonts). They keep their data
// and draw nothing; a Texture2D holds a real pixel buffer and EncodeToPNG writes a real PNG of it.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Shader : Object
	{
		/// <summary>There are no shaders to compile.</summary>
		public static void WarmupAllShaders() { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> _Properties = new Dictionary<string, object>();

		public Material() { }
		/// <summary>A copy of the source's settings.</summary>
		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
			renderQueue = source.renderQueue;
			_Properties = new Dictionary<string, object>(source._Properties);
		}

		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public int renderQueue { get; set; } = 2000;

		public void SetColor(string propertyName, Color value) { _Properties[propertyName] = value; }
		public void SetVector(string propertyName, Vector4 value) { _Properties[propertyName] = value; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { _Properties[propertyName + "_Offset"] = offset; }
	}

	public class Texture : Object
	{
		/// <summary>A blank texture is 4x4.</summary>
		public int width { get; protected set; } = 4;
		public int height { get; protected set; } = 4;
	}

	public class RenderTexture : Texture
	{
		/// <summary>The texture that ReadPixels reads from (nothing is ever drawn into it here).</summary>
		public static RenderTexture active { get; set; }

		public RenderTexture() { }
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public class Texture2D : Texture
	{
		Color[] _Pixels;
		bool _MipMap;

		public Texture2D() { _Pixels = new Color[width * height]; }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			_MipMap = mipmap;
			_Pixels = new Color[width * height];
		}

		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

		/// <summary>New size with blank pixels (WWW.LoadImageIntoTexture uses it).</summary>
		public bool Resize(int width, int height)
		{
			this.width = width;
			this.height = height;
			_Pixels = new Color[width * height];
			return true;
		}
		public int mipmapCount => _MipMap ? (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) + 1 : 1;

		/// <summary>Nothing is ever drawn, so there is nothing to read: the texture keeps its (blank) pixels.</summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }

		/// <summary>There is no GPU copy to upload to.</summary>
		public void Apply() { }

		/// <summary>
		/// Lays the textures out in rows at most maxSize wide (padding between them), resizes this texture to hold them
		/// (scaled down to fit maxSize if needed), copies their pixels in and returns each one's rect in 0..1.
		/// </summary>
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maxSize)
		{
			Rect[] placed = new Rect[textures.Length];
			int x = 0, y = 0, rowHeight = 0, w = 1, h = 1;
			for (int i = 0; i < textures.Length; i++)
			{
				Texture2D t = textures[i];
				if (x > 0 && x + t.width > maxSize) { x = 0; y += rowHeight + padding; rowHeight = 0; }
				placed[i] = new Rect(x, y, t.width, t.height);
				x += t.width + padding;
				rowHeight = Math.Max(rowHeight, t.height);
				w = Math.Max(w, x - padding);
				h = Math.Max(h, y + rowHeight);
			}
			float scale = Math.Min(1f, (float)maxSize / Math.Max(w, h));
			Resize(Math.Max(1, (int)(w * scale)), Math.Max(1, (int)(h * scale)));
			for (int i = 0; i < textures.Length; i++)
			{
				Rect r = placed[i];
				Texture2D t = textures[i];
				int x0 = (int)(r.x * scale), y0 = (int)(r.y * scale);
				for (int py = y0; py < Math.Min(height, (int)((r.y + r.height) * scale)); py++)
					for (int px = x0; px < Math.Min(width, (int)((r.x + r.width) * scale)); px++)
						_Pixels[py * width + px] = t._Pixels[Math.Min(t.height - 1, (int)((py - y0) / scale)) * t.width + Math.Min(t.width - 1, (int)((px - x0) / scale))];
				placed[i] = new Rect(r.x / w, r.y / h, r.width / w, r.height / h);
			}
			return placed;
		}

		/// <summary>A PNG of the pixels (RGB for RGB24, else RGBA), rows top first as PNG stores them.</summary>
		public byte[] EncodeToPNG()
		{
			bool alpha = format != TextureFormat.RGB24;
			int channels = alpha ? 4 : 3;
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + width * channels];
				for (int py = height - 1; py >= 0; py--)
				{
					for (int px = 0; px < width; px++)
					{
						Color32 c = _Pixels[py * width + px];
						int o = 1 + px * channels;
						row[o] = c.r; row[o + 1] = c.g; row[o + 2] = c.b;
						if (alpha) row[o + 3] = c.a;
					}
					z.Write(row, 0, row.Length);
				}
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			WriteBigEndian(header, 0, (uint)width);
			WriteBigEndian(header, 4, (uint)height);
			header[8] = 8;
			header[9] = (byte)(alpha ? 6 : 2);
			WritePngChunk(png, "IHDR", header);
			WritePngChunk(png, "IDAT", raw.ToArray());
			WritePngChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteBigEndian(byte[] buffer, int offset, uint value)
		{
			buffer[offset] = (byte)(value >> 24); buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8); buffer[offset + 3] = (byte)value;
		}

		static void WritePngChunk(Stream stream, string type, byte[] data)
		{
			byte[] chunk = new byte[12 + data.Length];
			WriteBigEndian(chunk, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) chunk[4 + i] = (byte)type[i];
			Array.Copy(data, 0, chunk, 8, data.Length);
			// The CRC-32 (reflected polynomial 0xEDB88320) covers the type and the data.
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= chunk[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			WriteBigEndian(chunk, 8 + data.Length, ~crc);
			stream.Write(chunk, 0, chunk.Length);
		}
	}

	public class Mesh : Object
	{
		Vector3[] _Vertices = new Vector3[0];

		/// <summary>Setting the vertices recomputes the bounds; setting the bounds overrides them.</summary>
		public Vector3[] vertices
		{
			get { return (Vector3[])_Vertices.Clone(); }
			set
			{
				_Vertices = (Vector3[])value.Clone();
				Bounds b = new Bounds(_Vertices.Length > 0 ? _Vertices[0] : Vector3.zero, Vector3.zero);
				foreach (Vector3 v in _Vertices) b.Encapsulate(v);
				bounds = b;
			}
		}

		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public Bounds bounds { get; set; }

		public void Clear()
		{
			_Vertices = new Vector3[0];
			triangles = new int[0];
			uv = new Vector2[0];
			colors32 = new Color32[0];
			bounds = default(Bounds);
		}

		/// <summary>Only a hint to the GPU upload in Unity.</summary>
		public void MarkDynamic() { }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public struct CharacterInfo
	{
		/// <summary>The character (its code).</summary>
		public int index;
		public int size;
		public FontStyle style;
		/// <summary>The glyph's place in the font texture, in 0..1.</summary>
		public Rect uv;
		/// <summary>The glyph's quad from the pen position: top at y, height negative, as Unity 4 gives it.</summary>
		public Rect vert;
		/// <summary>Advance to the next character.</summary>
		public float width;
	}

	/// <summary>A font with no glyph art: requested characters get plain metrics (about half the size wide) and a cell in a 16x16 grid of its blank texture.</summary>
	public class Font : Object
	{
		Material _Material;

		/// <summary>The font's material, holding its (blank) glyph texture.</summary>
		public Material material
		{
			get { return _Material ?? (_Material = new Material { mainTexture = new Texture2D(256, 256, TextureFormat.ARGB32, false) }); }
			set { _Material = value; }
		}

		public CharacterInfo[] characterInfo { get; set; } = new CharacterInfo[0];

		public void RequestCharactersInTexture(string characters, int size, FontStyle style)
		{
			if (size <= 0) size = 16;
			List<CharacterInfo> infos = new List<CharacterInfo>(characterInfo ?? new CharacterInfo[0]);
			foreach (char ch in characters)
			{
				if (infos.Exists(i => i.index == ch && i.size == size && i.style == style)) continue;
				int cell = infos.Count % 256;
				float width = (float)Math.Round(size * 0.55f);
				infos.Add(new CharacterInfo
				{
					index = ch, size = size, style = style, width = width,
					uv = new Rect((cell % 16) / 16f, (cell / 16) / 16f, 1 / 16f, 1 / 16f),
					vert = new Rect(0, size, width, -size)
				});
			}
			characterInfo = infos.ToArray();
		}

		/// <summary>The first info requested for that character; false if it was never requested.</summary>
		public bool GetCharacterInfo(char ch, out CharacterInfo info)
		{
			foreach (CharacterInfo i in characterInfo ?? new CharacterInfo[0])
				if (i.index == ch) { info = i; return true; }
			info = default(CharacterInfo);
			return false;
		}
	}
}
