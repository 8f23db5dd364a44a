/*
 * Shows a full-screen story image scaled by the shared BgScale, and reads gamepad 0 every frame.
 * When Circle is first pressed, the scene stops its own updates and cross-fades over four seconds
 * to a new ControlsScene, using a cubic ease-out. That scene waits for Circle in the same way
 * before moving into the game.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace EarthAssault
{
    public class StoryIntroScene : Scene
    {
        GamePadData gamePadData;

        Texture2D _textureBackground;
        TextureInfo _textureInfoBackground;
        SpriteUV _spriteBackground;

        public StoryIntroScene ()
        {
            // create scene
            Camera.SetViewFromViewport ();

            _textureBackground = new Texture2D("/Application/resources/storyIntro.png", false);
            _textureInfoBackground = new TextureInfo (_textureBackground);
            _spriteBackground = new SpriteUV (_textureInfoBackground);
            _spriteBackground.Quad.S = _textureInfoBackground.TextureSizef;
            _spriteBackground.CenterSprite ();
            // CenterSprite moves the sprite's origin to its middle, so this position centers the
            // image in the camera view.
            _spriteBackground.Position = Camera.CalcBounds ().Center;
            _spriteBackground.Scale = new Vector2 (GameState.Instance.BgScale, GameState.Instance.BgScale);
            AddChild(_spriteBackground);

            // schedule update
            ScheduleUpdate (1);

            // cleanup
            RegisterDisposeOnExitRecursive ();
        }

        ~StoryIntroScene ()
        {
            _textureBackground.Dispose ();
            _textureInfoBackground.Dispose ();
        }

        public override void Update (float dt)
        {
            gamePadData = GamePad.GetData (0);
            // ButtonsDown reports only the frame a button goes down, so holding Circle counts
            // once.
            if ((gamePadData.ButtonsDown & GamePadButtons.Circle) != 0)
            {
                // Stopping updates first prevents a later Circle press during the four-second fade
                // from stacking another transition.
                UnscheduleUpdate ();

                Director d = Director.Instance;
                // A new ControlsScene is built here. Its constructor loads its texture and
                // schedules its own updates before the fade begins.
                var td = new TransitionCrossFade (new ControlsScene());
                td.Duration = 4.0f;
                td.Tween = (float X) => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.PowEaseOut (X, 3.0f);
                d.ReplaceScene (td);
            }
        }
    }
}
