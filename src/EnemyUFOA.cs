/*
 * Implements a UFO enemy that flies horizontally and is driven one step at a time through Tick.
 * SetUpUFO must run after construction: it places the UFO just outside the left or right edge on
 * one of ten rows, then picks a speed whose sign depends on that position, then picks a movement
 * pattern whose sign depends on that speed. Each pattern either crosses the screen or turns back
 * at one limit, and it sets ISDead once the UFO passes the other limit. A repeating 0.1-second
 * timer animates frames 1 and 2. Flash swaps in the "W" frame set for two short timer ticks.
 */
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace EarthAssault
{
    public class EnemyUFOA : Enemy
    {

        /// <summary>
        /// The hitbox is 64 by 26 units centred on Position, scaled by BgScale.
        /// </summary>
        public override Bounds2 CollisionRect
        {
            get
            {
                Sce.PlayStation.Core.Vector2 bottomLeft = new Sce.PlayStation.Core.Vector2(Position.X - (32f * GameState.Instance.BgScale), Position.Y - (13f * GameState.Instance.BgScale));
                Sce.PlayStation.Core.Vector2 topRight = new Sce.PlayStation.Core.Vector2(Position.X + (32f * GameState.Instance.BgScale), Position.Y + (13f * GameState.Instance.BgScale));
                return new Bounds2(bottomLeft, topRight);
            }
        }

        public int MovementType
        {
            get { return _movementType; }
            set { _movementType = value; }
        }
        
        /// <summary>
        /// 0 makes Tick do nothing, and values 1 to 5 select Movement1 to Movement5. The
        /// constructor leaves this at 0 until SetUpUFO picks a value.
        /// </summary>
        private int _movementType;

        public EnemyUFOA(string alienTypeName)
        {
            _alienTypeName = alienTypeName;
            _isFlashingWhite = false;
            _isWhite = false;

            // Frame names are the type name followed by a two-digit frame number. For example,
            // type "X" at frame 1 becomes "X01".
            TextureInfo = GameEngine.Instance.UFOAFrames.GetFrame(string.Format("{0}{1:d2}", _alienTypeName, _frameNum)).TextureInfo;
            TileIndex2D = GameEngine.Instance.UFOAFrames.GetFrame(string.Format("{0}{1:d2}", _alienTypeName, _frameNum)).TileIndex2D;
            Quad.S = GameEngine.Instance.UFOAFrames.GetFrame(string.Format("{0}{1:d2}", _alienTypeName, _frameNum)).Quad.S;

            CenterSprite();
            Scale = new Sce.PlayStation.Core.Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);

            // Points and gold are computed once here, not on each hit.
            _points = enemyPointsValue();
            _gold = enemyGoldValue();

            MovementType = 0;

            // Repeats every 0.1 seconds for the life of the sprite.
            Scheduler.Instance.Schedule(this, UFOAAnimation, 0.1f, true);
        }

        ~EnemyUFOA()
        {

        }

        /// <summary>
        /// Cycles frames 1, 2, 1, 2 and so on. It skips the tile change while the white flash is
        /// showing so the flash frame is not overwritten, but the frame counter still advances.
        /// </summary>
        private void UFOAAnimation(float dt)
        {
            if(!_isFlashingWhite)
                TileIndex2D = GameEngine.Instance.UFOAFrames.GetFrame(string.Format("{0}{1:d2}", _alienTypeName, _frameNum)).TileIndex2D;
            _frameNum++;
            if (_frameNum >= 3)
                _frameNum = 1;
        }

        /// <summary>
        /// The first call shows the matching white frame, named with a "W" suffix after the type.
        /// The next call restores the normal frame and unschedules itself, so one flash covers two
        /// 0.05-second ticks.
        /// </summary>
        private void FlashEnemyWhite(float dt)
        {
            if (!_isWhite)
            {
                TileIndex2D = GameEngine.Instance.UFOAFrames.GetFrame(string.Format("{0}{1:d2}", _alienTypeName + "W", _frameNum)).TileIndex2D;
                _isWhite = true;
                _isFlashingWhite = true;

            }
            else
            {
                TileIndex2D = GameEngine.Instance.UFOAFrames.GetFrame(string.Format("{0}{1:d2}", _alienTypeName, _frameNum)).TileIndex2D;
                _isWhite = false;
                _isFlashingWhite = false;
                Scheduler.Instance.Unschedule(this, FlashEnemyWhite);
            }
        }

        public override void Flash()
        {
            Scheduler.Instance.Schedule(this, FlashEnemyWhite, 0.05f);
        }

        /// <summary>
        /// Advances the UFO by one step of its current pattern. The caller decides how often this
        /// runs.
        /// </summary>
        public void Tick()
        {
            if (MovementType == 1)
                Movement1();
            else if (MovementType == 2)
                Movement2();
            else if (MovementType == 3)
                Movement3();
            else if (MovementType == 4)
                Movement4();
            else if (MovementType == 5)
                Movement5();
        }

        /// <summary>
        /// Moves straight across and dies 40 scaled units beyond either edge. The UFO spawns 30
        /// units outside an edge, so only the far limit is reached.
        /// </summary>
        public void Movement1()
        {
            float xLimit = GameEngine.Instance.Camera.CalcBounds().Center.X + GameState.Instance.BgWidth / 2 + 40 * GameState.Instance.BgScale;
            float xLimit02 = GameEngine.Instance.Camera.CalcBounds().Center.X - GameState.Instance.BgWidth / 2 - 40 * GameState.Instance.BgScale;

            float newX = Position.X + _speed;
            Position = new Sce.PlayStation.Core.Vector2(newX, Position.Y);

            if (Position.X >= xLimit)
                ISDead = true;
            else if (Position.X <= xLimit02)
                ISDead = true;
        }

        /// <summary>
        /// Used for leftward UFOs, which have negative speed. The UFO turns around 40 units inside
        /// the left edge, then flies right until it passes 40 units beyond the right edge.
        /// </summary>
        public void Movement2()
        {
            float xLimit = GameEngine.Instance.Camera.CalcBounds().Center.X + GameState.Instance.BgWidth / 2 + 40 * GameState.Instance.BgScale;
            float xLimit02 = GameEngine.Instance.Camera.CalcBounds().Center.X - GameState.Instance.BgWidth / 2 + 40 * GameState.Instance.BgScale;

            float newX = Position.X + _speed;
            Position = new Sce.PlayStation.Core.Vector2(newX, Position.Y);

            if (Position.X >= xLimit)
                ISDead = true;
            else if (Position.X <= xLimit02)
                _speed = -_speed;
        }

        /// <summary>
        /// Mirror of Movement2 for rightward UFOs. The UFO turns back 40 units inside the right
        /// edge and dies 40 units beyond the left edge.
        /// </summary>
        public void Movement3()
        {
            float xLimit = GameEngine.Instance.Camera.CalcBounds().Center.X + GameState.Instance.BgWidth / 2 - 40 * GameState.Instance.BgScale;
            float xLimit02 = GameEngine.Instance.Camera.CalcBounds().Center.X - GameState.Instance.BgWidth / 2 - 40 * GameState.Instance.BgScale;

            float newX = Position.X + _speed;
            Position = new Sce.PlayStation.Core.Vector2(newX, Position.Y);

            if (Position.X >= xLimit)
                _speed = -_speed;
            else if (Position.X <= xLimit02)
                ISDead = true;
        }

        /// <summary>
        /// A leftward UFO reverses at the camera centre, then exits past the right edge.
        /// </summary>
        public void Movement4()
        {
            float xLimit = GameEngine.Instance.Camera.CalcBounds().Center.X + GameState.Instance.BgWidth / 2 + 40 * GameState.Instance.BgScale;
            float xLimit02 = GameEngine.Instance.Camera.CalcBounds().Center.X;

            float newX = Position.X + _speed;
            Position = new Sce.PlayStation.Core.Vector2(newX, Position.Y);

            if (Position.X >= xLimit)
                ISDead = true;
            else if (Position.X <= xLimit02)
                _speed = -_speed;
        }

        /// <summary>
        /// A rightward UFO reverses at the camera centre, then exits past the left edge.
        /// </summary>
        public void Movement5()
        {
            float xLimit = GameEngine.Instance.Camera.CalcBounds().Center.X;
            float xLimit02 = GameEngine.Instance.Camera.CalcBounds().Center.X - GameState.Instance.BgWidth / 2 - 40f * GameState.Instance.BgScale;

            float newX = Position.X + _speed;
            Position = new Sce.PlayStation.Core.Vector2(newX, Position.Y);

            if(Position.X >= xLimit)
                _speed = -_speed;
            else if (Position.X <= xLimit02)
                ISDead = true;
        }

        public float PickXPosition()
        {
            // Next(1, 3) yields 1 or 2, which picks a spawn point 30 scaled units outside the left
            // or the right edge.
            int xPos = GameEngine.Instance.EARand.Next(1, 3);

            if (xPos == 1)
                return GameEngine.Instance.Camera.CalcBounds().Center.X - (GameState.Instance.BgWidth / 2) - 30f * GameState.Instance.BgScale;
            
            return GameEngine.Instance.Camera.CalcBounds().Center.X + (GameState.Instance.BgWidth / 2) + 30f * GameState.Instance.BgScale;         
        }

        public float PickYPosition()
        {
            // Next(1, 11) yields 1 to 10, which picks one of ten rows from 455 down to 185 in
            // steps of 30. For example, 3 gives 395 × BgScale + ScreenOffsetY.
            int yPos = GameEngine.Instance.EARand.Next(1, 11);

            if (yPos == 1)
                return 455f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY;
            if (yPos == 2)
                return 425f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY;
            if (yPos == 3)
                return 395f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY;
            if (yPos == 4)
                return 365f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY;
            if (yPos == 5)
                return 335f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY;
            if (yPos == 6)
                return 305f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY;
            if (yPos == 7)
                return 275f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY;
            if (yPos == 8)
                return 245f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY;
            if (yPos == 9)
                return 215f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY;

            return 185f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY;
        }

        public int PickSpeed()
        {
            // Yields 2 to 5. The value is negated when the UFO sits right of the right edge so it
            // flies left, which means Position must already be set.
            int speed = GameEngine.Instance.EARand.Next(2, 6);
            if (Position.X > GameEngine.Instance.Camera.CalcBounds().Center.X + GameState.Instance.BgWidth / 2)
                speed = -speed;
            return speed;
        }

        public int PickMovementType()
        {
          int returnValue;
          int pickValue = GameEngine.Instance.EARand.Next(1, 4);

          // A leftward UFO gets pattern 1, 2 or 4, and a rightward one gets 1, 3 or 5. This way
          // any turn-back limit lies ahead of the UFO's direction of travel.
          if (_speed < 0)
          {
              if (pickValue == 1)
                  returnValue = 1;
              else if (pickValue == 2)
                  returnValue = 2;
              else
                  returnValue = 4;
          }
          else
          {
              if (pickValue == 1)
                  returnValue = 1;
              else if (pickValue == 2)
                  returnValue = 3;
              else
                  returnValue = 5;
          }

          return returnValue;
        }

        public void SetUpUFO()
        {
            // The order is required: PickSpeed reads the new Position, and PickMovementType reads
            // the new _speed.
            Position = new Sce.PlayStation.Core.Vector2(PickXPosition(), PickYPosition());
            _speed = PickSpeed();
            MovementType = PickMovementType();
        }
    }
}
