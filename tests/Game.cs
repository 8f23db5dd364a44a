using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EarthAssault;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace EarthAssault.Tests
{
	/// <summary>
	/// Runs the game from AppMain.Main with a pad script on standard input. Script items are pad
	/// script lines, or actions that run on the game's thread when the script reaches them.
	/// </summary>
	public static class Game
	{
		public const string SaveFile = "/Documents/gameData.xml";

		// From the start to the main menu: the credits picture fades in and out.
		public static readonly object[] ToMainMenu = { "1100" };
		// From the main menu, with no saved game, to wave 1 with the tank and the HUD.
		public static readonly object[] ToNewGame = { "1100", "1 Cross", "300", "1 Circle", "300", "1 Circle", "300" };

		static readonly ConcurrentQueue<string> _hits = new ConcurrentQueue<string> ();

		static Game ()
		{
			// A local collector for the analytics hits, reached through http_proxy as in run.sh.
			var listener = new TcpListener (IPAddress.Loopback, 0);
			listener.Start ();
			Environment.SetEnvironmentVariable ("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
			new Thread (() => {
				while (true) {
					using (var client = listener.AcceptTcpClient ())
					using (var stream = client.GetStream ()) {
						var reader = new StreamReader (stream, Encoding.ASCII);
						_hits.Enqueue (reader.ReadLine ());
						while (!string.IsNullOrEmpty (reader.ReadLine ())) { }
						byte[] answer = Encoding.ASCII.GetBytes ("HTTP/1.1 204 No Content\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
						stream.Write (answer, 0, answer.Length);
					}
				}
			}) { IsBackground = true }.Start ();
		}

		public static string Run (params object[] script)
		{
			GameState.Instance.IsPaused = false;
			GameState.Instance.OptionsUI_IsOn = false;
			GameState.Instance.LoadGameUI_IsOn = false;
			var output = new StringWriter ();
			TextWriter oldOut = Console.Out;
			TextReader oldIn = Console.In;
			Console.SetOut (output);
			Console.SetIn (new ScriptReader (Flatten (script)));
			try {
				AppMain.Main (new string[0]);
			} finally {
				Console.SetOut (oldOut);
				Console.SetIn (oldIn);
			}
			return output.ToString ();
		}

		static IEnumerable<object> Flatten (object[] script)
		{
			foreach (object item in script) {
				if (item is object[] part) {
					foreach (object inner in Flatten (part))
						yield return inner;
				} else
					yield return item;
			}
		}

		public static string[] Scenes (string output)
		{
			return output.Split ('\n').Where (l => l.StartsWith ("scene ")).Select (l => l.Substring (6).Trim ()).ToArray ();
		}

		/// <summary>The lines of the last "draw" in the output.</summary>
		public static string[] LastDraw (string output)
		{
			string[] lines = output.Split ('\n').Select (l => l.TrimEnd ('\r')).ToArray ();
			int start = Array.FindLastIndex (lines, l => !l.StartsWith (" ") && !l.StartsWith ("scene ") && l.Length > 0 && !l.StartsWith ("No Saved"));
			return lines.Skip (start).TakeWhile (l => l.Length > 0 && !l.StartsWith ("scene ")).ToArray ();
		}

		public static void DeleteSave ()
		{
			if (File.Exists (SaveFile))
				File.Delete (SaveFile);
		}

		/// <summary>Waits up to five seconds for an analytics hit that contains the text.</summary>
		public static string Hit (string text)
		{
			for (int i = 0; i < 100; i++) {
				string hit = _hits.FirstOrDefault (h => h != null && h.Contains (text));
				if (hit != null)
					return hit;
				Thread.Sleep (50);
			}
			return null;
		}

		class ScriptReader : TextReader
		{
			readonly IEnumerator<object> _items;
			public ScriptReader (IEnumerable<object> items) { _items = items.GetEnumerator (); }

			public override string ReadLine ()
			{
				while (_items.MoveNext ()) {
					if (_items.Current is Action action)
						action ();
					else
						return (string)_items.Current;
				}
				return null;
			}
		}
	}
}
