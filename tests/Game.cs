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
		public static readonly object[] ToNewGame = { (Action)DeleteSave, "1100", "1 Cross", "300", "1 Circle", "300", "1 Circle", "245" };
		// From the main menu, with a saved game, through the load dialog: to the saved wave, or
		// to UpgradesScene when the save says so.
		public static readonly object[] ToSavedGame = { "1100", "1 Cross", "1", "1 Cross", "245" };

		class Received
		{
			public string Line;
			public volatile bool Closed;
		}

		static readonly ConcurrentQueue<Received> _hits = new ConcurrentQueue<Received> ();

		static Game ()
		{
			// A local collector for the analytics hits, reached through http_proxy as in run.sh.
			// It answers with a small body, as the real one does, then notes when the game closes
			// the connection, which the game does once it closes the answer.
			var listener = new TcpListener (IPAddress.Loopback, 0);
			listener.Start ();
			Environment.SetEnvironmentVariable ("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
			new Thread (() => {
				while (true) {
					var client = listener.AcceptTcpClient ();
					new Thread (() => {
						var hit = new Received ();
						try {
							using (client)
							using (var stream = client.GetStream ()) {
								var reader = new StreamReader (stream, Encoding.ASCII);
								hit.Line = reader.ReadLine ();
								_hits.Enqueue (hit);
								while (!string.IsNullOrEmpty (reader.ReadLine ())) { }
								byte[] answer = Encoding.ASCII.GetBytes ("HTTP/1.1 200 OK\r\nContent-Length: 35\r\nConnection: close\r\n\r\n" + new string ('G', 35));
								stream.Write (answer, 0, answer.Length);
								reader.ReadLine ();
							}
						} catch (IOException) {
						}
						hit.Closed = true;
					}) { IsBackground = true }.Start ();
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
				// The end of the input ends the program, and a program that ends finalizes
				// nothing: an engine built for a wave that was not reached is left alone here too.
				if (GameEngine.Instance != null && GameEngine.Instance.Game_Level == null)
					GC.SuppressFinalize (GameEngine.Instance);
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

		/// <summary>Each "draw" in the output, as its lines.</summary>
		public static List<string[]> Draws (string output)
		{
			var draws = new List<string[]> ();
			var current = new List<string> ();
			foreach (string line in output.Split ('\n').Select (l => l.TrimEnd ('\r'))) {
				if (line.StartsWith (" ") && current.Count > 0)
					current.Add (line);
				else {
					if (current.Count > 0)
						draws.Add (current.ToArray ());
					current.Clear ();
					// A draw starts with the scene itself, at (0,0).
					if (line.EndsWith (" 0,0") && !line.StartsWith (" "))
						current.Add (line);
				}
			}
			if (current.Count > 0)
				draws.Add (current.ToArray ());
			return draws;
		}

		public static int Count (string[] draw, string text)
		{
			return draw.Count (l => l.Contains (text));
		}

		/// <summary>Writes a saved game through GameState, as the game saves it after a wave.</summary>
		public static void Save (int level, int gold = 0, bool goToUpgrades = false, int lives = 3, int addOnsLevel = 0)
		{
			var state = GameState.Instance;
			state.Score = 1000;
			state.Gold = gold;
			state.LevelNumber = level;
			state.BgLevelNumber = 1 + (level - 1) / 5;
			state.Lives = lives;
			state.TankAddOn01 = addOnsLevel == 1 || addOnsLevel == 2;
			state.TankAddOn02 = addOnsLevel >= 2;
			state.TankAddOn03 = addOnsLevel >= 3;
			state.TankAddOn04 = addOnsLevel >= 4;
			state.MaxRegularBullets = 1;
			state.GunPowerLevel = 1f;
			state.FiringRateLevel = 0;
			state.AddOnsLevel = addOnsLevel;
			state.GoToUpgrades = goToUpgrades;
			state.SaveGameState ();
		}

		public static SaveGameData ReadSave ()
		{
			using (var stream = File.OpenRead (SaveFile))
				return (SaveGameData)new System.Xml.Serialization.XmlSerializer (typeof (SaveGameData)).Deserialize (stream);
		}

		public static GameEngine Engine { get { return GameEngine.Instance; } }

		/// <summary>Every enemy of the wave takes the damage that kills it.</summary>
		public static readonly Action KillAll = () => {
			foreach (var enemy in Engine.Enemies.ToList ())
				enemy.TakeDamage (enemy.Health);
		};

		/// <summary>An enemy shot appears on the tank.</summary>
		public static readonly Action FireOnTank = () => {
			var bullet = new EnemyBullet { Position = Engine.PlayerOne.Position };
			Engine.World.AddChild (bullet);
			Engine.EnemyBullets.Add (bullet);
		};

		public static IEnumerable<T> All<T> (Sce.PlayStation.HighLevel.GameEngine2D.Node node)
		{
			foreach (var child in node.Children) {
				if (child is T found)
					yield return found;
				foreach (T inner in All<T> (child))
					yield return inner;
			}
		}

		public static void DeleteSave ()
		{
			if (File.Exists (SaveFile))
				File.Delete (SaveFile);
		}

		/// <summary>Waits up to five seconds for an analytics hit that contains all the texts.</summary>
		public static string Hit (params string[] texts)
		{
			for (int i = 0; i < 100; i++) {
				string hit = _hits.Select (h => h.Line).FirstOrDefault (h => h != null && texts.All (h.Contains));
				if (hit != null)
					return hit;
				Thread.Sleep (50);
			}
			return null;
		}

		/// <summary>Waits up to five seconds for the game to close the connection of this hit.</summary>
		public static bool Closed (string hit)
		{
			for (int i = 0; i < 100; i++) {
				if (_hits.First (h => h.Line == hit).Closed)
					return true;
				Thread.Sleep (50);
			}
			return false;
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
