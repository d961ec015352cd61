// Stand-in for the Unity engine: cameras, textures, sprites, materials, renderers, fonts, Animator,
// AudioSource and text measuring. Nothing is drawn: Camera.Render does nothing and EncodeToPNG writes a
// blank PNG of the texture's size.
// Host API:
//   Camera.targetTexture {set}; new RenderTexture(width, height, depth); Sprite.Create(texture, rect, pivot);
//   new Material().
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		// The first active camera.
		public static Camera main { get { return FindObjectOfType<Camera>(); } }

		public float orthographicSize { get; set; } = 5;

		public RenderTexture targetTexture { get; set; }

		public void Render()
		{
		}
	}

	public enum TextureFormat
	{
		RGB24 = 3,
		ARGB32 = 5
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}
	}

	public sealed class Texture2D : Texture
	{
		readonly TextureFormat format;

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
			format = textureFormat;
		}

		// Takes the size from a PNG header; other data is refused.
		public bool LoadImage(byte[] data)
		{
			byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
			if (data == null || data.Length < 24)
				return false;
			for (int i = 0; i < 8; i++)
				if (data[i] != signature[i])
					return false;
			width = ReadInt(data, 16);
			height = ReadInt(data, 20);
			return true;
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		// A blank (all zero) PNG of the texture's size, RGBA for ARGB32 and RGB otherwise.
		public byte[] EncodeToPNG()
		{
			int w = Math.Max(1, width), h = Math.Max(1, height);
			int channels = format == TextureFormat.ARGB32 ? 4 : 3;
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);

			byte[] header = new byte[13];
			WriteInt(header, 0, w);
			WriteInt(header, 4, h);
			header[8] = 8;
			header[9] = (byte)(channels == 4 ? 6 : 2);
			WriteChunk(png, "IHDR", header);

			MemoryStream pixels = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + w * channels];
				for (int y = 0; y < h; y++)
					zlib.Write(row, 0, row.Length);
			}
			WriteChunk(png, "IDAT", pixels.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static int ReadInt(byte[] data, int at)
		{
			return (data[at] << 24) | (data[at + 1] << 16) | (data[at + 2] << 8) | data[at + 3];
		}

		static void WriteInt(byte[] data, int at, int value)
		{
			data[at] = (byte)(value >> 24);
			data[at + 1] = (byte)(value >> 16);
			data[at + 2] = (byte)(value >> 8);
			data[at + 3] = (byte)value;
		}

		// length, type, data, CRC32 of type and data.
		static void WriteChunk(Stream png, string type, byte[] data)
		{
			byte[] chunk = new byte[12 + data.Length];
			WriteInt(chunk, 0, data.Length);
			for (int i = 0; i < 4; i++)
				chunk[4 + i] = (byte)type[i];
			Array.Copy(data, 0, chunk, 8, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= chunk[i];
				for (int bit = 0; bit < 8; bit++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			WriteInt(chunk, 8 + data.Length, (int)~crc);
			png.Write(chunk, 0, chunk.Length);
		}
	}

	public sealed class Sprite : Object
	{
		public Rect rect { get; private set; }
		public Texture2D texture { get; private set; }

		// Host API (as in Unity): a sprite showing the given part of a texture.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect };
		}
	}

	public class Material : Object
	{
		// Nothing is drawn: a colour changes nothing that the code reads.
		public void SetColor(string name, Color color)
		{
		}
	}

	public class Renderer : Component
	{
		Material material;

		// One material, the same one each time.
		public Material[] materials
		{
			get
			{
				if (material == null)
					material = new Material();
				return new[] { material };
			}
		}
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class Font : Object
	{
	}

	public sealed class Animator : Behaviour
	{
		public bool isInitialized { get { return true; } }

		public void SetTrigger(string name)
		{
		}

		public void Rebind()
		{
		}
	}

	public sealed class AudioSource : Behaviour
	{
	}

	public struct TextGenerationSettings
	{
		public float scaleFactor;
		public int fontSize;
	}

	// Estimates text size: half the font size per character, 1.2 font sizes per line (font size 14 if
	// unset), times scaleFactor.
	public class TextGenerator
	{
		public float GetPreferredWidth(string str, TextGenerationSettings settings)
		{
			int longest = 0;
			foreach (string line in (str ?? "").Split('\n'))
				longest = Math.Max(longest, line.Length);
			return longest * FontSize(settings) * 0.5f * settings.scaleFactor;
		}

		public float GetPreferredHeight(string str, TextGenerationSettings settings)
		{
			return (str ?? "").Split('\n').Length * FontSize(settings) * 1.2f * settings.scaleFactor;
		}

		static int FontSize(TextGenerationSettings settings)
		{
			return settings.fontSize > 0 ? settings.fontSize : 14;
		}
	}

	public struct UIVertex
	{
		public static UIVertex simpleVert = new UIVertex { color = new Color32(255, 255, 255, 255) };

		public Vector3 position;
		public Color32 color;
		public Vector2 uv0;
	}
}
