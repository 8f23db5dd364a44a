/*
 * Shows a cyan "Loading..." label centered on screen. On entry it builds and initializes a new
 * shared GameEngine, sets a finished flag and schedules updates. The first Update that sees the
 * flag stops updating and solid-fades to the engine over one second. The label's font map is not a
 * node, so OnExit disposes it separately from the registered dispose on exit.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.Core.Graphics;

namespace EarthAssault
{
    public class LoadingScene : Scene
    {
        Label loadingLabel;
        Sce.PlayStation.HighLevel.GameEngine2D.Base.FontMap _fontMap;

        bool _finishLoading;

        public LoadingScene ()
        {
            // create scene
            Camera.SetViewFromViewport ();

            _finishLoading = false;

            // font
            _fontMap = new Sce.PlayStation.HighLevel.GameEngine2D.Base.FontMap (new Sce.PlayStation.Core.Imaging.Font ("/Application/resources/Adore64.ttf", 20, Sce.PlayStation.Core.Imaging.FontStyle.Regular));

            // label
            loadingLabel = new Label ("Loading...", _fontMap);
            loadingLabel.Color = Sce.PlayStation.HighLevel.GameEngine2D.Base.Colors.Cyan;
            // Centers the label by subtracting half of its local bounds' Max from half the screen
            // size. For a 960-wide screen and a 200-wide label, x = 480 - 100 = 380.
            loadingLabel.Position = new Vector2 (GameState.Instance.ScreenWidth/2 - loadingLabel.GetlContentLocalBounds().Max.X/2.0f, GameState.Instance.ScreenHeight/2 - loadingLabel.GetlContentLocalBounds().Max.Y/2.0f);
            AddChild(loadingLabel);

            // cleanup
            RegisterDisposeOnExitRecursive ();

        }

        ~LoadingScene()
        {
        }

        public override void OnEnter ()
        {
            base.OnEnter ();

            // Loading runs on the calling thread inside OnEnter, so _finishLoading is already true
            // when the first scheduled Update runs.
            LoadStuff ();
            ScheduleUpdate (1);
        }

        public override void OnExit ()
        {
            base.OnExit ();
            // The font map belongs to no node, so the dispose on exit does not reach it.
            _fontMap.Dispose ();
        }

        public override void Update (float dt)
        {
            if (_finishLoading)
            {
                // goto game
                UnscheduleUpdate ();

                Director d = Director.Instance;
                var td = new TransitionSolidFade (GameEngine.Instance);
                td.Duration = 1.0f;
                td.Tween = (float X) => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.PowEaseOut (X, 3.0f);
                d.ReplaceScene (td);
            }
        }

        public void LoadStuff()
        {
            // Replaces the shared instance, which is also the scene the transition in Update fades
            // to.
            GameEngine.Instance = new GameEngine ();
            GameEngine.Instance.Initialize ();
            _finishLoading = true;
        }
    }
}
