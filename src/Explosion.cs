/*
 * Plays an explosion as a sprite that steps through the explosionFrame01 to explosionFrame06 tiles
 * of the shared ExplosionFrames atlas, one every 0.1 s. The parameterless constructor starts the
 * animation at once. The delayed constructor waits, then StartExplosion adds the sprite to
 * ExplosionsSpriteList and AlienExplosions, plays the explosion sound and starts the same
 * animation. IsActive turns false once the last frame has been set.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;


namespace EarthAssault
{
    public class Explosion : SpriteTile
    {


        private bool _isActive;
        public bool IsActive
        {
            get { return _isActive; }
        }

        /// <summary>
        /// Number of the next frame to display. The "{0:d2}" format turns 1 into "01", which
        /// selects "explosionFrame01".
        /// </summary>
        private int _frameNum = 1;


        //constructor##############################################################################
        public Explosion()
        {

            //First Frame of Sprite-------------------------------------
            this.TextureInfo = GameEngine.Instance.ExplosionFrames.GetFrame("explosionFrame" + string.Format("{0:d2}", _frameNum)).TextureInfo;
            this.TileIndex2D = GameEngine.Instance.ExplosionFrames.GetFrame("explosionFrame" + string.Format("{0:d2}", _frameNum)).TileIndex2D;
            this.Quad.S = GameEngine.Instance.ExplosionFrames.GetFrame("explosionFrame" + string.Format("{0:d2}", _frameNum)).Quad.S;
            this.CenterSprite();
            this.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
            _isActive = true;

            // Repeats every 0.1 s until PlayExplosionAnimation unschedules itself. This
            // constructor adds the sprite to no layer or list itself.
            Scheduler.Instance.Schedule(this, PlayExplosionAnimation, 0.1f, false, 0);

        }//Explosion constructor 01##################################################################################
        ~Explosion()
        {
            
        }//Explosion destructor##################################################################################

        public Explosion(float delayBeforeStart)
        {

            //First Frame of Sprite-------------------------------------
            this.TextureInfo = GameEngine.Instance.ExplosionFrames.GetFrame("explosionFrame" + string.Format("{0:d2}", _frameNum)).TextureInfo;
            this.TileIndex2D = GameEngine.Instance.ExplosionFrames.GetFrame("explosionFrame" + string.Format("{0:d2}", _frameNum)).TileIndex2D;
            this.Quad.S = GameEngine.Instance.ExplosionFrames.GetFrame("explosionFrame" + string.Format("{0:d2}", _frameNum)).Quad.S;
            this.CenterSprite();
            this.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
            _isActive = true;

            // StartExplosion fires once after delayBeforeStart seconds; until then the sprite is
            // in neither explosion list.
            Scheduler.Instance.Schedule(this, StartExplosion, delayBeforeStart, false, 0);

        }//Explosion constructor 02##################################################################################


        public void StartExplosion( float dt)
        {
            // Unscheduling first makes this a one-shot, so the sprite is added to the lists and
            // the sound plays only once.
            Scheduler.Instance.Unschedule(this, StartExplosion);

            GameEngine.Instance.ExplosionsSpriteList.AddChild(this);
            GameEngine.Instance.AlienExplosions.Add(this);
            GameState.Instance.soundPlayerAlienExplosion.Play();

            Scheduler.Instance.Schedule(this, PlayExplosionAnimation, 0.1f, false, 0);

        }//StartExplosion########


        public void PlayExplosionAnimation(float dt)
        {


            // Displays the frame for the current _frameNum and then advances it. The first call
            // shows frame 01 again, since the constructor already set it.
            this.TileIndex2D = GameEngine.Instance.ExplosionFrames.GetFrame("explosionFrame" + string.Format("{0:d2}", _frameNum)).TileIndex2D;

            _frameNum++;

            // Calls 1 to 6 show frames 01 to 06. After the sixth call _frameNum reaches 7, the
            // repeat stops and IsActive becomes false; the sprite keeps showing frame 06.
            if (_frameNum >= 7)
            {
                Scheduler.Instance.Unschedule(this, PlayExplosionAnimation);
                _isActive = false;
            }

        }//PlayExplosionAnimation########


    }//public class Explosion
}
