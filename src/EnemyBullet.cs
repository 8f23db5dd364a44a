/*
 * Implements an enemy projectile sprite that moves a fixed distance on each update and flags
 * itself dead once it leaves a box the size of the background centred on the camera. The
 * parameterless constructor makes a bullet that falls straight down. The angle constructor makes a
 * boss bullet that travels along a unit direction vector. Neither path removes the sprite from the
 * scene; whatever polls ISDead has to do that.
 */
using System;

using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace EarthAssault
{
    public class EnemyBullet : SpriteTile
    {
        private int _speed;
        private bool _isDead = false;
        private Vector2 _direction;
        private bool _isBossBullet;

        /// <summary>
        /// The hitbox is a fixed 12 by 12 square centred on Position. Unlike the sprite's Scale, it
        /// is not multiplied by BgScale.
        /// </summary>
        public Bounds2 CollisionRect
        {
            get
            {
                Sce.PlayStation.Core.Vector2 bottomLeft = new Sce.PlayStation.Core.Vector2(Position.X - 6, Position.Y - 6);
                Sce.PlayStation.Core.Vector2 topRight = new Sce.PlayStation.Core.Vector2(Position.X + 6, Position.Y + 6);
                return new Bounds2(bottomLeft, topRight);
            }
        }

        public bool ISDead
        {
            get { return _isDead; }
            set { _isDead = value; }
        }

        public EnemyBullet()
        {
            // Speed scales with background width relative to 960, rounded half away from zero. For
            // example, a width of 960 gives 3, 1280 gives 4, and 1440 gives 4.5, which rounds to
            // 5.
            _speed = (int)System.Math.Round(GameState.Instance.BgWidth * 3 / 960f, 0, MidpointRounding.AwayFromZero);
            _isBossBullet = false;

            TextureInfo = GameEngine.Instance.TextureInfoEnemyBullet;
            Quad.S = GameEngine.Instance.TextureInfoEnemyBullet.TextureSizef;

            CenterSprite();
            Scale = new Sce.PlayStation.Core.Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
            ScheduleUpdate(1);
        }

        public EnemyBullet(float angleInDeg)
        {
            _speed = (int)System.Math.Round(GameState.Instance.BgWidth * 3 / 960f, 0, MidpointRounding.AwayFromZero);
            _isBossBullet = true;
            // Converts degrees to radians. With Y pointing up, 0° moves right, 90° moves up and
            // 270° moves down.
            _direction = new Vector2(FMath.Cos(angleInDeg * (FMath.PI / 180f)), FMath.Sin(angleInDeg * (FMath.PI / 180f)));
            _direction = _direction.Normalize();

            TextureInfo = GameEngine.Instance.TextureInfoEnemyBullet;
            Quad.S = GameEngine.Instance.TextureInfoEnemyBullet.TextureSizef;

            CenterSprite();
            Scale = new Sce.PlayStation.Core.Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
            ScheduleUpdate(1);
        }

        public override void Update(float dt)
        {
            if (_isBossBullet)
            {
                // Movement is _speed units per update call and ignores dt, so distance covered
                // depends on how often updates run.
                Position += _direction * _speed;
            }
            else
            {
                Position = new Sce.PlayStation.Core.Vector2(Position.X, Position.Y - _speed);
            }

            // Checks the bullet against a BgWidth by BgHeight rectangle centred on the current
            // camera bounds. Leaving through any of its four sides counts as off screen.
            if (Position.Y < GameEngine.Instance.Camera.CalcBounds().Center.Y - GameState.Instance.BgHeight / 2 || Position.X < GameEngine.Instance.Camera.CalcBounds().Center.X - GameState.Instance.BgWidth / 2 || Position.X > GameEngine.Instance.Camera.CalcBounds().Center.X + GameState.Instance.BgWidth / 2 || Position.Y > GameEngine.Instance.Camera.CalcBounds().Center.Y + GameState.Instance.BgHeight / 2)
            {
                _isDead = true;
                // Stops further updates so a dead bullet no longer moves while it waits to be
                // removed.
                UnscheduleUpdate();
            }

            base.Update(dt);
        }
    }
}
