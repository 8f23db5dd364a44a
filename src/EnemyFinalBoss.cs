/*
 * Runs the final boss: a body sprite that cycles fire animation frames, drifts between shuffled
 * screen waypoints, fades glowing eye overlays in and out, and fires from two gun sprites that
 * turn toward the player. The constructor builds the body and the part sprites and starts
 * scheduler callbacks for animation, movement, eyes and attack. Update keeps the guns pinned to
 * the body and aims them. TakeDamage lowers health one point at a time so that set health values
 * can switch the burst pattern that Attack uses. Flash, FlashEnemyWhite and FinalBossFireAnimation
 * share _isWhite/_isFlashingWhite so that the animation does not overwrite the white hit frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EarthAssault
{
    public class EnemyFinalBoss : Enemy
    {
        /// <summary>
        /// Sprite sheet of body frames, looked up by names such as the type name plus a two-digit
        /// frame number; the white hit variants add "W" to the type name.
        /// </summary>
        AnimationDictionary _finalBossFrames;
        
        /// <summary>
        /// Each part keeps its texture, texture info and sprite, so the finalizer can dispose the
        /// first two later.
        /// </summary>
        Sce.PlayStation.Core.Graphics.Texture2D _textureLeftGun;
        Sce.PlayStation.HighLevel.GameEngine2D.Base.TextureInfo _textureInfoLeftGun;
        Sce.PlayStation.HighLevel.GameEngine2D.SpriteTile _spriteLeftGun;
        
        Sce.PlayStation.Core.Graphics.Texture2D _textureRightGun;
        Sce.PlayStation.HighLevel.GameEngine2D.Base.TextureInfo _textureInfoRightGun;
        Sce.PlayStation.HighLevel.GameEngine2D.SpriteTile _spriteRightGun;

        Sce.PlayStation.Core.Graphics.Texture2D _textureLeftEyes;
        Sce.PlayStation.HighLevel.GameEngine2D.Base.TextureInfo _textureInfoLeftEyes;
        Sce.PlayStation.HighLevel.GameEngine2D.SpriteTile _spriteLeftEyes;

        Sce.PlayStation.Core.Graphics.Texture2D _textureRightEyes;
        Sce.PlayStation.HighLevel.GameEngine2D.Base.TextureInfo _textureInfoRightEyes;
        Sce.PlayStation.HighLevel.GameEngine2D.SpriteTile _spriteRightEyes;

        Sce.PlayStation.Core.Graphics.Texture2D _textureMiddleEyes;
        Sce.PlayStation.HighLevel.GameEngine2D.Base.TextureInfo _textureInfoMiddleEyes;
        Sce.PlayStation.HighLevel.GameEngine2D.SpriteTile _spriteMiddleEyes;

        /// <summary>
        /// Filled once by setWayPoints and reordered in place by ShuffleWayPointsList.
        /// </summary>
        List<Sce.PlayStation.Core.Vector2> _wayPoints = new List<Sce.PlayStation.Core.Vector2>();
        /// <summary>
        /// Index of the next waypoint GoToWayPoint will move to, kept within 0..Count-1.
        /// </summary>
        int _wpIndex;
        Random _rand = new Random();
        /// <summary>
        /// Seconds between shots within one burst.
        /// </summary>
        float _delayBetweenShooting;
        /// <summary>
        /// Seconds of pause between bursts.
        /// </summary>
        float _delayShootingRound;
        /// <summary>
        /// Shots per burst, compared against _shootCounter in Attack.
        /// </summary>
        int _shootNumTimes;
        int _shootCounter;
        /// <summary>
        /// True while a burst is running; Attack uses it to reschedule itself only at the start of
        /// each burst.
        /// </summary>
        bool _isShooting;
        /// <summary>
        /// Set once on game over; from then on Attack stays unscheduled and the guns stop tracking
        /// the player.
        /// </summary>
        bool _shouldStopShooting;
        /// <summary>
        /// True until the first move, which goes to the unshuffled first waypoint.
        /// </summary>
        bool _isFirstWayPoint;

        public override Sce.PlayStation.HighLevel.GameEngine2D.Base.Bounds2 CollisionRect
        {
            get
            {
                // Box offsets are in unscaled sprite pixels and are multiplied by BgScale; with
                // BgScale 1 and Position (480, 420) the box spans x 406..555 and y 361..496.
                var p1 = new Sce.PlayStation.Core.Vector2(Position.X - 74 * GameState.Instance.BgScale, Position.Y - 59 * GameState.Instance.BgScale);
                var p2 = new Sce.PlayStation.Core.Vector2(Position.X + 75 * GameState.Instance.BgScale, Position.Y + 76 * GameState.Instance.BgScale);
                return new Sce.PlayStation.HighLevel.GameEngine2D.Base.Bounds2(p1, p2);
            }
        }

        public Sce.PlayStation.HighLevel.GameEngine2D.Base.Bounds2 CollisionRectTop
        {
            get
            {
                // A wide, thin band, 284 unscaled pixels across and 40 high, lying above the
                // body's centre.
                var p1 = new Sce.PlayStation.Core.Vector2(Position.X - 142 * GameState.Instance.BgScale, Position.Y + 13 * GameState.Instance.BgScale);
                var p2 = new Sce.PlayStation.Core.Vector2(Position.X + 142 * GameState.Instance.BgScale, Position.Y + 53 * GameState.Instance.BgScale);
                return new Sce.PlayStation.HighLevel.GameEngine2D.Base.Bounds2(p1, p2);
            }
        }

        public Sce.PlayStation.HighLevel.GameEngine2D.Base.Bounds2 CollisionRectBottom
        {
            get
            {
                return CollisionRect;
            }
        }

        public EnemyFinalBoss(string alienTypeNam)
        {
            _alienTypeName = alienTypeNam;
            
            _isFlashingWhite = false;
            _isWhite = false;

            _finalBossFrames = new AnimationDictionary("/Application/resources/finalBossFrames.xml", "/Application/resources/finalBossFrames.png", 1, 4, 512, 256);
            // The frame name joins the type name with a zero-padded frame number, so type name
            // "Boss" with _frameNum 1 gives "Boss01".
            TextureInfo = _finalBossFrames.GetFrame(string.Format("{0}{1:d2}", _alienTypeName, _frameNum)).TextureInfo;
            TileIndex2D = _finalBossFrames.GetFrame(string.Format("{0}{1:d2}", _alienTypeName, _frameNum)).TileIndex2D;
            Quad.S = _finalBossFrames.GetFrame(string.Format("{0}{1:d2}", _alienTypeName, _frameNum)).Quad.S;
            CenterSprite();
            Scale = new Sce.PlayStation.Core.Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);

            // Fills the waypoint list; the first move, two seconds later, reads index 0.
            setWayPoints();
            _wpIndex = 0;

            _textureLeftGun = new Sce.PlayStation.Core.Graphics.Texture2D("/Application/resources/bossLeftGun.png", false);
            _textureInfoLeftGun = new Sce.PlayStation.HighLevel.GameEngine2D.Base.TextureInfo(_textureLeftGun);
            _spriteLeftGun = new Sce.PlayStation.HighLevel.GameEngine2D.SpriteTile(_textureInfoLeftGun);
            _spriteLeftGun.Quad.S = _textureInfoLeftGun.TextureSizef;
            // Pivot on the left edge at mid-height, so each gun rotates about its mounting point
            // instead of its centre.
            _spriteLeftGun.Quad.Centering(new Sce.PlayStation.Core.Vector2(0.0f, 0.5f));

            // The guns are added to the world, not as children of the boss, so Update must copy
            // this offset from the body again every frame.
            _spriteLeftGun.Position = new Sce.PlayStation.Core.Vector2(Position.X - 104 * GameState.Instance.BgScale, Position.Y);
            // Minus a quarter turn points the gun straight down until Update starts turning it
            // toward the player.
            _spriteLeftGun.Angle = (-(float)Math.PI / 2);
            _spriteLeftGun.Scale = new Sce.PlayStation.Core.Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
            GameEngine.Instance.World.AddChild(_spriteLeftGun, 2);

            _textureRightGun = new Sce.PlayStation.Core.Graphics.Texture2D("/Application/resources/bossRightGun.png", false);
            _textureInfoRightGun = new Sce.PlayStation.HighLevel.GameEngine2D.Base.TextureInfo(_textureRightGun);
            _spriteRightGun = new Sce.PlayStation.HighLevel.GameEngine2D.SpriteTile(_textureInfoRightGun);
            _spriteRightGun.Quad.S = _textureInfoRightGun.TextureSizef;
            _spriteRightGun.Quad.Centering(new Sce.PlayStation.Core.Vector2(0.0f, 0.5f));

            _spriteRightGun.Position = new Sce.PlayStation.Core.Vector2(Position.X + 100 * GameState.Instance.BgScale, Position.Y);
            _spriteRightGun.Angle = (-(float)Math.PI / 2);
            _spriteRightGun.Scale = new Sce.PlayStation.Core.Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
            GameEngine.Instance.World.AddChild(_spriteRightGun, 2);

            _textureLeftEyes = new Sce.PlayStation.Core.Graphics.Texture2D("/Application/resources/redEyesFinalBoss.png", false);
            _textureInfoLeftEyes = new Sce.PlayStation.HighLevel.GameEngine2D.Base.TextureInfo(_textureLeftEyes);
            _spriteLeftEyes = new Sce.PlayStation.HighLevel.GameEngine2D.SpriteTile(_textureInfoLeftEyes);
            _spriteLeftEyes.Quad.S = _textureInfoLeftEyes.TextureSizef;
            _spriteLeftEyes.CenterSprite();
            // The eye sprites are children of the boss, so the boss's own Scale applies to them
            // and their offsets are not multiplied by BgScale.
            _spriteLeftEyes.Position = new Sce.PlayStation.Core.Vector2(Position.X - 76, Position.Y + 65);
            // Alpha 0 keeps the eyes hidden until TurnEyesOn fades them in.
            _spriteLeftEyes.Color = new Sce.PlayStation.Core.Vector4(1f, 1f, 1f, 0f);
            AddChild(_spriteLeftEyes);

            _textureRightEyes = new Sce.PlayStation.Core.Graphics.Texture2D("/Application/resources/redEyesFinalBoss.png", false);
            _textureInfoRightEyes = new Sce.PlayStation.HighLevel.GameEngine2D.Base.TextureInfo(_textureRightEyes);
            _spriteRightEyes = new Sce.PlayStation.HighLevel.GameEngine2D.SpriteTile(_textureInfoRightEyes);
            _spriteRightEyes.Quad.S = _textureInfoRightEyes.TextureSizef;
            _spriteRightEyes.CenterSprite();
            _spriteRightEyes.Position = new Sce.PlayStation.Core.Vector2(Position.X + 71, Position.Y + 65);
            _spriteRightEyes.Color = new Sce.PlayStation.Core.Vector4(1f, 1f, 1f, 0f);
            AddChild(_spriteRightEyes);

            _textureMiddleEyes = new Sce.PlayStation.Core.Graphics.Texture2D("/Application/resources/greenEyesFinalBoss.png", false);
            _textureInfoMiddleEyes = new Sce.PlayStation.HighLevel.GameEngine2D.Base.TextureInfo(_textureMiddleEyes);
            _spriteMiddleEyes = new Sce.PlayStation.HighLevel.GameEngine2D.SpriteTile(_textureInfoMiddleEyes);
            _spriteMiddleEyes.Quad.S = _textureInfoMiddleEyes.TextureSizef;
            _spriteMiddleEyes.CenterSprite();
            _spriteMiddleEyes.Position = new Sce.PlayStation.Core.Vector2(Position.X - 2, Position.Y + 58);
            _spriteMiddleEyes.Color = new Sce.PlayStation.Core.Vector4(1f, 1f, 1f, 0f);
            AddChild(_spriteMiddleEyes);

            _points = enemyPointsValue();
            _gold = enemyGoldValue();

            // Defaults: bursts of 8 shots one second apart with a two-second pause; they stay in
            // force until SetAttackSettings() meets one of its health values.
            _delayBetweenShooting = 1f;
            _delayShootingRound = 2f;
            _shootNumTimes = 8;
            _shootCounter = 0;
            _isShooting = false;
            _shouldStopShooting = false;
            _isFirstWayPoint = true;

            // The animation callback keeps running for the boss's life; movement begins after 2
            // seconds, and eyes and attack after 5.
            ScheduleUpdate(1);
            Sce.PlayStation.HighLevel.GameEngine2D.Scheduler.Instance.Schedule(this, FinalBossFireAnimation, 0.1f, true);
            Sce.PlayStation.HighLevel.GameEngine2D.Scheduler.Instance.Schedule(this, GoToWayPoint, 2f, false);
            Sce.PlayStation.HighLevel.GameEngine2D.Scheduler.Instance.Schedule(this, TurnEyesOn, 5f, false);
            Sce.PlayStation.HighLevel.GameEngine2D.Scheduler.Instance.Schedule(this, Attack, 5f, false);
        }

        /// <summary>
        /// A finalizer runs on the garbage collector's schedule, so these disposals are not tied to
        /// CleanUpFinalBoss or to removal from the scene.
        /// </summary>
        ~EnemyFinalBoss()
        {
            _textureLeftGun.Dispose();
            _textureInfoLeftGun.Dispose();
            _textureRightGun.Dispose();
            _textureInfoRightGun.Dispose();
            _textureLeftEyes.Dispose();
            _textureInfoLeftEyes.Dispose();
            _textureRightEyes.Dispose();
            _textureInfoRightEyes.Dispose();
            _textureMiddleEyes.Dispose();
            _textureInfoMiddleEyes.Dispose();

            _finalBossFrames.CleanUpAnimationDictionary();
            _finalBossFrames = null;

            _wayPoints.Clear();
        }

        /// <summary>
        /// The guns live in the world, not under the boss, so removing the boss alone would leave
        /// them on screen; they are removed here explicitly along with the eye children.
        /// </summary>
        public void CleanUpFinalBoss()
        {
            GameEngine.Instance.World.RemoveChild(_spriteLeftGun, true);
            GameEngine.Instance.World.RemoveChild(_spriteRightGun, true);
            RemoveChild(_spriteLeftEyes, true);
            RemoveChild(_spriteRightEyes, true);
            RemoveChild(_spriteMiddleEyes, true);

            _wayPoints.Clear();
        }

        public override void Update(float dt)
        {
            // The flag makes this block run once, on the first frame after game over.
            if (GameEngine.Instance.GameOver && !_shouldStopShooting)
            {
                //from this point on, the boss should stop shooting
                Sce.PlayStation.HighLevel.GameEngine2D.Scheduler.Instance.Unschedule(this, Attack);
                _shouldStopShooting = true;   
            }

            // Same offsets as in the constructor; without this the world-level gun sprites would
            // stay where they were spawned while the body moves.
            _spriteLeftGun.Position = new Sce.PlayStation.Core.Vector2(Position.X - 104 * GameState.Instance.BgScale, Position.Y);
            _spriteRightGun.Position = new Sce.PlayStation.Core.Vector2(Position.X + 100 * GameState.Instance.BgScale, Position.Y);

            if (!_shouldStopShooting)
            {
                // Step 0.2 passed to TurnToFace, against 0.01 after game over.
                _spriteLeftGun.Angle = GameEngine.Instance.TurnToFace(_spriteLeftGun.Position, GameEngine.Instance.PlayerOne.Position, _spriteLeftGun.Angle, 0.2f);
                _spriteRightGun.Angle = GameEngine.Instance.TurnToFace(_spriteRightGun.Position, GameEngine.Instance.PlayerOne.Position, _spriteRightGun.Angle, 0.2f);
            }
            else
            {

                // After game over both guns slowly turn toward the point at the boss's x with y 0
                // instead of the player.
                _spriteLeftGun.Angle = GameEngine.Instance.TurnToFace(_spriteLeftGun.Position, new Sce.PlayStation.Core.Vector2(Position.X, 0), _spriteLeftGun.Angle, 0.01f);
                _spriteRightGun.Angle = GameEngine.Instance.TurnToFace(_spriteRightGun.Position, new Sce.PlayStation.Core.Vector2(Position.X, 0), _spriteRightGun.Angle, 0.01f);
            }

            base.Update(dt);
        }

        /// <summary>
        /// Points are in unscaled background pixels, then scaled and moved by the screen offset;
        /// with BgScale 1 and zero offsets the first is (480, 420).
        /// </summary>
        void setWayPoints()
        {
            _wayPoints.Add(new Sce.PlayStation.Core.Vector2((480 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetX, (420 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetY));
            _wayPoints.Add(new Sce.PlayStation.Core.Vector2((168 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetX, (416 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetY));
            _wayPoints.Add(new Sce.PlayStation.Core.Vector2((548 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetX, (248 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetY));
            _wayPoints.Add(new Sce.PlayStation.Core.Vector2((628 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetX, (426 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetY));
            _wayPoints.Add(new Sce.PlayStation.Core.Vector2((808 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetX, (332 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetY));
            _wayPoints.Add(new Sce.PlayStation.Core.Vector2((408 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetX, (452 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetY));
            _wayPoints.Add(new Sce.PlayStation.Core.Vector2((656 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetX, (454 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetY));
            _wayPoints.Add(new Sce.PlayStation.Core.Vector2((808 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetX, (304 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetY));
            _wayPoints.Add(new Sce.PlayStation.Core.Vector2((152 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetX, (320 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetY));
        }

        /// <summary>
        /// Unscheduling first and scheduling again at the end makes each move start 5 seconds after
        /// the previous one, the same as the MoveTo duration, so each move ends as the next begins.
        /// </summary>
        void GoToWayPoint(float dt)
        {
            Sce.PlayStation.HighLevel.GameEngine2D.Scheduler.Instance.Unschedule(this, GoToWayPoint);

            Sce.PlayStation.HighLevel.GameEngine2D.MoveTo going = new Sce.PlayStation.HighLevel.GameEngine2D.MoveTo(_wayPoints[_wpIndex], 5.0f);
            this.RunAction(going);
            if (_isFirstWayPoint)
            {
                // Shuffling happens after the first target is read, so the very first move always
                // goes to the first point as listed in setWayPoints.
                ShuffleWayPointsList();
                _isFirstWayPoint = false;
            }
            _wpIndex++;
            //loop back to index[0] and reschedule
            if (_wpIndex > _wayPoints.Count - 1)
            {
                ShuffleWayPointsList();
                _wpIndex = 0;
            }
            Sce.PlayStation.HighLevel.GameEngine2D.Scheduler.Instance.Schedule(this, GoToWayPoint, 5.0f, false);
        }

        /// <summary>
        /// Fisher–Yates shuffle: each slot from the last down to 1 swaps with a random slot at or
        /// below it. Next's upper bound is exclusive, hence i + 1, so a slot can keep its own
        /// value. A list of 0 or 1 entries is left unchanged.
        /// </summary>
        void ShuffleWayPointsList()
        {
            for (int i = _wayPoints.Count - 1; i > 0; --i)
            {
                int randomIndex = _rand.Next(0, i + 1);
                Sce.PlayStation.Core.Vector2 tempValue = _wayPoints[randomIndex];
                _wayPoints[randomIndex] = _wayPoints[i];
                _wayPoints[i] = tempValue;
            }
        }

        /// <summary>
        /// Each eye sprite fades in over 2 seconds, holds for 5 and fades out over 2; the callback
        /// then sets itself up again 5 seconds later.
        /// </summary>
        private void TurnEyesOn(float dt)
        {
            Sce.PlayStation.HighLevel.GameEngine2D.Scheduler.Instance.Unschedule(this, TurnEyesOn);


            Sce.PlayStation.HighLevel.GameEngine2D.Sequence seqLeftEyes = new Sce.PlayStation.HighLevel.GameEngine2D.Sequence();
            seqLeftEyes.Add(new Sce.PlayStation.HighLevel.GameEngine2D.TintTo(new Sce.PlayStation.Core.Vector4(1f, 1f, 1f, 1f), 2f));
            seqLeftEyes.Add(new Sce.PlayStation.HighLevel.GameEngine2D.DelayTime(5f));
            seqLeftEyes.Add(new Sce.PlayStation.HighLevel.GameEngine2D.TintTo(new Sce.PlayStation.Core.Vector4(1f, 1f, 1f, 0f), 2f));

            Sce.PlayStation.HighLevel.GameEngine2D.Sequence seqRightEyes = new Sce.PlayStation.HighLevel.GameEngine2D.Sequence();
            seqRightEyes.Add(new Sce.PlayStation.HighLevel.GameEngine2D.TintTo(new Sce.PlayStation.Core.Vector4(1f, 1f, 1f, 1f), 2f));
            seqRightEyes.Add(new Sce.PlayStation.HighLevel.GameEngine2D.DelayTime(5f));
            seqRightEyes.Add(new Sce.PlayStation.HighLevel.GameEngine2D.TintTo(new Sce.PlayStation.Core.Vector4(1f, 1f, 1f, 0f), 2f));

            Sce.PlayStation.HighLevel.GameEngine2D.Sequence seqMiddleEyes = new Sce.PlayStation.HighLevel.GameEngine2D.Sequence();
            seqMiddleEyes.Add(new Sce.PlayStation.HighLevel.GameEngine2D.TintTo(new Sce.PlayStation.Core.Vector4(1f, 1f, 1f, 1f), 2f));
            seqMiddleEyes.Add(new Sce.PlayStation.HighLevel.GameEngine2D.DelayTime(5f));
            seqMiddleEyes.Add(new Sce.PlayStation.HighLevel.GameEngine2D.TintTo(new Sce.PlayStation.Core.Vector4(1f, 1f, 1f, 0f), 2f));

            _spriteLeftEyes.RunAction(seqLeftEyes);
            _spriteRightEyes.RunAction(seqRightEyes);
            _spriteMiddleEyes.RunAction(seqMiddleEyes);

            Sce.PlayStation.HighLevel.GameEngine2D.Scheduler.Instance.Schedule(this, TurnEyesOn, 5f, false);
        }

        private void Shoot()
        {
            GameState.Instance.soundPlayerBazooka.Play();

            // The gun angle is in radians; the bullet takes degrees.
            EnemyBullet bulletLeft = new EnemyBullet(_spriteLeftGun.Angle * 57.2957795f); // 57.2957795 is 180 by pie
            // Unit vector along the barrel; scaled to 52 unscaled pixels it puts the bullet at the
            // gun tip, so an angle of minus a quarter turn gives an offset of (0, -52) at BgScale
            // 1.
            var vLeft = new Sce.PlayStation.Core.Vector2(Sce.PlayStation.Core.FMath.Cos(_spriteLeftGun.Angle), Sce.PlayStation.Core.FMath.Sin(_spriteLeftGun.Angle));
            vLeft = vLeft.Normalize() * (52 * GameState.Instance.BgScale);
            bulletLeft.Position = _spriteLeftGun.Position + vLeft;
            // Layer 3 draws bullets above the guns on layer 2, and adding them to EnemyBullets as
            // well as the scene is how the engine sees them.
            GameEngine.Instance.World.AddChild(bulletLeft, 3);
            GameEngine.Instance.EnemyBullets.Add(bulletLeft);

            EnemyBullet bulletRight = new EnemyBullet(_spriteRightGun.Angle * 57.2957795f); // 57.2957795 is 180 by pie
            var vRight = new Sce.PlayStation.Core.Vector2(Sce.PlayStation.Core.FMath.Cos(_spriteRightGun.Angle), Sce.PlayStation.Core.FMath.Sin(_spriteRightGun.Angle));
            vRight = vRight.Normalize() * (52 * GameState.Instance.BgScale);
            bulletRight.Position = _spriteRightGun.Position + vRight;
            GameEngine.Instance.World.AddChild(bulletRight, 3);
            GameEngine.Instance.EnemyBullets.Add(bulletRight);
        }

        /// <summary>
        /// Starting a burst reschedules this callback at the in-burst interval; later shots in the
        /// burst fire without rescheduling, because the callback keeps being called at that
        /// interval. With defaults: the first call sets a 1 s interval and shoots (count 1), seven
        /// more calls shoot up to count 8, and the ninth call resets and waits 2 s before the next
        /// burst starts.
        /// </summary>
        private void Attack(float dt)
        {
            if (_shootCounter < _shootNumTimes)
            {
                if (!_isShooting)
                {
                    Sce.PlayStation.HighLevel.GameEngine2D.Scheduler.Instance.Unschedule(this, Attack);
                    Sce.PlayStation.HighLevel.GameEngine2D.Scheduler.Instance.Schedule(this, Attack, _delayBetweenShooting, false);

                    _isShooting = true;
                }
                Shoot();
                _shootCounter++;
            }
            else
            {
                // Ends the burst and switches to the longer pause; the counter and flag reset so
                // the next call is treated as a new burst.
                Sce.PlayStation.HighLevel.GameEngine2D.Scheduler.Instance.Unschedule(this, Attack);

                _shootCounter = 0;
                _isShooting = false;

                Sce.PlayStation.HighLevel.GameEngine2D.Scheduler.Instance.Schedule(this, Attack, _delayShootingRound, false);
            }
        }

        /// <summary>
        /// Replaces the burst pattern at once: the pending attack is cancelled and a new burst
        /// starts on the next scheduler tick with the new values.
        /// </summary>
        private void SetAttackSettings(float delayBetweenShooting, float delayShootingRound, int shootNumTimes)
        {
            Sce.PlayStation.HighLevel.GameEngine2D.Scheduler.Instance.Unschedule(this, Attack);

            _delayBetweenShooting = delayBetweenShooting;
            _delayShootingRound = delayShootingRound;
            _shootNumTimes = shootNumTimes;
            _shootCounter = 0;
            _isShooting = false;

            Sce.PlayStation.HighLevel.GameEngine2D.Scheduler.Instance.Schedule(this, Attack, 0f, false);
        }

        void SetAttackSettings()
        {
            // Only exact values match; health above 900 keeps the constructor defaults, and below
            // 500 the last pattern stays. At 600 the boss fires 10 shots 0.14 s apart.
            if (Health == 900)
            {
                SetAttackSettings(0.25f, 2f, 2);
            }
            else if(Health == 800)
            {
                SetAttackSettings(0.25f, 2f, 4);
            }
            else if (Health == 700)
            {
                SetAttackSettings(0.25f, 2f, 6);
            }
            else if (Health == 600)
            {
                SetAttackSettings(0.14f, 2f, 10);
            }
            else if (Health == 500)
            {
                SetAttackSettings(0.5f, 3f, 6);
            }
        }

        public override void TakeDamage(float damage)
        {
            Flash();

            // Health drops one point per pass, even for fractional damage: 2.5 removes 3 points,
            // while 0 or a negative value removes none but still flashes. Checking settings on
            // every point means a big hit that jumps several thresholds applies each one in turn
            // and ends on the lowest. Health can end below zero.
            while (damage > 0)
            {
                Health -= 1;

                damage--;

                SetAttackSettings();
            }

            // Health exactly 0 counts as death, so only the explosion sound plays, not the hit
            // sound.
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

        /// <summary>
        /// Called every 0.1 seconds; frames 01 and 02 alternate, since the counter wraps back to 1
        /// when it reaches 3.
        /// </summary>
        void FinalBossFireAnimation(float dt)
        {
            // While the white hit frame shows, the tile is not changed, but _frameNum still
            // advances so the restore in FlashEnemyWhite picks up the current frame.
            if (!_isFlashingWhite)
            {
                TileIndex2D = _finalBossFrames.GetFrame(string.Format("{0}{1:d2}", _alienTypeName, _frameNum)).TileIndex2D;
            }

            _frameNum += 1;

            if (_frameNum >= 3)
                _frameNum = 1;
        }

        /// <summary>
        /// Two calls make one flash: the first shows the white version of the current frame and
        /// sets itself up 0.05 s later, and the second restores the normal frame and unschedules
        /// itself.
        /// </summary>
        private void FlashEnemyWhite(float dt)
        {
            if (!_isWhite)
            {
                Sce.PlayStation.HighLevel.GameEngine2D.Scheduler.Instance.Unschedule(this, FlashEnemyWhite);

                TileIndex2D = _finalBossFrames.GetFrame(string.Format("{0}{1:d2}", _alienTypeName + "W", _frameNum)).TileIndex2D;
                _isWhite = true;
                _isFlashingWhite = true;
                Sce.PlayStation.HighLevel.GameEngine2D.Scheduler.Instance.Schedule(this, FlashEnemyWhite, 0.05f, false);
            }
            else
            {
                TileIndex2D = _finalBossFrames.GetFrame(string.Format("{0}{1:d2}", _alienTypeName, _frameNum)).TileIndex2D;
                _isWhite = false;
                _isFlashingWhite = false;
                Sce.PlayStation.HighLevel.GameEngine2D.Scheduler.Instance.Unschedule(this, FlashEnemyWhite);
            }
        }

        override public void Flash()
        {
            // Wait until current animation cycle is complete
            if (_isWhite)
                return;

            // Interval 0 starts the white frame on the next scheduler tick.
            Sce.PlayStation.HighLevel.GameEngine2D.Scheduler.Instance.Schedule(this, FlashEnemyWhite, 0f, false);
        }
    }
}
