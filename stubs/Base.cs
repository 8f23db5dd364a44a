// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.HighLevel.GameEngine2D.Base), written
// from what the game calls: texture and font holders, bounds, easing and colours.
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

namespace Sce.PlayStation.HighLevel.GameEngine2D.Base
{
	public delegate float DTween (float t);

	public struct Vector2i
	{
		public int X, Y;
		public Vector2i (int x, int y) { X = x; Y = y; }
	}

	public class TextureInfo : IDisposable
	{
		public Texture2D Texture { get; private set; }
		public Vector2i NumTiles { get; private set; }
		public Vector2 TextureSizef { get { return new Vector2 (Texture.Width, Texture.Height); } }

		public TextureInfo (Texture2D texture) : this (texture, new Vector2i (1, 1)) { }
		public TextureInfo (Texture2D texture, Vector2i numTiles) { Texture = texture; NumTiles = numTiles; }
		public void Dispose () { }
	}

	public class FontMap : IDisposable
	{
		public Font Font { get; private set; }
		/// <summary>
		/// The bufferSize argument is ignored and no glyph texture is built in this stub, whereas
		/// the SDK's FontMap renders the font's characters into a texture.
		/// </summary>
		public FontMap (Font font, int bufferSize = 512) { Font = font; }
		public void Dispose () { }
	}

	public struct Bounds2
	{
		public Vector2 Min, Max;
		public Bounds2 (Vector2 min, Vector2 max) { Min = min; Max = max; }
		public Vector2 Center { get { return new Vector2 ((Min.X + Max.X) / 2f, (Min.Y + Max.Y) / 2f); } }

		public bool IsInside (Vector2 point)
		{
			return point.X >= Min.X && point.X <= Max.X && point.Y >= Min.Y && point.Y <= Max.Y;
		}

		public bool Overlaps (Bounds2 other)
		{
			return Min.X <= other.Max.X && other.Min.X <= Max.X && Min.Y <= other.Max.Y && other.Min.Y <= Max.Y;
		}
	}

	public static class Math
	{
		public static float PowEaseOut (float t, float power)
		{
			return 1f - (float)System.Math.Pow (1f - t, power);
		}
	}

	public static class Colors
	{
		public static readonly Vector4 White = new Vector4 (1f, 1f, 1f, 1f);
		public static readonly Vector4 Cyan = new Vector4 (0f, 1f, 1f, 1f);
		public static readonly Vector4 Yellow = new Vector4 (1f, 1f, 0f, 1f);
		public static readonly Vector4 Red = new Vector4 (1f, 0f, 0f, 1f);
	}
}

namespace Sce.PlayStation.HighLevel.GameEngine2D.Util
{
	/// <summary>Imported by the game but not called.</summary>
	public static class Util { }
}
