/*
 * A player shot that moves toward higher Y every update until it passes the top of the camera
 * view. It then flags itself dead and stops updating, and detaching it is left to whoever holds
 * it.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace EarthAssault
{
	public class PlayerBullet : SpriteTile
	{
		/// <summary>
		/// A fixed 10 by 27 box centred on Position, independent of the sprite's Scale.
		/// </summary>
		public Bounds2 CollisionRect
		{
			get
			{
				Vector2 bulletVectorUL = new Vector2(Position.X - 5, Position.Y - 13.5f);
				Vector2 bulletVectorLR = new Vector2(Position.X + 5, Position.Y + 13.5f);
				return new Bounds2(bulletVectorUL, bulletVectorLR);
			}
		}

		private int _speed;
		
		private bool _isDead = false;
		public bool ISDead
		{
			get { return _isDead; }
			set { _isDead = value; }
		}
		
		public PlayerBullet()
		{
			// Speed scales with background width, so 7 at BgWidth 960 becomes 14 at 1920.
			_speed = (int)System.Math.Round(GameState.Instance.BgWidth * 7 / 960f, 0, MidpointRounding.AwayFromZero);
			
			TextureInfo = GameEngine.Instance.TextureInfoPlayerBullet;
			Quad.S = GameEngine.Instance.TextureInfoPlayerBullet.TextureSizef;
			CenterSprite();
			
			Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
			
			ScheduleUpdate(1);
		}
		
		public override void Update(float dt)
		{
			Position = new Vector2(Position.X , Position.Y + _speed);
			// The cutoff is the view's top edge: camera centre Y plus half of BgHeight.
			if (Position.Y > (GameEngine.Instance.Camera.CalcBounds().Center.Y + (GameState.Instance.BgHeight / 2)))
			{
				_isDead = true;
				UnscheduleUpdate();
			}
			
			base.Update(dt);
		}
	}
}
