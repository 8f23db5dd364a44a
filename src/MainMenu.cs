/*
 * Shows the title menu. It builds the background, title, Play and Options button sprites and a
 * cursor, lays them out relative to the scaled background, and then polls the first gamepad every
 * frame. Update sends input to one of three modes, chosen by flags on the shared GameState
 * singleton: the options overlay, the load-or-new-game dialog, or plain menu navigation. Choosing
 * Play either opens the dialog, when a saved game exists, or resets progress and calls
 * StartPlayingGame, which cross-fades to the story intro, upgrades or gameplay scene. The
 * constructor also writes the background size and screen offsets back to GameState and fires one
 * asynchronous analytics hit.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace EarthAssault
{
	public class MainMenu : Scene
	{	
		GamePadData gamePadData;
		
		/// <summary>
		/// Set once a scene change begins; Update then returns at once, so no input is handled
		/// during the cross-fade.
		/// </summary>
		bool isChangingScene;
		
		Texture2D _textureBackground;
		TextureInfo _textureInfoBackground;
		SpriteUV _spriteBackground;
		
		Texture2D _textureGameTitle;
		TextureInfo _textureInfoGameTitle;
		SpriteUV _spriteGameTitle;
		
		Texture2D _texturePlayOn;
		TextureInfo _textureInfoPlayOn;
		SpriteUV _spritePlayOn;
		
		Texture2D _texturePlayOff;
		TextureInfo _textureInfoPlayOff;
		SpriteUV _spritePlayOff;
		
		Texture2D _textureOptionsOn;
		TextureInfo _textureInfoOptionsOn;
		SpriteUV _spriteOptionsOn;
		
		Texture2D _textureOptionsOff;
		TextureInfo _textureInfoOptionsOff;
		SpriteUV _spriteOptionsOff;
	
		
		Texture2D _textureMenuCursor;
		TextureInfo _textureInfoMenuCursor;
		SpriteUV _spriteMenuCursor;
		
		/// <summary>
		/// Only 0 and 1 are kept. Up and Down wrap between them, so with two items either key
		/// toggles the selection.
		/// </summary>
		int menuState;
		// 0 = Start
		// 1 = options
		
		GameOptions _optionsUI;
		
		
		/// <summary>
		/// Created only when Play is chosen while a saved game exists; null until then.
		/// </summary>
		LoadGameDialog loadGameUI;
		
		
		public MainMenu ()
		{
			// Must come before any layout, because Camera.CalcBounds() below uses the view set
			// here to find the screen centre.
			Camera.SetViewFromViewport();
			
			isChangingScene = false;
			
			menuState = 0;
			
			_textureBackground = new Texture2D("/Application/resources/bgLevel01.png", false);
			_textureInfoBackground = new TextureInfo(_textureBackground);
			_spriteBackground = new SpriteUV(_textureInfoBackground);
			// Sizes the quad to the texture in pixels, and CenterSprite moves the pivot to its
			// middle, so Position places the sprite's centre; every sprite below repeats this
			// setup.
			_spriteBackground.Quad.S = _textureInfoBackground.TextureSizef;
			_spriteBackground.CenterSprite();
			
			
			_spriteBackground.Position = Camera.CalcBounds().Center;
			AddChild(_spriteBackground);
			
			// Read before Scale is set, so these are the unscaled pixel sizes; they are multiplied
			// by BgScale just after.
			int rw = (int)_spriteBackground.CalcSizeInPixels().X;
			int rh = (int)_spriteBackground.CalcSizeInPixels().Y;
			
			_spriteBackground.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
			
			rw = (int)(rw*GameState.Instance.BgScale);
			rh = (int)(rh*GameState.Instance.BgScale);
			
			// Stores the scaled background size and its corner on the shared GameState, so every
			// later layout can use fractions of the background. E.g. a 960x544 texture at BgScale
			// 2 centred at X 1000 gives BgWidth 1920 and ScreenOffsetX 1000 - 960 = 40.
			GameState.Instance.BgWidth = rw;
			GameState.Instance.BgHeight = rh;
			GameState.Instance.ScreenOffsetX = (int)_spriteBackground.Position.X - GameState.Instance.BgWidth/2;
			GameState.Instance.ScreenOffsetY = (int)_spriteBackground.Position.Y - GameState.Instance.BgHeight/2;
			
			
		
			_textureGameTitle = new Texture2D("/Application/resources/gameTitle.png", false);
			_textureInfoGameTitle = new TextureInfo(_textureGameTitle);
			_spriteGameTitle = new SpriteUV(_textureInfoGameTitle);
			_spriteGameTitle.Quad.S = _textureInfoGameTitle.TextureSizef;
			_spriteGameTitle.CenterSprite();
			
			// Positions are fractions of the scaled background plus the offsets, so the layout
			// follows the background on any screen; the title sits at half the width and 72% of
			// the height.
			_spriteGameTitle.Position = new Vector2(GameState.Instance.BgWidth*0.50f + GameState.Instance.ScreenOffsetX, GameState.Instance.BgHeight*0.72f + GameState.Instance.ScreenOffsetY);
			_spriteGameTitle.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
			AddChild(_spriteGameTitle);
			
			
			_texturePlayOn = new Texture2D("/Application/resources/playOn.png", false);
			_textureInfoPlayOn = new TextureInfo(_texturePlayOn);
			_spritePlayOn = new SpriteUV(_textureInfoPlayOn);
			_spritePlayOn.Quad.S = _textureInfoPlayOn.TextureSizef;
			_spritePlayOn.CenterSprite();
			
			_spritePlayOn.Position = new Vector2(GameState.Instance.BgWidth*0.50f + GameState.Instance.ScreenOffsetX, GameState.Instance.BgHeight*0.33f + GameState.Instance.ScreenOffsetY);
			_spritePlayOn.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
			AddChild(_spritePlayOn);
			
			// PlayOn and PlayOff share one position and only their Visible flags change, so a
			// selection change swaps which image shows. The start-up state matches menuState 0:
			// Play highlighted, Options not.
			_texturePlayOff = new Texture2D("/Application/resources/playOff.png", false);
			_textureInfoPlayOff = new TextureInfo(_texturePlayOff);
			_spritePlayOff = new SpriteUV(_textureInfoPlayOff);
			_spritePlayOff.Quad.S = _textureInfoPlayOff.TextureSizef;
			_spritePlayOff.CenterSprite();
			
			_spritePlayOff.Position = new Vector2(GameState.Instance.BgWidth*0.50f + GameState.Instance.ScreenOffsetX, GameState.Instance.BgHeight*0.33f + GameState.Instance.ScreenOffsetY);
			_spritePlayOff.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
			_spritePlayOff.Visible = false;
			AddChild(_spritePlayOff);
			
			
			
			_textureOptionsOn = new Texture2D("/Application/resources/optionsOn.png", false);
			_textureInfoOptionsOn = new TextureInfo(_textureOptionsOn);
			_spriteOptionsOn = new SpriteUV(_textureInfoOptionsOn);
			_spriteOptionsOn.Quad.S = _textureInfoOptionsOn.TextureSizef;
			_spriteOptionsOn.CenterSprite();
			
			_spriteOptionsOn.Position = new Vector2(GameState.Instance.BgWidth*0.50f + GameState.Instance.ScreenOffsetX, GameState.Instance.BgHeight*0.25f + GameState.Instance.ScreenOffsetY);
			_spriteOptionsOn.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
			_spriteOptionsOn.Visible = false;
			AddChild(_spriteOptionsOn);
			
			_textureOptionsOff = new Texture2D("/Application/resources/optionsOff.png", false);
			_textureInfoOptionsOff = new TextureInfo(_textureOptionsOff);
			_spriteOptionsOff = new SpriteUV(_textureInfoOptionsOff);
			_spriteOptionsOff.Quad.S = _textureInfoOptionsOff.TextureSizef;
			_spriteOptionsOff.CenterSprite();
			
			_spriteOptionsOff.Position = new Vector2(GameState.Instance.BgWidth*0.50f + GameState.Instance.ScreenOffsetX, GameState.Instance.BgHeight*0.25f + GameState.Instance.ScreenOffsetY);
			_spriteOptionsOff.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
			AddChild(_spriteOptionsOff);
			
			
			_textureMenuCursor = new Texture2D("/Application/resources/missileCursor.png", false);
			_textureInfoMenuCursor = new TextureInfo(_textureMenuCursor);
			_spriteMenuCursor = new SpriteUV(_textureInfoMenuCursor);
			_spriteMenuCursor.Quad.S = _textureInfoMenuCursor.TextureSizef;
			_spriteMenuCursor.CenterSprite();
			
			// The cursor starts beside Play at 40% of the background width; beside Options it
			// moves to 35%.
			_spriteMenuCursor.Position = new Vector2(GameState.Instance.BgWidth*0.40f + GameState.Instance.ScreenOffsetX, GameState.Instance.BgHeight*0.33f + GameState.Instance.ScreenOffsetY);
			_spriteMenuCursor.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
			AddChild(_spriteMenuCursor);
			
			
			
			string uuid = GameState.Instance.UUID;
			// Runs once each time the menu is constructed, after GameState.UUID has been set at
			// start-up.
			googleAnalyticsRequest(uuid);
			
			// Registers Update with the scheduler at priority 1, so input is polled each frame.
			ScheduleUpdate(1);
			
			// Marks this node and its children to be disposed when the scene exits.
			RegisterDisposeOnExitRecursive();
			
		}
		
		
		
		
		
		/// <summary>
		/// Builds a Google Analytics collect query: a pageview for the main menu plus a ScreenSize
		/// event, with the client id set to the stored UUID. For a 960x544 screen, both sr and the
		/// event action are 960x544. Any exception while building or starting the request is caught
		/// and dropped, so the menu still loads without a network.
		/// </summary>
		private void googleAnalyticsRequest(string uuid)
		{
			try
			{
				
				string size = GameState.Instance.ScreenWidth.ToString() + "x" +
					GameState.Instance.ScreenHeight.ToString();
				string ec = "&t=event&ec=ScreenSize&ea=" + size;
				
				string address = "http://www.google-analytics.com/collect?";
				address = address + "v=1";
				address = address + "&tid=UA-XXXXXXXX-X";
				address = address + "&cid=" + uuid;
				address = address + "&t=pageview";
				address = address + "&dp=%2FMainMenu";
				address = address + "&sr=" + size;
				address = address + ec;
				
				System.Net.WebRequest request = System.Net.WebRequest.Create(address);
				// Sends without blocking; the request object itself is passed as the state that
				// requestCallBackFunc casts back.
				request.BeginGetResponse(new AsyncCallback(requestCallBackFunc), request);
			
			}
			catch (Exception e)
			{
				
			}	
		}
		
		
		private void requestCallBackFunc(IAsyncResult ar)
		{
			try
			{
				System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)ar.AsyncState;
				// The response is only ended to finish the request, then closed; its content is never
				// read, and errors are dropped.
				System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.EndGetResponse(ar);
				response.Close();
			}
			catch (Exception e)
			{
				
			}
		}
		
		
		
		
		/// <summary>
		/// Disposes every texture and texture info created in the constructor, then removes all
		/// children.
		/// </summary>
		~MainMenu()
		{
			_textureBackground.Dispose();
			_textureInfoBackground.Dispose();
			
			_textureGameTitle.Dispose();
			_textureInfoGameTitle.Dispose();
			
			_texturePlayOn.Dispose();
			_textureInfoPlayOn.Dispose();
			
			_texturePlayOff.Dispose();
			_textureInfoPlayOff.Dispose();
			
			_textureOptionsOn.Dispose();
			_textureInfoOptionsOn.Dispose();
			
			_textureOptionsOff.Dispose();
			_textureInfoOptionsOff.Dispose();
			
			_textureMenuCursor.Dispose();
			_textureInfoMenuCursor.Dispose();
			
			RemoveAllChildren(true);
			
		}
		
		
		public override void OnEnter()
		{
			base.OnEnter ();
						
			System.GC.Collect();
			
		}
		
		
		
		public override void Update(float dt)
		{
			
			if (isChangingScene) 
				return;
			
			
			// Reads pad 0 once per frame. ButtonsDown holds only buttons newly pressed since the
			// last read, so a held button acts once.
			gamePadData = GamePad.GetData(0);
			
			
			
			
			// Exactly one input mode runs per frame: options overlay, load dialog, or menu. While
			// an overlay is open, the menu's own keys and base.Update are skipped.
			if (GameState.Instance.OptionsUI_IsOn) {
				// The overlay reads its input from this field.
				_optionsUI.OptionsGamePadData = gamePadData;
				
				if ((gamePadData.ButtonsDown & GamePadButtons.Circle) != 0) {
					// Circle closes the overlay: its cleanup runs before it is removed, then
					// clearing the flag hands control back to the menu from the next frame.
					_optionsUI.CleanUpGameOptions();
					RemoveChild(_optionsUI, true);
					GameState.Instance.OptionsUI_IsOn = false;
				}
				
			}
			else if (GameState.Instance.LoadGameUI_IsOn) {
				//load it
				if ((gamePadData.ButtonsDown & GamePadButtons.Cross) != 0) {
					
					// Cross loads the saved progress into GameState before the scene change, so
					// the chosen scene starts from it.
					GameState.Instance.LoadGameState();
					
					RemoveChild(loadGameUI, true);
					GameState.Instance.LoadGameUI_IsOn = false;
					
					StartPlayingGame();
				}
				
				//start new game
				if ((gamePadData.ButtonsDown & GamePadButtons.Triangle) != 0) {
					// Triangle discards the save and resets progress, which sets LevelNumber to 1,
					// so StartPlayingGame goes to the story intro.
					GameState.Instance.DeleteSavedGameState();					
					SetDefaultGameState();
					
					RemoveChild(loadGameUI, true);
					GameState.Instance.LoadGameUI_IsOn = false;
					
					StartPlayingGame();
				}
			}
			else {
				// With two items, Up always toggles: Up from 0 gives -1, wrapped to 1; Up from 1
				// gives 0. Each branch also swaps the highlighted images and moves the cursor to
				// the selected row's Y.
				if ((gamePadData.ButtonsDown & GamePadButtons.Up) != 0) {
					menuState--;
					
					if (menuState == -1) {
						menuState = 1;
						_spritePlayOn.Visible = false;
						_spritePlayOff.Visible = true;
						
						_spriteOptionsOff.Visible = false;
						_spriteOptionsOn.Visible = true;
						
						_spriteMenuCursor.Position = new Vector2(GameState.Instance.BgWidth*0.35f + GameState.Instance.ScreenOffsetX, _spriteOptionsOn.Position.Y);
						
					}
					else {
						menuState = 0;
						_spritePlayOn.Visible = true;
						_spritePlayOff.Visible = false;
						
						_spriteOptionsOff.Visible = true;
						_spriteOptionsOn.Visible = false;
						
						_spriteMenuCursor.Position = new Vector2(GameState.Instance.BgWidth*0.40f + GameState.Instance.ScreenOffsetX, _spritePlayOn.Position.Y);
					}
					
					GameState.Instance.soundPlayerMenu.Play();

				}
				
				
				// Down from 0 gives 1 through the else branch; Down from 1 gives 2, wrapped to 0.
				if ((gamePadData.ButtonsDown & GamePadButtons.Down) != 0) {
					menuState++;
					
					if (menuState == 2) {
						menuState = 0;
						_spritePlayOn.Visible = true;
						_spritePlayOff.Visible = false;
						
						_spriteOptionsOff.Visible = true;
						_spriteOptionsOn.Visible = false;
						
						_spriteMenuCursor.Position = new Vector2(GameState.Instance.BgWidth*0.40f + GameState.Instance.ScreenOffsetX, _spritePlayOn.Position.Y);
					}
					else {
						menuState = 1;
						_spritePlayOn.Visible = false;
						_spritePlayOff.Visible = true;
						
						_spriteOptionsOff.Visible = false;
						_spriteOptionsOn.Visible = true;
						
						_spriteMenuCursor.Position = new Vector2(GameState.Instance.BgWidth*0.35f + GameState.Instance.ScreenOffsetX, _spriteOptionsOn.Position.Y);
					}
					
					GameState.Instance.soundPlayerMenu.Play();

				}
				
				// Cross on Play opens the load dialog only when a save exists. Because the modes
				// are exclusive, the same press cannot also confirm the dialog; its keys are read
				// from the next frame.
				if ((gamePadData.ButtonsDown & GamePadButtons.Cross) != 0) {
					if (menuState == 0) {
						
						if (GameState.Instance.IsThereASavedGameState) {
							loadGameUI = new LoadGameDialog();
							loadGameUI.Position = Camera.CalcBounds().Center;
							AddChild(loadGameUI, 2);
							GameState.Instance.LoadGameUI_IsOn = true;
						}
						else {
							SetDefaultGameState();
							StartPlayingGame();
						}
						
					}
					else if (menuState == 1) {
						// The overlay is added above the menu at order 1 and gets this frame's pad
						// data at once; the load dialog uses order 2.
						_optionsUI = new GameOptions();
						_optionsUI.Position = Camera.CalcBounds().Center;
						_optionsUI.Scale = new Vector2(GameState.Instance.BgScale, GameState.Instance.BgScale);
						AddChild(_optionsUI, 1);
						_optionsUI.OptionsGamePadData = gamePadData;
						GameState.Instance.OptionsUI_IsOn = true;
					}
				}
				
				
				
			
				// Only reached in plain menu mode.
				base.Update (dt);

			}
			
			
			
						
		}
		
		/// <summary>
		/// Locks out input, then cross-fades over 4 seconds with a cubic ease-out into one scene:
		/// the story intro on level 1, the upgrades scene when GoToUpgrades is set, otherwise a new
		/// GameEngine that replaces the shared instance and is initialized before the fade starts.
		/// </summary>
		private void StartPlayingGame() {
			isChangingScene = true;
			
			if (GameState.Instance.LevelNumber == 1) {
				Director.Instance.ReplaceScene(new TransitionCrossFade(new StoryIntroScene()) { Duration = 4.0f,
					Tween = t => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.PowEaseOut(t, 3),})
					;
			}
			else {
				if (GameState.Instance.GoToUpgrades) {
					Director.Instance.ReplaceScene(new TransitionCrossFade(new UpgradesScene()) { Duration = 4.0f,
							Tween = t => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.PowEaseOut(t, 3),})
							;
				}
				else {
					GameEngine.Instance = new GameEngine();
					GameEngine.Instance.Initialize();
					Director.Instance.ReplaceScene(new TransitionCrossFade(GameEngine.Instance) { Duration = 4.0f,
								Tween = t => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.PowEaseOut(t, 3),})
								;
				}
				
			}
			
		}
		
		/// <summary>
		/// Resets progress to a new game: no score or gold, level 1 and background 1, 3 lives, no
		/// tank add-ons, one regular bullet, base gun power, and zero firing-rate and add-on
		/// levels. It does not save; both callers start play right after.
		/// </summary>
		private void SetDefaultGameState() {
			GameState.Instance.Score = 0;
			GameState.Instance.Gold = 0;
			
			GameState.Instance.LevelNumber = 1;
			GameState.Instance.BgLevelNumber = 1;
			GameState.Instance.Lives = 3;
			
			GameState.Instance.TankAddOn01 = false;
			GameState.Instance.TankAddOn02 = false;
			GameState.Instance.TankAddOn03 = false;
			GameState.Instance.TankAddOn04 = false;
			
			GameState.Instance.MaxRegularBullets = 1;
			GameState.Instance.GunPowerLevel = 1.0f;
			GameState.Instance.FiringRateLevel = 0;
			GameState.Instance.AddOnsLevel = 0;
			
			GameState.Instance.GoToUpgrades = false;
		}
		
	}
}
