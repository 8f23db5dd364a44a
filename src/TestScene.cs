/*
 * Builds a scene that shows one static image centred in the view and creates and initialises the
 * GameEngine singleton. It then waits for a fresh Circle press to replace itself with that engine
 * scene using a 4-second directional fade. The _isChangingScene flag makes sure only the first
 * press starts a transition.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace EarthAssault
{
    public class TestScene : Scene
    {
        //class memebers
        private GamePadData gamePadData;
        private bool _isChangingScene;

        //background stuff
        private Texture2D _textureBackground;
        private TextureInfo _textureInfoBackground;
        private SpriteTile _spriteBackground;

        public TestScene()
        {
            Camera.SetViewFromViewport();
            _isChangingScene = false;

            _textureBackground = new Texture2D("/Application/resources/aliensSizeTest.png", false);
            _textureInfoBackground = new TextureInfo(_textureBackground);
            _spriteBackground = new SpriteTile(_textureInfoBackground);
            _spriteBackground.Quad.S = _textureInfoBackground.TextureSizef;
            _spriteBackground.CenterSprite();
            _spriteBackground.Position = this.Camera.CalcBounds().Center;             
            this.AddChild(_spriteBackground);

            // The engine is created and initialised here, so it is ready as the transition target
            // when Circle is pressed.
            GameEngine.Instance = new GameEngine();
            GameEngine.Instance.Initialize();

            ScheduleUpdate(1);
            RegisterDisposeOnExitRecursive();
        }

        /// <summary>
        /// The finalizer disposes the background texture and its TextureInfo.
        /// </summary>
        ~TestScene()
        {
            _textureBackground.Dispose();
            _textureInfoBackground.Dispose();
        }

        public override void Update(float dt)
        {
            // Once a transition has started, input and the base update are skipped.
            if (_isChangingScene) return;

            gamePadData = GamePad.GetData(0);
            // ButtonsDown reports only buttons newly pressed this frame, so holding Circle
            // triggers once.
            if ((gamePadData.ButtonsDown & GamePadButtons.Circle) != 0)
            {
                _isChangingScene = true;
                // The fade eases out with an exponent of 3, so most of the change happens early in
                // the 4 seconds.
                Director.Instance.ReplaceScene(new TransitionDirectionalFade(GameEngine.Instance) { Duration = 4.0f, Tween = (X => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.PowEaseOut(X, 3))});
            }

            base.Update(dt);
        }
    }
}
