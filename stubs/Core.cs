// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.Core and its sub-namespaces), written
// from what the game calls: vectors and math, textures read from PNG headers, fonts and sounds
// that only check that their file exists (no sound is made), and the gamepad fed by the Director.
using System;
using System.IO;

namespace Sce.PlayStation.Core
{
	public struct Vector2
	{
		public float X, Y;
		public Vector2 (float x, float y) { X = x; Y = y; }
		public static Vector2 operator + (Vector2 a, Vector2 b) { return new Vector2 (a.X + b.X, a.Y + b.Y); }
		public static Vector2 operator * (Vector2 a, float s) { return new Vector2 (a.X * s, a.Y * s); }
		public Vector2 Normalize ()
		{
			float length = (float)System.Math.Sqrt (X * X + Y * Y);
			return length == 0 ? this : new Vector2 (X / length, Y / length);
		}
	}

	public struct Vector4
	{
		public float X, Y, Z, W;
		public Vector4 (float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
	}

	public static class FMath
	{
		public const float PI = (float)System.Math.PI;
		public static float Cos (float x) { return (float)System.Math.Cos (x); }
		public static float Sin (float x) { return (float)System.Math.Sin (x); }
		public static float Atan2 (float y, float x) { return (float)System.Math.Atan2 (y, x); }
		public static float Min (float a, float b) { return System.Math.Min (a, b); }
		public static float Max (float a, float b) { return System.Math.Max (a, b); }
		public static float Clamp (float x, float min, float max) { return System.Math.Clamp (x, min, max); }
	}

	static class Files
	{
		// Every loader throws FileNotFoundException for a missing file, as the device does.
		public static string Check (string path)
		{
			if (!File.Exists (path))
				throw new FileNotFoundException ("File not found: " + path, path);
			return path;
		}
	}
}

namespace Sce.PlayStation.Core.Environment
{
	/// <summary>Imported by the game but not called.</summary>
	public static class SystemEvents { }
}

namespace Sce.PlayStation.Core.Utility
{
	/// <summary>Imported by the game but not called.</summary>
	public static class Utility { }
}

namespace Sce.PlayStation.Core.Graphics
{
	public struct ImageRect
	{
		public int Width, Height;
	}

	public class GraphicsContext : IDisposable
	{
		public ImageRect Screen = new ImageRect { Width = 960, Height = 544 };
		public void Dispose () { }
	}

	public class Texture2D : IDisposable
	{
		public string FileName { get; private set; }
		public int Width { get; private set; }
		public int Height { get; private set; }

		public Texture2D (string fileName, bool mipmap)
		{
			// The size is read from the PNG header: big-endian width and height at bytes 16 and 20.
			byte[] header = new byte[24];
			using (var stream = File.OpenRead (Core.Files.Check (fileName)))
				stream.ReadExactly (header, 0, header.Length);
			FileName = Path.GetFileName (fileName);
			Width = header[16] << 24 | header[17] << 16 | header[18] << 8 | header[19];
			Height = header[20] << 24 | header[21] << 16 | header[22] << 8 | header[23];
		}

		public void Dispose () { }
	}
}

namespace Sce.PlayStation.Core.Imaging
{
	public enum FontStyle { Regular, Bold, Italic }

	public class Font : IDisposable
	{
		public int Size { get; private set; }
		public Font (string filename, int size, FontStyle style) { Core.Files.Check (filename); Size = size; }
		public void Dispose () { }
	}
}

namespace Sce.PlayStation.Core.Audio
{
	public class SoundPlayer : IDisposable
	{
		public float Volume { get; set; }
		public void Play () { }
		public void Stop () { }
		public void Dispose () { }
	}

	public class Sound : IDisposable
	{
		public Sound (string filename) { Core.Files.Check (filename); }
		public SoundPlayer CreatePlayer () { return new SoundPlayer { Volume = 1f }; }
		public void Dispose () { }
	}

	public class BgmPlayer : IDisposable
	{
		float _volume = 1f;
		public float Volume { get { return _volume; } set { _volume = System.Math.Clamp (value, 0f, 1f); } }
		public bool Loop { get; set; }
		public void Play () { }
		public void Stop () { }
		public void Dispose () { }
	}

	public class Bgm : IDisposable
	{
		public Bgm (string filename) { Core.Files.Check (filename); }
		public BgmPlayer CreatePlayer () { return new BgmPlayer (); }
		public void Dispose () { }
	}
}

namespace Sce.PlayStation.Core.Input
{
	[Flags]
	public enum GamePadButtons
	{
		Left = 1 << 0, Up = 1 << 1, Right = 1 << 2, Down = 1 << 3,
		Square = 1 << 4, Triangle = 1 << 5, Circle = 1 << 6, Cross = 1 << 7,
		Start = 1 << 8, Select = 1 << 9
	}

	public struct GamePadData
	{
		public GamePadButtons Buttons;
		public GamePadButtons ButtonsDown;
		public float AnalogLeftX;
	}

	public static class GamePad
	{
		static GamePadData _data;

		public static GamePadData GetData (int port) { return _data; }

		// Called by the Director once a frame with what the pad script holds for that frame.
		internal static void SetFrame (GamePadButtons held, float analogLeftX)
		{
			_data.ButtonsDown = held & ~_data.Buttons;
			_data.Buttons = held;
			_data.AnalogLeftX = analogLeftX;
		}
	}
}
