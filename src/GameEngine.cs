/*
 * Runs one wave of play as a scene. The constructor builds four layers, loads the textures, font
 * and animation atlases the wave needs, and adds letterbox bars when the screen is larger than the
 * background. OnEnter either clears the pause flag on a re-entry or creates the player, the level
 * and the collision checker and starts the timed enemy volleys. Each frame Update reads pad 0 and
 * sends input to the options overlay while it is shown; otherwise it ticks the level and
 * collisions, detects an empty enemy list and sweeps dead bullets and finished explosions. Wave
 * end, game over and quitting play title animations whose sequences end in a guarded cross-fade to
 * another scene. Most shared state, such as level numbers, scale, offsets and the pause flag,
 * lives in GameState.Instance, while the public lists here are filled by other objects and pruned
 * here.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace EarthAssault
{
	public class GameEngine : Scene
	{		
		public static GameEngine Instance;
		/// <summary>
		/// Snapshot of pad 0, taken at the start of Update unless a scene change is under way, so
		/// every reader of PadData sees the same frame's input.
		/// </summary>
		private GamePadData _gamePadData;
		public GamePadData PadData {
			get {
				return _gamePadData;
			}
		}

		/// <summary>
		/// Background texture, info and sprite; the sprite's position is the reference point for
		/// every title and digit placed later.
		/// </summary>
		private Texture2D _textureBackground;
		private TextureInfo _textureInfoBackground;
		private SpriteUV _spriteBackground;

		/// <summary>
		/// Title textures are loaded once in the constructor; their sprites are only built when
		/// DisplayWaveCompleted or DisplayGameOver run.
		/// </summary>
		private Texture2D _textureWaveTitle;
		private TextureInfo _textureInfoWaveTitle;
		private SpriteTile _spriteWaveTitle;
		private Texture2D _textureCompletedTitle;
		private TextureInfo _textureInfoCompletedTitle;
		private SpriteTile _spriteCompletedTitle;
		private Texture2D _textureGameOverTitle;
		private TextureInfo _textureInfoGameOverTitle;
		private SpriteTile _spriteGameOverTitle;		

		/// <summary>
		/// Animation atlases shared with other objects through the read-only properties below and
		/// released in the finalizer.
		/// </summary>
		private AnimationDictionary _tankRayFrames;
		private AnimationDictionary _aliensAnimationFrames;
		private AnimationDictionary _explosionFrames;
		private AnimationDictionary _UFOAFrames;
		private AnimationDictionary _bigAlienFrames;

		/// <summary>
		/// Added as scene children in this order by the constructor; pausing touches only World and
		/// EffectsLayer, so Background and Interface keep updating while paused.
		/// </summary>
		public Layer Background { get; set; }
		public Layer World { get; set; }
		public Layer EffectsLayer { get; set; }
		public Layer Interface { get; set; }
		
		/// <summary>
		/// Created in OnEnter for a new wave and ticked every unpaused frame without a null check,
		/// so Update needs it set before the first unpaused tick.
		/// </summary>
		private GameLevel _gameLevel;
		public AnimationDictionary TankRayFrames {
			get {
				return _tankRayFrames;
			}
		}
		public AnimationDictionary AliensAnimationFrames {
			get {
				return _aliensAnimationFrames;
			}
		}
		public AnimationDictionary ExplosionFrames {
			get {
				return _explosionFrames;
			}
		}
		public AnimationDictionary UFOAFrames {
			get {
				return _UFOAFrames;
			}
		}
		public AnimationDictionary BigAlienFrames {
			get {
				return _bigAlienFrames;
			}
		}

		/// <summary>
		/// Live enemies, filled elsewhere; an empty list is what ends the wave in
		/// CheckIfPlayerFinishedLevel, and SelectEnemiesToShootAtPlayer reorders it in place.
		/// </summary>
		private List<Enemy> _enemies = new List<Enemy>();	
		public List<Enemy> Enemies {
			get {
				return _enemies;
			}
		}
		/// <summary>
		/// Sprite lists batch sprites drawn from one atlas, so each is built on that atlas's
		/// TextureInfo and can hold only its frames.
		/// </summary>
		public SpriteList EnemiesSpriteList { get; set; }
		public SpriteList UFOEnemiesSpriteList { get; set; }

		/// <summary>
		/// Explosions stay here until IsActive turns false, then CleanUpAlienExplosions removes
		/// them from this list and from ExplosionsSpriteList.
		/// </summary>
		private List<Explosion> _alienExplosions = new List<Explosion>();	
		public List<Explosion> AlienExplosions {
			get {
				return _alienExplosions;
			}
		}
		public SpriteList ExplosionsSpriteList { get; set; }

		public GameLevel Game_Level {
			get {
				return _gameLevel;
			}
		}

		private Texture2D _texturePlayerBullet;
		private TextureInfo _textureInfoPlayerBullet;
		public Texture2D TexturePlayerBullet {
			get {
				return _texturePlayerBullet;
			}
		}
		public TextureInfo TextureInfoPlayerBullet {
			get {
				return _textureInfoPlayerBullet;
			}
		}
		
		/// <summary>
		/// Every player bullet; CleanUpPlayerBullets scans only this list for dead ones and removes
		/// them from the regular list too, so a bullet must be in this list to ever leave the
		/// regular one.
		/// </summary>
		private List<PlayerBullet> _playerBullets = new List<PlayerBullet>();
		public List<PlayerBullet> PlayerBullets {
			get {
				return _playerBullets;
			}
		}
		private List<PlayerBullet> _playerRegularBullets = new List<PlayerBullet>();
		public List<PlayerBullet> PlayerRegularBullets {
			get {
				return _playerRegularBullets;
			}
		}
		
		private Texture2D _textureEnemyBullet;
		private TextureInfo _textureInfoEnemyBullet;		
		public Texture2D TextureEnemyBullet {
			get {
				return _textureEnemyBullet;
			}
		}
		public TextureInfo TextureInfoEnemyBullet {
			get {
				return _textureInfoEnemyBullet;
			}
		}
		
		/// <summary>
		/// Enemy bullets; all are marked dead when a wave ends, and the same frame's
		/// CleanUpEnemyBullets removes them.
		/// </summary>
		private List<EnemyBullet> _enemyBullets = new List<EnemyBullet>();	
		public List<EnemyBullet> EnemyBullets {
			get {
				return _enemyBullets;
			}
		}
		
		/// <summary>
		/// Created per new wave in OnEnter and ticked only while the wave is neither finished nor
		/// lost.
		/// </summary>
		private CollisionCheck _collisionCheck;
		public GameInterface gameInterface { get; set; }
		
		private FontMap _fontMap;
		public FontMap Font_Map {
			get {
				return _fontMap;
			}
		}

		/// <summary>
		/// Latched true once per wave when the enemies run out; it disables Start-to-pause and
		/// collision checks and is required by GoToUpgradesScene and GoToStoryEndScene. Initialize
		/// resets it.
		/// </summary>
		private bool _levelFinished = false;
		public bool LevelFinished {
			get {
				return _levelFinished;
			}
		}
		
		/// <summary>
		/// Latched true when a scene replacement begins, so only one transition is requested and
		/// Update stops reading the pad from then on.
		/// </summary>
		private bool _isChangingScene = false;
		
		private Player _playerOne;
		public Player PlayerOne {
			get {
				return _playerOne;
			}
		}

		/// <summary>
		/// Blocks pausing, resuming, collision checks and wave completion, and must be true for
		/// GoToMainMenuScene to change scene.
		/// </summary>
		public bool GameOver { get; set; }
		
		//how many enemies will shoot at player
		private int _numberOfEnemiesSelectedToShoot = 6;

		private GameOptions _optionsUI;
		
		/// <summary>
		/// One generator, shared through EARand and used by ShuffleEnemyList.
		/// </summary>
		private Random _rand = new Random();
		public Random EARand {
			get {
				return _rand;
			}
		}

		private Texture2D _textureRedSquare;
		private TextureInfo _textureInfoRedSquare;

		/// <summary>
		/// Running delay for the current volley; built up and reset to zero within each
		/// SelectEnemiesToShootAtPlayer call.
		/// </summary>
		private float _delayBetweenBulletsShoot = 0f;

		/// <summary>
		/// Builds the scene graph and loads resources; the player, level and collision checker are
		/// left to OnEnter, so construction alone does not start a wave.
		/// </summary>
		public GameEngine()
		{		
			Background = new Layer();
			World = new Layer();
			EffectsLayer = new Layer();
			Interface = new Layer();
			
			AddChild(Background);
			AddChild(World);
			AddChild(EffectsLayer);
			AddChild(Interface);

			// Font size scales with background width from a base of 14 at 960; a width of 720
			// gives 10.5, which rounds away from zero to 11.
			int fontSize = (int)System.Math.Round(GameState.Instance.BgWidth * 14/960f, 0, MidpointRounding.AwayFromZero);
			_fontMap = new FontMap(new Sce.PlayStation.Core.Imaging.Font("/Application/resources/Adore64.ttf", fontSize, Sce.PlayStation.Core.Imaging.FontStyle.Regular), 512);
			
			// set up orthographic projection matrix from the viewport
			Camera.SetViewFromViewport();

			//Load background
			string str = string.Format("/Application/resources/bgLevel{0:d2}.png", GameState.Instance.BgLevelNumber);
			// The file name pads the background number to two digits, so BgLevelNumber 3 loads
			// bgLevel03.png.
			_textureBackground = new Texture2D(str, false);
			_textureInfoBackground = new TextureInfo(_textureBackground);
			_spriteBackground = new SpriteUV(_textureInfoBackground);
			// The quad is sized to the texture in pixels and centred on its own origin, so placing
			// it at the camera centre and scaling by BgScale keeps the image centred on screen.
			_spriteBackground.Quad.S = _textureInfoBackground.TextureSizef;
			_spriteBackground.CenterSprite();
			_spriteBackground.Position = Camera.CalcBounds().Center;
			_spriteBackground.Scale = new Sce.PlayStation.Core.Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
			Background.AddChild(_spriteBackground);
			
			//Wave and Game Completed title textures
			_textureWaveTitle = new Texture2D("/Application/resources/waveTitle.png", false);
			_textureInfoWaveTitle = new TextureInfo(_textureWaveTitle);
			_textureCompletedTitle = new Texture2D("/Application/resources/completedTitle.png", false);
			_textureInfoCompletedTitle = new TextureInfo(_textureCompletedTitle);

			//Game Over title texture
			_textureGameOverTitle = new Texture2D("/Application/resources/gameOverTitle.png", false);
			_textureInfoGameOverTitle = new TextureInfo(_textureGameOverTitle);

			GameOver = false;
			
			_texturePlayerBullet = new Texture2D("/Application/resources/playerBullet.png", false);
			_textureInfoPlayerBullet = new TextureInfo(_texturePlayerBullet);
			
			_textureEnemyBullet = new Texture2D("/Application/resources/enemyBullet.png", false);
			_textureInfoEnemyBullet = new TextureInfo(_textureEnemyBullet);

			_tankRayFrames = new AnimationDictionary("/Application/resources/tankRayFrames.xml", "/Application/resources/tankRayFrames.png", 8, 1, 64, 512);
			
			_aliensAnimationFrames = new AnimationDictionary("/Application/resources/alienFrames.xml", "/Application/resources/alienFrames.png", 4, 4, 64, 64);
			// Enemy sprites go into this batch list inside World, so they draw with the world
			// layer and are paused with it.
			EnemiesSpriteList = new SpriteList(_aliensAnimationFrames.dictionaryTextureInfo);
			World.AddChild(EnemiesSpriteList);

			_UFOAFrames = new AnimationDictionary("/Application/resources/UFOAFrames.xml", "/Application/resources/UFOAFrames.png", 1, 4, 64, 32);
			UFOEnemiesSpriteList = new SpriteList(_UFOAFrames.dictionaryTextureInfo);
			World.AddChild(UFOEnemiesSpriteList);

			// Big alien frames are loaded without a sprite list of their own.
			_bigAlienFrames = new AnimationDictionary("/Application/resources/bigAlienFrames.xml", "/Application/resources/bigAlienFrames.png", 1, 4, 128, 64);

			_explosionFrames = new AnimationDictionary("/Application/resources/explosionFrames.xml", "/Application/resources/explosionFrames.png", 2, 4, 64, 64);
			ExplosionsSpriteList = new SpriteList(_explosionFrames.dictionaryTextureInfo);
			// Explosions live in EffectsLayer, which pauses and resumes together with World.
			EffectsLayer.AddChild(ExplosionsSpriteList);
			
			//Red squares for 3DS screen
			if (GameState.Instance.ScreenOffsetY > 0) {
				// When the screen is taller than the background, two opaque bars fill the gaps
				// above and below it; a horizontal offset is handled only when there is no
				// vertical one.
				_textureRedSquare = new Texture2D("/Application/resources/redSquare.png", false);
				_textureInfoRedSquare = new TextureInfo(_textureRedSquare);
				// Colour (0,0,0,1) multiplies the texture to black at full opacity. Each bar's
				// centre lies half the background height plus half the offset from the screen
				// centre; with centre Y 272, BgHeight 480 and offset 40 that is 272 + 240 + 20 =
				// 532.
				var _redSpriteY1 = new SpriteTile(_textureInfoRedSquare);
				_redSpriteY1.Quad.S = _textureInfoRedSquare.TextureSizef;
				_redSpriteY1.CenterSprite();
				_redSpriteY1.Color = new Sce.PlayStation.Core.Vector4(0f, 0f, 0f, 1f);
				_redSpriteY1.Position = new Vector2(Camera.CalcBounds().Center.X, Camera.CalcBounds().Center.Y + GameState.Instance.BgHeight / 2 + GameState.Instance.ScreenOffsetY / 2);
				_redSpriteY1.Scale = new Vector2((float)GameState.Instance.ScreenWidth / 2, GameState.Instance.ScreenOffsetY / 2);
				this.Interface.AddChild(_redSpriteY1);
				
				var _redSpriteY2 = new SpriteTile(_textureInfoRedSquare);
				_redSpriteY2.Quad.S = _textureInfoRedSquare.TextureSizef;
				_redSpriteY2.CenterSprite();
				_redSpriteY2.Color = new Sce.PlayStation.Core.Vector4(0f, 0f, 0f, 1f);
				_redSpriteY2.Position = new Vector2(Camera.CalcBounds().Center.X, Camera.CalcBounds().Center.Y - GameState.Instance.BgHeight / 2 - GameState.Instance.ScreenOffsetY / 2);
				_redSpriteY2.Scale = new Vector2((float)GameState.Instance.ScreenWidth / 2, GameState.Instance.ScreenOffsetY / 2);
				this.Interface.AddChild(_redSpriteY2);
			}
			else if (GameState.Instance.ScreenOffsetX > 0) {
				// Same bars for a screen wider than the background, placed left and right of it at
				// half the background width plus half the offset from the centre.
				_textureRedSquare = new Texture2D("/Application/resources/redSquare.png", false);
				_textureInfoRedSquare = new TextureInfo(_textureRedSquare);
				var _redSpriteX1 = new SpriteTile(_textureInfoRedSquare);
				_redSpriteX1.Quad.S = _textureInfoRedSquare.TextureSizef;
				_redSpriteX1.CenterSprite();
				_redSpriteX1.Color = new Sce.PlayStation.Core.Vector4(0f, 0f, 0f, 1f);
				_redSpriteX1.Position = new Vector2(Camera.CalcBounds().Center.X - GameState.Instance.BgWidth / 2 - GameState.Instance.ScreenOffsetX / 2, Camera.CalcBounds().Center.Y);
				_redSpriteX1.Scale = new Vector2((float)GameState.Instance.ScreenOffsetX / 2, GameState.Instance.ScreenWidth / 2);
				this.Interface.AddChild(_redSpriteX1);

				var _redSpriteX2 = new SpriteTile(_textureInfoRedSquare);
				_redSpriteX2.Quad.S = _textureInfoRedSquare.TextureSizef;
				_redSpriteX2.CenterSprite();
				_redSpriteX2.Color = new Sce.PlayStation.Core.Vector4(0f, 0f, 0f, 1f);
				_redSpriteX2.Position = new Vector2(Camera.CalcBounds().Center.X + GameState.Instance.BgWidth / 2 + GameState.Instance.ScreenOffsetX / 2, Camera.CalcBounds().Center.Y);
				_redSpriteX2.Scale = new Vector2((float)GameState.Instance.ScreenOffsetX / 2, GameState.Instance.ScreenWidth / 2);
				this.Interface.AddChild(_redSpriteX2);

			}
			
			// Registers this scene's Update with the scheduler at priority 1.
			this.ScheduleUpdate(1);
			// Marks every node in this subtree to be disposed when the scene exits, so the layers'
			// children are released then without explicit calls.
			RegisterDisposeOnExitRecursive();
		}
		
		/// <summary>
		/// Called when the scene becomes active. If the pause flag is still set, the existing
		/// player and level are kept and only the flag is cleared; otherwise a fresh wave is built
		/// from GameState.Instance.LevelNumber.
		/// </summary>
		public override void OnEnter()
		{
			base.OnEnter();			
			
			//reset game state after game is not over
			if(GameState.Instance.IsPaused) {
				//wave and player still not disposed
				GameState.Instance.IsPaused = false;
			} else { //new game
				
				//display wave number
				DisplayWaveNumber();
				
				//create player object
				_playerOne = new Player();
				// The player starts horizontally centred, 80 scaled units up plus the vertical
				// offset; with BgScale 1.5 and offset 40 the Y is 120 + 40 = 160.
				_playerOne.Position = new Vector2(GameState.Instance.ScreenWidth / 2, 80f * GameState.Instance.BgScale + GameState.Instance.ScreenOffsetY);
				_playerOne.Initialize();
				// The player's own Update runs at priority 1, like the scene's.
				_playerOne.ScheduleUpdate(1);
				World.AddChild(_playerOne);
				
				//create game level object
				_gameLevel = new GameLevel(GameState.Instance.LevelNumber);

				// Levels 10, 20, 30, 40 and 50 never get the volley schedule below; PauseGame and
				// ResumeGame test the same five numbers, so for them it is neither removed nor
				// re-added.
				_collisionCheck = new CollisionCheck();
				
				//start schedule for shooting at player
				if(GameState.Instance.LevelNumber != 10 && GameState.Instance.LevelNumber != 20 && GameState.Instance.LevelNumber != 30 && GameState.Instance.LevelNumber != 40 && GameState.Instance.LevelNumber != 50)
					Scheduler.Instance.Schedule(this, SelectEnemiesToShootAtPlayer, 1f, false, 0);
			}
			
		}
		
		/// <summary>
		/// Runs when the garbage collector finalizes this object, not when the scene exits. It
		/// disposes textures, the font map and the animation atlases, then empties the lists,
		/// sprite lists and layers.
		/// </summary>
		~GameEngine()
		{		
			//dispose textures, font map
			_textureBackground.Dispose();
			_textureInfoBackground.Dispose();
	
			_texturePlayerBullet.Dispose();
			_textureInfoPlayerBullet.Dispose();
	
			_textureEnemyBullet.Dispose();
			_textureInfoEnemyBullet.Dispose();			

			_textureWaveTitle.Dispose();
			_textureInfoWaveTitle.Dispose();
			_textureCompletedTitle.Dispose();
			_textureInfoCompletedTitle.Dispose();

			_textureGameOverTitle.Dispose();
			_textureInfoGameOverTitle.Dispose();

			_fontMap.Dispose();

			_enemies.Clear();
			EnemiesSpriteList.RemoveAllChildren(true);
			UFOEnemiesSpriteList.RemoveAllChildren(true);
			_alienExplosions.Clear();
			ExplosionsSpriteList.RemoveAllChildren(true);
			_playerRegularBullets.Clear();
			_playerBullets.Clear();
			_enemyBullets.Clear();
			SetAllEnemiesToDead();
			_gameLevel.Tick();
			_gameLevel = null;
			
			_tankRayFrames.CleanUpAnimationDictionary();
			_tankRayFrames = null;
			_aliensAnimationFrames.CleanUpAnimationDictionary();
			_aliensAnimationFrames = null;
			_explosionFrames.CleanUpAnimationDictionary();
			_explosionFrames = null;
			_UFOAFrames.CleanUpAnimationDictionary();
			_UFOAFrames = null;
			_bigAlienFrames.CleanUpAnimationDictionary();
			_bigAlienFrames = null;
			
			// The bar texture exists only when a vertical or horizontal offset was present at
			// construction.
			if(_textureRedSquare != null) {
				_textureRedSquare.Dispose();
				_textureInfoRedSquare.Dispose();
			}
			
			Background.RemoveAllChildren(true);
			World.RemoveAllChildren(true);
			EffectsLayer.RemoveAllChildren(true);
			Interface.RemoveAllChildren(true);
			
			_collisionCheck = null;
			gameInterface = null;
		}
		
		/// <summary>
		/// Resets the per-wave flags and creates a new GameInterface.
		/// </summary>
		public void Initialize()
		{
			_levelFinished = false;
			_isChangingScene = false;
			gameInterface = new GameInterface();
		}
		
		/// <summary>
		/// While no scene change is under way, reads pad 0 and either drives the options overlay or
		/// watches for Start; then, unless paused, advances the level, checks collisions, detects
		/// wave end and sweeps dead objects.
		/// </summary>
		public override void Update(float dt)
		{
			if( _isChangingScene != true) {
			
				_gamePadData = GamePad.GetData(0);
			
				if( GameState.Instance.OptionsUI_IsOn == true ) {
					//send gamepad data to GameOptions object
					_optionsUI.OptionsGamePadData = _gamePadData;
					
					//return back to game
					if( (_gamePadData.ButtonsDown & GamePadButtons.Circle) != 0 ) {
						// Circle closes the overlay and resumes play.
						RemoveOptionsUI();
						ResumeGame();
					}
					
					//close game
					if( (_gamePadData.ButtonsDown & GamePadButtons.Triangle) != 0 ) {
						// ResumeGame must run before QuitGame, because QuitGame sets GameOver and
						// ResumeGame returns early once GameOver is true, which would leave World
						// and EffectsLayer paused.
						RemoveOptionsUI();
						ResumeGame();
						QuitGame();
						GameState.Instance.DeleteSavedGameState();
					}
					
					// Returning here also skips base.Update, so nothing below runs while the
					// overlay is shown.
					return;
				} else {
					
					//handle pause and display options UI
					if( (_gamePadData.ButtonsDown & GamePadButtons.Start) != 0 ) {
						
						// Start is ignored after game over or once the wave is finished.
						if(GameOver == true)
							return;
						if(_levelFinished == true)
							return;
						// World and EffectsLayer are paused before the overlay is added to
						// Interface, which PauseGame leaves running so the menu keeps updating.
						PauseGame();
						
						DisplayOptionsUI();
	
					}
				}
			}

			if( GameState.Instance.IsPaused == false ) {
			
				//update level engine
				_gameLevel.Tick();
				
				//manage collision check
				if(_levelFinished==false && GameOver==false)
					_collisionCheck.Tick();
				
				//check if player passed to next wave
				CheckIfPlayerFinishedLevel();

				// Sweeps run after CheckIfPlayerFinishedLevel, so enemy bullets it marks dead at
				// wave end are removed in the same frame.
				CleanUpPlayerBullets();
				CleanUpEnemyBullets();
				CleanUpAlienExplosions();
			}

			// base.Update runs even while paused or changing scene; only the overlay branch
			// returns before it.
			base.Update(dt);
		}
		
		/// <summary>
		/// A new GameOptions is created each time, added to Interface with order 1 and handed the
		/// current pad data at once, before the next Update forwards fresh data.
		/// </summary>
		private void DisplayOptionsUI()
		{
			//display options menu, send gamepad data to GameOptions object
			this._optionsUI = new GameOptions();
			this._optionsUI.Position = Camera.CalcBounds().Center;
			this._optionsUI.Scale = new Sce.PlayStation.Core.Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
			Interface.AddChild(this._optionsUI, 1);
			this._optionsUI.OptionsGamePadData = _gamePadData;
			GameState.Instance.OptionsUI_IsOn = true;
		}
		
		/// <summary>
		/// Counterpart of DisplayOptionsUI; clearing OptionsUI_IsOn returns Update to normal input
		/// handling.
		/// </summary>
		private void RemoveOptionsUI()
		{
			_optionsUI.CleanUpGameOptions();
			Interface.RemoveChild(_optionsUI, true);
			GameState.Instance.OptionsUI_IsOn = false;
		}
		
		/// <summary>
		/// Does nothing after game over or when already paused. Otherwise stops the volley
		/// schedule, then pauses every node under World and EffectsLayer.
		/// </summary>
		public void PauseGame()
		{
			if(GameOver==true)
				return;
				
			if(GameState.Instance.IsPaused==true)
				return;
				
			if(GameState.Instance.LevelNumber != 10 && GameState.Instance.LevelNumber != 20 && GameState.Instance.LevelNumber != 30 && GameState.Instance.LevelNumber != 40 && GameState.Instance.LevelNumber != 50)
				Scheduler.Instance.Unschedule(this, SelectEnemiesToShootAtPlayer);

			PauseRecursive(World);
			PauseRecursive(EffectsLayer);
	
			GameState.Instance.IsPaused = true;
		}
		
		/// <summary>
		/// Mirrors PauseGame; the volley schedule is re-added with a fresh 1 second delay, so the
		/// first volley after resuming comes a second later however far the previous cycle had run.
		/// </summary>
		public void ResumeGame()
		{
			if(GameOver==true)
				return;
				
			if(GameState.Instance.IsPaused==false)
				return;
				
			ResumeRecursive(World);
			ResumeRecursive(EffectsLayer);
				
			GameState.Instance.IsPaused = false;
			
			if(GameState.Instance.LevelNumber != 10 && GameState.Instance.LevelNumber != 20 && GameState.Instance.LevelNumber != 30 && GameState.Instance.LevelNumber != 40 && GameState.Instance.LevelNumber != 50)
				Scheduler.Instance.Schedule(this, SelectEnemiesToShootAtPlayer, 1f, false, 0);
		}
		
		/// <summary>
		/// Walks the subtree depth-first, stopping each node's scheduled functions and actions and
		/// removing its per-frame Update.
		/// </summary>
		public void PauseRecursive(Node nodeParent)
		{
			nodeParent.PauseSchedulerAndActions();
			nodeParent.UnscheduleUpdate();
			foreach( var item in nodeParent.Children ) {
				PauseRecursive(item);
			}
		}
		
		/// <summary>
		/// Reverses PauseRecursive on every node, re-registering Update at priority 0 for each node
		/// in the subtree.
		/// </summary>
		public void ResumeRecursive(Node nodeParent)
		{
			nodeParent.ResumeSchedulerAndActions();
			nodeParent.ScheduleUpdate(0);
			foreach( var item in nodeParent.Children ) {
				ResumeRecursive(item);
			}				
		}
			
		/// <summary>
		/// Removes and cleans up the player; PlayerOne is null afterwards, so later code must not
		/// touch it.
		/// </summary>
		public void CleanUpPlayer()
		{
			_playerOne.CleanUpPlayer();
			World.RemoveChild(_playerOne, true);
			_playerOne = null;
		}
		
		/// <summary>
		/// Dead bullets are collected first and removed in a second loop, because removing from a
		/// List while enumerating it with foreach throws InvalidOperationException.
		/// </summary>
		public void CleanUpPlayerBullets()
		{
			if(_playerBullets.Count > 0) {
				List<PlayerBullet> _deadPlayerBullet = new List<PlayerBullet>();
				foreach (var item in _playerBullets) {
					if(item.ISDead == true) {
						_deadPlayerBullet.Add(item);
					}
				}
				foreach (var item in _deadPlayerBullet) {
					_playerRegularBullets.Remove(item);
					_playerBullets.Remove(item);
					World.RemoveChild(item, true);
				}
				_deadPlayerBullet.Clear();
			}
		}
		
		/// <summary>
		/// Same two-pass sweep for enemy bullets, using ISDead.
		/// </summary>
		public void CleanUpEnemyBullets()
		{
			if(_enemyBullets.Count > 0) {
				List<EnemyBullet> _deadEnemyBullet = new List<EnemyBullet>();
				foreach (var item in _enemyBullets) {
					if(item.ISDead == true) {
						_deadEnemyBullet.Add(item);
					}
				}
				foreach (var item in _deadEnemyBullet) {
					_enemyBullets.Remove(item);
					World.RemoveChild(item, true);
				}
				_deadEnemyBullet.Clear();
			}
		}
		
		/// <summary>
		/// Same two-pass sweep; an explosion counts as finished when IsActive is false.
		/// </summary>
		public void CleanUpAlienExplosions()
		{
			if(_alienExplosions.Count > 0) {
				List<Explosion> _deadExplosions = new List<Explosion>();
				foreach (var item in _alienExplosions) {
					if(item.IsActive == false) {
						_deadExplosions.Add(item);
					}
				}
				foreach (var item in _deadExplosions) {
					_alienExplosions.Remove(item);
					ExplosionsSpriteList.RemoveChild(item, true);
				}
				_deadExplosions.Clear();
			}
		}
		
		/// <summary>
		/// Runs every unpaused frame but acts once per wave: only when no enemies remain, the wave
		/// is not yet finished and the game is not over.
		/// </summary>
		public void CheckIfPlayerFinishedLevel()
		{
			if(_enemies.Count<=0 && _levelFinished==false) {

				if(GameOver == true)
					return;
					
				_levelFinished = true;
				
				GameState.Instance.soundPlayerElectricity.Stop();
				
				//kill the rest of enemies bullets
				foreach( var item in _enemyBullets ) {
					item.ISDead = true;
				}
				
				// LevelNumber is advanced first, so the background step tests the new number:
				// going from 5 to 6 gives (6 - 1) % 5 == 0 and BgLevelNumber goes up by one, as it
				// does after every fifth level.
				GameState.Instance.LevelNumber++;
				if((GameState.Instance.LevelNumber-1) % 5 == 0)
					GameState.Instance.BgLevelNumber += 1;
				// The background number wraps after 10, so 10 becomes 11 and is reset to 1.
				if(GameState.Instance.BgLevelNumber > 10)
					GameState.Instance.BgLevelNumber = 1;

				DisplayWaveCompleted();
				
				GameState.Instance.GoToUpgrades = true;
				
			}
		}
		
		/// <summary>
		/// Slides the wave title from the top edge to 16 scaled units above centre and the
		/// completed title from the bottom edge to 16 below, then drives the rest through the
		/// completed title's action sequence.
		/// </summary>
		public void DisplayWaveCompleted()
		{
			//spriteWaveTitle go to center
			var moveToCenter = new MoveTo(new Vector2(Camera.CalcBounds().Center.X, Camera.CalcBounds().Center.Y + 16f * GameState.Instance.BgScale), 2.0f);
			
			//spriteWaveTitle back to begin position
			var moveBackToBegin = new MoveTo(new Vector2(Camera.CalcBounds().Center.X, Camera.CalcBounds().Center.Y - 16f * GameState.Instance.BgScale), 2.0f);
			
			//go to center, delay, back to begin position
			var actionSequence = new Sequence();
			// Despite its name this target lies below centre and serves the completed title. After
			// its 2 second move and a 1 second delay the player is removed, then the game state is
			// saved or deleted and the next scene is requested.
			actionSequence.Add(moveBackToBegin);
			actionSequence.Add(new DelayTime(1f));
			actionSequence.Add(new CallFunc(() => CleanUpPlayer() ));
			// LevelNumber was already incremented, so this branch is taken after beating level 50
			// (51 > 50) and leads to the story end with the saved game removed.
			if(GameState.Instance.LevelNumber > 50) {
				actionSequence.Add(new CallFunc(() => GameState.Instance.DeleteSavedGameState() ));
				actionSequence.Add(new CallFunc(() => GoToStoryEndScene() ));
			} else {
				actionSequence.Add(new CallFunc(() => GameState.Instance.SaveGameState() ));
				actionSequence.Add(new CallFunc(() => GoToUpgradesScene() ));
			}

			//display level completed title
			_spriteWaveTitle = new SpriteTile(_textureInfoWaveTitle);
			_spriteWaveTitle.Quad.S = _textureInfoWaveTitle.TextureSizef;
			_spriteWaveTitle.CenterSprite();
			_spriteWaveTitle.Scale = new Sce.PlayStation.Core.Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
			_spriteWaveTitle.Position = new Vector2(_spriteBackground.Position.X, _spriteBackground.Position.Y + GameState.Instance.BgHeight/2 );
			Interface.AddChild(_spriteWaveTitle);			
			
			_spriteCompletedTitle = new SpriteTile(_textureInfoCompletedTitle);
			_spriteCompletedTitle.Quad.S = _textureInfoCompletedTitle.TextureSizef;
			_spriteCompletedTitle.CenterSprite();
			_spriteCompletedTitle.Scale = new Sce.PlayStation.Core.Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
			_spriteCompletedTitle.Position = new Vector2(_spriteBackground.Position.X, _spriteBackground.Position.Y - GameState.Instance.BgHeight/2 );
			Interface.AddChild(_spriteCompletedTitle);

			_spriteWaveTitle.RunAction(moveToCenter);
			_spriteCompletedTitle.RunAction(actionSequence);
			
			//Call to Google Analytics
			GameState.Instance.googleAnalyticsRequestFinishedLevel();
			
		}
		
		/// <summary>
		/// Requests the upgrades scene only once and only after the wave finished; the cross-fade
		/// lasts 4 seconds with a cubic ease-out.
		/// </summary>
		public void GoToUpgradesScene() {if(_levelFinished == true && _isChangingScene != true) {
				_isChangingScene = true;
				
				//change scene to upgrades
				Director director = Director.Instance;
				var transitionToUpgradesScene = new TransitionCrossFade(new UpgradesScene());
				transitionToUpgradesScene.Duration = 4;
				transitionToUpgradesScene.Tween = X => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.PowEaseOut( X, 3 );
				director.ReplaceScene(transitionToUpgradesScene);
			}
		}

		/// <summary>
		/// Same guarded transition, leading to the story end scene.
		/// </summary>
		public void GoToStoryEndScene()
		{
			if(_levelFinished == true && _isChangingScene != true) {
				_isChangingScene = true;
				
				//change scene to story end
				Director director = Director.Instance;
				var transitionToStoryEndScene = new TransitionCrossFade(new StoryEndScene());
				transitionToStoryEndScene.Duration = 4;
				transitionToStoryEndScene.Tween = X => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.PowEaseOut( X, 3 );
				director.ReplaceScene(transitionToStoryEndScene);
			}
		}

		//change position of enemy - to select randomly
		public void ShuffleEnemyList()
		{
		    // Fisher–Yates shuffle in place; Next's upper bound is exclusive, so i + 1 lets an
		    // element stay where it is. With zero or one enemy the loop does not run.
		    for (int i = _enemies.Count - 1; i > 0; i--)
		    {
		        int n = _rand.Next(0, i + 1);
		        Enemy temp = _enemies[n];
		        _enemies[n] = _enemies[i];
		        _enemies[i] = temp;
		    }
		}
		
		//select few enemies to shoot at player
		public void SelectEnemiesToShootAtPlayer(float dt)
		{
			//unschedule
			Scheduler.Instance.Unschedule(this, SelectEnemiesToShootAtPlayer);

			//shuffle enemy list to have different enemies shooting on each level
			ShuffleEnemyList();

			//if there is not enough enemies to shoot set it the same as number of enemies
			if(_enemies.Count < _numberOfEnemiesSelectedToShoot)
			{
				// The cap is lowered in place, so it keeps the smaller value for this scene's
				// later rounds.
				_numberOfEnemiesSelectedToShoot = _enemies.Count;
			}
			
			//select first few enemies from the list, to shoot at player
			for(int i=0; i<_numberOfEnemiesSelectedToShoot; i++) {				
				// Enemies fire 0.4 seconds apart: with six shooters the delays are 0, 0.4, 0.8,
				// 1.2, 1.6 and 2.0.
				_enemies[i].FireBullet(_delayBetweenBulletsShoot);
				_delayBetweenBulletsShoot += 0.4f;
			}
			
			// A 3 second gap follows the last shot, so in that example the next round is scheduled
			// 2.4 + 3 = 5.4 seconds later; with no enemies the cap is 0 and the next round comes
			// after 3 seconds.
			_delayBetweenBulletsShoot += 3f;
			
			//schedule again
			Scheduler.Instance.Schedule(this, SelectEnemiesToShootAtPlayer, _delayBetweenBulletsShoot, false, 0);
			
			// Reset after scheduling so the next round starts its delays from zero again.
			_delayBetweenBulletsShoot = 0f;
		}
		
		/// <summary>
		/// Builds the game over title at the bottom edge and runs one sequence on it: slide to 16
		/// scaled units below centre, stop volleys, play the sound, wait 4 seconds, remove the
		/// player and ask for the main menu, which changes scene only if GameOver is true by then.
		/// The saved game is deleted at once, not at the end of the sequence.
		/// </summary>
		public void DisplayGameOver()
		{
			//display game over title
			_spriteGameOverTitle = new SpriteTile(_textureInfoGameOverTitle);
			_spriteGameOverTitle.Quad.S = _textureInfoGameOverTitle.TextureSizef;
			_spriteGameOverTitle.CenterSprite();
			_spriteGameOverTitle.Scale = new Sce.PlayStation.Core.Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
			_spriteGameOverTitle.Position = new Vector2(_spriteBackground.Position.X, _spriteBackground.Position.Y - GameState.Instance.BgHeight/2 );
			Interface.AddChild(_spriteGameOverTitle);
			
			//spriteGameOver go to center
			var moveToCenter = new MoveTo(new Vector2(Camera.CalcBounds().Center.X, Camera.CalcBounds().Center.Y - 16f * GameState.Instance.BgScale), 2.0f);
			
			//go to center, delay, back to begin position
			var actionSequence = new Sequence();
			actionSequence.Add(moveToCenter);
			actionSequence.Add( new CallFunc(() => Scheduler.Instance.Unschedule(this, SelectEnemiesToShootAtPlayer) ) );
			actionSequence.Add(new CallFunc(() => GameState.Instance.soundPlayerGameOver.Play() ));
			actionSequence.Add(new DelayTime(4f));
			actionSequence.Add(new CallFunc(() => CleanUpPlayer() ));
			actionSequence.Add(new CallFunc(() => GoToMainMenuScene() ));
			
			//run action
			_spriteGameOverTitle.RunAction(actionSequence);

			//Request to Google Analytics
			GameState.Instance.googleAnalyticsRequestLevelGameOver();
			
			//delete save game state file
			GameState.Instance.DeleteSavedGameState();
		}
		
		//quit game from game, change scene to main menu ;)
		public void QuitGame()
		{
			// Volleys stop before the player is removed, and GameOver is set before
			// GoToMainMenuScene because that method changes scene only when it is true.
			Scheduler.Instance.Unschedule(this, SelectEnemiesToShootAtPlayer);
			_playerOne.IsActive = false;
			CleanUpPlayer();
			GameOver = true;
			GoToMainMenuScene();
		}
		
		public void DisplayWaveNumber()
		{
			//Display wave title
			Texture2D _textureWaveTitle = new Texture2D("/Application/resources/waveTitle.png", false);
			// Local texture and info, separate from the fields of the same name, so this title can
			// be disposed by its own action sequence without touching the fields
			// DisplayWaveCompleted uses.
			TextureInfo _textureInfoWaveTitle = new TextureInfo(_textureWaveTitle);
			var spriteWave = new SpriteTile(_textureInfoWaveTitle);
			spriteWave.Quad.S = _textureInfoWaveTitle.TextureSizef;
			spriteWave.CenterSprite();
			spriteWave.Scale = new Sce.PlayStation.Core.Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
			spriteWave.Position = new Vector2(_spriteBackground.Position.X, _spriteBackground.Position.Y + GameState.Instance.BgHeight/2 );
			Interface.AddChild(spriteWave);			
			
			//Display wave number, init digit font map
			AnimationDictionary digitsFontMap = new AnimationDictionary("/Application/resources/digitsFontMap.xml", "/Application/resources/digitsFontMap.png", 2, 8, 64, 32);
			
			string str = GameState.Instance.LevelNumber.ToString();
			// Digits are 50 scaled units apart; a two-digit number starts 25 units left of centre
			// so the pair straddles it, e.g. level 12 at BgScale 1 puts "1" at centre - 25 and "2"
			// at centre + 25.
			float widthStep = 50f * GameState.Instance.BgScale;
			float startX;
			if(str.Length>1) {
				startX = _spriteBackground.Position.X - 25f * GameState.Instance.BgScale;
			} else {
				startX = _spriteBackground.Position.X;
			}
			
			var waveNumberNode = new Node();
			for( int i=0; i<str.Length; i++ ) {
				// Each character of the level number is looked up as a frame key in the digit
				// atlas.
				var digitSprite = digitsFontMap.GetFrame(str[i].ToString());
				digitSprite.CenterSprite();
				digitSprite.Scale = new Sce.PlayStation.Core.Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
				digitSprite.Position = new Vector2(startX, _spriteBackground.Position.Y - 20f * GameState.Instance.BgScale);
				waveNumberNode.AddChild(digitSprite);
				startX += widthStep;
			}
			// The digit node starts 272 units below its final place, and the sequence below moves
			// it to (0,0), sliding the number up into position over 2 seconds.
			waveNumberNode.Position = new Vector2(0f, -272f);
			Interface.AddChild(waveNumberNode);
			
			//spriteWaveTitle go to center
			var moveToCenter = new MoveTo(new Vector2(Camera.CalcBounds().Center.X, Camera.CalcBounds().Center.Y + 16f * GameState.Instance.BgScale), 2.0f);
			
			//spriteWaveTitle go back to the top
			var moveBackToBegin = new MoveTo(new Vector2(0, 0), 2.0f);
			
			//go to center, delay, back to begin position
			var actionSequence = new Sequence();
			// After the slide and a 2 second wait, the wave title sprite is removed and its
			// texture disposed, then the digits are cleared.
			actionSequence.Add(moveBackToBegin);
			actionSequence.Add(new DelayTime(2f));
			actionSequence.Add(new CallFunc(() => Interface.RemoveChild(spriteWave, true) ));
			actionSequence.Add(new CallFunc(() => _textureWaveTitle.Dispose() ));
			actionSequence.Add(new CallFunc(() => _textureInfoWaveTitle.Dispose() ));
			actionSequence.Add(new CallFunc(() => waveNumberNode.RemoveAllChildren(true) ));
			// The temporary wave title texture and digit font map are released only after their
			// sprites have been removed.
			actionSequence.Add(new CallFunc(() => digitsFontMap.CleanUpAnimationDictionary() ));
			// Clears the captured local once the atlas is cleaned up.
			actionSequence.Add(new CallFunc(() => digitsFontMap = null ));
			
			//run action on titles
			spriteWave.RunAction(moveToCenter);
			waveNumberNode.RunAction(actionSequence);
			
		}
		
		/// <summary>
		/// Acts only after game over; otherwise the enemies are left untouched.
		/// </summary>
		public void SetAllEnemiesToDead()
		{
			if(GameOver==true) {
				foreach( var item in Enemies ) {
					item.ISDead = true;
				}
			}
		}
		
		/// <summary>
		/// Requests the main menu only once and only when GameOver is true, with the same 4 second
		/// cubic ease-out cross-fade.
		/// </summary>
		public void GoToMainMenuScene() {
			if(GameOver==true && _isChangingScene != true) {
				_isChangingScene = true;
				
				//change scene to main menu
				Director director = Director.Instance;
				var transitionToMainMenuScene = new TransitionCrossFade(new MainMenu());
				transitionToMainMenuScene.Duration = 4;
				transitionToMainMenuScene.Tween = X => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.PowEaseOut( X, 3 );
				director.ReplaceScene(transitionToMainMenuScene);
			}
		}
		
		/// <summary>
		/// Brings an angle into the range -π to π by adding or subtracting whole turns; for example
		/// 4 becomes 4 - 6.283 = -2.283.
		/// </summary>
		public float WrapAngle(float radians)
		{
		    while (radians < -Sce.PlayStation.Core.FMath.PI)
		    {
		        radians += Sce.PlayStation.Core.FMath.PI * 2;
		    }
		
		    while (radians > Sce.PlayStation.Core.FMath.PI)
		    {
		        radians -= Sce.PlayStation.Core.FMath.PI * 2;
		    }
		
		    return radians;
		}
		
		/// <summary>
		/// Returns the angle after one limited turn toward the target: the wrapped difference picks
		/// the shorter direction, then is clamped to turnSpeed. From 0 toward a point straight up
		/// (desired π/2 ≈ 1.571) with turnSpeed 0.1 the result is 0.1; from 3 toward -3 the raw
		/// difference -6 wraps to 0.283, so it turns the short way across π.
		/// </summary>
		public float TurnToFace(
			    Sce.PlayStation.Core.Vector2 position, Sce.PlayStation.Core.Vector2 faceThis,
			    float currentAngle,	float turnSpeed)
		{
		    // vector from this object towards the target location
		    float x = faceThis.X - position.X;
		    float y = faceThis.Y - position.Y;
		
		    // find the absolute direction to the target location
		    float desiredAngle = Sce.PlayStation.Core.FMath.Atan2(y, x);
		
		    // find the difference between our current rotation and the desired
		    // rotation, wrapping it as appropriate
		    float difference = WrapAngle(desiredAngle - currentAngle);
		
		    // clamp that between -turnSpeed and turnSpeed
		    difference = Sce.PlayStation.Core.FMath.Clamp(difference, -turnSpeed, turnSpeed);
		    
		    // apply the new rotation, once again wrapping as appropriate
		    return WrapAngle(currentAngle + difference);
		}

	}
}
