/*
 * Drives the player's tank: a SpriteTile that moves left and right inside the screen from d-pad
 * and analog input, fires a bullet plus a muzzle flash on Cross, and keeps optional add-ons placed
 * beside it. The constructor loads the tank and muzzle-flash sheets and schedules a walk-cycle
 * timer. Initialize must run after the tank is positioned and before Update, because Update,
 * UpdateAddOnsPosition and the fire path dereference every add-on whose GameState flag is set.
 * TankCannonFireAnimation plays eight flash frames while following the tank, then marks itself
 * inactive so the tank's Update removes it from the world.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;

namespace EarthAssault
{
    public class Player : SpriteTile
    {
        private AnimationDictionary _playerAnimationFrames;

        public AnimationDictionary PlayerFrames
        {
            get{
                return _playerAnimationFrames;
            }
        }
            
        private AnimationDictionary _cannonFireFrames;

        public AnimationDictionary CannonFireFrames
        {
            get{
                return _cannonFireFrames;
            }
        }

        /// <summary>
        /// Muzzle-flash nodes spawned by firing. Update walks this list to take finished ones out
        /// of the world.
        /// </summary>
        public List<Node> cannonFireExplosions = new List<Node> ();

        /// <summary>
        /// Each add-on field is set only if its GameState flag was on when Initialize ran;
        /// otherwise it stays null.
        /// </summary>
        private TankAddOn addOn01;
        private TankAddOn addOn02;
        private TankAddOn addOn03;
        private TankAddOn addOn04;

        //Rects for Player Collision Detection
        public Bounds2 CollisionRectTop
        { 
            get
            {
                // Spans 50 units left to 9 right of the centre and 10 down to 10 up, all scaled by
                // BgScale. The movement limits in Update use the same 50 and 9, so this box stays
                // inside the screen horizontally.
                Vector2 LocPos = new Vector2 (Position.X - 50f * GameState.Instance.BgScale, Position.Y - 10f * GameState.Instance.BgScale);
                Vector2 UpPos = new Vector2 (Position.X + 9f * GameState.Instance.BgScale, Position.Y + 10f * GameState.Instance.BgScale);
                return new Bounds2 (LocPos, UpPos);
            }
        }
        public Bounds2 CollisionRectBottom
        { 
            get
            {
                // Wider, lower box: 61 units either side of the centre, from 33 to 9 below it,
                // scaled by BgScale.
                Vector2 LocPos = new Vector2 (Position.X - 61f * GameState.Instance.BgScale, Position.Y - 33f * GameState.Instance.BgScale);
                Vector2 UpPos = new Vector2 (Position.X + 61f * GameState.Instance.BgScale, Position.Y - 9f * GameState.Instance.BgScale);
                return new Bounds2 (LocPos, UpPos);
            }
        }

        //Tank Add-Ons
        private List<TankAddOn> _tankAddOns = new List<TankAddOn> ();

        public List<TankAddOn> TankAddOns
        {
            get { return _tankAddOns; }
        }

        //Player Current Status
        private bool _isActive;
        public bool IsActive
        {
            get { return _isActive; }
            set { _isActive = value;}
        }

        private int speed;

        public Player ()
        {

            // Pixels moved per input scale with screen width, 6 at a width of 960. BgWidth 1280
            // gives 1280*6/960 = 8, and 544 gives 3.4, which rounds to 3.
            speed = (int)System.Math.Round (GameState.Instance.BgWidth * 6 / 960f, 0, MidpointRounding.AwayFromZero);
            IsActive = true;

            // The tank sheet is 1 column by 2 rows of 128-pixel frames. The muzzle-flash sheet is
            // 2 by 4 cells of 64 pixels, matching the eight cannonFire frames.
            _playerAnimationFrames = new AnimationDictionary ("/Application/resources/tankFrames.xml", "/Application/resources/tankFrames.png", 1, 2, 128, 128);
            _cannonFireFrames = new AnimationDictionary ("/Application/resources/cannonFireFrames.xml", "/Application/resources/cannonFireFrames.png", 2, 4, 64, 64);

            // Copies texture, cell and size from a throwaway tile for the first walk frame, so the
            // tank itself shows that frame.
            TextureInfo = _playerAnimationFrames.GetFrame ("tankMove01").TextureInfo;
            TileIndex2D = _playerAnimationFrames.GetFrame ("tankMove01").TileIndex2D;
            Quad.S = _playerAnimationFrames.GetFrame ("tankMove01").Quad.S;

            // Centering makes Position the tank's middle, which every scaled offset in this class
            // is measured from.
            CenterSprite ();
            Scale = new Vector2 (GameState.Instance.BgScale, GameState.Instance.BgScale);

            // Advances the walk cycle every 0.2 seconds, independently of Update.
            Scheduler.Instance.Schedule (this, PlayPlayerAnimation, 0.2f, false);

            RegisterDisposeOnExitRecursive();
        }

        ~Player()
        {
            // Releases both frame sheets, detaches every listed add-on from the world, then cleans
            // up the sprite itself.
            _playerAnimationFrames.CleanUpAnimationDictionary ();
            _playerAnimationFrames = null;
            _cannonFireFrames.CleanUpAnimationDictionary ();
            _cannonFireFrames = null;

            cannonFireExplosions.Clear ();

            foreach (TankAddOn addOn in _tankAddOns) 
            {
                GameEngine.Instance.World.RemoveChild (addOn, true);
            }

            addOn01 = null;
            addOn02 = null;
            addOn03 = null;
            addOn04 = null;

            _tankAddOns.Clear ();

            Cleanup ();
        }

        /// <summary>
        /// Detaches and forgets the add-ons but leaves both frame sheets loaded.
        /// </summary>
        public void CleanUpPlayer() 
        {
            cannonFireExplosions.Clear ();

            foreach (TankAddOn addOn in _tankAddOns) 
            {
                GameEngine.Instance.World.RemoveChild (addOn, true);
            }

            addOn01 = null;
            addOn02 = null;
            addOn03 = null;
            addOn04 = null;

            _tankAddOns.Clear ();
        }

        public void Initialize()
        {
			if (GameState.Instance.TankAddOn01)
			{
                addOn01 = new TankAddOn("tankAddOn01.png", 3, 51f, 76f, 3f, 15f, false, 0f, 0f, 0f, 0f);
                // Each add-on sits at a fixed offset from the tank centre, scaled by BgScale.
                // UpdateAddOnsPosition repeats the same offsets, so a change here must be mirrored
                // there.
                addOn01.Position = new Vector2 (Position.X + 49f * GameState.Instance.BgScale, Position.Y + 21f * GameState.Instance.BgScale);
				GameEngine.Instance.World.AddChild (addOn01);
				// Tinting and cleanup iterate this list, so every created add-on has to be added
				// to it.
				_tankAddOns.Add (addOn01);
			}
			if (GameState.Instance.TankAddOn02) 
			{
                addOn02 = new TankAddOn("tankAddOn02.png", 5, -62f, 76f, -3f, 15f, false, 0f, 0f, 0f, 0f);
                addOn02.Position = new Vector2 (Position.X - 59f * GameState.Instance.BgScale, Position.Y + 19f * GameState.Instance.BgScale);
                GameEngine.Instance.World.AddChild (addOn02);
				_tankAddOns.Add (addOn02);
			}
			if (GameState.Instance.TankAddOn03) 
			{
                addOn03 = new TankAddOn("tankAddOn03.png", 3, 51f, 76f, 14f, 15f, true, 23f, 76f, -14f, 15f);
                addOn03.Position = new Vector2 (Position.X + 38f * GameState.Instance.BgScale, Position.Y + 21f * GameState.Instance.BgScale);
                GameEngine.Instance.World.AddChild (addOn03);
                _tankAddOns.Add (addOn03);
			}
			if (GameState.Instance.TankAddOn04) 
			{
                // Built from an image name alone, unlike the other three. This is the add-on that
                // PlayerRay and the fire path use for the ray and the lightning bolt.
                addOn04 = new TankAddOn("tankAddOn04.png");
                addOn04.Position = new Vector2 (Position.X - 40f * GameState.Instance.BgScale, Position.Y + 23f * GameState.Instance.BgScale);
                GameEngine.Instance.World.AddChild (addOn04);
                _tankAddOns.Add (addOn04);
			}
        }

        private void UpdateAddOnsPosition()
        {
            // The flags tested here must match those seen by Initialize, since each branch
            // dereferences the field that Initialize created.
            if (GameState.Instance.TankAddOn01)
            {
                addOn01.Position = new Vector2(Position.X + 49f * GameState.Instance.BgScale, Position.Y + 21f * GameState.Instance.BgScale);
            }
            if (GameState.Instance.TankAddOn02)
            {
                addOn02.Position = new Vector2(Position.X - 59f * GameState.Instance.BgScale, Position.Y + 19f * GameState.Instance.BgScale);
            }
            if (GameState.Instance.TankAddOn03)
            {
                addOn03.Position = new Vector2(Position.X + 38f * GameState.Instance.BgScale, Position.Y + 21f * GameState.Instance.BgScale);
            }
            if (GameState.Instance.TankAddOn04)
            {
                addOn04.Position = new Vector2(Position.X - 40f * GameState.Instance.BgScale, Position.Y + 23f * GameState.Instance.BgScale);
            }
        }

		public override void Update (float dt)
		{
			// After game over, only finished muzzle flashes are removed. Input, movement and
			// base.Update are skipped.
			if (GameEngine.Instance.GameOver) 
			{
				cleanUpCannonFireExplosions ();
			} 
			else 
			{
                //Player Movement
                if ((GameEngine.Instance.PadData.Buttons & GamePadButtons.Left) != 0)
                {
                    // Keeps the centre at least 50 scaled units from the left edge and 9 from the
                    // right edge of the area starting at ScreenOffsetX. With offset 0, width 960
                    // and scale 1, the centre stays within 50..951.
                    float farthestRight = GameState.Instance.BgWidth + GameState.Instance.ScreenOffsetX - 9f * GameState.Instance.BgScale;
                    float farthestLeft = GameState.Instance.ScreenOffsetX + 50f * GameState.Instance.BgScale;
                    float newXPosition = Position.X - speed;
                    newXPosition = FMath.Min(FMath.Max(newXPosition, farthestLeft), farthestRight);

                    Position = new Vector2(newXPosition, Position.Y);
                }

                if ((GameEngine.Instance.PadData.Buttons & GamePadButtons.Right) != 0)
                {
                    float farthestRight = GameState.Instance.BgWidth + GameState.Instance.ScreenOffsetX - 9f * GameState.Instance.BgScale;
                    float farthestLeft = GameState.Instance.ScreenOffsetX + 50f * GameState.Instance.BgScale;
                    float newXPosition = Position.X + speed;
                    newXPosition = FMath.Min(FMath.Max(newXPosition, farthestLeft), farthestRight);

                    Position = new Vector2(newXPosition, Position.Y);
                }

                // Analog motion adds to any d-pad move in the same frame, scaled by stick
                // deflection. AnalogLeftX of -0.5 with speed 6 moves 3 units left.
                if (GameEngine.Instance.PadData.AnalogLeftX != 0f)
                {
                    float farthestRight = GameState.Instance.BgWidth + GameState.Instance.ScreenOffsetX - 9f * GameState.Instance.BgScale;
                    float farthestLeft = GameState.Instance.ScreenOffsetX + 50f * GameState.Instance.BgScale;
                    float newXPosition = Position.X + (GameEngine.Instance.PadData.AnalogLeftX * speed);
                    newXPosition = FMath.Min(FMath.Max(newXPosition, farthestLeft), farthestRight); 

                    Position = new Vector2(newXPosition, Position.Y);
                }

                //Player Action
                if ((GameEngine.Instance.PadData.ButtonsDown & GamePadButtons.Cross) != 0)
                {
                    if (GameEngine.Instance.PlayerRegularBullets.Count < GameState.Instance.MaxRegularBullets)
                    {
                        // Builds a new tile from the muzzle-flash sheet. The animation node takes
                        // it as its child and keeps it at (-22, 76) scaled units from the tank.
                        TankCannonFireAnimation cannonFire = new TankCannonFireAnimation (CannonFireFrames.GetFrame ("cannonFire01"), -22f, 76f, this);
                        GameEngine.Instance.World.AddChild (cannonFire);
                        cannonFireExplosions.Add (cannonFire);

                        PlayerBullet bullet = new PlayerBullet ();
                        bullet.Position = new Vector2 (Position.X - 21f * GameState.Instance.BgScale, Position.Y + 36f * GameState.Instance.BgScale);
                        // The bullet spawns at (-21, 36) scaled units and is added with order -1.
                        // It is tracked in both the general and the regular bullet list; the cap
                        // above counts the regular list.
                        GameEngine.Instance.World.AddChild (bullet, -1);
                        GameEngine.Instance.PlayerBullets.Add (bullet);
                        GameEngine.Instance.PlayerRegularBullets.Add (bullet);

                        // Add-ons 1 to 3 only count the shot here. Add-on 4 fires at once, but
                        // only while the level is still running.
                        if (GameState.Instance.TankAddOn01)
                        {
                            addOn01.IncrementCounterToTriggerBullet ();
                        }
                        if (GameState.Instance.TankAddOn02)
                        {
                            addOn02.IncrementCounterToTriggerBullet ();
                        }
                        if (GameState.Instance.TankAddOn03)
                        {
                            addOn03.IncrementCounterToTriggerBullet ();
                        }

                        if (!GameEngine.Instance.LevelFinished && !GameEngine.Instance.GameOver)
                        {
                            if (GameState.Instance.TankAddOn04)
                            {
                                addOn04.FireLightningBolt ();
                            }
                        }

                        GameState.Instance.soundPlayerTankShot.Play ();
                    }
                }

                // Runs after movement, so the add-ons follow this frame's tank position.
                UpdateAddOnsPosition ();

                cleanUpCannonFireExplosions ();

                base.Update (dt);
			}
		}

		private void cleanUpCannonFireExplosions(){
			// Only detaches finished flashes and their children from the world. The list itself is
			// not modified during the loop.
			foreach (TankCannonFireAnimation cannonFireExplosion in cannonFireExplosions) 
			{
				if (!cannonFireExplosion.IsActive) 
				{
					cannonFireExplosion.RemoveAllChildren (true);
					GameEngine.Instance.World.RemoveChild (cannonFireExplosion, true);
				}
			}
		}

		/// <summary>
		/// Next walk frame number, cycling through 1 and 2.
		/// </summary>
		private int frameNum = 1;
		public void PlayPlayerAnimation(float dt)
		{
			//Quick Fix to stop the animation from taking off, disabling the update call still didn't stop the animation from taking off
			if (GameEngine.Instance.GameOver)
				return;

            if ((GameEngine.Instance.PadData.Buttons & GamePadButtons.Left) != 0)
            {
                // The d2 format pads the number, so frameNum 1 looks up tankMove01. Each active
                // input advances the cycle. Holding Left with the stick deflected steps twice per
                // tick: starting at 1, it shows 01 and then 02, and ends back at 1.
                TileIndex2D = _playerAnimationFrames.GetFrame (string.Format ("{0}{1:d2}", "tankMove", frameNum)).TileIndex2D;
                frameNum++;
                if (frameNum >= 3)
                    frameNum = 1;
            }

            if ((GameEngine.Instance.PadData.Buttons & GamePadButtons.Right) != 0)
            {
                TileIndex2D = _playerAnimationFrames.GetFrame (string.Format ("{0}{1:d2}", "tankMove", frameNum)).TileIndex2D;
                frameNum++;
                if (frameNum >= 3)
                    frameNum = 1;
            }

            if (GameEngine.Instance.PadData.AnalogLeftX != 0f)
            {
                TileIndex2D = _playerAnimationFrames.GetFrame (string.Format ("{0}{1:d2}", "tankMove", frameNum)).TileIndex2D;
                frameNum++;
                if (frameNum >= 3)
                    frameNum = 1;
            }
        }

        //Player has been hit, change tint and do an explosion
        private void TintPlayerRed(float alpha)
        {
            // Applies a red tint with the given alpha to the tank and to every listed add-on.
            Color = new Vector4(1.0f, 0.0f, 0.0f, alpha);
            foreach (TankAddOn addOn in _tankAddOns)
            {
                addOn.Color = new Vector4(1.0f, 0.0f, 0.0f, alpha);
            }
        }

        public void DisplayPlayerExplosion()
        {
            // Flashes red at full, 0.75, full and 0.5 alpha, 0.2 seconds apart, then hides the
            // tank at alpha 0. With the final 0.8-second wait, the sequence lasts 1.6 seconds.
            Sequence seq = new Sequence();
            seq.Add(new CallFunc(() => TintPlayerRed(1.0f)));
            seq.Add(new DelayTime(0.2f));
            seq.Add(new CallFunc(() => TintPlayerRed(0.75f)));
            seq.Add(new DelayTime(0.2f));
            seq.Add(new CallFunc(() => TintPlayerRed(1.0f)));
            seq.Add(new DelayTime(0.2f));
            seq.Add(new CallFunc(() => TintPlayerRed(0.5f)));
            seq.Add(new DelayTime(0.2f));
            seq.Add(new CallFunc(() => TintPlayerRed(0.0f)));
            seq.Add(new DelayTime(0.8f));
            RunAction(seq);

           // Nine fixed offsets around the tank centre, not scaled by BgScale.
           List<Vector2> ExplosionPos = new List<Vector2>{
                new Vector2 (Position.X -  3f,  Position.Y - 12f),
                new Vector2 (Position.X + 38f,  Position.Y -  5f),
                new Vector2 (Position.X + 34f,  Position.Y - 31f),
                new Vector2 (Position.X - 41f,  Position.Y - 24f),
                new Vector2 (Position.X - 27f,  Position.Y +  7f),
                new Vector2 (Position.X -  7f,  Position.Y - 38f),
                new Vector2 (Position.X +  9f,  Position.Y + 15f),
                new Vector2 (Position.X + 53f,  Position.Y - 21f),
                new Vector2 (Position.X - 12f,  Position.Y - 22f),
            };
            // Each explosion gets 0.25 seconds more delay than the one before, so the ninth starts
            // at 2.0 seconds.
            float Delay = 0;

            foreach (Vector2 pos in ExplosionPos)
            {
                Explosion exp = new Explosion (Delay);
                exp.Position = pos;
                Delay += 0.25f;
            }

            ExplosionPos.Clear ();
        }

        //Add-On Methods
        public TankRay PlayerRay()
        {
            // Returns null unless the ray add-on flag is set.
            if (GameState.Instance.TankAddOn04) 
            {
                return addOn04.TankRaySprite;
            }
            return null;
        }
    }

    public class TankCannonFireAnimation : Node
    {
        private SpriteTile _cannonFireSprite;

        /// <summary>
        /// Held so the flash can follow the tank and read frames from its CannonFireFrames sheet.
        /// </summary>
        private Player _refToPlayerTank;

        private bool _isActive;
        public bool IsActive
        {
            get{ return _isActive;}
        }

        private float _xOffset;
        private float _yOffset;

        private int frameNum = 1;

        public TankCannonFireAnimation (SpriteTile cannonFireSprite, float xOffset, float yOffset, Player refToPlayerTank)
        {
            _refToPlayerTank = refToPlayerTank;
            _xOffset = xOffset;
            _yOffset = yOffset;

            _cannonFireSprite = cannonFireSprite;
            // Centered so the offset from the tank centre places the flash's centre.
            _cannonFireSprite.CenterSprite ();

            _cannonFireSprite.Position = new Vector2 (_refToPlayerTank.Position.X + _xOffset * GameState.Instance.BgScale, _refToPlayerTank.Position.Y + _yOffset * GameState.Instance.BgScale);
            _cannonFireSprite.Scale = new Vector2 (GameState.Instance.BgScale, GameState.Instance.BgScale);
            AddChild (_cannonFireSprite);

            _isActive = true;

            // Enables Update, which re-pins the sprite to the tank every frame.
            ScheduleUpdate (1);

            // Frame timer of 0.04 seconds per frame; eight frames take about 0.32 seconds.
            Scheduler.Instance.Schedule (this, PlayCannonFireAnimation, 0.04f, false);
            RegisterDisposeOnExitRecursive();
        }

        ~TankCannonFireAnimation()
        {
            _cannonFireSprite.Cleanup();
        }

        public override void Update (float dt)
        {
            _cannonFireSprite.Position = new Vector2 (_refToPlayerTank.Position.X + _xOffset * GameState.Instance.BgScale, _refToPlayerTank.Position.Y + _yOffset * GameState.Instance.BgScale);
            base.Update (dt);
        }

        public void PlayCannonFireAnimation(float dt)
        {
            _cannonFireSprite.TileIndex2D = _refToPlayerTank.CannonFireFrames.GetFrame (string.Format ("{0}{1:d2}", "cannonFire", frameNum)).TileIndex2D;
            frameNum++;
            // Shows frames cannonFire01 to 08. Once 08 is set the counter reaches 9, the timer
            // stops, and IsActive turns false so the tank's cleanup removes this node.
            if (frameNum >= 9)
            {
                Scheduler.Instance.Unschedule (this, PlayCannonFireAnimation);
                _isActive = false;
            }
        }

    }
}
