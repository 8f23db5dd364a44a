/*
 * Plays through waves with pad scripts and checks the game rules. These cover the new-game
 * defaults and HUD, tank movement and the shot limit, hits, kills and rewards, formation movement,
 * enemy and boss fire, lives and game over, saving after a cleared wave, and the last boss.
 * Scripts mix pad lines for the Director stub (N frames of 1/60 s each) with Actions that read or
 * change the Engine at that point of the script. Game.Save seeds the wave that a test starts from.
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
	public class WaveTests
	{
		// Random enemy fire is stopped where a test counts lives or aims.
		static readonly Action StopEnemyFire = () => Scheduler.Instance.Unschedule (Engine, Engine.SelectEnemiesToShootAtPlayer);

		[Fact]
		public void NewGameSetsTheDefaultsAndShowsWaveOneWithTheHud ()
		{
			// These values are left over from an earlier game, so the new game has to reset each
			// of them.
			GameState.Instance.Lives = 1;
			GameState.Instance.LevelNumber = 7;
			GameState.Instance.AddOnsLevel = 2;
			GameState.Instance.TankAddOn01 = true;
			string output = Game.Run (Game.ToNewGame, "draw");

			Assert.Equal (new[] { "CreditsIntro", "MainMenu", "StoryIntroScene", "ControlsScene", "GameEngine" }, Game.Scenes (output));
			var state = GameState.Instance;
			Assert.Equal (new object[] { 3, 1, 1, 0, 0, 1f, 1, false }, new object[] { state.Lives, state.LevelNumber, state.BgLevelNumber,
				state.AddOnsLevel, state.FiringRateLevel, state.GunPowerLevel, state.MaxRegularBullets, state.TankAddOn01 || state.TankAddOn02 || state.TankAddOn03 || state.TankAddOn04 });
			string[] draw = Game.Draws (output).Last ();
			// Draw indents two spaces per level of the tree, so the tank is two levels below the
			// scene. It is centred at x 480 on the 960-wide screen.
			Assert.Contains ("    Player tankFrames.png 480,80", draw);
			Assert.Equal (6, Game.Count (draw, "Enemy alienFrames.png"));
			Assert.Equal (1, Game.Count (draw, "waveTitle.png"));
			Assert.Equal (1, Game.Count (draw, "digitsFontMap.png"));
			Assert.Equal (1, Game.Count (draw, "Label \"000000\""));
			Assert.Equal (1, Game.Count (draw, "Label \"000000000\""));
			Assert.Equal (3, Game.Count (draw, "liveRed.png"));
		}

		[Fact]
		public void TheTankMovesWithinTheScreenAndKeepsOneShotAlive ()
		{
			var x = new List<float> ();
			Action record = () => x.Add (Engine.PlayerOne.Position.X);
			int shots = -1;
			Game.Run (Game.ToNewGame, StopEnemyFire, "30 Right", record, "300 Right", record, "30 LeftX=-0.5", record, "30 Left", record,
				"1 Cross", "1", "1 Cross", "1", "1 Cross", (Action)(() => shots = Engine.PlayerRegularBullets.Count));

			// Trace from x 480: 30 frames right reach 660, which is 6 per frame. Another 300
			// frames right stop at 951. Half the stick to the left for 30 frames goes back 90,
			// which is 3 per frame. A full Left for 30 frames goes back 180.
			Assert.Equal (new[] { 660f, 951f, 861f, 681f }, x);
			// Three presses leave one shot, because a new game allows one live regular shot.
			Assert.Equal (1, shots);
		}

		[Fact]
		public void AHitTakesTheGunPowerAndAKillPaysPointsAndGold ()
		{
			Enemy target = null;
			float healthAfterFirstHit = 0;
			int explosions = 0;
			List<string> effects = null;
			Game.Run (Game.ToNewGame, StopEnemyFire, (Action)(() => {
				foreach (var enemy in Engine.Enemies)
					enemy.Speed = 0;
				target = Engine.Enemies[0];
				target.Health = 3;
				// Placing the tank 21 to the right of the target lines its shot up with the
				// target. Health 3 loses 1 at gun power 1 and then 2 at gun power 2, and that
				// second hit kills it.
				Engine.PlayerOne.Position = new Vector2 (target.Position.X + 21, Engine.PlayerOne.Position.Y);
			}), "1 Cross", "59", (Action)(() => {
				healthAfterFirstHit = target.Health;
				GameState.Instance.GunPowerLevel = 2f;
			}), "1 Cross", "44", (Action)(() => {
				explosions = Engine.AlienExplosions.Count;
				effects = Game.All<Label> (Engine.EffectsLayer).Select (l => l.Text).ToList ();
			}), "1");

			Assert.Equal (2f, healthAfterFirstHit);
			Assert.True (target.ISDead);
			Assert.DoesNotContain (target, Engine.Enemies);
			Assert.Equal (new[] { 100, 10 }, new[] { GameState.Instance.Score, GameState.Instance.Gold });
			Assert.Equal (1, explosions);
			Assert.Equal (new[] { "+100", "$10" }, effects);
			var hud = Game.All<Label> (Engine.Interface).Select (l => l.Text).ToList ();
			Assert.Contains ("000000100", hud);
			// The HUD shows the score as nine digits and the gold as six digits.
			Assert.Contains ("000010", hud);
		}

		[Fact]
		public void AFormationMovesTogetherAndSpeedsUpAsItThinsOut ()
		{
			Vector2[] before = null, after = null, turned = null;
			int[] speeds = null;
			Game.Run (Game.ToNewGame, StopEnemyFire, (Action)(() => before = Engine.Enemies.Select (e => e.Position).ToArray ()),
				"10", (Action)(() => after = Engine.Enemies.Select (e => e.Position).ToArray ()),
				"300", (Action)(() => turned = Engine.Enemies.Select (e => e.Position).ToArray ()),
				(Action)(() => Engine.Enemies[0].TakeDamage (5f)), "2", (Action)(() => speeds = Engine.Enemies.Select (e => e.Speed).ToArray ()));

			// Move type 1: right together, then down 10 and back when the first one meets the edge.
			Assert.Equal (before.Select (p => new Vector2 (p.X + 10, p.Y)), after);
			Assert.All (turned, p => Assert.Equal (410f, p.Y));
			Assert.Equal (5, speeds.Length);
			// At three quarters of the wave left, every enemy goes one step faster.
			Assert.All (speeds, s => Assert.Equal (-2, s));
		}

		[Fact]
		public void RingsSpinAroundTheirCentreAndBonusUfosAreSentOneByOne ()
		{
			// Wave 5: move type 4, a ring of radius 80 turning one degree a frame around its centre.
			Game.Save (level: 5);
			float[] radii = null, turned = null;
			Func<Enemy, Enemy, float> distance = (a, b) => (float)Math.Sqrt (Math.Pow (a.Position.X - b.Position.X, 2) + Math.Pow (a.Position.Y - b.Position.Y, 2));
			float[] angles = null;
			Game.Run (Game.ToSavedGame, StopEnemyFire, (Action)(() => angles = Engine.Enemies.Select (e => e.EnemyAngle).ToArray ()), "60", (Action)(() => {
				var centre = Engine.Enemies.Single (e => e.IsCenterOfFormation);
				radii = Engine.Enemies.Where (e => e != centre).Select (e => distance (e, centre)).ToArray ();
				// The centre enemy's angle does not change, so the nonzero filter keeps the six
				// ring members. After 60 frames each of them has turned 60 degrees.
				turned = Engine.Enemies.Select ((e, i) => e.EnemyAngle - angles[i]).Where (a => a != 0).ToArray ();
			}));
			Assert.Equal (6, radii.Length);
			Assert.All (radii, r => Assert.Equal (80f, r, 0));
			Assert.Equal (6, turned.Length);
			Assert.All (turned, a => Assert.Equal (60f, a));

			// Wave 9: move type 10, three UFOs waiting off screen and sent in one at a time.
			Game.Save (level: 9);
			var waiting = new List<int> ();
			// A UFO with movement type 0 is counted as still waiting off screen. Two wait at first
			// and after one frame, and at most one is still waiting after 300 more frames.
			Action count = () => waiting.Add (Engine.Enemies.OfType<EnemyUFOA> ().Count (u => u.MovementType == 0));
			Game.Run (Game.ToSavedGame, StopEnemyFire, count, "1", count, "300", count);
			Assert.Equal (new[] { 2, 2 }, waiting.Take (2));
			Assert.True (waiting[2] <= 1);
		}

		[Fact]
		public void EnemiesFireAtTheTankButNotOnBossWaves ()
		{
			int bullets = 0, bossWaveBullets = -1;
			Game.Run (Game.ToNewGame, "120", (Action)(() => bullets = Engine.EnemyBullets.Count));
			Assert.True (bullets > 0);

			Game.Save (level: 10);
			// With the random fire left scheduled, 280 frames of the boss wave produce no enemy
			// bullets, while 120 frames of wave 1 produced some.
			Game.Run (Game.ToSavedGame, "280", (Action)(() => bossWaveBullets = Engine.EnemyBullets.Count));
			Assert.Equal (0, bossWaveBullets);
		}

		[Fact]
		public void HitsCostLivesAndTheLastOneEndsTheGame ()
		{
			int[] lives = new int[3];
			int icons = 0;
			Enemy rammer = null;
			bool saved = false;
			// Trace of lives: the first shot on the tank takes 3 down to 2, and the HUD then shows
			// two icons. The enemy moved onto the tank takes it to 1 and dies itself. The last
			// shot takes it to 0, which ends the game, deletes the save and, after 600 frames,
			// returns to the main menu.
			string output = Game.Run (Game.ToNewGame, StopEnemyFire, FireOnTank, "2", (Action)(() => {
				lives[0] = GameState.Instance.Lives;
				icons = Game.All<SpriteTile> (Engine.Interface).Count (s => s.TextureInfo.Texture.FileName == "liveRed.png");
				rammer = Engine.Enemies[0];
				rammer.Position = Engine.PlayerOne.Position;
			}), "2", (Action)(() => {
				lives[1] = GameState.Instance.Lives;
				GameState.Instance.SaveGameState ();
				saved = File.Exists (Game.SaveFile);
			}), FireOnTank, "2", (Action)(() => lives[2] = GameState.Instance.Lives), "60", "draw", "600");

			Assert.Equal (new[] { 2, 1, 0 }, lives);
			Assert.Equal (2, icons);
			Assert.True (rammer.ISDead);
			Assert.True (saved);
			Assert.True (Engine.GameOver);
			Assert.Equal (1, Game.Count (Game.Draws (output).Last (), "gameOverTitle.png"));
			Assert.False (File.Exists (Game.SaveFile));
			Assert.Equal ("MainMenu", Game.Scenes (output).Last ());
		}

		[Fact]
		public void AClearedWaveIsSavedAndLeadsToTheUpgrades ()
		{
			string output = Game.Run (Game.ToNewGame, StopEnemyFire, "240", KillAll, "2", "draw", "500");

			string[] draw = Game.Draws (output).Last ();
			Assert.Equal (1, Game.Count (draw, "waveTitle.png"));
			Assert.Equal (1, Game.Count (draw, "completedTitle.png"));
			var save = Game.ReadSave ();
			// Wave 1 has six enemies at 100 points and $10 each, which gives a score of 600 and 60
			// gold in the save for wave 2.
			Assert.Equal (new object[] { 2, 1, 600, 60, true }, new object[] { save.LevelNumber, save.BgLevelNumber, save.Score, save.Gold, save.GoToUpgrades });
			Assert.Equal ("UpgradesScene", Game.Scenes (output).Last ());

			// The background changes after every fifth wave.
			Game.Save (level: 5);
			Game.Run (Game.ToSavedGame, StopEnemyFire, KillAll, "500");
			// Clearing wave 5 saves wave 6 with background 2.
			Assert.Equal (new[] { 6, 2 }, new[] { Game.ReadSave ().LevelNumber, Game.ReadSave ().BgLevelNumber });
		}

		[Fact]
		public void ABossFliesBetweenWaypointsFiresBurstsAndDies ()
		{
			Game.Save (level: 10);
			Enemy boss = null;
			Vector2 start = new Vector2 ();
			int bullets = 0, burst = 0;
			string output = Game.Run (Game.ToSavedGame, StopEnemyFire, (Action)(() => {
				// The boss is the only enemy of wave 10. The 25 damage brings it to 175, so it
				// must start with 200, and the later 175 damage brings it to 0.
				boss = Engine.Enemies.Single ();
				start = boss.Position;
			}), "300", (Action)(() => {
				bullets = Engine.EnemyBullets.Count;
				// At 175 health the boss starts a new, faster burst at once.
				boss.TakeDamage (25f);
			}), "2", (Action)(() => burst = Engine.EnemyBullets.Count - bullets), (Action)(() => boss.TakeDamage (175f)), "500");

			Assert.IsType<EnemyBrownBoss> (boss);
			Assert.NotEqual (start, boss.Position);
			Assert.True (bullets >= 4);
			Assert.Equal (4, burst);
			Assert.True (boss.ISDead);
			Assert.Equal (new[] { "GameEngine", "UpgradesScene" }, Game.Scenes (output).TakeLast (2));
		}

		[Fact]
		public void TheFinalBossAimsAtTheTankAndClearingWaveFiftyEndsTheStory ()
		{
			Game.Save (level: 50);
			float aim = 0, angle = 0;
			string output = Game.Run (Game.ToSavedGame, StopEnemyFire, "120 Left", (Action)(() => {
				var gun = Game.All<SpriteTile> (Engine.World).Single (s => s.TextureInfo.Texture.FileName == "bossLeftGun.png");
				var tank = Engine.PlayerOne.Position;
				// This is the angle from the boss's left gun to the tank, in radians. The gun's
				// own angle must match it to within 0.01.
				aim = FMath.Atan2 (tank.Y - gun.Position.Y, tank.X - gun.Position.X);
				angle = gun.Angle;
			}), (Action)(() => Engine.Enemies.Single ().TakeDamage (1000f)), "700", "1 Circle", "300");

			Assert.InRange (angle, aim - 0.01f, aim + 0.01f);
			Assert.False (File.Exists (Game.SaveFile));
			Assert.Equal (new[] { "GameEngine", "StoryEndScene", "MainMenu" }, Game.Scenes (output).TakeLast (3));
		}
	}
}
