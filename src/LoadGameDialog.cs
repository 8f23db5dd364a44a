/*
 * A sprite that shows the load-game UI image, centered on its own origin and scaled by the shared
 * BgScale. The finalizer disposes its texture and texture info.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace EarthAssault
{
    public class LoadGameDialog : SpriteTile
    {
        Texture2D _texture;
        TextureInfo _textureInfo;

        /// <summary>
        /// Stored gamepad state for this dialog, assigned from outside the class.
        /// </summary>
        public GamePadData LoadGamePadData { get; set; }

        public LoadGameDialog ()
        {
            // background
            _texture = new Texture2D("/Application/resources/loadGameUI.png", false);
            _textureInfo = new TextureInfo (_texture);
            this.TextureInfo = _textureInfo;
            this.Quad.S = _textureInfo.TextureSizef;
            this.CenterSprite ();

            Scale = new Vector2 (GameState.Instance.BgScale, GameState.Instance.BgScale);
        }

        ~LoadGameDialog ()
        {
            _texture.Dispose ();
            _textureInfo.Dispose ();
        }
    }
}
