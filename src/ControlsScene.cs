/*
 * Shows a full-screen controls image and waits for the player to press Circle on gamepad 0. When
 * Circle is pressed, the scene stops its own updates, builds and initializes a new GameEngine as
 * the shared instance, and cross-fades to it over four seconds. The image is scaled by the shared
 * BgScale like the other background scenes, and the scene is registered for disposal on exit.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace EarthAssault
{
    public class ControlsScene : Scene
    {
        /// <summary>
        /// Filled fresh from pad 0 on every Update, so it only ever holds the current frame's
        /// state.
        /// </summary>
        GamePadData gamePadData;

        Texture2D _textureBackground;
        Sce.PlayStation.HighLevel.GameEngine2D.Base.TextureInfo _textureInfoBackground;
        SpriteUV _spriteBackground;

        public ControlsScene ()
        {
            // create scene
            Camera.SetViewFromViewport ();

            _textureBackground = new Texture2D("/Application/resources/controls2.png", false);
            _textureInfoBackground = new Sce.PlayStation.HighLevel.GameEngine2D.Base.TextureInfo (_textureBackground);
            _spriteBackground = new SpriteUV (_textureInfoBackground);
            _spriteBackground.Quad.S = _textureInfoBackground.TextureSizef;
            _spriteBackground.CenterSprite ();
            // CenterSprite puts the sprite's origin at its middle, so placing it at the camera
            // bounds' center centers the image on screen.
            _spriteBackground.Position = Camera.CalcBounds ().Center;
            _spriteBackground.Scale = new Vector2 (GameState.Instance.BgScale, GameState.Instance.BgScale);
            AddChild(_spriteBackground);

            // schedule update
            ScheduleUpdate (1);

            // cleanup
            RegisterDisposeOnExitRecursive ();
        }

        ~ControlsScene ()
        {
            _textureBackground.Dispose ();
            _textureInfoBackground.Dispose ();
        }

        public override void Update (float dt)
        {
            gamePadData = GamePad.GetData (0);
            // ButtonsDown is set only in the frame the button goes down, so holding Circle does
            // not retrigger this block.
            if ((gamePadData.ButtonsDown & GamePadButtons.Circle) != 0)
            {
                // Stopping updates first means a second Circle press during the four-second fade
                // cannot build another engine or start another transition.
                UnscheduleUpdate ();

                // Instance is replaced before Initialize, and the transition then targets that
                // newly set instance.
                GameEngine.Instance = new GameEngine();
                GameEngine.Instance.Initialize ();

                Director d = Director.Instance;
                var td = new TransitionCrossFade (GameEngine.Instance);
                td.Duration = 4.0f;
                // The tween maps fade progress X from 0 to 1 through an ease-out with exponent 3,
                // so most of the fade happens early and the end slows down.
                td.Tween = (float X) => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.PowEaseOut (X, 3.0f);
                d.ReplaceScene (td);
            }
        }
    }
}
