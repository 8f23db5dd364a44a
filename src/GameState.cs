/*
 * Holds the game's shared state in one instance: screen and background layout values, the current
 * run's progress and upgrade levels, UI flags, and every sound player. The constructor loads all
 * effect sounds and the looping music once, and SoundEffectsVolume pushes one volume to every
 * effect player through SetSFXVolume. Progress is copied into SaveGameData and the UUID into
 * SettingsData, and both are written to and read back from XML files. Upgrade prices are derived
 * from the current levels, and two fire-and-forget web requests report a finished level or a game
 * over to Google Analytics, tagged with UUID.
 */
using System;
using System.IO;
using System.Net;
using System.Xml.Serialization;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace EarthAssault
{
	/// <summary>
	/// Only one object is ever built, by the static field initializer. All other code reaches it
	/// through Instance, so the first access also loads every sound.
	/// </summary>
	public class GameState
	{
		
		/// <summary>
		/// Each save overwrites the whole file, so it only ever holds the latest snapshot.
		/// </summary>
		private const string GAME_STATE_FILE_NAME = "/Documents/gameData.xml";
		private const string GAME_SETTINGS_FILE_NAME = "/Documents/settings.xml";
		
		// singleton lives here
		private static readonly GameState _instance = new GameState();
			
		// game configuration
		private int _screenWidth;
		private int _screenHeight;
		private int _bgWidth;
		private int _bgHeight;
		private float _bgScale;
		private int _screenOffsetX;
		private int _screenOffsetY;
		
		/// <summary>
		/// LoadGameSettings fills this from the settings file and SaveGameSettings writes it back.
		/// It is also sent as the client id in both analytics requests, where a null value is
		/// concatenated as empty text.
		/// </summary>
		public string UUID { get; set; }
		
		// sound configuration
		Bgm bgm;
		public BgmPlayer bgmPlayer;
		private float _soundEffectsVolume;
		
		Sound tankShot;
		public SoundPlayer soundPlayerTankShot;
		
		Sound bazooka;
		public SoundPlayer soundPlayerBazooka;
		
		Sound playerHit;
		public SoundPlayer soundPlayerTankHit;
		
		Sound alienHit;
		public SoundPlayer soundPlayerAlienHit;
		
		Sound alienExplosion;
		public SoundPlayer soundPlayerAlienExplosion;
		
		Sound electricitySound;
		public SoundPlayer soundPlayerElectricity;
		
		Sound gameOverSound;
		public SoundPlayer soundPlayerGameOver;
		
		Sound menuSound;
		public SoundPlayer soundPlayerMenu;
		
		Sound upgradeSound;
		public SoundPlayer soundPlayerUpgrade;
		
		Sound errorSound;
		public SoundPlayer soundPlayerError;
		
		// private constructor to remove the parameterless constructor
		private GameState ()
		{
			// initialize sound
			
			// effects
			tankShot = new Sound("/Application/sound/tankShot.wav");
			// Each effect gets its own Sound and SoundPlayer pair, so setting one effect's volume
			// or playback does not affect the others.
			soundPlayerTankShot = tankShot.CreatePlayer();
			
			bazooka = new Sound("/Application/sound/bazooka.wav");
			soundPlayerBazooka = bazooka.CreatePlayer();
			
			playerHit = new Sound("/Application/sound/playerHit.wav");
			soundPlayerTankHit = playerHit.CreatePlayer();
			
			alienHit = new Sound("/Application/sound/alienHit2.wav");
			soundPlayerAlienHit = alienHit.CreatePlayer();
			
			alienExplosion = new Sound("/Application/sound/alienExplosion.wav");
			soundPlayerAlienExplosion = alienExplosion.CreatePlayer();
			
			electricitySound = new Sound("/Application/sound/electricity02.wav");
			soundPlayerElectricity = electricitySound.CreatePlayer();
			
			gameOverSound = new Sound("/Application/sound/gameOver.wav");
			soundPlayerGameOver = gameOverSound.CreatePlayer();
			
			menuSound = new Sound("/Application/sound/menu.wav");
			soundPlayerMenu = menuSound.CreatePlayer();
			
			upgradeSound = new Sound("/Application/sound/upgrade.wav");
			soundPlayerUpgrade = upgradeSound.CreatePlayer();
			
			errorSound = new Sound("/Application/sound/error.wav");
			soundPlayerError = errorSound.CreatePlayer();
			
			// music
			bgm = new Bgm("/Application/sound/bgMusic.mp3");
			bgmPlayer = bgm.CreatePlayer ();
			// The music repeats until stopped. Starting or stopping it is left to code outside
			// this class.
			bgmPlayer.Loop = true;
			// note: on a full platform, we can set the volume between 0.0f to 1.0f, but on W.V.G.A., the library clamps the range from 0.2f to 1.0f :(
			bgmPlayer.Volume = 0.4f;
			
			// Every effect player must already exist at this point, because SetSFXVolume sets
			// Volume on each of them.
			_soundEffectsVolume = 1.0f;
			SetSFXVolume ();
			
			// states
			IsPaused = false;
			// All three flags start cleared, so a fresh instance shows no pause, options or
			// load-game UI.
			OptionsUI_IsOn = false;
			LoadGameUI_IsOn = false;
		}
		
		// This is how we get the instance from outside the class
		public static GameState Instance {
			get {
				return _instance;
			}
		}
		
		/// <summary>
		/// Setting the value stores it and immediately applies it to every effect player. For
		/// example, 0.03 becomes 0.0 (silent), while 0.05 and above are stored as given.
		/// </summary>
		public float SoundEffectsVolume {
			get {
				return _soundEffectsVolume;
			}
			set {
				if(value < 0.05f)
					value = 0.0f;
				
				_soundEffectsVolume = value;
					
				SetSFXVolume();
			}
		}
		
		/// <summary>
		/// This must run again whenever _soundEffectsVolume changes, because the players keep their
		/// own Volume values.
		/// </summary>
		public void SetSFXVolume()
		{
			soundPlayerTankShot.Volume = _soundEffectsVolume;
			soundPlayerBazooka.Volume = _soundEffectsVolume;
			soundPlayerTankHit.Volume = _soundEffectsVolume;
			soundPlayerAlienHit.Volume = _soundEffectsVolume;
			soundPlayerAlienExplosion.Volume = _soundEffectsVolume;
			soundPlayerElectricity.Volume = _soundEffectsVolume;
			soundPlayerGameOver.Volume = _soundEffectsVolume;
			soundPlayerMenu.Volume = _soundEffectsVolume;
			soundPlayerUpgrade.Volume = _soundEffectsVolume;
			soundPlayerError.Volume = _soundEffectsVolume;
		}
		
		public int ScreenWidth {
			get {
				return _screenWidth;
			}
			set {
				_screenWidth = value;
			}
		}
		
		public int ScreenHeight {
			get {
				return _screenHeight;
			}
			set {
				_screenHeight = value;
			}
		}

		public int BgWidth {
			get {
				return _bgWidth;
			}
			set {
				_bgWidth = value;
			}
		}
		
		public int BgHeight {
			get {
				return _bgHeight;
			}
			set {
				_bgHeight = value;
			}
		}

		public float BgScale {
			get {
				return _bgScale;
			}
			set {
				_bgScale = value;
			}
		}
		
		public int ScreenOffsetX {
			get {
				return _screenOffsetX;
			}
			set {
				_screenOffsetX = value;
			}
		}
		
		public int ScreenOffsetY {
			get {
				return _screenOffsetY;
			}
			set {
				_screenOffsetY = value;
			}
		}
		
		// base tank game variables in playes game state
		public int Score { get; set; }
		
		public int Gold { get; set; }
		
		public int LevelNumber { get; set; }
		
		public int BgLevelNumber { get; set; }
		
		public int Lives { get; set; }
		
		public float GunPowerLevel { get; set; }
		
		public int FiringRateLevel { get; set; }
		
		public int AddOnsLevel { get; set; }
		
		public bool TankAddOn01 { get; set; }
		
		public bool TankAddOn02 { get; set; }
		
		public bool TankAddOn03 { get; set; }
		
		public bool TankAddOn04 { get; set; }
		
		public int MaxRegularBullets { get; set; }
		
		/// <summary>
		/// Price depends only on the current life count: 1 life costs 100 and 2 lives cost 200. Any
		/// other count, including 0 or 3, returns -1.
		/// </summary>
		public int LivesPrice 
		{ 
			get 
 			{
				if(Lives == 1)
					return 100;
				else if(Lives == 2)
					return 200;
				else 
					return -1;
			}
		}
		
		public int GunPowerPrice 
		{ 
			get 
 			{
				// The comparisons use exact float equality, which works for steps of 0.5 from 1.0
				// because these values are exact in binary. For example, 2.5 gives 3000, while 3.5
				// or 1.2 give -1.
				if(GunPowerLevel == 1.0f)
					return 1500;
				else if(GunPowerLevel == 1.5f)
					return 2000;
				else if(GunPowerLevel == 2.0f)
					return 2500;
				else if(GunPowerLevel == 2.5f)
					return 3000;
				else if(GunPowerLevel == 3.0f)
					return 3500;
				else 
					return -1;
			}
		}

		public int FiringRatePrice { 
			get {
				// Levels 0 to 4 map to 1000, 2000, 4000, 5000 and 8000. Level 5 or any other value
				// returns -1.
				if(FiringRateLevel == 0)
					return 1000;
				else if(FiringRateLevel == 1)
					return 2000;
				else if(FiringRateLevel == 2)
					return 4000;
				else if(FiringRateLevel == 3)
					return 5000;
				else if(FiringRateLevel == 4)
					return 8000;
				else 
					return -1;
			} 
		}
		
		public int AddOnPrice  { 
			get {
				// Levels 0 to 3 map to 2000, 4000, 6000 and 8000. Any other level returns -1.
				if(AddOnsLevel == 0)
					return 2000;
				else if(AddOnsLevel == 1)
					return 4000;
				else if(AddOnsLevel == 2)
					return 6000;
				else if(AddOnsLevel == 3)
					return 8000;
				else 
					return -1;
			} 
		}
		
		public bool GoToUpgrades { get; set; }
		
		public void SaveGameSettings()
		{
			// save the "Game Settings" like the UUID "we" created at the first start of app is wiped out!
			SettingsData SoPa = new SettingsData();
			// Only the UUID goes into the settings file. No sound or screen values are stored.
			SoPa.Data01 = UUID;
			
			FileStream fileStream = File.Open(GAME_SETTINGS_FILE_NAME, FileMode.Create); 
			// Open a file for writing. If the file doesn't exist, create it, otherwise, overwrite the existing file;
			
			XmlSerializer serializer = new XmlSerializer(typeof(SettingsData));
			serializer.Serialize(fileStream, SoPa);
			fileStream.Close();
		}

		public void SaveGameState()
		{
			// here we save the state of "base tank game variables in playes game state"
			SaveGameData SaGaDa = new SaveGameData();

			// These fields are read back by LoadGameState in the same set. A progress field added
			// here must also be added there and to SaveGameData, or it will not survive a save and
			// load.
			SaGaDa.Score   				= Score;
			SaGaDa.Gold    				= Gold;
			SaGaDa.LevelNumber 			= LevelNumber;
			SaGaDa.BgLevelNumber	 	= BgLevelNumber;
			SaGaDa.Lives 				= Lives;
			SaGaDa.TankAddOn01 			= TankAddOn01;
			SaGaDa.TankAddOn02 			= TankAddOn02;
			SaGaDa.TankAddOn03 			= TankAddOn03;
			SaGaDa.TankAddOn04 			= TankAddOn04;
			SaGaDa.MaxRegularBullets 	= MaxRegularBullets;
			SaGaDa.GunPowerLevel 		= GunPowerLevel;
			SaGaDa.FiringRateLevel 		= FiringRateLevel;
			SaGaDa.AddOnsLevel 			= AddOnsLevel;
			SaGaDa.GoToUpgrades 		= GoToUpgrades;

			FileStream fileStream = File.Open(GAME_STATE_FILE_NAME, FileMode.Create); 
			// Open a file for writing. If the file doesn't exist, create it, otherwise, overwrite the existing file;

			XmlSerializer serializer = new XmlSerializer(typeof(SaveGameData));
			serializer.Serialize(fileStream, SaGaDa);
			fileStream.Close();
		}
		
		public void LoadGameSettings()
		{
			
			// The settings file must exist, because FileMode.Open throws when it is missing.
			// IsThereASavedSettingsFile reports whether it is present.
			FileStream fileStream = File.Open(GAME_SETTINGS_FILE_NAME, FileMode.Open, FileAccess.Read);

			XmlSerializer serializer = new XmlSerializer(typeof(SettingsData));
			SettingsData SoPa = (SettingsData)serializer.Deserialize(fileStream);
			fileStream.Close();
			
			// UUID is replaced only after the file has been read and deserialized.
			UUID = SoPa.Data01;
		}

		public void LoadGameState()
		{
			// here we load the state of "base tank game variables in playes game state" from a saved game

  			if(!File.Exists(GAME_STATE_FILE_NAME))
			{
 				// With no save file, every progress field keeps its current value.
 				Console.WriteLine("No Saved Game State Found!"); 
				return;
			}
			
			FileStream fileStream = File.Open(GAME_STATE_FILE_NAME, FileMode.Open, FileAccess.Read);

			XmlSerializer serializer = new XmlSerializer(typeof(SaveGameData));
			SaveGameData SaGaDa = (SaveGameData)serializer.Deserialize(fileStream);
			fileStream.Close();
			
			// Every saved field overwrites the live value. Values are not checked, so a level
			// outside the price tables makes the matching price -1.
			Score 				= SaGaDa.Score  		;
			Gold  				= SaGaDa.Gold   		;
			LevelNumber 		= SaGaDa.LevelNumber	;
			BgLevelNumber 		= SaGaDa.BgLevelNumber	;
			Lives 				= SaGaDa.Lives 			;
			TankAddOn01 		= SaGaDa.TankAddOn01 	;
			TankAddOn02 		= SaGaDa.TankAddOn02 	;
			TankAddOn03 		= SaGaDa.TankAddOn03 	;
			TankAddOn04 		= SaGaDa.TankAddOn04 	;
			MaxRegularBullets 	= SaGaDa.MaxRegularBullets 	;
			GunPowerLevel 		= SaGaDa.GunPowerLevel	;
			FiringRateLevel 	= SaGaDa.FiringRateLevel;
			AddOnsLevel 		= SaGaDa.AddOnsLevel	;
			GoToUpgrades 		= SaGaDa.GoToUpgrades	;
		}
		
		public bool IsThereASavedSettingsFile
		{ 
			get { return File.Exists(GAME_SETTINGS_FILE_NAME); }
		}    
		public bool IsThereASavedGameState
		{ 
			get { return File.Exists(GAME_STATE_FILE_NAME); }
		} 
		
		public void DeleteSavedGameState()
		{
			// delete any saved game data
			if(File.Exists(GAME_STATE_FILE_NAME))
			{
				// Only the progress file is removed. The settings file with the UUID stays in
				// place.
				File.Delete (GAME_STATE_FILE_NAME);
			} else {
				Console.WriteLine ("No Saved Game State found!");
			}
		}
		
		public bool IsPaused { get; set; }
		
		public bool OptionsUI_IsOn { get; set; }
		
		// we use these to enable/ disable menus on the "level screen"
		public bool LoadGameUI_IsOn { get; set; }
		
		
		// UGA
		
		public void googleAnalyticsRequestFinishedLevel()
		{
			try
			{
				// The level number is reduced by one before it is sent. For example, with
				// LevelNumber at 5 the event action is CompletedLevel4.
				string googleProperties = "&t=event&ec=GameLevel&ea=CompletedLevel"+(LevelNumber-1);
				string address = "http://www.google-analytics.com/collect?v=1&tid=UA-XXXXXXXX-X&cid=" + UUID + "&t=pageview&dp=%2FGameEngine"+googleProperties;
				WebRequest request = WebRequest.Create(address);
				// BeginGetResponse returns at once and the request is passed as the async state,
				// so the callback can end it. A failure while creating or starting the request is
				// dropped silently.
				request.BeginGetResponse(new AsyncCallback(requestCallBackFuncFinishedLevel), request);
			} 
			catch (Exception) 
			{	
				//ignore the exception and don't send this data and give an error message...!
			} 
		}
	
		public void requestCallBackFuncFinishedLevel(IAsyncResult ar)
		{
			try
			{
		    	// AsyncState is the request passed to BeginGetResponse. EndGetResponse finishes
		    	// that call and rethrows any network error, which the catch drops.
		    	HttpWebRequest request = (HttpWebRequest)ar.AsyncState;
				HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(ar);	
				// The response body is never read. Closing it releases the connection.
				response.Close();
			} 
			catch (Exception) 
			{	
				//ignore the exception and don't send this data and give an error message...!
			}
				
		}
		
		
		
		public void googleAnalyticsRequestLevelGameOver()
		{		
			try
			{
				// Unlike the finished-level event, LevelNumber is sent unchanged. For example,
				// level 3 gives GameOverAtLevel3.
				string googleProperties = "&t=event&ec=GameLevel&ea=GameOverAtLevel"+LevelNumber;
				string address = "http://www.google-analytics.com/collect?v=1&tid=UA-XXXXXXXX-X&cid=" + UUID + "&t=pageview&dp=%2FGameEngine"+googleProperties;
				WebRequest request = WebRequest.Create(address);
				request.BeginGetResponse(new AsyncCallback(requestCallBackFuncLevelGameOver), request);
			}
			catch (Exception) 
			{	
				//ignore the exception and don't send this data and give an error message...!
			} 
		}
		
	
		/// <summary>
		/// Works the same way as requestCallBackFuncFinishedLevel: it ends the request, closes the
		/// response and drops any error.
		/// </summary>
		public void requestCallBackFuncLevelGameOver(IAsyncResult ar)
		{
			try
			{
		    	HttpWebRequest request = (HttpWebRequest)ar.AsyncState;
				HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(ar);	
				response.Close();
			} 
			catch (Exception) 
			{	
				//ignore the exception and don't send this data and give an error message...!
			} 

		}
	}
}
