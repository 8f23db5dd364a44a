/*
 * Runs the game's per-tick hit tests and the red screen flash that marks each hit on the player.
 * Tick reads the shared GameEngine and GameState singletons and works in three passes. Player
 * bullets are tested against enemies, the tank's ray against enemies, and, while the player is
 * active, enemy bodies and enemy bullets against the player. A hit on the player removes a life,
 * calls BlinkScreenRed, rebuilds the lives icons through gameInterface, and either plays the hit
 * sound or runs the game-over sequence. Bullets are retired by setting ISDead rather than by
 * removing them from their lists.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;


namespace EarthAssault
{
    public class CollisionCheck
    {


        /// <summary>
        /// Red square texture behind every damage flash, loaded once in the constructor; it and its
        /// TextureInfo are released in the finalizer.
        /// </summary>
        private Texture2D _textureRedSquare;
        private TextureInfo _textureInfoRedSquare;


        //constructor##############################################################################
        public CollisionCheck()
        {
            _textureRedSquare = new Texture2D("/Application/resources/redSquare.png", false);
            _textureInfoRedSquare = new TextureInfo(_textureRedSquare);
        }//construcor##################################################################################

		/// <summary>
		/// Expected to run once per frame; each overlap found here applies its effect once for that
		/// tick.
		/// </summary>
		public void Tick ()
        {
            // Player bullets form the outer loop and enemies the inner one, and each inner step
            // checks ISDead first. Once a bullet hits one enemy, every later enemy skips it, so a
            // bullet damages at most one enemy per tick.
            foreach(PlayerBullet pBullet in GameEngine.Instance.PlayerBullets)
            {
               
                foreach(Enemy mAlien in GameEngine.Instance.Enemies)
                {
                    // On level 50 every entry in Enemies is cast to EnemyFinalBoss, so that
                    // level's enemy list is expected to hold only the boss.
                    if (GameState.Instance.LevelNumber == 50)
                    {
                        EnemyFinalBoss finalBoss = (EnemyFinalBoss)mAlien;
                        if (!pBullet.ISDead)
                        {
                            // The boss has two hit boxes, and a bullet's position inside either
                            // one counts as a hit.
                            if (finalBoss.CollisionRectBottom.IsInside(pBullet.Position) || finalBoss.CollisionRectTop.IsInside(pBullet.Position))
                            {
                                pBullet.ISDead = true;
                                // The boss takes a fixed 1.0 per bullet, whatever the gun power
                                // level; other enemies take GunPowerLevel.
                                finalBoss.TakeDamage(1.0f);
                            }
                        }
                    }
                    else
                    {
                        if (!pBullet.ISDead)
                        {
                            if (mAlien.CollisionRect.IsInside(pBullet.Position))
                            {
                                //Bullet Dead
                                pBullet.ISDead = true;
                                //Enemy Take Damage
                                mAlien.TakeDamage(GameState.Instance.GunPowerLevel);
                            }
                        }
                    }
                }
                
            }

            //Check for PlayerRay-Enemy intersections ##--------####--------####--------####--------####--------####--------##

            if (GameState.Instance.TankAddOn04)
            {
                // The ray only does damage when TankAddOn04 is owned and the level is not 20, 40
                // or 50.
                if (GameState.Instance.LevelNumber != 20 && GameState.Instance.LevelNumber != 40 && GameState.Instance.LevelNumber != 50)
                {
                    //Player ray fire
                    foreach (Enemy mAlien in GameEngine.Instance.Enemies)
                    {
                        // Visibility is read on each pass of the loop, so nothing is damaged while
                        // the ray is hidden.
                        if (GameEngine.Instance.PlayerOne.PlayerRay().Visible)
                        {
                            if (GameEngine.Instance.PlayerOne.PlayerRay().CollisionRect.Overlaps(mAlien.CollisionRect))
                            {
                                // 0.1 damage each tick for as long as the ray overlaps the enemy.
                                // The damage is spread over frames, so 30 overlapping ticks add up
                                // to 3.0.
                                mAlien.TakeDamageFromRay(0.1f);
                            }
                        }
                    }
                }
            }

            //Check for Player-Enemy intersections----------------------------------------------------------
            if (GameEngine.Instance.PlayerOne.IsActive)
            {
                // Enemy bodies are tested against the player's top and bottom hit boxes.
                foreach (Enemy mAlien in GameEngine.Instance.Enemies)
                {

                    // The Lives check guards every enemy, so once a collision ends the game, later
                    // enemies in the same tick cost no further lives.
                    if (GameState.Instance.Lives > 0)
                    {
                        if (GameEngine.Instance.PlayerOne.CollisionRectTop.Overlaps(mAlien.CollisionRect) || GameEngine.Instance.PlayerOne.CollisionRectBottom.Overlaps(mAlien.CollisionRect))
                        {
                            // Health is forced to 0 before TakeDamage(1) runs, so a collision is
                            // meant to destroy the enemy through its normal damage path whatever
                            // health it had.
                            mAlien.Health = 0f;
                            mAlien.TakeDamage(1f);
                            // Each hit starts its own overlay, so two hits in one tick stack two
                            // flashes.
                            BlinkScreenRed();
                            //HP
                            GameState.Instance.Lives = GameState.Instance.Lives - 1;
                            // The icons are rebuilt from the already-decremented Lives, so this
                            // call has to come after the subtraction.
                            GameEngine.Instance.gameInterface.UpdateTheLivesTankIcons();

                            // Game-over order: stop the electricity loop, deactivate the player,
                            // show the tank explosion, set the GameOver flag, then show the
                            // game-over display.
                            if (GameState.Instance.Lives <= 0)
                            {
                                GameState.Instance.soundPlayerElectricity.Stop();
                                GameEngine.Instance.PlayerOne.IsActive = false;
                                GameEngine.Instance.PlayerOne.DisplayPlayerExplosion();
                                GameEngine.Instance.GameOver = true;
                                GameEngine.Instance.DisplayGameOver();
                            }
                            else
                            {
                                GameState.Instance.soundPlayerTankHit.Play();
                            }
                        }
                    }
                }

                //Check for Player-Enemy Bullet intersections----------------------------------------------------------
                foreach (EnemyBullet eBullet in GameEngine.Instance.EnemyBullets)
                {
                    // Same guard as above: after the last life is lost, no further enemy bullets
                    // are counted this tick.
                    if (GameState.Instance.Lives > 0)
                    {
                        if (!eBullet.ISDead)
                        {
                            // ISDead is set as soon as a bullet hits, so one bullet can cost at
                            // most one life even if it stays inside the hit box on later ticks.
                            if (GameEngine.Instance.PlayerOne.CollisionRectTop.IsInside(eBullet.Position) || GameEngine.Instance.PlayerOne.CollisionRectBottom.IsInside(eBullet.Position))
                            {
                                //Bullet Dead
                                eBullet.ISDead = true;
                                BlinkScreenRed();
                                //HP
                                GameState.Instance.Lives = GameState.Instance.Lives - 1;
                                GameEngine.Instance.gameInterface.UpdateTheLivesTankIcons();

                                if (GameState.Instance.Lives <= 0)
                                {
                                    GameState.Instance.soundPlayerElectricity.Stop();
                                    GameEngine.Instance.PlayerOne.IsActive = false;
                                    GameEngine.Instance.PlayerOne.DisplayPlayerExplosion();
                                    GameEngine.Instance.GameOver = true;
                                    GameEngine.Instance.DisplayGameOver();
                                }
                                else
                                {
                                    GameState.Instance.soundPlayerTankHit.Play();
                                }
                            }
                        }
                    }
                }
            }

        }


        /// <summary>
        /// Adds a temporary overlay to EffectsLayer that flashes twice and then removes itself.
        /// </summary>
        public void BlinkScreenRed()
        {

            SpriteTile spriteRedSquare = new SpriteTile(_textureInfoRedSquare);
            spriteRedSquare.Quad.S = _textureInfoRedSquare.TextureSizef;
            spriteRedSquare.CenterSprite();
            // The overlay starts fully transparent (alpha 0); only the TintTo steps make it
            // visible.
            spriteRedSquare.Color = new Vector4(1.0f, 1.0f, 1.0f, 0.0f);
            // Scale multiplies the texture's own size, so this value is relative to the image, not
            // a size in pixels.
            spriteRedSquare.Scale = new Vector2(GameState.Instance.BgWidth / 2, GameState.Instance.BgHeight / 2);
            // Centred on what the camera currently shows, so the flash covers the visible area
            // even while the camera moves.
            spriteRedSquare.Position = GameEngine.Instance.Camera.CalcBounds().Center;
            GameEngine.Instance.EffectsLayer.AddChild(spriteRedSquare);

            Sequence seq = new Sequence();
            // Four 0.05 s tints, each fading to alpha 0.8 or back to 0, give two flashes in 0.2 s.
            seq.Add(new TintTo(new Vector4(1.0f, 1.0f, 1.0f, 0.8f), 0.05f));
            seq.Add(new TintTo(new Vector4(1.0f, 1.0f, 1.0f, 0f), 0.05f));
            seq.Add(new TintTo(new Vector4(1.0f, 1.0f, 1.0f, 0.8f), 0.05f));
            seq.Add(new TintTo(new Vector4(1.0f, 1.0f, 1.0f, 0f), 0.05f));
            // The last step removes the sprite from EffectsLayer, so each flash removes its own
            // sprite when it ends.
            seq.Add(new CallFunc(() => GameEngine.Instance.EffectsLayer.RemoveChild(spriteRedSquare, true)));

            spriteRedSquare.RunAction(seq);

        }


        //destructor##############################################################################
        ~CollisionCheck()
        {
            // Runs when the garbage collector finalizes this object, not at a fixed point in the
            // game.
            _textureRedSquare.Dispose();
            _textureInfoRedSquare.Dispose();
        }
        //destructor##################################################################################

    }//public class CollisionCheck
}
