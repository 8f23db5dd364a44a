/*
 * Exercises the upgrades screen and what its purchases change in the next wave, and also the pause
 * panel and the continue dialog. Each test seeds a save with Game.Save, then drives the game with
 * a script of pad lines for the Director stub mixed with Actions that read or change the game at
 * that point of the script. A pad line "N buttons" holds the buttons for N frames of 1/60 s, and
 * "draw" prints the scene tree. A press is written as "1 Button" followed by "1", so the button is
 * released before the next press. The tests then check GameState, the Engine and the printed
 * draws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Xunit;
using static EarthAssault.Tests.Game;

namespace EarthAssault.Tests
{
	public class BetweenWavesTests
	{
		/// <summary>
		/// Counts the visible sprites under node whose texture file name matches exactly. Hidden
		/// sprites are skipped, and so are labels with no texture.
		/// </summary>
		static int Count (Node node, string texture)
		{
			return Game.All<SpriteBase> (node).Count (s => s.Visible && s.TextureInfo != null && s.TextureInfo.Texture.FileName == texture);
		}

		/// <summary>
		/// These are the price colours the labels should show: 0–255 channels scaled to 0–1, with
		/// full alpha.
		/// </summary>
		static readonly Vector4 Grey = new Vector4 (194 / 255f, 194 / 255f, 192 / 255f, 1), Green = new Vector4 (91 / 255f, 249 / 255f, 91 / 255f, 1),
			Red = new Vector4 (252 / 255f, 136 / 255f, 136 / 255f, 1);

		[Fact]
		public void UpgradesAreBoughtWithGoldAndTheNextWaveHasThem ()
		{
			// Trace with 5000 gold and 2 lives. The first Square buys a life for 200, leaving 4800
			// gold and 3 lives. The second Square is refused, because the lives price at 3 is -1.
			// After that, Down plus Square buys gun power for 1500 (3300 left), firing rate for
			// 1000 (2300 left) and the first add-on for 2000 (300 left). The last Square is
			// refused, because the second add-on costs 4000.
			Game.Save (level: 2, gold: 5000, goToUpgrades: true, lives: 2);
			var state = GameState.Instance;
			int[] afterLives = null, afterRefusal = null;
			int hudLives = 0, addOns = 0, shots = 0;
			string hudGold = null;
			Vector4[] affordable = null, colours = null;
			// Collects the colours of the labels whose text is in the list. A text such as "$2000"
			// can match more than one row.
			Func<string[], Vector4[]> priceColours = texts => Game.All<Label> (Director.Instance.CurrentScene).Where (l => texts.Contains (l.Text))
				.Select (l => l.Color).ToArray ();
			string output = Game.Run (Game.ToSavedGame, "1 Square", "1", (Action)(() => {
					afterLives = new[] { state.Gold, state.Lives };
					affordable = priceColours (new[] { "MAXED", "$1500", "$1000", "$2000" });
				}),
				"1 Square", "1", (Action)(() => afterRefusal = new[] { state.Gold, state.Lives }),
				"1 Down", "1", "1 Square", "1", "1 Down", "1", "1 Square", "1", "1 Down", "1", "1 Square", "1", "1 Square", "1",
				(Action)(() => {
					colours = priceColours (new[] { "MAXED", "$2000", "$4000" });
					hudLives = Count (Engine.Interface, "liveRed.png");
					// The gold label is the only six-digit label in the HUD; the score label has
					// nine digits.
					hudGold = Game.All<Label> (Engine.Interface).Select (l => l.Text).Single (t => t.Length == 6);
				}), "draw", "1 Triangle", "260", (Action)(() => addOns = Engine.PlayerOne.TankAddOns.Count),
				"1 Cross", "1", "1 Cross", "1", "1 Cross", (Action)(() => shots = Engine.PlayerRegularBullets.Count));

			Assert.Equal (new[] { 4800, 3 }, afterLives);
			Assert.Equal (afterLives, afterRefusal);
			Assert.Equal (new object[] { 300, 1.5f, 1, 2, 1, true }, new object[] { state.Gold, state.GunPowerLevel, state.FiringRateLevel,
				state.MaxRegularBullets, state.AddOnsLevel, state.TankAddOn01 });
			// Grey at the maximum, green when the gold covers the price, red when it does not.
			Assert.Equal (new[] { Grey, Green, Green, Green }, affordable);
			Assert.Equal (new[] { Grey, Red, Red, Red }, colours);
			string[] draw = Game.Draws (output).Last ();
			Assert.Contains (draw, l => l.Contains ("Label \"$300\""));
			// One blue bar per life, half step of gun power, firing-rate level and add-on level.
			Assert.Equal (3 + 1 + 1 + 1, Game.Count (draw, "blueBarOn02.png"));
			Assert.Equal (1, Game.Count (draw, "tankAddOn01.png"));
			Assert.Equal (new object[] { 3, "000300" }, new object[] { hudLives, hudGold });

			Assert.Equal (new[] { "UpgradesScene", "GameEngine" }, Game.Scenes (output).TakeLast (2));
			Assert.False (Game.ReadSave ().GoToUpgrades);
			Assert.Equal (1, addOns);
			Assert.Equal (2, shots);
		}

		[Fact]
		public void PricesRiseWithTheLevelAndAreMinusOnePastTheLast ()
		{
			var state = GameState.Instance;
			var lives = new List<int> ();
			foreach (int level in new[] { 0, 1, 2, 3 }) {
				state.Lives = level;
				lives.Add (state.LivesPrice);
			}
			var gunPower = new List<int> ();
			foreach (float level in new[] { 1f, 1.5f, 2f, 2.5f, 3f, 3.5f }) {
				state.GunPowerLevel = level;
				gunPower.Add (state.GunPowerPrice);
			}
			var firingRate = new List<int> ();
			var addOns = new List<int> ();
			for (int level = 0; level <= 5; level++) {
				state.FiringRateLevel = level;
				state.AddOnsLevel = level;
				firingRate.Add (state.FiringRatePrice);
				addOns.Add (state.AddOnPrice);
			}
			Assert.Equal (new[] { -1, 100, 200, -1 }, lives);
			Assert.Equal (new[] { 1500, 2000, 2500, 3000, 3500, -1 }, gunPower);
			Assert.Equal (new[] { 1000, 2000, 4000, 5000, 8000, -1 }, firingRate);
			Assert.Equal (new[] { 2000, 4000, 6000, 8000, -1, -1 }, addOns);
		}

		[Fact]
		public void APurchaseAtTheMaximumIsRefusedAndTheThirdAddOnReplacesTheFirst ()
		{
			Game.Save (level: 2, gold: 99999, goToUpgrades: true, addOnsLevel: 2);
			var state = GameState.Instance;
			int goldAtMaximum = 0;
			// The gun power is raised to its last level (price -1) before the first press, so Down
			// plus Square on that row must leave the gold unchanged. Two more Downs reach the
			// add-ons row, where level 2 costs 6000.
			string output = Game.Run (Game.ToSavedGame, (Action)(() => state.GunPowerLevel = 3.5f), "1 Down", "1", "1 Square", "1",
				(Action)(() => goldAtMaximum = state.Gold), "1 Down", "1", "1 Down", "1", "1 Square", "1", "draw");

			Assert.Equal (99999, goldAtMaximum);
			Assert.Equal (3.5f, state.GunPowerLevel);
			Assert.Equal (new object[] { 3, false, true, true, 99999 - 6000 }, new object[] { state.AddOnsLevel, state.TankAddOn01, state.TankAddOn02,
				state.TankAddOn03, state.Gold });
			string[] draw = Game.Draws (output).Last ();
			Assert.Equal (new[] { 0, 1, 1 }, new[] { "tankAddOn01.png", "tankAddOn02.png", "tankAddOn03.png" }.Select (t => Game.Count (draw, t)));
		}

		/// <summary>
		/// Starts a saved wave 2 with the given add-on level and raises the live-shot limit to 10
		/// so that no press is refused. It then presses Cross shots times and returns how many
		/// player bullets are not regular ones.
		/// </summary>
		static int ExtraShots (int addOnsLevel, int shots)
		{
			Game.Save (level: 2, addOnsLevel: addOnsLevel);
			var script = new List<object> (Game.ToSavedGame) { (Action)(() => GameState.Instance.MaxRegularBullets = 10) };
			for (int i = 0; i < shots; i++)
				script.AddRange (new object[] { "1 Cross", "1" });
			int extra = 0;
			script.Add ((Action)(() => extra = Engine.PlayerBullets.Count - Engine.PlayerRegularBullets.Count));
			Game.Run (script.ToArray ());
			return extra;
		}

		[Fact]
		public void AddOnsFireAnExtraShotEveryFewShots ()
		{
			// Add-on 01 fires on every third shot, 02 on every fifth.
			Assert.Equal (1, ExtraShots (1, 5));
			Assert.Equal (2, ExtraShots (2, 5));
			Assert.Equal (3, ExtraShots (2, 6));
			// 03 replaces 01 and fires from both barrels, on the third and the fourth shot.
			Assert.Equal (2, ExtraShots (3, 4));
		}

		/// <summary>
		/// Builds frames steps. Before each frame, every step stops the first enemy and puts the
		/// tank 60 to its right, so that whatever moved in the previous frame, the enemy stays
		/// under the ray.
		/// </summary>
		static object[] RayOnTheEnemy (int frames)
		{
			var script = new List<object> ();
			for (int i = 0; i < frames; i++) {
				script.Add ((Action)(() => {
					// The ray stands 38 left of the tank: it overlaps the enemy's side, the shots pass by.
					var enemy = Engine.Enemies[0];
					enemy.Speed = 0;
					Engine.PlayerOne.Position = new Vector2 (enemy.Position.X + 60, Engine.PlayerOne.Position.Y);
				}));
				script.Add ("1");
			}
			return script.ToArray ();
		}

		[Fact]
		public void TheRayIsReadyAfterFourSecondsShowsForTwoAndDamagesWhatItOverlaps ()
		{
			Game.Save (level: 2, addOnsLevel: 4);
			var visible = new List<bool> ();
			Action seen = () => visible.Add (Engine.PlayerOne.PlayerRay ().Visible);
			float health = 0;
			Game.Run (Game.ToSavedGame, (Action)(() => {
				// Random enemy fire is unscheduled, and every enemy but the first is marked dead,
				// so the ray has a single target with known health.
				Scheduler.Instance.Unschedule (Engine, Engine.SelectEnemiesToShootAtPlayer);
				foreach (var enemy in Engine.Enemies.Skip (1))
					enemy.ISDead = true;
				Engine.Enemies[0].Health = 100;
			}), "1 Cross", "1", seen, "240", (Action)(() => Engine.Enemies[0].Health = 100), RayOnTheEnemy (1), "1 Cross", "1", seen,
				RayOnTheEnemy (60), "70", seen, (Action)(() => health = Engine.Enemies[0].Health), "1 Cross", "1", seen, "240", "1 Cross", "1", seen);

			// Trace: the ray is not ready at the start. After 240 frames (4 s) it shows. After 61
			// + 70 frames (over 2 s) it is hidden again. Pressing at once fails while it
			// recharges, and after another 240 frames it shows again.
			Assert.Equal (new[] { false, true, false, false, true }, visible);
			// 0.1 a frame for the two seconds that it shows.
			Assert.InRange (health, 100 - 0.1f * 122, 100 - 0.1f * 118);

			// Not on waves 20, 40 and 50.
			var bossHealth = new List<float> ();
			// Wave 10 is the control: the same ray fired on its boss lowers it below 200, while
			// the wave 20 boss keeps its full 200.
			foreach (int wave in new[] { 10, 20 }) {
				Game.Save (level: wave, addOnsLevel: 4);
				Game.Run (Game.ToSavedGame, "240", (Action)(() => Engine.PlayerOne.TankAddOns.Single (a => a.TankRaySprite != null).FireLightningBolt ()),
					RayOnTheEnemy (60), (Action)(() => bossHealth.Add (Engine.Enemies[0].Health)));
			}
			Assert.True (bossHealth[0] < 200f);
			Assert.Equal (200f, bossHealth[1]);
		}

		[Fact]
		public void StartPausesTheWaveUntilCircleAndTriangleQuits ()
		{
			GameState.Instance.bgmPlayer.Volume = 0.4f;
			Vector2[] before = null, paused = null, resumed = null;
			Action positions = () => before = Engine.Enemies.Select (e => e.Position).ToArray ();
			int bulletsWhilePaused = -1, bulletsAfter = 0;
			// While the game is paused, Right in the options panel raises the music volume one
			// fifth, from 0.4 to 0.6, which is the volume checked below. The 300 paused frames are
			// meant to show that enemies neither move nor fire.
			string output = Game.Run (Game.ToNewGame, "1 Start", positions, "300", "draw", "1 Right", "1", (Action)(() => {
				paused = Engine.Enemies.Select (e => e.Position).ToArray ();
				bulletsWhilePaused = Engine.EnemyBullets.Count;
			}), "1 Circle", "120", (Action)(() => {
				resumed = Engine.Enemies.Select (e => e.Position).ToArray ();
				bulletsAfter = Engine.EnemyBullets.Count;
			}));

			string[] draw = Game.Draws (output).Last ();
			Assert.Contains (draw, l => l.Contains ("GameOptions optionsBg.png"));
			Assert.Contains (draw, l => l.Contains ("optionsQuitContinue.png"));
			Assert.Equal (before, paused);
			Assert.Equal (0, bulletsWhilePaused);
			Assert.Equal (0.6f, GameState.Instance.bgmPlayer.Volume, 3);
			Assert.NotEqual (paused, resumed);
			Assert.True (bulletsAfter > 0);
			Assert.False (GameState.Instance.IsPaused);

			Game.Save (level: 3);
			// Start and then Triangle quit to the main menu, and the saved game is deleted.
			output = Game.Run (Game.ToSavedGame, "1 Start", "1", "1 Triangle", "300");
			Assert.Equal (new[] { "GameEngine", "MainMenu" }, Game.Scenes (output).TakeLast (2));
			Assert.False (File.Exists (Game.SaveFile));
		}

		[Fact]
		public void StartDoesNothingOnceTheWaveIsWon ()
		{
			// KillAll followed by two frames wins the wave, and a Start press after that must turn
			// on neither the pause flag nor the options panel.
			Game.Run (Game.ToNewGame, KillAll, "2", "1 Start", "1");
			Assert.False (GameState.Instance.IsPaused);
			Assert.False (GameState.Instance.OptionsUI_IsOn);
		}

		[Fact]
		public void ContinueLoadsTheSavedWaveAndTriangleStartsANewGame ()
		{
			Game.Save (level: 3, gold: 777);
			// The 1100 frames reach the main menu. With a save present, Cross on Play opens the
			// load dialog, and a second Cross continues the saved wave with its level and gold.
			string output = Game.Run ("1100", "1 Cross", "1", "draw", "1 Cross", "245");
			Assert.Contains (Game.Draws (output).Last (), l => l.Contains ("LoadGameDialog loadGameUI.png"));
			Assert.Equal (new[] { "MainMenu", "GameEngine" }, Game.Scenes (output).TakeLast (2));
			Assert.Equal (new[] { 3, 777 }, new[] { GameState.Instance.LevelNumber, GameState.Instance.Gold });

			// A save of wave 1 goes through the story intro.
			Game.Save (level: 1);
			Assert.Equal ("StoryIntroScene", Game.Scenes (Game.Run (Game.ToSavedGame)).Last ());

			Game.Save (level: 4, gold: 777);
			// Triangle in the load dialog starts a new game instead. The save is deleted, and the
			// level and gold go back to 1 and 0.
			output = Game.Run ("1100", "1 Cross", "1", "1 Triangle", "245");
			Assert.False (File.Exists (Game.SaveFile));
			Assert.Equal (new[] { 1, 0 }, new[] { GameState.Instance.LevelNumber, GameState.Instance.Gold });
			Assert.Equal ("StoryIntroScene", Game.Scenes (output).Last ());
		}
	}
}
