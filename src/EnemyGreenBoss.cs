/*
 * A boss enemy that drifts between shuffled waypoints, fires four-bullet volleys, and sweeps a
 * light sprite from side to side. The constructor loads its own frame set and light texture, then
 * starts three timed paths: a per-frame Update, a frame animation, and delayed first calls to
 * GoToWayPoint and Attack. Each of GoToWayPoint and Attack reschedules itself. TakeDamage removes
 * health one unit at a time, so SetAttackSettings sees every exact threshold and retunes the
 * Attack cadence as health drops. Flash and the animation share _isFlashingWhite, so the white
 * tile stays visible for the whole flash.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core.Graphics;


namespace EarthAssault
{
    public class EnemyGreenBoss:Enemy
    {
        private Texture2D _textureRedLight;
        private TextureInfo _textureInfoRedLight;
        private SpriteTile _spriteRedLight;
        private float _lightSpeed;

        private AnimationDictionary _greenBossFrames;

        private int _wpIndex;
        
        /// <summary>
        /// Attack cadence: seconds between shots in a round, seconds of pause between rounds, shots
        /// per round, shots fired so far, and whether a round is in progress. _shouldStopShooting
        /// makes the game-over unschedule happen only once.
        /// </summary>
        private float _delayBetweenShooting;
        private float _delayShootingRound;
        private int _shootNumTimes;
        private int _shootCounter;
        private bool _isShooting;
        private bool _shouldStopShooting;


        /// <summary>
        /// Nine target positions in screen space. They are reordered in place by
        /// ShuffleWayPointsList and walked through with _wpIndex.
        /// </summary>
        private List<Vector2> _wayPoints = new List<Vector2>();

        private Random _rand = new Random();

        /// <summary>
        /// Set until the first GoToWayPoint call, which moves to the unshuffled first point and
        /// then shuffles.
        /// </summary>
        private bool _isFirstWayPoint;

        /// <summary>
        /// Main body hit box. It is offset from Position (x from -74 to +75, y from -59 to +76
        /// design units) and scaled by BgScale.
        /// </summary>
        public override Bounds2 CollisionRect
        {
            get
            {
                Vector2 min = new Vector2(Position.X - 74 * GameState.Instance.BgScale, Position.Y - 59 * GameState.Instance.BgScale);

                Vector2 max = new Vector2(Position.X + 75 * GameState.Instance.BgScale, Position.Y + 76 * GameState.Instance.BgScale);

                return new Bounds2(min, max);
            }
        }

        /// <summary>
        /// A wide horizontal band spanning 284 design units, from 13 to 53 units above Position,
        /// scaled by BgScale.
        /// </summary>
        public Bounds2 CollisionRectTop
        {
            get
            {
                Vector2 min = new Vector2(Position.X - 142 * GameState.Instance.BgScale, Position.Y + 13 * GameState.Instance.BgScale);

                Vector2 max = new Vector2(Position.X + 142 * GameState.Instance.BgScale, Position.Y + 53 * GameState.Instance.BgScale);

                return new Bounds2(min, max);
            }
        }    
        
        public Bounds2 CollisionRectBottom
        {
            get {return CollisionRect;}
        }

        public EnemyGreenBoss(string alienTypeNam)
        {
            _alienTypeName = alienTypeNam;
            _isFlashingWhite = false;
            _isWhite = false;

            _greenBossFrames = new AnimationDictionary(
                    @"/Application/resources/greenBossFrames.xml",
                    @"/Application/resources/greenBossFrames.png",
                    1, 4, 256, 128);

            TextureInfo = _greenBossFrames.GetFrame(String.Format("{0}{1:d2}",
                _alienTypeName, _frameNum)).TextureInfo;

            TileIndex2D = _greenBossFrames.GetFrame(String.Format("{0}{1:d2}",
                _alienTypeName, _frameNum)).TileIndex2D;

            Quad.S = _greenBossFrames.GetFrame(String.Format("{0}{1:d2}",
                _alienTypeName, _frameNum)).Quad.S;

            CenterSprite();

            Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);

            _textureRedLight = new Texture2D("/Application/resources/greenBossLight.png", false);
            _textureInfoRedLight = new TextureInfo(_textureRedLight);
            _spriteRedLight = new SpriteTile(_textureInfoRedLight);
            _spriteRedLight.Quad.S = _textureInfoRedLight.TextureSizef;
            _spriteRedLight.CenterSprite();
            // The light is a child node, so its position is relative to the boss. Update moves it
            // horizontally from here.
            _spriteRedLight.Position = new Vector2(Position.X, Position.Y + 36);
            AddChild(_spriteRedLight);

            _lightSpeed = 1.0f;

            setWayPoints();

            _wpIndex = 0;

            _points = enemyPointsValue();
            _gold = enemyGoldValue();
            _delayBetweenShooting = 1.0f;
            _delayShootingRound = 2.0f;
            _shootNumTimes = 8;
            _shootCounter = 0;
            _isShooting = false;
            _shouldStopShooting = false;
            _isFirstWayPoint = true;

            // Update runs every frame. The animation advances every 0.25 s. Movement starts after
            // 2 s, and the first volley after 5 s.
            ScheduleUpdate(1);

            Scheduler.Instance.Schedule(this, GreenBossAnimation, 0.25f, true);

            Scheduler.Instance.Schedule(this, GoToWayPoint, 2.0f, false);

            Scheduler.Instance.Schedule(this, Attack, 5.0f, false);
        }

        /// <summary>
        /// Releases the boss frame set and the light textures created in the constructor.
        /// </summary>
        ~EnemyGreenBoss()
        {
           _greenBossFrames.CleanUpAnimationDictionary();
           _greenBossFrames = null;

           _textureRedLight.Dispose();
           _textureInfoRedLight.Dispose();

           _wayPoints.Clear();
        }

        /// <summary>
        /// Detaches the light sprite, with cleanup, and empties the waypoint list.
        /// </summary>
        public void CleanUpGreenBoss()
        {
            RemoveChild(_spriteRedLight, true);

            _wayPoints.Clear();
        }

        public override void Update(float dt)
        {
            // The light moves _lightSpeed units per update and reverses once its X reaches ±22.
            // Example: at speed 1 it goes 21, 22, flips, then 21, 20, down to -22, and back.
            _spriteRedLight.Position = new Vector2(_spriteRedLight.Position.X + _lightSpeed, _spriteRedLight.Position.Y);
            
            if (_spriteRedLight.Position.X >= 22 || _spriteRedLight.Position.X <= -22)
            {
                _lightSpeed = -_lightSpeed;
            }

            // On game over, the Attack callback is removed once. The flag stops later frames from
            // repeating the unschedule.
            if (GameEngine.Instance.GameOver && !_shouldStopShooting)
            {
                Scheduler.Instance.Unschedule(this, Attack);
               
                _shouldStopShooting = true;
            }

            base.Update(dt);
        }
        
        /// <summary>
        /// Coordinates are in background design units, converted to screen space by BgScale and
        /// then shifted by the screen offset. With BgScale 2 and offset X 10, the first X becomes
        /// 970.
        /// </summary>
        private void setWayPoints()
        {
            _wayPoints.Add(new Vector2(480 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 420 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY));
            _wayPoints.Add(new Vector2(168 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 416 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY));
            _wayPoints.Add(new Vector2(548 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 248 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY));
            _wayPoints.Add(new Vector2(628 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 426 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY));
            _wayPoints.Add(new Vector2(808 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 332 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY));
            _wayPoints.Add(new Vector2(408 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 452 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY));
            _wayPoints.Add(new Vector2(656 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 454 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY));
            _wayPoints.Add(new Vector2(808 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 304 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY));
            _wayPoints.Add(new Vector2(152 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 320 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY));
        }

        /// <summary>
        /// Each call starts a 5 s MoveTo and reschedules itself 5 s later, so a new move begins as
        /// the previous one ends.
        /// </summary>
        private void GoToWayPoint(float dt)
        {
            Scheduler.Instance.Unschedule(this, GoToWayPoint);

            RunAction(new MoveTo(_wayPoints[_wpIndex], 5.0f));
            
            // The first move uses the unshuffled index 0. After the shuffle, _wpIndex is already
            // 1, so the first pass visits shuffled indices 1 to 8.
            if (_isFirstWayPoint)
            {
                ShuffleWayPointsList();
                _isFirstWayPoint = false;
            }
           
            _wpIndex += 1;

            // After index 8 the list is reshuffled and the walk restarts at 0, so each later pass
            // visits all nine points in a new order.
            if (_wpIndex > _wayPoints.Count - 1)
            {
                ShuffleWayPointsList();
                _wpIndex = 0;
            }
            
            Scheduler.Instance.Schedule(this, GoToWayPoint, 5.0f, false);
        }

        private void ShuffleWayPointsList()
        {
            for (int i = _wayPoints.Count -1; i > 0; i--)
            {
                // Fisher–Yates shuffle. Next(0, i + 1) returns 0 to i inclusive, so each element
                // can stay in place or swap with any earlier one.
                int index = _rand.Next(0, i + 1);
                Vector2 temp = _wayPoints[index];
                _wayPoints[index] = _wayPoints[i];
                _wayPoints[i] = temp;
            }
        }

        private void Shoot()
        {
            GameState.Instance.soundPlayerBazooka.Play();

            // Four bullets spawn below the boss at mirrored offsets, two on each side, each with
            // its own constructor value. Each is added to the world at order 3 and to
            // EnemyBullets.
            EnemyBullet newBullet1 = new EnemyBullet(-101.14f);
            newBullet1.Position = new Vector2(this.Position.X - 33 * GameState.Instance.BgScale, this.Position.Y - 43 * GameState.Instance.BgScale);
            GameEngine.Instance.World.AddChild(newBullet1, 3);
            GameEngine.Instance.EnemyBullets.Add(newBullet1);

            EnemyBullet newBullet2 = new EnemyBullet(-121.87f);
            newBullet2.Position = new Vector2(this.Position.X - 80 * GameState.Instance.BgScale, this.Position.Y - 38 * GameState.Instance.BgScale);
            GameEngine.Instance.World.AddChild(newBullet2, 3);
            GameEngine.Instance.EnemyBullets.Add(newBullet2);

            EnemyBullet newBullet3 = new EnemyBullet(-78.86f);
            newBullet3.Position = new Vector2(this.Position.X + 33 * GameState.Instance.BgScale, this.Position.Y - 44 * GameState.Instance.BgScale);
            GameEngine.Instance.World.AddChild(newBullet3, 3);
            GameEngine.Instance.EnemyBullets.Add(newBullet3);

            EnemyBullet newBullet4 = new EnemyBullet(-58.13f);
            newBullet4.Position = new Vector2(this.Position.X + 80 * GameState.Instance.BgScale, this.Position.Y - 38 * GameState.Instance.BgScale);
            GameEngine.Instance.World.AddChild(newBullet4, 3);
            GameEngine.Instance.EnemyBullets.Add(newBullet4);
        }

        /// <summary>
        /// With the defaults, a round fires 8 shots 1 s apart. The next call finds the counter at
        /// 8, resets it and waits 2 s, and the call after that starts a new round.
        /// </summary>
        private void Attack(float dt)
        {
            if (_shootCounter < _shootNumTimes)
            {
                // On the first shot of a round, the call is rescheduled at the shot interval,
                // replacing the round-start or first-volley delay.
                if (!_isShooting)
                {
                    Scheduler.Instance.Unschedule(this, Attack);

                    Scheduler.Instance.Schedule(this, Attack, _delayBetweenShooting, false);

                    _isShooting = true;
                }

                Shoot();

                _shootCounter += 1;
            }
            else
            {
                Scheduler.Instance.Unschedule(this, Attack);

                _shootCounter = 0;
                _isShooting = false;

                Scheduler.Instance.Schedule(this, Attack, _delayShootingRound, false);
            }
        }

        /// <summary>
        /// Replaces the cadence and restarts it. The old Attack callback is removed and a new one
        /// is scheduled with zero delay, so a fresh round begins at once.
        /// </summary>
        private void SetAttackSettings(float delayBetweenShooting, float delayShootingRound, int shootNumTimes)
        {
            Scheduler.Instance.Unschedule(this, Attack);

            _delayBetweenShooting = delayBetweenShooting;
            _delayShootingRound = delayShootingRound;
            _shootNumTimes = shootNumTimes;
            _shootCounter = 0;
            _isShooting = false;

            Scheduler.Instance.Schedule(this, Attack, 0.0f, false);
        }

        /// <summary>
        /// Acts only when health equals exactly 175, 150, 125 or 100. Between 175 and 125 the shots
        /// per round rise from 2 to 6 at a 0.25 s interval. At 100 the interval slows to 0.5 s and
        /// the round pause to 3 s.
        /// </summary>
        private void SetAttackSettings()
        {
            if (Health == 175.00f)
                SetAttackSettings(0.25f, 2.0f, 2);
            else if (Health == 150.00f)
                SetAttackSettings(0.25f, 2.0f, 4);
            else if (Health == 125.00f)
                SetAttackSettings(0.25f, 2.0f, 6);
            else if (Health == 100.00f)
                SetAttackSettings(0.5f, 3.0f, 6);
        }

        public override void TakeDamage(float damage)
        {
            Flash();

            // Health drops in unit steps so each threshold is matched exactly. Example: health 180
            // with damage 10 passes 175 and switches to 2-shot rounds. Fractional damage still
            // takes whole units: 2.5 runs three times and removes 3.
            while (damage > 0)
            {
                damage -= 1;

                Health -= 1;

                SetAttackSettings();
            }

                // At zero or below, the kill effects play, score and gold are added and their
                // labels refreshed, and the boss is marked dead.
                if (Health <= 0) 
                {
                    DisplayEnemyExplosion();
                    DisplayEnemyPoints();
                    DisplayEnemyCashValue();
                    
                    GameState.Instance.Score += _points;
                    GameEngine.Instance.gameInterface.UpdateScoreLabel(GameState.Instance.Score);
                    GameState.Instance.Gold += _gold;
                    GameEngine.Instance.gameInterface.UpdateGoldLabel(GameState.Instance.Gold);
           
                    _isDead = true;

                    GameState.Instance.soundPlayerAlienExplosion.Play();
                }

                if (Health > 0)
                {
                    GameState.Instance.soundPlayerAlienHit.Play();
                }
            }

        private void GreenBossAnimation(float dt)
        {
                if (!_isFlashingWhite)
                {
                    TileIndex2D = _greenBossFrames.GetFrame(String.Format("{0}{1:d2}",
                    _alienTypeName, _frameNum)).TileIndex2D;
                }

                // The frame number cycles 1, 2, 1, 2 and keeps advancing while flashing, so the
                // restored tile matches the current frame.
                _frameNum += 1;

                if (_frameNum >= 3)
                    _frameNum = 1;
        }

        private void FlashEnemyWhite(float dt)
        {
            if (!_isWhite)
            {
                // The zero-delay callback from Flash is replaced by one at 0.05 s, which keeps the
                // white tile visible for that long before the second call restores it.
                Scheduler.Instance.Unschedule(this, FlashEnemyWhite);

                TileIndex2D = _greenBossFrames.GetFrame(String.Format("{0}{1:d2}",
                   _alienTypeName + "W", _frameNum)).TileIndex2D;

                _isWhite = true;
                _isFlashingWhite = true;

                Scheduler.Instance.Schedule(this, FlashEnemyWhite, 0.05f, false);

            }
            else
            {
                TileIndex2D = _greenBossFrames.GetFrame(String.Format("{0}{1:d2}",
                    _alienTypeName, _frameNum)).TileIndex2D;

                _isWhite = false;
                _isFlashingWhite = false;

                Scheduler.Instance.Unschedule(this, FlashEnemyWhite);
            }
        }

        public override void Flash()  
        {
            // Ignored while already white, so repeated hits do not restart the flash.
            if (_isWhite)
                return;
           
            Scheduler.Instance.Schedule(this, FlashEnemyWhite, 0.0f, false);
        }
    }
}
