/*
 * Drives a boss enemy that wanders among nine fixed screen points, fires bursts of four bullets,
 * and attacks harder as its health falls. Everything runs off the engine scheduler: the
 * constructor starts the frame animation, waypoint and attack timers, and each timed method
 * reschedules itself. TakeDamage lowers health one point at a time, so SetAttackSettings sees each
 * threshold and restarts the attack timer with new burst settings. Flash and FlashEnemyWhite show
 * a white frame briefly, and the animation timer skips its frame change while that frame is up.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.GameEngine2D.Util;

namespace EarthAssault
{
	public class EnemyBrownBoss : Enemy
	{
		// animations
		private AnimationDictionary _brownBossFrames;

		/// <summary>
		/// Index into _wayPoints of the next target; wraps to 0 after the last entry, when the list
		/// is reshuffled.
		/// </summary>
		private int _wpIndex;

		//shooting
		private float _delayBetweenShooting;
		/// <summary>
		/// Pause in seconds between the end of one burst and the first shot of the next.
		/// </summary>
		private float _delayShootingRound;
		private int _shootNumTimes;
		/// <summary>
		/// Shots fired so far in the current burst; the burst ends on the Attack call that finds it
		/// equal to _shootNumTimes.
		/// </summary>
		private int _shootCounter;

		/// <summary>
		/// True while Attack runs at the in-burst interval; false means the next Attack call opens
		/// a new burst.
		/// </summary>
		private bool _isShooting;

		// for cleaning up schedules
		private bool _shouldStopShooting;

		// so shuffling of waypoints happens on session first time through list
		private bool _isFirstWayPoint;

		// Waypoints for Alien
		private List<Vector2> _wayPoints = new List<Vector2>();
		/// <summary>
		/// Used by ShuffleWayPointsList for every reshuffle.
		/// </summary>
		private Random _rand = new Random();

		// collision box
		public override Bounds2 CollisionRect {
			// The box is not centered on Position: at BgScale 1 it spans X from -74 to +75 and Y
			// from -59 to +76, so it reaches 17 units further above the center than below.
			get { 
				Vector2 min = new Vector2 (Position.X - (74f * GameState.Instance.BgScale),
					Position.Y - (59f * GameState.Instance.BgScale));
				Vector2 max = new Vector2 (Position.X + (75f * GameState.Instance.BgScale),
					Position.Y + (76f * GameState.Instance.BgScale));
				return new Bounds2 (min, max);
			}
		}

		// top collision

		public Bounds2 CollisionRectTop {
			// A wide, thin band above the center, 284 units across and 40 tall (Y +13 to +53),
			// scaled by BgScale.
			get { 
				Vector2 min = new Vector2 (Position.X - (142f * GameState.Instance.BgScale),
					Position.Y + (13f * GameState.Instance.BgScale));
				Vector2 max = new Vector2 (Position.X + (142f * GameState.Instance.BgScale),
					Position.Y + (53f * GameState.Instance.BgScale));
				return new Bounds2 (min, max);
			}
		}

		// bottom collision

		public Bounds2 CollisionRectBottom {
			// Returns the main box unchanged, so the bottom and main boxes always match.
			get {
				return CollisionRect;
			}
		}

		public EnemyBrownBoss (string alienTypeNam)
		{
			_alienTypeName = alienTypeNam;

			// flashing white when hit
			_isFlashingWhite = false;
			_isWhite = false;

			_brownBossFrames = new AnimationDictionary ("/Application/resources/brownBossFrames.xml",
				"/Application/resources/brownBossFrames.png",
				1, 4, 256, 128);

			// Frame names are the type name followed by a two-digit number, e.g. type "B" with
			// frame 1 gives "B01"; the same lookup is repeated to copy the texture, tile and quad
			// size.
			TextureInfo = _brownBossFrames.GetFrame (String.Format ("{0}{1:d2}", _alienTypeName, _frameNum)).TextureInfo;
			TileIndex2D = _brownBossFrames.GetFrame (String.Format ("{0}{1:d2}", _alienTypeName, _frameNum)).TileIndex2D;
			Quad.S = _brownBossFrames.GetFrame (String.Format ("{0}{1:d2}", _alienTypeName, _frameNum)).Quad.S;

			CenterSprite ();

			// The sprite and every offset in this class are multiplied by BgScale, so they stay in
			// proportion.
			Scale = new Vector2 (GameState.Instance.BgScale, GameState.Instance.BgScale);

			// waypoints
			setWayPoints();
			_wpIndex = 0;

			// score
			_points = enemyPointsValue ();

			// gold
			_gold = enemyGoldValue ();

			//shooting
			_delayBetweenShooting = 1.0f;
			_delayShootingRound = 2.0f;
			_shootNumTimes = 8;
			_shootCounter = 0;

			_isShooting = false;

			_shouldStopShooting = false;

			_isFirstWayPoint = true;

			// The three timers start together: frame change every 0.5 s, first move after 2 s,
			// first attack after 5 s.
			ScheduleUpdate (1);
			Scheduler.Instance.Schedule (this, BrownBossAnimation, 0.5f, true);
			Scheduler.Instance.Schedule (this, GoToWayPoint, 2.0f, false);
			Scheduler.Instance.Schedule (this, Attack, 5.0f, false);
		}

		/// <summary>
		/// Runs at finalization and also releases the animation dictionary, which CleanUpBrownBoss
		/// leaves alone.
		/// </summary>
		~EnemyBrownBoss()
		{
			_brownBossFrames.CleanUpAnimationDictionary ();
			_brownBossFrames = null;

			_wayPoints.Clear ();

		}

		/// <summary>
		/// Only empties the waypoint list; GoToWayPoint indexes into that list, so its timer must
		/// not fire after this call.
		/// </summary>
		public void CleanUpBrownBoss(){
			_wayPoints.Clear ();
		}

		public override void Update(float dt)
		{
			// Unschedules Attack once on game over, and the flag stops later frames from repeating
			// the call; the movement and animation timers keep running.
			if (GameEngine.Instance.GameOver == true && _shouldStopShooting == false) {
				Scheduler.Instance.Unschedule (this, Attack);
				_shouldStopShooting = true;
			}
			base.Update (dt);
		}

		private void setWayPoints()
		{
			// Nine points in background coordinates, scaled and shifted into screen space once at
			// construction; a later change to BgScale or the offsets does not move them.
			_wayPoints.Add(new Vector2(480f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX,
				420f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY));
			_wayPoints.Add(new Vector2(168f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX,
				416f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY));
			_wayPoints.Add(new Vector2(548f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 
				248f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY));
			_wayPoints.Add(new Vector2(628f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 
				426f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY));
			_wayPoints.Add(new Vector2(808f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 
				332f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY));
			_wayPoints.Add(new Vector2(408f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 
				452f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY));
			_wayPoints.Add(new Vector2(656f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 
				454f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY));	
			_wayPoints.Add(new Vector2(808f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 
				304f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY));
			_wayPoints.Add(new Vector2(152f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 
				320f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY));
		}

		private void GoToWayPoint(float dt)
		{
			// Stops the current timer, then starts a fresh 5-second one at the end, matching the
			// 5-second MoveTo so each move finishes as the next begins.
			Scheduler.Instance.Unschedule (this, GoToWayPoint);
			RunAction (new MoveTo (_wayPoints[_wpIndex], 5.0f));
			// The first target is read before the first shuffle, so the boss always heads first to
			// the first point in setWayPoints; later targets follow the shuffled order.
			if (_isFirstWayPoint == true) {
				ShuffleWayPointsList ();
				_isFirstWayPoint = false;
			}
			_wpIndex++;
			// After the last point the list is reshuffled and restarted, so each pass visits all
			// nine points once in a new random order.
			if (_wpIndex > _wayPoints.Count - 1) {
				ShuffleWayPointsList ();
				_wpIndex = 0;
			}
			Scheduler.Instance.Schedule (this, GoToWayPoint, 5.0f, false);
		}

		private void ShuffleWayPointsList ()
		{
			// Fisher–Yates shuffle: Next's upper bound is exclusive, so n falls in 0..i and an
			// element may stay where it is.
			for (int i = _wayPoints.Count - 1; i > 0; i--)
			{
				int n = _rand.Next(0, i + 1);
				Vector2 temp = _wayPoints[n];
				_wayPoints[n] = _wayPoints[i];
				_wayPoints[i] = temp;
			}
		}

		private void Shoot()
		{
			// Four bullets at mirrored offsets below the center, (∓40, −50) and (∓58, −42), scaled
			// by BgScale; each goes into the world at draw order 3 and into the engine's enemy
			// bullet list.
			GameState.Instance.soundPlayerBazooka.Play ();
			EnemyBullet bullet = new EnemyBullet ();
			bullet.Position = new Vector2 (Position.X - (40f * GameState.Instance.BgScale),
				Position.Y - (50f * GameState.Instance.BgScale));
			GameEngine.Instance.World.AddChild (bullet, 3);
			GameEngine.Instance.EnemyBullets.Add (bullet);

			// bullet 2

			bullet = new EnemyBullet ();
			bullet.Position = new Vector2 (Position.X - (58f * GameState.Instance.BgScale),
				Position.Y - (42f * GameState.Instance.BgScale));
			GameEngine.Instance.World.AddChild (bullet, 3);
			GameEngine.Instance.EnemyBullets.Add (bullet);

			// bullet 3

			bullet = new EnemyBullet ();
			bullet.Position = new Vector2 (Position.X + (40f * GameState.Instance.BgScale),
				Position.Y - (50f * GameState.Instance.BgScale));
			GameEngine.Instance.World.AddChild (bullet, 3);
			GameEngine.Instance.EnemyBullets.Add (bullet);

			// bullet 4

			bullet = new EnemyBullet ();
			bullet.Position = new Vector2 (Position.X + (58f * GameState.Instance.BgScale),
				Position.Y - (42f * GameState.Instance.BgScale));
			GameEngine.Instance.World.AddChild (bullet, 3);
			GameEngine.Instance.EnemyBullets.Add (bullet);
		}

		private void Attack(float dt)
		{
			// With the defaults, calls 1 to 8 each fire, the 9th fires nothing and switches to the
			// 2-second round delay, and the call after that starts a new burst.
			if (_shootCounter < _shootNumTimes) {
				if (_isShooting == false) {
					// for first time after coming into view
					Scheduler.Instance.Unschedule (this, Attack);
					Scheduler.Instance.Schedule (this, Attack, _delayBetweenShooting, false);
					_isShooting = true;
				}
				Shoot ();
				_shootCounter++;
			} else {
				// set new shooting schedule
				Scheduler.Instance.Unschedule (this, Attack);
				_shootCounter = 0;
				_isShooting = false;
				Scheduler.Instance.Schedule (this, Attack, _delayShootingRound, false);
			}
		}

		/// <summary>
		/// Restarts the attack cycle with the new values; the 0-second interval makes Attack run on
		/// the next scheduler pass and open a fresh burst.
		/// </summary>
		private void SetAttackSettings(float delayBetweenShooting, float delayShootingRound, int shootNumTimes)
		{
			Scheduler.Instance.Unschedule (this, Attack);
			_delayBetweenShooting = delayBetweenShooting;
			_delayShootingRound = delayShootingRound;
			_shootNumTimes = shootNumTimes;
			_shootCounter = 0;
			_isShooting = false;
			Scheduler.Instance.Schedule (this, Attack, 0f, false);
		}

		private void SetAttackSettings()
		{
			// Bursts grow from 2 to 4 to 6 shots 0.25 s apart, then at 100 become six shots 0.5 s
			// apart with a 3-second pause; exact equality works only because TakeDamage steps
			// health down by one.
			if (Health == 175) {
				SetAttackSettings(0.25f, 2.0f, 2);
			} else if (Health == 150) {
				SetAttackSettings(0.25f, 2.0f, 4);
			} else if (Health == 125) {
				SetAttackSettings(0.25f, 2.0f, 6);
			} else if (Health == 100) {
				SetAttackSettings(0.5f, 3.0f, 6);
			}
		}

		// override TakeDamage
		public override void TakeDamage(float damage)
		{
			Flash ();
			// Each loop removes one point, so every health value is visited and each threshold is
			// caught. Fractional damage rounds up: 2.5 runs the loop three times (2.5, 1.5, 0.5
			// are all above 0) and removes 3 health.
			while (damage > 0) {
				damage--;
				Health--;
				SetAttackSettings ();
			}
			// Rewards and the dead flag are applied here; the explosion sound stands in for the
			// hit sound below, which plays only while health stays above zero.
			if (Health <= 0) {
				DisplayEnemyExplosion ();
				DisplayEnemyPoints ();
				DisplayEnemyCashValue ();
				// update score
				GameState.Instance.Score += _points;
				GameEngine.Instance.gameInterface.UpdateScoreLabel (GameState.Instance.Score);
				//update gold
				GameState.Instance.Gold += _gold;
				GameEngine.Instance.gameInterface.UpdateGoldLabel(GameState.Instance.Gold);
				_isDead = true;
				// play sound
				GameState.Instance.soundPlayerAlienExplosion.Play ();
			} 
			// play only if not dead when hit
			if (Health > 0) {
				GameState.Instance.soundPlayerAlienHit.Play ();
			}
		}

		private void BrownBossAnimation(float dt)
		{
			// While the white flash is up, the tile is left alone so the flash frame is not
			// overwritten; the frame number still advances.
			if (_isFlashingWhite == false) {
				TileIndex2D = _brownBossFrames.GetFrame (String.Format ("{0}{1:d2}", _alienTypeName, _frameNum)).TileIndex2D;

			}
			_frameNum++;
			// Frame numbers cycle 1, 2, 1, 2 at the 0.5 s rate; reaching 3 wraps back to 1.
			if (_frameNum >= 3)
				_frameNum = 1;
		}

		private void FlashEnemyWhite(float dt)
		{
			// Two-step toggle: the first call shows the frame whose name has "W" after the type
			// name and reschedules itself 0.05 s later; the second call restores the normal frame
			// and stops the timer.
			if (_isWhite == false) {
				Scheduler.Instance.Unschedule (this, FlashEnemyWhite);
				TileIndex2D = _brownBossFrames.GetFrame (String.Format ("{0}{1:d2}", _alienTypeName + "W", _frameNum)).TileIndex2D;
				_isWhite = true;
				_isFlashingWhite = true;
				Scheduler.Instance.Schedule (this, FlashEnemyWhite, 0.05f, false);
			} else {
				TileIndex2D = _brownBossFrames.GetFrame (String.Format ("{0}{1:d2}", _alienTypeName, _frameNum)).TileIndex2D;
				_isWhite = false;
				_isFlashingWhite = false;
				Scheduler.Instance.Unschedule (this, FlashEnemyWhite);
			}
		}

		public override void Flash ()
		{
			// Ignored while the white frame is up, so overlapping hits don't restart the toggle
			// mid-flash; interval 0 shows it on the next scheduler pass.
			if (_isWhite == true)
				return;
			Scheduler.Instance.Schedule (this, FlashEnemyWhite, 0f, false);
		}

	}
}
