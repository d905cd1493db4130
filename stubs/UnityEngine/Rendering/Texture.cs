// Stand-in for Unity's Texture, Texture2D, RenderTexture, Sprite and Font (UnityEngine): sizes and pixels, for running the game headless.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		int _width;
		int _height;

		protected Texture()
		{
		}

		internal Texture(int width, int height)
		{
			_width = width;
			_height = height;
		}

		public int width { get { return _width; } }
		public int height { get { return _height; } }
	}

	public sealed class Texture2D : Texture
	{
		Color[] _pixels;

		Texture2D()
		{
		}

		public Texture2D(int width, int height) : base(width, height)
		{
			_pixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color color)
		{
			_pixels[y * width + x] = color;
		}

		public Color GetPixel(int x, int y)
		{
			// An x past the row end reads the next row here, and any other out-of-range point
			// throws, unlike Unity, which clamps or repeats the coordinates by the texture's wrap
			// mode.
			return _pixels[y * width + x];
		}

		/// <summary>No GPU here: the pixels are already where they are read.</summary>
		public void Apply()
		{
		}

		/// <summary>The pixels as an 8-bit RGBA PNG file, bottom row last as images are stored top down.</summary>
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					var c = GetPixel(x, y);
					foreach (float f in new[] { c.r, c.g, c.b, c.a })
						raw.WriteByte((byte)Math.Round(Mathf.Clamp01(f) * 255f));
				}
			}
			var packed = new MemoryStream();
			using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true))
				raw.WriteTo(z);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var header = new byte[13];
			BigEndian(header, 0, (uint)width);
			BigEndian(header, 4, (uint)height);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", packed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void BigEndian(byte[] buffer, int at, uint value)
		{
			for (int i = 0; i < 4; i++)
				buffer[at + i] = (byte)(value >> (24 - 8 * i));
		}

		static void WriteChunk(Stream png, string type, byte[] data)
		{
			var chunk = new byte[data.Length + 12];
			BigEndian(chunk, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++)
				chunk[4 + i] = (byte)type[i];
			data.CopyTo(chunk, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < data.Length + 8; i++)
			{
				crc ^= chunk[i];
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			BigEndian(chunk, data.Length + 8, ~crc);
			png.Write(chunk, 0, chunk.Length);
		}
	}

	public class RenderTexture : Texture
	{
		RenderTexture()
		{
		}

		/// <summary>
		/// The depth argument is ignored in this stub, unlike Unity, which keeps it as the
		/// texture's depth.
		/// </summary>
		public RenderTexture(int width, int height, int depth) : base(width, height)
		{
		}
	}

	public sealed class Sprite : Object
	{
		Texture2D _texture;
		Rect _rect;
		Vector2 _pivot;

		Sprite()
		{
		}

		public Texture2D texture { get { return _texture; } }
		public Rect rect { get { return _rect; } }
		public Vector2 pivot { get { return _pivot; } }

		/// <summary>The pivot is given as a fraction of rect and kept in pixels, as Unity reports it.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { _texture = texture, _rect = rect, _pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
		}
	}

	public sealed class Font : Object
	{
		Material _material;

		public Font()
		{
		}

		public Font(string name)
		{
			this.name = name;
		}

		public Material material { get { return _material; } set { _material = value; } }
	}
}
