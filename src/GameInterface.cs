/*
 * Builds the heads-up display on GameEngine's Interface layer and keeps it in step with the game.
 * The constructor loads the gold, lives and score panel textures and places each panel on one row.
 * It places one red tank icon per life and creates two labels that share a single FontMap.
 * Placement scales design coordinates by BgScale and adds the screen offsets. Other code calls
 * UpdateTheLivesTankIcons after Lives changes, and UpdateScoreLabel or UpdateGoldLabel with new
 * totals, to refresh the display.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace EarthAssault
{
    public class GameInterface
    {
        private Texture2D _textureGoldUI;
        private TextureInfo _textureInfoGoldUI;
        private SpriteTile _spriteGoldUI;
        
        private Texture2D _textureLivesUI;
        private TextureInfo _textureInfoLivesUI;
        private SpriteTile _spriteLivesUI;

        private Texture2D _textureScoreUI;
        private TextureInfo _textureInfoScoreUI;
        private SpriteTile _spriteScoreUI;


        private Texture2D _textureTankIcon;
        private TextureInfo _textureInfoTankIcon;
        /// <summary>
        /// Icon sprites currently on the Interface layer, tracked so the next rebuild can remove
        /// them.
        /// </summary>
        List<SpriteTile> _redTankIconSprites = new List<SpriteTile>();


        private FontMap _fontMap;
        private Label _scoreLabel;
        private Label _goldLabel;


        //constructor##############################################################################
        public GameInterface()
        {
            //GOLD UI STUFF
            _textureGoldUI = new Texture2D("/Application/resources/goldUIBg.png", false);
            _textureInfoGoldUI = new TextureInfo(_textureGoldUI);

            _spriteGoldUI = new SpriteTile(_textureInfoGoldUI);
            _spriteGoldUI.Quad.S = _textureInfoGoldUI.TextureSizef;
            _spriteGoldUI.CenterSprite();
            _spriteGoldUI.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
            // Design coordinates are scaled by BgScale and shifted by the screen offset. With
            // BgScale 1 and no offsets this is (107, 522); with BgScale 2 it is (214, 1044).
            _spriteGoldUI.Position = new Vector2(107 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 522 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY);
            _spriteGoldUI.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
            GameEngine.Instance.Interface.AddChild(_spriteGoldUI);

            //LIVES UI STUFF
            _textureLivesUI = new Texture2D("/Application/resources/livesUIBg.png", false);
            _textureInfoLivesUI = new TextureInfo(_textureLivesUI);

            _spriteLivesUI = new SpriteTile(_textureInfoLivesUI);
            _spriteLivesUI.Quad.S = _textureInfoLivesUI.TextureSizef;
            _spriteLivesUI.CenterSprite();
            _spriteLivesUI.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
            _spriteLivesUI.Position = new Vector2(251 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 522 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY);
            GameEngine.Instance.Interface.AddChild(_spriteLivesUI);


            _textureTankIcon = new Texture2D("/Application/resources/liveRed.png", false);
            _textureInfoTankIcon = new TextureInfo(_textureTankIcon);

            // Needs _spriteLivesUI to be positioned first, because the icons are laid out from its
            // position.
            CreateTheLivesTankIcons();

            //SCORE UI STUFF
            _textureScoreUI = new Texture2D("/Application/resources/scoreUIBg.png", false);
            _textureInfoScoreUI = new TextureInfo(_textureScoreUI);

            _spriteScoreUI = new SpriteTile(_textureInfoScoreUI);
            _spriteScoreUI.Quad.S = _textureInfoScoreUI.TextureSizef;
            _spriteScoreUI.CenterSprite();
            _spriteScoreUI.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
            _spriteScoreUI.Position = new Vector2(853 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 522 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY);
            // Font size scales with background width from 12 at a width of 960, rounded away from
            // zero. A width of 960 gives 12, 1920 gives 24, and 1000 gives 12.5, which rounds to
            // 13.
            int fontHeight = (int)System.Math.Round((GameState.Instance.BgWidth * 12) / 960.0f, 0, MidpointRounding.AwayFromZero);
            GameEngine.Instance.Interface.AddChild(_spriteScoreUI);


            //FONT STYLE
            _fontMap = new FontMap(new Font("/Application/resources/Adore64.ttf", fontHeight, FontStyle.Regular), 512);

            //SCORE NUMBER
            _scoreLabel = new Label(string.Format("{0:d9}",GameState.Instance.Score), _fontMap);
            _scoreLabel.Color = new Vector4(0.427f, 0.3568f, 0.02353f, 1f);  //in 255 value = 109 //90 //6
            // Vertical placement takes the panel centre, subtracts half the label's height and 2
            // more.
            _scoreLabel.Position = new Vector2(837 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, _spriteScoreUI.Position.Y - _scoreLabel.GetlContentLocalBounds().Max.Y / 2 -2);
            GameEngine.Instance.Interface.AddChild(_scoreLabel);


            //GOLD NUMBER
            _goldLabel = new Label(string.Format("{0:d6}",GameState.Instance.Gold), _fontMap);
            _goldLabel.Color = new Vector4(0.427f, 0.3568f, 0.02353f, 1f);  //109 //90 //6
            // Placed the same way as the score label but against the gold panel; "{0:d6}" pads the
            // gold to six digits.
            _goldLabel.Position = new Vector2(127 * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, _spriteGoldUI.Position.Y - _goldLabel.GetlContentLocalBounds().Max.Y / 2 -2);
            GameEngine.Instance.Interface.AddChild(_goldLabel);







        }//construcor##################################################################################

        //destructor##############################################################################
        ~GameInterface()
        {
            _textureGoldUI.Dispose();
            _textureInfoGoldUI.Dispose();
            _textureLivesUI.Dispose();
            _textureInfoLivesUI.Dispose();
            _textureScoreUI.Dispose();
            _textureInfoScoreUI.Dispose();

            _textureTankIcon.Dispose();
            _textureInfoTankIcon.Dispose();
            // Clearing the list only drops references; it takes no sprites off the layer.
            _redTankIconSprites.Clear();

            _fontMap.Dispose();
        }//destructor##################################################################################

        /// <summary>
        /// Adds one icon per current life, left to right. Zero or negative Lives adds none.
        /// </summary>
        public void CreateTheLivesTankIcons()
        {
            int tankCount = GameState.Instance.Lives;

            float tankWidth = 14f * GameState.Instance.BgScale;
            float tankSeparation = 4f * GameState.Instance.BgScale;
            // Starts one icon step (width plus gap) left of the lives panel centre. With BgScale 1
            // and the panel at x = 251, three lives put icons at 233, 251 and 269.
            float xOffset = _spriteLivesUI.Position.X - tankWidth - tankSeparation;

            for (int i = 0; i < tankCount; i++)
            {
                SpriteTile spriteTankIcon = new SpriteTile(_textureInfoTankIcon);
                spriteTankIcon.Quad.S = _textureInfoTankIcon.TextureSizef;
                spriteTankIcon.CenterSprite();
                spriteTankIcon.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
                spriteTankIcon.Position = new Vector2(xOffset, _spriteLivesUI.Position.Y);
                GameEngine.Instance.Interface.AddChild(spriteTankIcon);
                _redTankIconSprites.Add(spriteTankIcon);
                // Each icon is 18 × BgScale to the right of the one before it: a 14-unit icon
                // width plus a 4-unit gap.
                xOffset = xOffset + tankWidth + tankSeparation;
            }
        }

        /// <summary>
        /// Removes every icon and rebuilds from scratch, so the row matches whatever Lives holds
        /// when this is called.
        /// </summary>
        public void UpdateTheLivesTankIcons()
        {

            if (_redTankIconSprites.Count > 0)
            {
                foreach (SpriteTile sprite in _redTankIconSprites)
                {
                    GameEngine.Instance.Interface.RemoveChild(sprite, true);
                }
                // Emptied before the rebuild; otherwise CreateTheLivesTankIcons would add to the
                // stale entries.
                _redTankIconSprites.Clear();
            }
            CreateTheLivesTankIcons();
        }





        public void UpdateScoreLabel(int newScore)
        {
            // Zero-pads to nine digits, so 1234 shows as "000001234"; larger values show in full.
            _scoreLabel.Text = string.Format("{0:d9}", newScore);
        }

        public void UpdateGoldLabel(int newGold)
        {
            // Zero-pads to six digits, so 250 shows as "000250".
            _goldLabel.Text = string.Format("{0:d6}", newGold);
        }


    }//public class GameInterface
}
