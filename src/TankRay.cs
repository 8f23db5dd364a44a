/*
 * Implements the lightning ray sprite, which loops through five animation frames every 0.1
 * seconds. On each update it snaps to a fixed scaled offset from the player's tank. When the level
 * finishes or the game ends, it removes itself from the world. Its visibility is switched from
 * outside.
 */
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

using Sce.PlayStation.Core;

namespace EarthAssault
{
    public class TankRay : SpriteTile
    {
        private int _frameNum = 1;

        /// <summary>
        /// The hitbox is a tall, narrow box about 13 by 379 scaled units around Position. It
        /// reaches slightly further down and left than up and right.
        /// </summary>
        public Bounds2 CollisionRect
        {
            get
            {
                Sce.PlayStation.Core.Vector2 bottomLeft = new Sce.PlayStation.Core.Vector2(Position.X - (6f * GameState.Instance.BgScale), Position.Y - (190f * GameState.Instance.BgScale));
                Sce.PlayStation.Core.Vector2 topRight = new Sce.PlayStation.Core.Vector2(Position.X + (7f * GameState.Instance.BgScale), Position.Y + (189f * GameState.Instance.BgScale));
                return new Bounds2(bottomLeft, topRight);
            }
        }

        public TankRay()
        {
            TextureInfo = GameEngine.Instance.TankRayFrames.GetFrame(string.Format("{0}{1:d2}", "tankRay", _frameNum)).TextureInfo;
            TileIndex2D = GameEngine.Instance.TankRayFrames.GetFrame(string.Format("{0}{1:d2}", "tankRay", _frameNum)).TileIndex2D;
            Quad.S = GameEngine.Instance.TankRayFrames.GetFrame(string.Format("{0}{1:d2}", "tankRay", _frameNum)).Quad.S;

            CenterSprite();
            Scale = new Sce.PlayStation.Core.Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
            // Places the ray at its follow offset right away, 38 units left of and 222 units above
            // the player, so it starts aligned before its first update.
            Position = new Vector2(GameEngine.Instance.PlayerOne.Position.X - (38f * GameState.Instance.BgScale), GameEngine.Instance.PlayerOne.Position.Y + (222f * GameState.Instance.BgScale));

            ScheduleUpdate(1);
            RegisterDisposeOnExitRecursive();

            Scheduler.Instance.Schedule(this, PlayTankRayAnimation, 0.1f, true);
        }

        ~TankRay()
        {

        }

        /// <summary>
        /// Shows frames 1 to 5, then wraps back to 1.
        /// </summary>
        public void PlayTankRayAnimation(float dt)
        {
            TileIndex2D = GameEngine.Instance.TankRayFrames.GetFrame(string.Format("{0}{1:d2}", "tankRay", _frameNum)).TileIndex2D;
            _frameNum++;
            if (_frameNum >= 6)
            {
                _frameNum = 1;
            }
        }

        public override void Update(float dt)
        {
            // Removing with cleanup ends this sprite's updates. Otherwise it keeps tracking the
            // player every frame.
            if(GameEngine.Instance.LevelFinished || GameEngine.Instance.GameOver)
                GameEngine.Instance.World.RemoveChild(this, true);
            else
            {
                Position = new Vector2(GameEngine.Instance.PlayerOne.Position.X - (38f * GameState.Instance.BgScale), GameEngine.Instance.PlayerOne.Position.Y + (222f * GameState.Instance.BgScale));
                base.Update(dt);
            }
        }
    }
}
