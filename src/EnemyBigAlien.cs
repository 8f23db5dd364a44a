/*
 * Draws and animates a large alien enemy and flashes it white when hit. Frames are looked up by
 * the alien type name plus a two-digit frame number, and a repeating 0.1-second callback switches
 * between frames 1 and 2. While a flash is showing, shared white flags stop the animation from
 * overwriting the white tile.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Utility;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace EarthAssault
{
	public class EnemyBigAlien : Enemy
	{
		public override Bounds2 CollisionRect
		{
			get
			{
				// The box sits unevenly around Position and is scaled by BgScale; with scale 1 at
				// (100, 50) it spans (54, 32) to (147, 63).
				Vector2 a = new Vector2(this.Position.X - 46f * GameState.Instance.BgScale, this.Position.Y - 18f * GameState.Instance.BgScale);
				Vector2 b = new Vector2(this.Position.X + 47f * GameState.Instance.BgScale, this.Position.Y + 13f * GameState.Instance.BgScale);
				return new Bounds2(a, b);
			}
		}
		
		public EnemyBigAlien(string alienTypeName)
		{
			this._alienTypeName = alienTypeName;
			this._isFlashingWhite = false;
			this._isWhite = false;
			// With the d2 format, frame number 1 gives the type name followed by 01.
			this.TextureInfo = GameEngine.Instance.BigAlienFrames.GetFrame(string.Format("{0}{1:d2}", this._alienTypeName, this._frameNum)).TextureInfo;
			this.TileIndex2D = GameEngine.Instance.BigAlienFrames.GetFrame(string.Format("{0}{1:d2}", this._alienTypeName, this._frameNum)).TileIndex2D;
			base.Quad.S = GameEngine.Instance.BigAlienFrames.GetFrame(string.Format("{0}{1:d2}", this._alienTypeName, this._frameNum)).Quad.S;
			CenterSprite();
			base.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
			this._points = enemyPointsValue();
			this._gold = enemyGoldValue();
            Scheduler.Instance.Schedule(this, BigAlienAnimation, 0.1f, true, 0);
		}
		
		~EnemyBigAlien()
		{
		}
		
		void BigAlienAnimation(float dt)
		{
			if (!this._isFlashingWhite)
			{
				TileIndex2D = GameEngine.Instance.BigAlienFrames.GetFrame(string.Format("{0}{1:d2}", this._alienTypeName, this._frameNum)).TileIndex2D;
			}
            // The number advances after the frame is shown and wraps at 3, so the frames shown go
            // 1, 2, 1, 2.
            this._frameNum++;
            if (this._frameNum >= 3)
            {
                this._frameNum = 1;
            }
        }
        		
		void FlashEnemyWhite(float dt)
		{
			// The first call shows the W-suffixed frame of the same number; the next call restores
			// the normal frame and unschedules this callback.
			if (!this._isWhite)
			{
				TileIndex2D = GameEngine.Instance.BigAlienFrames.GetFrame(string.Format("{0}{1:d2}", this._alienTypeName + "W", this._frameNum)).TileIndex2D;
				this._isWhite = true;
				this._isFlashingWhite = true;
			}
			else
			{
				TileIndex2D = GameEngine.Instance.BigAlienFrames.GetFrame(string.Format("{0}{1:d2}", this._alienTypeName, this._frameNum)).TileIndex2D;
				this._isWhite = false;
				this._isFlashingWhite = false;
                Scheduler.Instance.Unschedule(this, FlashEnemyWhite);
			}
		}

        public override void Flash()
        {
            Scheduler.Instance.Schedule(this, FlashEnemyWhite, 0.05f, false, 0);
        }
	}
}
