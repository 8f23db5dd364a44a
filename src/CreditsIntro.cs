/*
 * Shows a credits image that starts fully transparent, and starts the background music as soon as
 * the scene is constructed. On entry it runs one action sequence on the sprite: wait 2 s, fade in
 * over 6 s, hold for 4 s, fade out over 4 s, then call GoToMainMenu. GoToMainMenu cross-fades to a
 * new MainMenu over one second. No input is read, so the scene always runs its full timeline
 * before it leaves.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.Core.Graphics;

namespace EarthAssault
{
    public class CreditsIntro : Scene
    {
        Texture2D _textureCreditsIntro;
        Sce.PlayStation.HighLevel.GameEngine2D.Base.TextureInfo _textureInfoCreditsIntro;
        SpriteTile _spriteCreditsIntro;

        public CreditsIntro ()
        {
            // create scene
            Camera.SetViewFromViewport ();

            _textureCreditsIntro = new Texture2D("/Application/resources/creditsIntro.png", false);
            _textureInfoCreditsIntro = new Sce.PlayStation.HighLevel.GameEngine2D.Base.TextureInfo (_textureCreditsIntro);
            _spriteCreditsIntro = new SpriteTile (_textureInfoCreditsIntro);
            _spriteCreditsIntro.Quad.S = _textureInfoCreditsIntro.TextureSizef;
            _spriteCreditsIntro.CenterSprite ();
            _spriteCreditsIntro.Position = Camera.CalcBounds ().Center;
            _spriteCreditsIntro.Scale = new Vector2 (GameState.Instance.BgScale, GameState.Instance.BgScale);
            // Alpha 0 keeps the sprite invisible until the first TintTo raises it. RGB 1 leaves
            // the texture colors unchanged.
            _spriteCreditsIntro.Color = new Vector4 (1.0f, 1.0f, 1.0f, 0.0f);
            AddChild (_spriteCreditsIntro);

            // music
            GameState.Instance.bgmPlayer.Play ();

            // cleanup
            RegisterDisposeOnExitRecursive ();
        }

        ~CreditsIntro ()
        {
            _textureCreditsIntro.Dispose ();
            _textureInfoCreditsIntro.Dispose ();
        }

        public override void OnEnter ()
        {
            // The base call comes first so the scene is fully entered before the action is started
            // on its child.
            base.OnEnter ();

            // action
            Sequence seq = new Sequence ();
            seq.Add (new DelayTime(2.0f));
            // TintTo tweens the sprite's Color toward the target. Only alpha differs here, so this
            // is a pure fade-in.
            seq.Add (new TintTo(new Vector4 (1.0f, 1.0f, 1.0f, 1.0f), 6.0f));
            seq.Add (new DelayTime (4.0f));
            seq.Add (new TintTo(new Vector4 (1.0f, 1.0f, 1.0f, 0.0f), 4.0f));
            // CallFunc runs after the last tint ends, so the menu transition starts 2 + 6 + 4 + 4
            // = 16 seconds after entry.
            seq.Add (new CallFunc (() => GoToMainMenu ()));
            _spriteCreditsIntro.RunAction (seq);
        }

        /// <summary>
        /// Public as well as used by the sequence; each call builds a new MainMenu and replaces the
        /// current scene with a one-second cross-fade.
        /// </summary>
        public void GoToMainMenu ()
        {
            Director d = Director.Instance;
            var td = new TransitionCrossFade (new MainMenu());
            td.Duration = 1.0f;
            td.Tween = (float X) => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.PowEaseOut (X, 3.0f);
            d.ReplaceScene (td);
        }
    }
}
