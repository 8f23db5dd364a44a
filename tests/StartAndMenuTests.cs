/*
 * Covers the first start and the main menu: the UUID kept in /Documents/settings.xml, the
 * Play/Options cursor, and the volume bars in the options panel. Each test runs a pad script
 * through the Director stub and checks the printed draws or GameState.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace EarthAssault.Tests
{
	public class StartAndMenuTests
	{
		[Fact]
		public void FirstStartWritesANewUuidThatLaterStartsKeep ()
		{
			File.Delete ("/Documents/settings.xml");
			Assert.Equal (new[] { "CreditsIntro" }, Game.Scenes (Game.Run ("900")));

			Assert.Equal (new[] { "CreditsIntro", "MainMenu" }, Game.Scenes (Game.Run (Game.ToMainMenu)));
			string uuid = GameState.Instance.UUID;
			Assert.True (Guid.TryParse (uuid, out _));
			Assert.Contains (uuid, File.ReadAllText ("/Documents/settings.xml"));

			// With the UUID cleared in memory, one frame of a new run must bring back the value
			// stored in the settings file rather than a new one.
			GameState.Instance.UUID = null;
			Game.Run ("1");
			Assert.Equal (uuid, GameState.Instance.UUID);
		}
	
		[Fact]
		public void UpAndDownMoveBetweenPlayAndOptions ()
		{
			var draws = Game.Draws (Game.Run (Game.ToMainMenu, "draw", "1 Down", "1", "draw", "1 Up", "1", "draw", "1 Up", "1", "draw"));

			// Draws 0 and 2 are taken before any press and after the first Up. Draws 1 and 3 are
			// taken after Down and after the second Up, so Up on Play moves the cursor to Options.
			foreach (int i in new[] { 0, 2 }) {
				Assert.Equal (1, Game.Count (draws[i], "playOn.png"));
				Assert.Equal (1, Game.Count (draws[i], "optionsOff.png"));
				Assert.Equal (0, Game.Count (draws[i], "playOff.png") + Game.Count (draws[i], "optionsOn.png"));
				Assert.Contains ("missileCursor.png 384,180", draws[i].Single (l => l.Contains ("missileCursor")));
			}
			foreach (int i in new[] { 1, 3 }) {
				Assert.Equal (1, Game.Count (draws[i], "playOff.png"));
				Assert.Equal (1, Game.Count (draws[i], "optionsOn.png"));
				Assert.Equal (0, Game.Count (draws[i], "playOn.png") + Game.Count (draws[i], "optionsOff.png"));
				Assert.Contains ("missileCursor.png 336,136", draws[i].Single (l => l.Contains ("missileCursor")));
			}
		}

		[Fact]
		public void OptionsChangeTheVolumesInFifthsAndCircleClosesThePanel ()
		{
			GameState.Instance.bgmPlayer.Volume = 0.4f;
			GameState.Instance.SoundEffectsVolume = 1f;
			var draws = Game.Draws (Game.Run (Game.ToMainMenu, "1 Down", "1", "1 Cross", "1", "draw",
				"1 Right", "1", "1 Right", "1", "1 Right", "1", "1 Right", "1", "draw",
				"1 Down", "1", "1 Left", "1", "draw",
				"1 Up", "1", "1 Left", "1", "1 Left", "1", "1 Left", "1", "1 Left", "1", "1 Left", "1", "1 Left", "1", "draw",
				"1 Circle", "1", "draw", "1 Up", "1", "draw"));

			// Counts the lit bars whose printed position ends in the given y. Row 31 holds the
			// music bars and row -17 the sound-effect bars.
			Func<string[], string, int> bars = (draw, row) => draw.Count (l => l.Contains ("blueBarOn02.png") && l.EndsWith ("," + row));
			Assert.Contains (draws[0], l => l.Contains ("GameOptions optionsBg.png"));
			Assert.Contains (draws[0], l => l.Contains ("optionsContinue.png"));
			// Music starts at 0.4, which shows two bars, and effects start at 1, which shows five
			// bars.
			Assert.Equal (new[] { 2, 5 }, new[] { bars (draws[0], "31"), bars (draws[0], "-17") });
			// Four Rights from two bars stop at five.
			Assert.Equal (new[] { 5, 5 }, new[] { bars (draws[1], "31"), bars (draws[1], "-17") });
			Assert.Equal (new[] { 5, 4 }, new[] { bars (draws[2], "31"), bars (draws[2], "-17") });
			// Six Lefts from five bars stop at zero, which gives the music volume of 0 checked
			// below. The single Left on the effects row gives 0.8.
			Assert.Equal (new[] { 0, 4 }, new[] { bars (draws[3], "31"), bars (draws[3], "-17") });
			Assert.Equal (0f, GameState.Instance.bgmPlayer.Volume, 3);
			Assert.Equal (0.8f, GameState.Instance.SoundEffectsVolume, 3);

			Assert.DoesNotContain (draws[4], l => l.Contains ("GameOptions"));
			Assert.False (GameState.Instance.OptionsUI_IsOn);
			// After Circle closes the panel, Up from Options highlights Play.
			Assert.Equal (1, Game.Count (draws[5], "playOn.png"));
		}
	}
}
