/*
 * A bonus UFO enemy that cycles between two sprite frames from the shared UFO frame set and
 * briefly switches to a white tile when flashed. The constructor sets the starting frame, scale,
 * points and gold, then registers BonusUFOAnimation with the scheduler. Flash registers
 * FlashEnemyWhite, and both callbacks share _isFlashingWhite so the animation does not overwrite
 * the white tile during a flash.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace EarthAssault
{
    public class EnemyBonusUFO : Enemy
    {
        /// <summary>
        /// Hit box is a 64 by 26 design-unit rectangle centred on Position and scaled by BgScale;
        /// at BgScale 1.5 it spans 96 by 39.
        /// </summary>
        public override Bounds2 CollisionRect
        {
            get
            {
                Vector2 min = new Vector2(Position.X - 32 * GameState.Instance.BgScale, 
                    Position.Y - 13 * GameState.Instance.BgScale);

                Vector2 max = new Vector2(Position.X + 32 * GameState.Instance.BgScale,
                    Position.Y + 13 * GameState.Instance.BgScale);

                return new Bounds2(min, max);
            }
        }
        public EnemyBonusUFO(string alienTypeName)
        {
            _alienTypeName = alienTypeName;
            _isFlashingWhite = false;
            _isWhite = false;

            // Frame keys are the type name followed by the frame number padded to two digits, so
            // frame 1 looks up the name plus "01".
            TextureInfo = GameEngine.Instance.UFOAFrames.GetFrame(String.Format("{0}{1:d2}", 
                _alienTypeName, _frameNum)).TextureInfo;

            TileIndex2D = GameEngine.Instance.UFOAFrames.GetFrame(String.Format("{0}{1:d2}", 
                _alienTypeName, _frameNum)).TileIndex2D;

            Quad.S = GameEngine.Instance.UFOAFrames.GetFrame(String.Format("{0}{1:d2}", 
                _alienTypeName, _frameNum)).Quad.S;

            CenterSprite();

            Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);

            _points = enemyPointsValue();
            _gold = enemyGoldValue();

            Scheduler.Instance.Schedule(this, BonusUFOAnimation, 0.1f, true);
        }

        ~EnemyBonusUFO()
        {

        }

        private void BonusUFOAnimation(float dt)
        {
            if (!_isFlashingWhite)
            {
                TileIndex2D = GameEngine.Instance.UFOAFrames.GetFrame(String.Format("{0}{1:d2}",
                    _alienTypeName, _frameNum)).TileIndex2D;
            }

            // The frame number cycles 1, 2, 1, 2 because reaching 3 wraps it back to 1. It keeps
            // advancing during a flash, so the restored tile matches the current frame.
            _frameNum += 1;

            if (_frameNum >= 3)
                _frameNum = 1;
        }

        /// <summary>
        /// The first call shows the white tile of the current frame, keyed by the name plus "W".
        /// The next call restores the normal tile and unschedules itself.
        /// </summary>
        private void FlashEnemyWhite(float dt)
        {
            if (!_isWhite)
            {
                TileIndex2D = GameEngine.Instance.UFOAFrames.GetFrame(String.Format("{0}{1:d2}",
                   _alienTypeName + "W", _frameNum)).TileIndex2D;

                _isWhite = true;
                _isFlashingWhite = true;
            }
            else
            {
                TileIndex2D = GameEngine.Instance.UFOAFrames.GetFrame(String.Format("{0}{1:d2}",
                    _alienTypeName, _frameNum)).TileIndex2D;

                _isWhite = false;
                _isFlashingWhite = false;

                Scheduler.Instance.Unschedule(this, FlashEnemyWhite);
            }
        }

        public override void Flash()
        {
            Scheduler.Instance.Schedule(this, FlashEnemyWhite, 0.05f, false);
        }
    }
}
