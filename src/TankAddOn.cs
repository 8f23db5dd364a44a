/*
 * Implements an add-on sprite for the player's tank, built in one of two modes. The offset
 * constructor makes a cannon: each call to IncrementCounterToTriggerBullet counts up, and when the
 * count reaches the trigger it spawns a muzzle-flash animation and a PlayerBullet at scaled
 * offsets. A second shot can follow on the next count. The single-argument constructor makes a
 * lightning weapon instead: it adds a hidden TankRay to the world and arms after 4 seconds.
 * FireLightningBolt then shows the ray for 2 seconds before another 4-second recharge. The texture
 * is loaded by file name from the resources folder and disposed in the finalizer.
 */
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace EarthAssault
{
    public class TankAddOn : SpriteTile
    {

        private Texture2D _texture;
        private TextureInfo _textureInfo;

        /// <summary>
        /// Counts calls to IncrementCounterToTriggerBullet since the last shot and is compared
        /// against _trigger.
        /// </summary>
        private int _counterToTriggerBullet;
        private int _trigger;

        private float _fireCannonXOffset;
        private float _fireCannon02XOffset;
        private float _fireCannonYOffset;
        private float _fireCannon02YOffset;

        private float _bulletXOffset;
        private float _bullet02XOffset;
        private float _bulletYOffset;
        private float _bullet02YOffset;

        private bool _hasTwoBullets;

        private bool _isReadyToShoot;

        private TankRay _tankRaySprite;
        
        private string _addOnName;

        public TankRay TankRaySprite
        {
            get { return _tankRaySprite; }
        }

        /// <summary>
        /// Offsets are stored unscaled. Bullet offsets are multiplied by BgScale only when a bullet
        /// fires. This constructor creates no ray and never arms, so FireLightningBolt does nothing
        /// and TankRaySprite stays null.
        /// </summary>
        public TankAddOn(string addOnFileName, int trigger, float fireCannonXOffset, float fireCannonYOffset, float bulletXOffset, float bulletYOffset, bool hasTwoBullets = false
            , float fireCannon02XOffset = 0, float fireCannon02YOffset = 0, float bullet02Xoffset = 0, float bullet02YOffset = 0)
        {
            _addOnName = addOnFileName;

            _texture = new Texture2D("/Application/resources/" + addOnFileName, false);
            _textureInfo = new TextureInfo(_texture);

            TextureInfo = _textureInfo;
            Quad.S = _textureInfo.TextureSizef;

            CenterSprite();
            Scale = new Sce.PlayStation.Core.Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);

            _counterToTriggerBullet = 0;
            _trigger = trigger;
            _fireCannonXOffset = fireCannonXOffset;
            _fireCannonYOffset = fireCannonYOffset;
            _bulletXOffset = bulletXOffset;
            _bulletYOffset = bulletYOffset;

            _hasTwoBullets = hasTwoBullets;

            if (_hasTwoBullets)
            {
                _fireCannon02XOffset = fireCannon02XOffset;
                _fireCannon02YOffset = fireCannon02YOffset;
                _bullet02XOffset = bullet02Xoffset;
                _bullet02YOffset = bullet02YOffset;
            }
        }


        /// <summary>
        /// The trigger is 0 here. The counter is at least 1 when it is compared, so no cannon shot
        /// fires from this add-on.
        /// </summary>
        public TankAddOn(string addOnFileName)
        {
            _addOnName = addOnFileName;

            _texture = new Texture2D("/Application/resources/" + addOnFileName, false);
            _textureInfo = new TextureInfo(_texture);

            TextureInfo = _textureInfo;
            Quad.S = _textureInfo.TextureSizef;

            CenterSprite();
            Scale = new Sce.PlayStation.Core.Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);

            _counterToTriggerBullet = 0;
            _trigger = 0;
            _fireCannonXOffset = 0;
            _fireCannonYOffset = 0;
            _bulletXOffset = 0;
            _bulletYOffset = 0;

            _hasTwoBullets = false;
            _fireCannon02XOffset = 0;
            _fireCannon02YOffset = 0;
            _bullet02XOffset = 0;
            _bullet02YOffset = 0;

            _isReadyToShoot = false;

            _tankRaySprite = new TankRay();
            _tankRaySprite.Visible = false;
            // Adds the ray to the world on layer 4, hidden until FireLightningBolt makes it
            // visible.
            GameEngine.Instance.World.AddChild(_tankRaySprite, 4);

            // The first charge takes 4 seconds, and RechargeWeapon then marks the weapon ready.
            Scheduler.Instance.Schedule(this, RechargeWeapon, 4);
        }

        ~TankAddOn()
        {
            _texture.Dispose();
            _textureInfo.Dispose();
            
            if (_tankRaySprite != null)
                GameEngine.Instance.World.RemoveChild(_tankRaySprite, true);
            _tankRaySprite = null;
        }

        public void IncrementCounterToTriggerBullet()
        {
            _counterToTriggerBullet++;

            // With a trigger of 3 and one bullet, shots fire on calls 3, 6, 9 and so on. With two
            // bullets, they fire on calls 3 and 4, the counter resets after 4, and the next pair
            // fires on calls 7 and 8.
            if (_counterToTriggerBullet == _trigger)
            {
                TankCannonFireAnimation cannonFireExplosion = new TankCannonFireAnimation(
                GameEngine.Instance.PlayerOne.CannonFireFrames.GetFrame("cannonFire01"), _fireCannonXOffset, _fireCannonYOffset, GameEngine.Instance.PlayerOne);
                GameEngine.Instance.World.AddChild(cannonFireExplosion);

                // The flash goes into the player's list as well as the world.
                GameEngine.Instance.PlayerOne.cannonFireExplosions.Add(cannonFireExplosion);

                PlayerBullet bullet = new PlayerBullet();
                bullet.Position = new Sce.PlayStation.Core.Vector2(Position.X + (_bulletXOffset * GameState.Instance.BgScale), Position.Y + (_bulletYOffset * GameState.Instance.BgScale));
                // Layer -1 puts the bullet below sprites on the default layer.
                GameEngine.Instance.World.AddChild(bullet, -1);
                GameEngine.Instance.PlayerBullets.Add(bullet);

                if (!_hasTwoBullets)
                    _counterToTriggerBullet = 0;
            }
            else if (_hasTwoBullets && _counterToTriggerBullet == (_trigger + 1))
            {
                TankCannonFireAnimation cannonFireExplosion = new TankCannonFireAnimation(
                GameEngine.Instance.PlayerOne.CannonFireFrames.GetFrame("cannonFire01"), _fireCannon02XOffset, _fireCannon02YOffset, GameEngine.Instance.PlayerOne);
                GameEngine.Instance.World.AddChild(cannonFireExplosion);

                GameEngine.Instance.PlayerOne.cannonFireExplosions.Add(cannonFireExplosion);

                PlayerBullet bullet = new PlayerBullet();
                bullet.Position = new Sce.PlayStation.Core.Vector2(Position.X + (_bullet02XOffset * GameState.Instance.BgScale), Position.Y + (_bullet02YOffset * GameState.Instance.BgScale));
                GameEngine.Instance.World.AddChild(bullet, -1);
                GameEngine.Instance.PlayerBullets.Add(bullet);

                _counterToTriggerBullet = 0;
            }
        }

        /// <summary>
        /// Acts as a one-shot timer: it unschedules itself, so the weapon arms once per schedule.
        /// </summary>
        private void RechargeWeapon(float dt)
        {
            Scheduler.Instance.Unschedule(this, RechargeWeapon);
            _isReadyToShoot = true;
        }

        public void FireLightningBolt()
        {
            // Calls are ignored while the weapon is not ready. Clearing the flag at once means
            // repeated calls during the ray or the recharge have no effect.
            if (_isReadyToShoot)
            {
                _tankRaySprite.Visible = true;
                _isReadyToShoot = false;
                GameState.Instance.soundPlayerElectricity.Play();
                Scheduler.Instance.Schedule(this, WeaponDamageDuration, 2, false);
            }
        }

        /// <summary>
        /// Runs 2 seconds after firing. It hides the ray and starts the next 4-second recharge, so
        /// a full cycle is 2 seconds active and 4 seconds charging.
        /// </summary>
        private void WeaponDamageDuration(float dt)
        {
            Scheduler.Instance.Unschedule(this, WeaponDamageDuration);
            _tankRaySprite.Visible = false;
            Scheduler.Instance.Schedule(this, RechargeWeapon, 4);
        }
    }
}
