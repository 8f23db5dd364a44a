/*
 * Builds and runs the between-levels upgrade shop. It loads the background, tank, add-on, selector
 * and bar sprites and lays out labels at design coordinates scaled by GameState.Instance.BgScale
 * and shifted by the screen offsets. It then polls the first gamepad each frame: Up and Down move
 * a selector over four rows (lives, gun power, firing rate, add-ons), Square tries to buy the
 * selected row, and Triangle saves and fades to the game scene. Gold, prices and upgrade levels
 * all live in the shared GameState.Instance. Each purchase writes there first, then redraws the
 * gold text, all four price labels and that row's lit bars from the new values.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

namespace EarthAssault
{
    /// <summary>
    /// Scene for the shop; everything it displays is rebuilt from GameState.Instance, so apart from
    /// sprites and labels it holds only the selected row and a leaving flag.
    /// </summary>
    public class UpgradesScene : Scene
    {
        /// <summary>
        /// Pad state read fresh at the start of each Update; only its ButtonsDown edges are tested,
        /// so holding a button acts once rather than every frame.
        /// </summary>
        private GamePadData gamePadData;
        /// <summary>
        /// Set when Triangle starts the fade out; Update then returns at once, so no further input
        /// is handled during the 4-second transition and a second ReplaceScene is not started.
        /// </summary>
        private bool _isChangingScene;

        /// <summary>
        /// One font map shared by every label in the scene, sized from the background width in the
        /// constructor and disposed in the finalizer.
        /// </summary>
        private FontMap _fontMap;

        private Texture2D _textureBackground;
        private TextureInfo _textureInfoBackground;
        private SpriteTile _spriteBackground;

        private Texture2D _textureSelector;
        private TextureInfo _textureInfoSelector;
        /// <summary>
        /// Highlight sprite moved by UpdateTheSelectorsPosition to the row chosen by _menuState.
        /// </summary>
        private SpriteTile _spriteSelector;

        /// <summary>
        /// Texture for the unlit bar strip drawn once by CreateTheBarsOff; the lit bars are placed
        /// over it.
        /// </summary>
        private Texture2D _textureBarsOff;
        private TextureInfo _textureInfoBarsOff;

        /// <summary>
        /// Texture shared by every lit bar sprite in the four lists below, so it must be loaded
        /// before any Update*BlueBarsOn call.
        /// </summary>
        private Texture2D _textureBlueBarOn;
        private TextureInfo _textureInfoBlueBarOn;

        /// <summary>
        /// Each list holds the lit bar sprites currently in the scene for one row, so the matching
        /// Update*BlueBarsOn method can remove them all before drawing the new count.
        /// </summary>
        private List<SpriteTile> _livesBlueBarsOn = new List<SpriteTile>();
        private List<SpriteTile> _gunPowerBlueBarsOn = new List<SpriteTile>();
        private List<SpriteTile> _firingRateBlueBarsOn = new List<SpriteTile>();
        private List<SpriteTile> _addOnsBlueBarsOn = new List<SpriteTile>();

        private Texture2D _textureTank;
        private TextureInfo _textureInfoTank;

        private Texture2D _textureTankAddOn01;
        private TextureInfo _textureInfoTankAddOn01;
        private Texture2D _textureTankAddOn02;
        private TextureInfo _textureInfoTankAddOn02;
        private Texture2D _textureTankAddOn03;
        private TextureInfo _textureInfoTankAddOn03;
        private Texture2D _textureTankAddOn04;
        private TextureInfo _textureInfoTankAddOn04;

        /// <summary>
        /// Overlays drawn on the tank; their Visible flags follow the TankAddOn01 to TankAddOn04
        /// flags in GameState.Instance, both at construction and after each add-on purchase.
        /// </summary>
        private SpriteTile _spriteTankAddOn01;
        private SpriteTile _spriteTankAddOn02;
        private SpriteTile _spriteTankAddOn03;
        private SpriteTile _spriteTankAddOn04;

        /// <summary>
        /// Selected row: 0 lives, 1 gun power, 2 firing rate, 3 add-ons. Up and Down wrap it within
        /// 0 to 3, and both the selector position and the Square purchase branch switch on this
        /// value.
        /// </summary>
        private int _menuState;

        /// <summary>
        /// Only the gold value and the four price labels are kept as fields, because they are the
        /// only texts rewritten after construction.
        /// </summary>
        private Label _goldValueLabel;
        private Label _livesPriceLabel;
        private Label _gunPowerPriceLabel;
        private Label _firingRatePriceLabel;
        private Label _addOnPriceLabel;

        /// <summary>
        /// Builds the screen in a fixed order: background, tank and add-ons, selector, points and
        /// gold labels, row titles, price labels, unlit bars, lit bars, then a fresh GameEngine,
        /// and finally schedules Update. The later helpers read fields set by the earlier steps.
        /// </summary>
        public UpgradesScene()
        {
            // The camera is matched to the viewport before Camera.CalcBounds is read to center the
            // background.
            Camera.SetViewFromViewport();
            _isChangingScene = false;

            // Font size scales with background width from a base of 18 at 960 wide, rounded half
            // away from zero; for example BgWidth 1280 gives 1280 * 18 / 960 = 24, and BgWidth 800
            // gives 15.
            int newFontSize = (int)System.Math.Round((GameState.Instance.BgWidth * 18 / 960f), 0, MidpointRounding.AwayFromZero);
            _fontMap = new FontMap(new Font("/Application/resources/04B_08__.TTF", newFontSize, FontStyle.Regular), 512);
            _menuState = 0;

            //=========================
            // BACKGROUND
            //=========================

            _textureBackground = new Texture2D("/Application/resources/upgradesBg03.png", false);
            _textureInfoBackground = new TextureInfo(_textureBackground);

            _spriteBackground = new SpriteTile(_textureInfoBackground);
            // The quad is set to the texture's own pixel size and then centered, so Position
            // refers to the sprite's middle and BgScale scales the image around that point.
            _spriteBackground.Quad.S = _textureInfoBackground.TextureSizef;
            _spriteBackground.CenterSprite();
            // The background is placed at the camera's center, unlike the other sprites, which use
            // design coordinates plus the screen offsets.
            _spriteBackground.Position = Camera.CalcBounds().Center;
            _spriteBackground.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
            AddChild(_spriteBackground);

            //=========================
            // TANK
            //=========================

            _textureTank = new Texture2D("/Application/resources/tankFrames.png", false);
            // The tank texture is split into a 1 by 2 grid of tiles; only tile (0, 0) is shown on
            // this screen.
            _textureInfoTank = new TextureInfo(_textureTank, new Vector2i(1, 2));

            SpriteTile _spriteTank = new SpriteTile(_textureInfoTank);
            _spriteTank.TileIndex2D = new Vector2i(0, 0);
            // The quad is fixed at 128 by 128 before scaling rather than taken from the texture
            // size.
            _spriteTank.Quad.S = new Vector2(128f, 128f);
            _spriteTank.CenterSprite();
            // Design point (678, 274) is multiplied by BgScale and shifted by the screen offsets,
            // the same mapping used for every placed sprite and label; with scale 1 and zero
            // offsets the tank lands at (678, 274).
            _spriteTank.Position = new Vector2(678f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 274f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY);
            _spriteTank.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
            // Layer 2 puts the tank above the background and the layer-1 selector.
            AddChild(_spriteTank, 2);

            //===========================
            // TANK ADD ON SPRITES
            //===========================

            _textureTankAddOn01 = new Texture2D("/Application/resources/tankAddOn01.png", false);
            _textureInfoTankAddOn01 = new TextureInfo(_textureTankAddOn01);

            _textureTankAddOn02 = new Texture2D("/Application/resources/tankAddOn02.png", false);
            _textureInfoTankAddOn02 = new TextureInfo(_textureTankAddOn02);

            _textureTankAddOn03 = new Texture2D("/Application/resources/tankAddOn03.png", false);
            _textureInfoTankAddOn03 = new TextureInfo(_textureTankAddOn03);

            _textureTankAddOn04 = new Texture2D("/Application/resources/tankAddOn04.png", false);
            _textureInfoTankAddOn04 = new TextureInfo(_textureTankAddOn04);

            // Each add-on sits at a fixed offset from the tank's center, multiplied by BgScale so
            // it stays on the same spot of the tank at any scale, and starts hidden until the
            // flags below are checked.
            _spriteTankAddOn01 = new SpriteTile(_textureInfoTankAddOn01);
            _spriteTankAddOn01.Quad.S = _textureInfoTankAddOn01.TextureSizef;
            _spriteTankAddOn01.CenterSprite();
            // Offset (+49, +21) from the tank center; with BgScale 2 that becomes (+98, +42) on
            // screen.
            _spriteTankAddOn01.Position = new Vector2(_spriteTank.Position.X + (49 * GameState.Instance.BgScale), _spriteTank.Position.Y + (21 * GameState.Instance.BgScale));
            _spriteTankAddOn01.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
            _spriteTankAddOn01.Visible = false;
            AddChild(_spriteTankAddOn01);

            _spriteTankAddOn02 = new SpriteTile(_textureInfoTankAddOn02);
            _spriteTankAddOn02.Quad.S = _textureInfoTankAddOn02.TextureSizef;
            _spriteTankAddOn02.CenterSprite();
            _spriteTankAddOn02.Position = new Vector2(_spriteTank.Position.X - (59 * GameState.Instance.BgScale), _spriteTank.Position.Y + (19 * GameState.Instance.BgScale));
            _spriteTankAddOn02.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
            _spriteTankAddOn02.Visible = false;
            AddChild(_spriteTankAddOn02);

            _spriteTankAddOn03 = new SpriteTile(_textureInfoTankAddOn03);
            _spriteTankAddOn03.Quad.S = _textureInfoTankAddOn03.TextureSizef;
            _spriteTankAddOn03.CenterSprite();
            _spriteTankAddOn03.Position = new Vector2(_spriteTank.Position.X + (38 * GameState.Instance.BgScale), _spriteTank.Position.Y + (21 * GameState.Instance.BgScale));
            _spriteTankAddOn03.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
            _spriteTankAddOn03.Visible = false;
            AddChild(_spriteTankAddOn03);

            _spriteTankAddOn04 = new SpriteTile(_textureInfoTankAddOn04);
            _spriteTankAddOn04.Quad.S = _textureInfoTankAddOn04.TextureSizef;
            _spriteTankAddOn04.CenterSprite();
            _spriteTankAddOn04.Position = new Vector2(_spriteTank.Position.X - (40 * GameState.Instance.BgScale), _spriteTank.Position.Y + (23 * GameState.Instance.BgScale));
            _spriteTankAddOn04.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
            _spriteTankAddOn04.Visible = false;
            AddChild(_spriteTankAddOn04);

            // Visibility is restored from GameState.Instance, so add-ons bought earlier show again
            // whenever the shop is rebuilt.
            if (GameState.Instance.TankAddOn01)
            {
                _spriteTankAddOn01.Visible = true;
            }

            if (GameState.Instance.TankAddOn02)
            {
                _spriteTankAddOn02.Visible = true;
            }

            if (GameState.Instance.TankAddOn03)
            {
                _spriteTankAddOn03.Visible = true;
            }

            if (GameState.Instance.TankAddOn04)
            {
                _spriteTankAddOn04.Visible = true;
            }
            //===========================
            // BLUE BARS
            //===========================

            _textureBlueBarOn = new Texture2D("/Application/resources/blueBarOn02.png", false);
            // Loaded before the selector, labels and bars are created, since all four
            // Update*BlueBarsOn calls below build sprites from this texture info.
            _textureInfoBlueBarOn = new TextureInfo(_textureBlueBarOn);

            // CREATE THE "SCHLEKTOR"!
            CreateTheSelector();

            //===========================
            // POINTS AND GOLD LABELS
            //===========================

            CreateThePointsAndGoldLabels();

            //===========================
            // UPGRADE LABELS
            //===========================

            CreateTheUpgradeLabels();

            //===========================
            // UPGRADE PRICE LABELS
            //===========================

            _livesPriceLabel = new Label("", _fontMap);
            // Each price label is created empty and added first. Its Update method then sets the
            // text, color and position, and the same method runs again after every purchase.
            AddChild(_livesPriceLabel, 2);

            UpdateLivesPriceLabel();

            _gunPowerPriceLabel = new Label("", _fontMap);
            AddChild(_gunPowerPriceLabel, 2);

            UpdateGunPowerPriceLabel();
            
            _firingRatePriceLabel = new Label("", _fontMap);
            AddChild(_firingRatePriceLabel, 2);

            UpdateFiringRatePriceLabel();

            _addOnPriceLabel = new Label("", _fontMap);
            AddChild(_addOnPriceLabel, 2);

            UpdateAddOnPriceLabel();

            //===========================
            // BARS OFF
            //===========================

            CreateTheBarsOff();

            //===========================
            // BLUE BARS UPDATES
            //===========================

            UpdateLivesBlueBarsOn();
            // The lit bars are built after CreateTheBarsOff, so they are added after the unlit
            // strip on the same layer 2.
            UpdateGunPowerBlueBarsOn();
            UpdateFiringRateBlueBarsOn();
            UpdateAddOnsBlueBarsOn();

            //===========================
            // GameEngine INITILIZATION
            //===========================

            GameEngine.Instance = new GameEngine();
            // A new GameEngine is created and initialized here. Purchases push gold and life
            // changes to its gameInterface, and Triangle fades to this same instance, so it has to
            // exist before the first Update.
            GameEngine.Instance.Initialize();

            //===========================
            // END
            //===========================

            ScheduleUpdate();
            // ScheduleUpdate makes Update run each frame; RegisterDisposeOnExitRecursive registers
            // the node tree for disposal when the scene exits.
            RegisterDisposeOnExitRecursive();
        }

        /// <summary>
        /// Releases the font map, each texture and texture info, then removes all child nodes and
        /// empties the four bar lists.
        /// </summary>
        ~UpgradesScene()
        {
            _fontMap.Dispose();

            _textureBackground.Dispose();
            _textureInfoBackground.Dispose();

            _textureTank.Dispose();
            _textureInfoTank.Dispose();

            _textureTankAddOn01.Dispose();
            _textureInfoTankAddOn01.Dispose();
            _textureTankAddOn02.Dispose();
            _textureInfoTankAddOn02.Dispose();
            _textureTankAddOn03.Dispose();
            _textureInfoTankAddOn03.Dispose();
            _textureTankAddOn04.Dispose();
            _textureInfoTankAddOn04.Dispose();

            _textureSelector.Dispose();
            _textureInfoSelector.Dispose();
            _textureBarsOff.Dispose();
            _textureInfoBarsOff.Dispose();
            _textureBlueBarOn.Dispose();
            _textureInfoBlueBarOn.Dispose();

            this.RemoveAllChildren(true);

            _livesBlueBarsOn.Clear();
            _gunPowerBlueBarsOn.Clear();
            _firingRateBlueBarsOn.Clear();
            _addOnsBlueBarsOn.Clear();
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // Forces a garbage collection once the scene has been entered.
            System.GC.Collect();
        }

        /// <summary>
        /// Per-frame handler. It reads pad edges, moves the selection, handles a purchase attempt
        /// and handles leaving. Each button is tested independently, so several can act in the same
        /// frame.
        /// </summary>
        public override void Update(float dt)
        {
            // Once leaving has begun, every later frame does nothing, including the base update.
            if (_isChangingScene)
                return;

            gamePadData = GamePad.GetData(0);

            // MOVE SELECTION UP
            if ((gamePadData.ButtonsDown & GamePadButtons.Up) != 0)
            {
                _menuState--;

                // Wraps upward: from row 0, Up gives -1, which becomes 3 (add-ons).
                if (_menuState == -1)
                {
                    _menuState = 3;
                }

                UpdateTheSelectorsPosition();
                // The menu sound plays on every move, including a wrap.
                GameState.Instance.soundPlayerMenu.Play();
            }

            // MOVE SELECTION DOWN
            if ((gamePadData.ButtonsDown & GamePadButtons.Down) != 0)
            {
                _menuState++;

                // Wraps downward: from row 3, Down gives 4, which becomes 0 (lives).
                if (_menuState == 4)
                {
                    _menuState = 0;
                }

                UpdateTheSelectorsPosition();
                GameState.Instance.soundPlayerMenu.Play();
            }

            // Square buys the selected row's upgrade. Each branch checks the level cap and that
            // gold covers the price, spends the gold, raises the level and refreshes the display;
            // otherwise it only plays the error sound.
            if ((gamePadData.ButtonsDown & GamePadButtons.Square) != 0)
            {
                // LIVES
                if (_menuState == 0)
                {
                    // Lives are capped at 3. For example, Lives 2, Gold 500 and LivesPrice 300
                    // passes the check, leaving 200 gold and 3 lives, and the lives price label
                    // then reads MAXED.
                    if (GameState.Instance.Lives < 3 && GameState.Instance.Gold >= GameState.Instance.LivesPrice)
                    {
                        GameState.Instance.Gold -= GameState.Instance.LivesPrice;
                        GameState.Instance.Lives += 1;

                        // The gold text is rebuilt from the new total, with the same $ prefix used
                        // at construction.
                        _goldValueLabel.Text = "$" + GameState.Instance.Gold.ToString();

                        // All four price labels are refreshed, not just this row's, because the
                        // lower gold can turn other rows from green to red.
                        UpdateLivesPriceLabel();
                        UpdateGunPowerPriceLabel();
                        UpdateFiringRatePriceLabel();
                        UpdateAddOnPriceLabel();

                        UpdateLivesBlueBarsOn();

                        // The game scene's interface is updated too, so its gold label and life
                        // icons already match when play resumes; only the lives branch refreshes
                        // the icons.
                        GameEngine.Instance.gameInterface.UpdateGoldLabel(GameState.Instance.Gold);
                        GameEngine.Instance.gameInterface.UpdateTheLivesTankIcons();
                        GameState.Instance.soundPlayerUpgrade.Play();
                    }
                    else
                    {
                        GameState.Instance.soundPlayerError.Play();
                    }
                }
                // GUN POWER
                else if (_menuState == 1)
                {
                    // Gun power moves in steps of 0.5, and a buy is allowed only below 3.5, so 3.5
                    // is the highest level this screen reaches.
                    if (GameState.Instance.GunPowerLevel < 3.5f && GameState.Instance.Gold >= GameState.Instance.GunPowerPrice)
                    {
                        GameState.Instance.Gold -= GameState.Instance.GunPowerPrice;
                        GameState.Instance.GunPowerLevel += 0.5f;

                        _goldValueLabel.Text = "$" + GameState.Instance.Gold.ToString();

                        UpdateLivesPriceLabel();
                        UpdateGunPowerPriceLabel();
                        UpdateFiringRatePriceLabel();
                        UpdateAddOnPriceLabel();

                        UpdateGunPowerBlueBarsOn();

                        GameEngine.Instance.gameInterface.UpdateGoldLabel(GameState.Instance.Gold);
                        GameState.Instance.soundPlayerUpgrade.Play();
                    }
                    else
                    {
                        GameState.Instance.soundPlayerError.Play();
                    }
                }
                // FIRING RATE
                else if (_menuState == 2)
                {
                    // Firing rate caps at 5; each purchase also raises MaxRegularBullets by one,
                    // so the two values rise together.
                    if (GameState.Instance.FiringRateLevel < 5 && GameState.Instance.Gold >= GameState.Instance.FiringRatePrice)
                    {
                        GameState.Instance.Gold -= GameState.Instance.FiringRatePrice;
                        GameState.Instance.MaxRegularBullets += 1;
                        GameState.Instance.FiringRateLevel += 1;

                        _goldValueLabel.Text = "$" + GameState.Instance.Gold.ToString();

                        UpdateLivesPriceLabel();
                        UpdateGunPowerPriceLabel();
                        UpdateFiringRatePriceLabel();
                        UpdateAddOnPriceLabel();

                        UpdateFiringRateBlueBarsOn();

                        GameEngine.Instance.gameInterface.UpdateGoldLabel(GameState.Instance.Gold);
                        GameState.Instance.soundPlayerUpgrade.Play();
                    }
                    else
                    {
                        GameState.Instance.soundPlayerError.Play();
                    }
                }
                // ADDON
                else if (_menuState == 3)
                {
                    // Add-ons cap at 4; the level reached after the increment decides which
                    // overlay turns on.
                    if (GameState.Instance.AddOnsLevel < 4 && GameState.Instance.Gold >= GameState.Instance.AddOnPrice)
                    {
                        GameState.Instance.Gold -= GameState.Instance.AddOnPrice;
                        GameState.Instance.AddOnsLevel += 1;

                        // Level 1 shows add-on 01, and level 2 adds add-on 02.
                        if (GameState.Instance.AddOnsLevel == 1)
                        {
                            GameState.Instance.TankAddOn01 = true;
                            _spriteTankAddOn01.Visible = true;
                        }

                        else if (GameState.Instance.AddOnsLevel == 2)
                        {
                            GameState.Instance.TankAddOn02 = true;
                            _spriteTankAddOn02.Visible = true;
                        }

                        else if (GameState.Instance.AddOnsLevel == 3)
                        {
                            // At level 3, add-on 01 is switched off and 03 shown instead, in both
                            // GameState and the sprites, so after level 4 the visible overlays are
                            // 02, 03 and 04.
                            GameState.Instance.TankAddOn01 = false;
                            GameState.Instance.TankAddOn03 = true;
                            _spriteTankAddOn01.Visible = false;
                            _spriteTankAddOn03.Visible = true;
                        }

                        else if (GameState.Instance.AddOnsLevel == 4)
                        {
                            GameState.Instance.TankAddOn04 = true;
                            _spriteTankAddOn04.Visible = true;
                        }

                        // Gold text and every price label are refreshed after the overlay change,
                        // as in the other branches.
                        _goldValueLabel.Text = "$" + GameState.Instance.Gold.ToString();

                        UpdateLivesPriceLabel();
                        UpdateGunPowerPriceLabel();
                        UpdateFiringRatePriceLabel();
                        UpdateAddOnPriceLabel();

                        UpdateAddOnsBlueBarsOn();

                        GameEngine.Instance.gameInterface.UpdateGoldLabel(GameState.Instance.Gold);
                        GameState.Instance.soundPlayerUpgrade.Play();
                    }
                    else
                    {
                        GameState.Instance.soundPlayerError.Play();
                    }
                }
            }

            // Triangle leaves the shop: it clears GoToUpgrades, saves, blocks further input, then
            // fades to the GameEngine scene.
            if ((gamePadData.ButtonsDown & GamePadButtons.Triangle) != 0)
            {
                GameState.Instance.GoToUpgrades = false;

                // Saved after GoToUpgrades is cleared, so the stored state carries false.
                GameState.Instance.SaveGameState();

                // Set before ReplaceScene, so every later frame of this scene returns early in the
                // guard above.
                _isChangingScene = true;

                // Directional fade to the engine over 4 seconds, eased by PowEaseOut with exponent
                // 3, which moves quickly at first and slows toward the end.
                Director.Instance.ReplaceScene(new TransitionDirectionalFade(GameEngine.Instance)
                {
                    Duration = 4f,
                    Tween = (X) => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.PowEaseOut(X, 3f)
                });
            }
        
            base.Update(dt);
        }

        /// <summary>
        /// Create the selector.
        /// </summary>
        private void CreateTheSelector()
        {
            // The selector texture is loaded here rather than with the others; the finalizer
            // disposes it along with the rest.
            _textureSelector = new Texture2D("/Application/resources/upgradesSelector.png", false);
            _textureInfoSelector = new TextureInfo(_textureSelector);

            _spriteSelector = new SpriteTile(_textureInfoSelector);
            _spriteSelector.Quad.S = _textureInfoSelector.TextureSizef;
            _spriteSelector.CenterSprite();
            // Starts on row 0 at design point (372, 346), the same y as the LIVES row.
            _spriteSelector.Position = new Vector2(372f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 346f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY);
            _spriteSelector.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
            // Layer 1 keeps the selector above the background and below the layer-2 labels and
            // bars.
            base.AddChild(_spriteSelector, 1);
        }
        /// <summary>
        /// Moves the selector to the row in _menuState. x stays at 372 and only y changes: 346,
        /// 297, 249 and 200 for rows 0 to 3, the same y values used by the row titles, price labels
        /// and lit bars. Any other value leaves it where it is.
        /// </summary>
        private void UpdateTheSelectorsPosition()
        {
            if (_menuState == 0)
            {
                _spriteSelector.Position = new Vector2(372f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 346f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY);
            }

            if (_menuState == 1)
            {
                _spriteSelector.Position = new Vector2(372f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 297f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY);
            }

            if (_menuState == 2)
            {
                _spriteSelector.Position = new Vector2(372f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 249f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY);
            }

            if (_menuState == 3)
            {
                _spriteSelector.Position = new Vector2(372f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 200f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY);
            }
        }

        /// <summary>
        /// Create the points and gold labels.
        /// </summary>
        private void CreateThePointsAndGoldLabels()
        {
            // POINTS: and GOLD: are centered on their design points by subtracting half of their
            // bounds' Max. The values to their right are left-aligned at x 602 and only centered
            // vertically, so longer numbers grow to the right.
            Label pointsLabel = new Label("POINTS:", _fontMap);
            pointsLabel.Color = Colors.White;
            pointsLabel.Position = new Vector2((553f * GameState.Instance.BgScale - (pointsLabel.GetlContentLocalBounds().Max.X / 2f)) + GameState.Instance.ScreenOffsetX,
                427f * GameState.Instance.BgScale - (pointsLabel.GetlContentLocalBounds().Max.Y / 2f) + GameState.Instance.ScreenOffsetY);
            AddChild(pointsLabel, 2);

            // Score is read once here; this label is not kept in a field and does not change while
            // the shop is open.
            Label pointsValueLabel = new Label("" + GameState.Instance.Score.ToString(), _fontMap);
            pointsValueLabel.Color = Colors.Cyan;
            pointsValueLabel.Position = new Vector2(602f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX,
                427f * GameState.Instance.BgScale - (pointsValueLabel.GetlContentLocalBounds().Max.Y / 2f) + GameState.Instance.ScreenOffsetY);
            AddChild(pointsValueLabel, 2);

            Label goldLabel = new Label("GOLD:", _fontMap);
            goldLabel.Color = Colors.White;
            goldLabel.Position = new Vector2((564f * GameState.Instance.BgScale - (goldLabel.GetlContentLocalBounds().Max.X / 2f)) + GameState.Instance.ScreenOffsetX,
                396f * GameState.Instance.BgScale - (goldLabel.GetlContentLocalBounds().Max.Y / 2f) + GameState.Instance.ScreenOffsetY);
            AddChild(goldLabel, 2);

            // The gold value is kept in a field because each purchase rewrites its text.
            _goldValueLabel = new Label("$" + GameState.Instance.Gold.ToString(), _fontMap);
            _goldValueLabel.Color = Colors.Yellow;
            _goldValueLabel.Position = new Vector2(602f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX,
                396f * GameState.Instance.BgScale - (_goldValueLabel.GetlContentLocalBounds().Max.Y / 2f) + GameState.Instance.ScreenOffsetY);
            AddChild(_goldValueLabel, 2);
        }

        /// <summary>
        /// Create the upgrade labels.
        /// </summary>
        private void CreateTheUpgradeLabels()
        {
            // Each row title is centered at x 268 on its row's y: 346, 297, 249 and 200 from LIVES
            // down to ADD-ONS.
            Label livesLabel = new Label("LIVES", _fontMap);
            livesLabel.Color = Colors.White;
            livesLabel.Position = new Vector2((268f * GameState.Instance.BgScale - (livesLabel.GetlContentLocalBounds().Max.X / 2f)) + GameState.Instance.ScreenOffsetX,
                346f * GameState.Instance.BgScale - (livesLabel.GetlContentLocalBounds().Max.Y / 2f) + GameState.Instance.ScreenOffsetY);
            AddChild(livesLabel, 2);

            Label gunPowerLabel = new Label("GUN POWER", _fontMap);
            gunPowerLabel.Color = Colors.White;
            gunPowerLabel.Position = new Vector2((268f * GameState.Instance.BgScale - (gunPowerLabel.GetlContentLocalBounds().Max.X / 2f)) + GameState.Instance.ScreenOffsetX,
                297f * GameState.Instance.BgScale - (gunPowerLabel.GetlContentLocalBounds().Max.Y / 2f) + GameState.Instance.ScreenOffsetY);
            AddChild(gunPowerLabel, 2);

            Label firingRateLabel = new Label("FIRING RATE", _fontMap);
            firingRateLabel.Color = Colors.White;
            firingRateLabel.Position = new Vector2((268f * GameState.Instance.BgScale - (firingRateLabel.GetlContentLocalBounds().Max.X / 2f)) + GameState.Instance.ScreenOffsetX,
                249f * GameState.Instance.BgScale - (firingRateLabel.GetlContentLocalBounds().Max.Y / 2f) + GameState.Instance.ScreenOffsetY);
            AddChild(firingRateLabel, 2);

            Label addOnsLabel = new Label("ADD-ONS", _fontMap);
            addOnsLabel.Color = Colors.White;
            addOnsLabel.Position = new Vector2((268f * GameState.Instance.BgScale - (addOnsLabel.GetlContentLocalBounds().Max.X / 2f)) + GameState.Instance.ScreenOffsetX,
                200f * GameState.Instance.BgScale - (addOnsLabel.GetlContentLocalBounds().Max.Y / 2f) + GameState.Instance.ScreenOffsetY);
            AddChild(addOnsLabel, 2);
        }

        /// <summary>
        /// Update the lives price label.
        /// </summary>
        private void UpdateLivesPriceLabel()
        {
            // The text is set to the price first and replaced with MAXED once lives reach 3. The
            // color is grey when maxed, green when gold covers the price, and red when it does
            // not.
            _livesPriceLabel.Text = "$" + GameState.Instance.LivesPrice.ToString();

            if (GameState.Instance.Lives >= 3)
            {
                _livesPriceLabel.Color = new Vector4(194 / 255f, 194 / 255f, 192 / 255f, 1);
                _livesPriceLabel.Text = "MAXED";
            }

            else if (GameState.Instance.Gold >= GameState.Instance.LivesPrice && GameState.Instance.Lives < 3)
            {
                _livesPriceLabel.Color = new Vector4(91 / 255f, 249 / 255f, 91 / 255f, 1);
            }

            else if (GameState.Instance.Gold < GameState.Instance.LivesPrice)
            {
                _livesPriceLabel.Color = new Vector4(252 / 255f, 136 / 255f, 136 / 255f, 1);
            }

            // The position is recomputed after the text changes because vertical centering uses
            // the new bounds; x 354 left-aligns the label beside the row title.
            _livesPriceLabel.Position = new Vector2(354f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX,
                346f * GameState.Instance.BgScale - (_livesPriceLabel.GetlContentLocalBounds().Max.Y / 2f) + GameState.Instance.ScreenOffsetY);
        }

        /// <summary>
        /// Update the gun power price label.
        /// </summary>
        private void UpdateGunPowerPriceLabel()
        {
            // Same scheme as the lives label, for the gun power row at y 297.
            _gunPowerPriceLabel.Text = "$" + GameState.Instance.GunPowerPrice.ToString();

            // Shows MAXED at level 3.5 or above, the same cap Update uses for buying.
            if (GameState.Instance.GunPowerLevel >= 3.5f)
            {
                _gunPowerPriceLabel.Color = new Vector4(194 / 255f, 194 / 255f, 192 / 255f, 1);
                _gunPowerPriceLabel.Text = "MAXED";
            }

            else if (GameState.Instance.Gold >= GameState.Instance.GunPowerPrice && GameState.Instance.GunPowerLevel < 5f)
            {
                _gunPowerPriceLabel.Color = new Vector4(91 / 255f, 249 / 255f, 91 / 255f, 1);
            }

            else if (GameState.Instance.Gold < GameState.Instance.GunPowerPrice)
            {
                _gunPowerPriceLabel.Color = new Vector4(252 / 255f, 136 / 255f, 136 / 255f, 1);
            }

            _gunPowerPriceLabel.Position = new Vector2(354f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX,
                297f * GameState.Instance.BgScale - (_gunPowerPriceLabel.GetlContentLocalBounds().Max.Y / 2f) + GameState.Instance.ScreenOffsetY);
        }

        /// <summary>
        /// Update the firing rate price label.
        /// </summary>
        private void UpdateFiringRatePriceLabel()
        {
            // Same scheme for the firing rate row at y 249.
            _firingRatePriceLabel.Text = "$" + GameState.Instance.FiringRatePrice.ToString();
            
            // Shows MAXED at level 5 or above, matching the purchase cap.
            if (GameState.Instance.FiringRateLevel >= 5)
            {
                _firingRatePriceLabel.Color = new Vector4(194 / 255f, 194 / 255f, 192 / 255f, 1);
                _firingRatePriceLabel.Text = "MAXED";
            }

            else if (GameState.Instance.Gold >= GameState.Instance.FiringRatePrice && GameState.Instance.FiringRateLevel < 5)
            {
                _firingRatePriceLabel.Color = new Vector4(91 / 255f, 249 / 255f, 91 / 255f, 1);
            }

            else if (GameState.Instance.Gold < GameState.Instance.FiringRatePrice)
            {
                _firingRatePriceLabel.Color = new Vector4(252 / 255f, 136 / 255f, 136 / 255f, 1);
            }

            _firingRatePriceLabel.Position = new Vector2(354f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX,
                249f * GameState.Instance.BgScale - (_firingRatePriceLabel.GetlContentLocalBounds().Max.Y / 2f) + GameState.Instance.ScreenOffsetY);
        }

        /// <summary>
        /// Update the addon price label.
        /// </summary>
        private void UpdateAddOnPriceLabel()
        {
            // Same scheme for the add-ons row at y 200.
            _addOnPriceLabel.Text = "$" + GameState.Instance.AddOnPrice.ToString();
            
            // Shows MAXED at level 4 or above, matching the purchase cap.
            if (GameState.Instance.AddOnsLevel >= 4)
            {
                _addOnPriceLabel.Color = new Vector4(194 / 255f, 194 / 255f, 192 / 255f, 1);
                _addOnPriceLabel.Text = "MAXED";
            }

            else if (GameState.Instance.Gold >= GameState.Instance.AddOnPrice && GameState.Instance.AddOnsLevel < 4)
            {
                _addOnPriceLabel.Color = new Vector4(91 / 255f, 249 / 255f, 91 / 255f, 1);
            }

            else if (GameState.Instance.Gold < GameState.Instance.AddOnPrice)
            {
                _addOnPriceLabel.Color = new Vector4(252 / 255f, 136 / 255f, 136 / 255f, 1);
            }

            _addOnPriceLabel.Position = new Vector2(354f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX,
                200f * GameState.Instance.BgScale - (_addOnPriceLabel.GetlContentLocalBounds().Max.Y / 2f) + GameState.Instance.ScreenOffsetY);
        }

        /// <summary>
        /// Make the bars OFF ( unlit blue bars).
        /// </summary>
        private void CreateTheBarsOff()
        {
            // The unlit strip is one image centered at (498, 273), between the top and bottom row
            // heights. It is created once and not kept in a field.
            _textureBarsOff = new Texture2D("/Application/resources/barsOff.png", false);
            _textureInfoBarsOff = new TextureInfo(_textureBarsOff);

            SpriteTile _spriteBarsOff = new SpriteTile(_textureInfoBarsOff);
            _spriteBarsOff.Quad.S = _textureInfoBarsOff.TextureSizef;
            _spriteBarsOff.CenterSprite();
            _spriteBarsOff.Position = new Vector2(498f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetX, 273f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY);
            _spriteBarsOff.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
            AddChild(_spriteBarsOff, 2);
        }

        /// <summary>
        /// Update the lives blue bars on.
        /// </summary>
        private void UpdateLivesBlueBarsOn()
        {
            // REMOVE ALL THE OLD SPRITES
            if (_livesBlueBarsOn.Count > 0)
            {
                // Old lit sprites are removed from the scene and the list emptied, so calling this
                // method again never stacks duplicate bars.
                foreach (SpriteTile _spriteTileBlueBarsOn in _livesBlueBarsOn)
                {
                    RemoveChild(_spriteTileBlueBarsOn, true);
                }

                _livesBlueBarsOn.Clear();
            }

            //================================================
            // CREATE THE BLUE BARS ON OR SELLECTED
            //================================================
            float blueBarWidth = 14f * GameState.Instance.BgScale;
            // Bars start at x 458 and step by width 14 plus spacing 6, all scaled; at BgScale 1
            // with zero offset, three lives bars sit at x 458, 478 and 498.
            float blueBarSpacing = 6f * GameState.Instance.BgScale;

            float blueBarXPosition = 458f * GameState.Instance.BgScale;

            // One bar per life; Lives 0 draws none.
            for (int i = 0; i < GameState.Instance.Lives; i++)
            {
                SpriteTile _spriteBlueBarOn = new SpriteTile(_textureInfoBlueBarOn);
                _spriteBlueBarOn.Quad.S = _textureInfoBlueBarOn.TextureSizef;
                _spriteBlueBarOn.CenterSprite();
                _spriteBlueBarOn.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
                _spriteBlueBarOn.Position = new Vector2(blueBarXPosition + GameState.Instance.ScreenOffsetX, 346f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY);
                AddChild(_spriteBlueBarOn, 2);

                _livesBlueBarsOn.Add(_spriteBlueBarOn);

                // Advances by one bar width plus one gap; ScreenOffsetX is added only when each
                // position is set.
                blueBarXPosition = blueBarXPosition + blueBarWidth + blueBarSpacing;
            }
        }

        /// <summary>
        /// Update the gun power blue bars on.
        /// </summary>
        private void UpdateGunPowerBlueBarsOn()
        {
            // REMOVE ALL THE OLD SPRITES
            if (_gunPowerBlueBarsOn.Count > 0)
            {
                // Clears the gun power row the same way before redrawing.
                foreach (SpriteTile _spriteTileBlueBarsOn in _gunPowerBlueBarsOn)
                {
                    RemoveChild(_spriteTileBlueBarsOn, true);
                }

                _gunPowerBlueBarsOn.Clear();
            }
            
            // CREATE THE BLUE BARS ON OR SELLECTED
            float blueBarWidth = 14f * GameState.Instance.BgScale;
            float blueBarSpacing = 6f * GameState.Instance.BgScale;

            float blueBarXPosition = 458f * GameState.Instance.BgScale;

            // Counts half-steps above 1: level 1 gives no bars, level 2 gives two (i = 1, 1.5),
            // and level 3.5 gives five (i = 1, 1.5, 2, 2.5, 3).
            for (float i = 1f; i < GameState.Instance.GunPowerLevel; i += 0.5f)
            {
                SpriteTile _spriteBlueBarOn = new SpriteTile(_textureInfoBlueBarOn);
                _spriteBlueBarOn.Quad.S = _textureInfoBlueBarOn.TextureSizef;
                _spriteBlueBarOn.CenterSprite();
                _spriteBlueBarOn.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
                _spriteBlueBarOn.Position = new Vector2(blueBarXPosition + GameState.Instance.ScreenOffsetX, 297f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY);
                AddChild(_spriteBlueBarOn, 2);

                _gunPowerBlueBarsOn.Add(_spriteBlueBarOn);

                blueBarXPosition = blueBarXPosition + blueBarWidth + blueBarSpacing;
            }
        }

        /// <summary>
        /// Update the firing rate blue bars on.
        /// </summary>
        private void UpdateFiringRateBlueBarsOn()
        {
            // REMOVE ALL THE OLD SPRITES
            if (_firingRateBlueBarsOn.Count > 0)
            {
                // Clears the firing rate row before redrawing.
                foreach (SpriteTile _spriteTileBlueBarsOn in _firingRateBlueBarsOn)
                {
                    RemoveChild(_spriteTileBlueBarsOn, true);
                }

                _firingRateBlueBarsOn.Clear();
            }

            //================================================
            // CREATE THE BLUE BARS ON OR SELLECTED
            //================================================
            float blueBarWidth = 14f * GameState.Instance.BgScale;
            float blueBarSpacing = 6f * GameState.Instance.BgScale;

            float blueBarXPosition = 458f * GameState.Instance.BgScale;

            // One bar per firing rate level, up to five at the cap.
            for (int i = 0; i < GameState.Instance.FiringRateLevel; i++)
            {
                SpriteTile _spriteBlueBarOn = new SpriteTile(_textureInfoBlueBarOn);
                _spriteBlueBarOn.Quad.S = _textureInfoBlueBarOn.TextureSizef;
                _spriteBlueBarOn.CenterSprite();
                _spriteBlueBarOn.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
                _spriteBlueBarOn.Position = new Vector2(blueBarXPosition + GameState.Instance.ScreenOffsetX, 249f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY);
                AddChild(_spriteBlueBarOn, 2);

                _firingRateBlueBarsOn.Add(_spriteBlueBarOn);

                blueBarXPosition = blueBarXPosition + blueBarWidth + blueBarSpacing;
            }
        }

        /// <summary>
        /// Update the add ons blue bars on.
        /// </summary>
        private void UpdateAddOnsBlueBarsOn()
        {
            // REMOVE ALL THE OLD SPRITES
            if (_addOnsBlueBarsOn.Count > 0)
            {
                // Clears the add-ons row before redrawing.
                foreach (SpriteTile _spriteTileBlueBarsOn in _addOnsBlueBarsOn)
                {
                    RemoveChild(_spriteTileBlueBarsOn, true);
                }

                _addOnsBlueBarsOn.Clear();
            }

            //================================================
            // CREATE THE BLUE BARS ON OR SELLECTED
            //================================================
            float blueBarWidth = 14f * GameState.Instance.BgScale;
            float blueBarSpacing = 6f * GameState.Instance.BgScale;

            float blueBarXPosition = 458f * GameState.Instance.BgScale;

            // One bar per add-on level, up to four at the cap, placed on the add-ons row at y 200.
            for (int i = 0; i < GameState.Instance.AddOnsLevel; i++)
            {
                SpriteTile _spriteBlueBarOn = new SpriteTile(_textureInfoBlueBarOn);
                _spriteBlueBarOn.Quad.S = _textureInfoBlueBarOn.TextureSizef;
                _spriteBlueBarOn.CenterSprite();
                _spriteBlueBarOn.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
                _spriteBlueBarOn.Position = new Vector2(blueBarXPosition + GameState.Instance.ScreenOffsetX, 200f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY);
                AddChild(_spriteBlueBarOn, 2);

                _addOnsBlueBarsOn.Add(_spriteBlueBarOn);

                blueBarXPosition = blueBarXPosition + blueBarWidth + blueBarSpacing;
            }
        }
    }
}
