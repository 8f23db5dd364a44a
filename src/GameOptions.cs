/*
 * An options panel that is itself a sprite drawn with the background texture. It carries children
 * for an unlit bar strip, a row selector, an instruction image, two labels, and rebuilt rows of
 * lit bars that show music and SFX volume. Update never polls the pad itself; it acts on whatever
 * OptionsGamePadData holds, so the owner must set that before each update. Up and Down switch
 * between the two rows. Left and Right move the selected volume by 0.2 and then redraw that row's
 * lit bars. Music volume lives on the shared bgmPlayer, and SFX volume on
 * GameState.SoundEffectsVolume.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using System.Collections.Generic;
using Sce.PlayStation.Core.Audio;

namespace EarthAssault
{
    public class GameOptions : SpriteTile
    {
        Sce.PlayStation.HighLevel.GameEngine2D.Base.FontMap _fontMap;

        Texture2D _texture;
        TextureInfo _textureInfo;

        Texture2D _textureSelector;
        TextureInfo _textureInfoSelector;
        SpriteTile _spriteSelector;

        Texture2D _textureBarsOff;
        TextureInfo _textureInfoBarsOff;
        SpriteTile _spriteBarsOff;

        Texture2D _textureBlueBarOn;
        TextureInfo _textureInfoBlueBarOn;

        Texture2D _textureInstructions;
        TextureInfo _textureInfoInstructions;
        SpriteTile _spriteInstructions;

        /// <summary>
        /// 0 selects the music row and 1 the SFX row. Up and Down wrap it within that range.
        /// </summary>
        int _menuState;

        /// <summary>
        /// Holds the lit music-bar sprites currently attached as children, so they can be removed
        /// before the row is rebuilt.
        /// </summary>
        List<SpriteTile> _musicBarsOn = new List<SpriteTile>();
        List<SpriteTile> _sfxBlueBarsOn = new List<SpriteTile>();

        Label _musicLabel;
        Label _sfxLabel;

        /// <summary>
        /// The input Update acts on. It is set from outside this class.
        /// </summary>
        public GamePadData OptionsGamePadData { get; set; }

        public GameOptions ()
        {
            // font
            int fontSize = 18;
            Font font = new Font("/Application/resources/04B_08__.TTF", fontSize, FontStyle.Regular);
            _fontMap = new Sce.PlayStation.HighLevel.GameEngine2D.Base.FontMap (font);

            _menuState = 0;

            // background
            _texture = new Texture2D("/Application/resources/optionsBg.png", false);
            _textureInfo = new TextureInfo (_texture);
            // The panel itself shows the background, so all children below are positioned as
            // offsets from its center.
            this.TextureInfo = _textureInfo;
            this.Quad.S = _textureInfo.TextureSizef;
            this.CenterSprite ();

            // bars off
            _textureBarsOff = new Texture2D("/Application/resources/optionsBarsOff.png", false);
            _textureInfoBarsOff = new TextureInfo (_textureBarsOff);
            _spriteBarsOff = new SpriteTile (_textureInfoBarsOff);
            _spriteBarsOff.Quad.S = _textureInfoBarsOff.TextureSizef;
            _spriteBarsOff.CenterSprite ();
            _spriteBarsOff.Position = new Vector2 (62, 6);
            // The second argument is the draw order. The selector (2) sits under the unlit strip
            // (3), and lit bars (4) draw over the strip.
            AddChild (_spriteBarsOff, 3);

            // selector
            _textureSelector = new Texture2D("/Application/resources/optionsSelector.png", false);
            _textureInfoSelector = new TextureInfo (_textureSelector);
            _spriteSelector = new SpriteTile (_textureInfoSelector);
            _spriteSelector.Quad.S = _textureInfoSelector.TextureSizef;
            _spriteSelector.CenterSprite ();
            // (0, 30) is the music-row position, matching UpdateTheSelectorsPosition for
            // _menuState 0.
            _spriteSelector.Position = new Vector2 (0, 30);
            AddChild(_spriteSelector, 2);

            // blue bar on
            _textureBlueBarOn = new Texture2D("/Application/resources/blueBarOn02.png", false);
            // Only the shared texture info is made here. The lit-bar sprites are created per bar
            // by the UpdateMusicBlueBarsOn and UpdateSFXBlueBarsOn methods, and all of them reuse
            // this info.
            _textureInfoBlueBarOn = new TextureInfo (_textureBlueBarOn);

            // A different instruction image is shown when the game is paused than when it is not.
            if (GameState.Instance.IsPaused == true) 
            {
                _textureInstructions = new Texture2D("/Application/resources/optionsQuitContinue.png", false);
            } 
            else 
            {
                _textureInstructions = new Texture2D("/Application/resources/optionsContinue.png", false);
            }
           
            _textureInfoInstructions = new TextureInfo (_textureInstructions);
            _spriteInstructions = new SpriteTile (_textureInfoInstructions);
            _spriteInstructions.Quad.S = _textureInfoInstructions.TextureSizef;
            _spriteInstructions.CenterSprite ();
            _spriteInstructions.Position = new Vector2 (0, -72);
            AddChild(_spriteInstructions, 3);

            // labels
            _musicLabel = new Label ("MUSIC", _fontMap);
            _musicLabel.Position = new Vector2 (-134, 20);
            AddChild(_musicLabel, 3);

            _sfxLabel = new Label ("SFX", _fontMap);
            _sfxLabel.Position = new Vector2 (-134, -28);
            AddChild(_sfxLabel, 3);

            // music blue bars on
            UpdateMusicBlueBarsOn();

            UpdateSFXBlueBarsOn();

            // Needed so Update runs each frame and reacts to OptionsGamePadData.
            ScheduleUpdate (1);
        }

        ~GameOptions ()
        {
            // dispose
            _fontMap.Dispose();

            _texture.Dispose ();
            _textureInfo.Dispose ();

            _textureSelector.Dispose ();
            _textureInfoSelector.Dispose ();

            _textureBarsOff.Dispose ();
            _textureInfoBarsOff.Dispose ();

            _textureBlueBarOn.Dispose ();
            _textureInfoBlueBarOn.Dispose ();

            _textureInstructions.Dispose ();
            _textureInfoInstructions.Dispose ();

            // remove any remaining children
            this.RemoveAllChildren(true);

            // clear lists
            _musicBarsOn.Clear ();
            _sfxBlueBarsOn.Clear ();
        }

        /// <summary>
        /// Removes only the selector, the unlit strip and the instructions, with cleanup. The
        /// labels, the lit bars and the panel's own background stay attached.
        /// </summary>
        public void CleanUpGameOptions ()
        {
            this.RemoveChild (_spriteSelector, true);
            this.RemoveChild (_spriteBarsOff, true);
            this.RemoveChild (_spriteInstructions, true);
        }

        public override void Update (float dt)
        {
            // Left and Right are tested separately, so if both arrive in one frame both changes
            // apply.
            if ((OptionsGamePadData.ButtonsDown & GamePadButtons.Left) != 0)
            {
                if (_menuState == 0)
                {
                    // music
                    if (GameState.Instance.bgmPlayer.Volume > 0.0f)
                    {
                        // One step is 0.2, so five presses take full volume down to the bottom.
                        // The bars are redrawn after every change.
                        GameState.Instance.bgmPlayer.Volume -= 0.2f;
                        UpdateMusicBlueBarsOn ();
                    }
                }
                else
                {
                    // sfx
                    if (GameState.Instance.SoundEffectsVolume > 0.0f)
                    {
                        GameState.Instance.SoundEffectsVolume -= 0.2f;
                        UpdateSFXBlueBarsOn ();
                        // The menu sound is played only for SFX changes, after the new volume has
                        // been set.
                        GameState.Instance.soundPlayerMenu.Play ();
                    }
                }
            }

            if ((OptionsGamePadData.ButtonsDown & GamePadButtons.Right) != 0)
            {
                if (_menuState == 0)
                {
                    // music
                    if (GameState.Instance.bgmPlayer.Volume < 1.0f)
                    {
                        GameState.Instance.bgmPlayer.Volume += 0.2f;
                        UpdateMusicBlueBarsOn ();
                    }
                }
                else
                {
                    // sfx
                    if (GameState.Instance.SoundEffectsVolume < 1.0f)
                    {
                        GameState.Instance.SoundEffectsVolume += 0.2f;
                        UpdateSFXBlueBarsOn ();
                        GameState.Instance.soundPlayerMenu.Play ();
                    }
                }
            }

            if ((OptionsGamePadData.ButtonsDown & GamePadButtons.Up) != 0)
            {
                // Stepping up from row 0 gives -1, which wraps to 1. With two rows, Up and Down
                // each simply toggle the row.
                _menuState--;
                if (_menuState == -1)
                {
                    _menuState = 1;
                }
                UpdateTheSelectorsPosition ();
                GameState.Instance.soundPlayerMenu.Play();
            }

            if ((OptionsGamePadData.ButtonsDown & GamePadButtons.Down) != 0)
            {
                _menuState++;
                if (_menuState == 2)
                {
                     _menuState = 0;
                }
                UpdateTheSelectorsPosition ();
                GameState.Instance.soundPlayerMenu.Play();
            }

            base.Update (dt);
        }

        /// <summary>
        /// Selector y values sit beside each row: 30 for music (label y 20, bars y 31) and -18 for
        /// SFX (label y -28, bars y -17).
        /// </summary>
        void UpdateTheSelectorsPosition()
        {
            if (_menuState == 0)
            {
                _spriteSelector.Position = new Vector2(0, 30);
            }
            else
            {
                // 1
                _spriteSelector.Position = new Vector2(0, -18);
            }
        }

        /// <summary>
        /// Rebuilds the music row from scratch. It detaches and forgets the previous lit sprites,
        /// then adds one new sprite per 0.2 of bgmPlayer.Volume.
        /// </summary>
        void UpdateMusicBlueBarsOn()
        {
            // Without this removal, the new bars would stack on top of the old ones and a lowered
            // volume would still look lit.
            if (_musicBarsOn.Count > 0)
            {
                foreach (SpriteTile s in _musicBarsOn)
                {
                    // remove it! recursive = true
                    this.RemoveChild (s, true);
                }
                // clear the list
                _musicBarsOn.Clear();
            }

            // width = 14
            // space = 6
            // margin = 22

            float width = 14f;
            float space = 6f;
            float x = 22f;

            // The cast truncates toward zero. A volume of 1.0 gives 10, and 0.4 gives 4.
            int totalBluBarsOn = (int)(GameState.Instance.bgmPlayer.Volume * 10f);
            // Stepping i by 2 makes one bar per 0.2 of volume. 10 gives bars at i = 0, 2, 4, 6, 8
            // (five bars), and 4 gives two.
            for (int i = 0; i < totalBluBarsOn; i = i + 2)
            {
                SpriteTile blueBar = new SpriteTile (_textureInfoBlueBarOn);
                blueBar.Quad.S = _textureInfoBlueBarOn.TextureSizef;
                blueBar.CenterSprite ();
                blueBar.Position = new Vector2 (x, 31);
                AddChild(blueBar, 4);

                _musicBarsOn.Add (blueBar);
                // Bars sit 14 + 6 = 20 apart starting at x 22, so five bars land at 22, 42, 62, 82
                // and 102.
                x = x + width + space;
            }
        }

        /// <summary>
        /// Same rebuild as the music row, but driven by GameState.SoundEffectsVolume and drawn at y
        /// -17 on the SFX row.
        /// </summary>
        void UpdateSFXBlueBarsOn()
        {
            if (_sfxBlueBarsOn.Count > 0)
            {
                foreach (SpriteTile s in _sfxBlueBarsOn)
                {
                    // remove it! recursive = true
                    this.RemoveChild (s, true);
                }
                // clear the list
                _sfxBlueBarsOn.Clear();
            }

            // width = 14
            // space = 6
            // margin = 22

            float width = 14f;
            float space = 6f;
            float x = 22f;

            int totalBluBarsOn = (int)(GameState.Instance.SoundEffectsVolume * 10f);
            for (int i = 0; i < totalBluBarsOn; i = i + 2)
            {
                SpriteTile blueBar = new SpriteTile (_textureInfoBlueBarOn);
                blueBar.Quad.S = _textureInfoBlueBarOn.TextureSizef;
                blueBar.CenterSprite ();
                blueBar.Position = new Vector2 (x, -17);
                AddChild(blueBar, 4);

                _sfxBlueBarsOn.Add (blueBar);
                x = x + width + space;
            }
        }

    }
}
