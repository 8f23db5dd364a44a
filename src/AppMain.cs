using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace EarthAssault
{
	public class AppMain
	{
		public static void Main (string[] args)
		{
			GraphicsContext graphics = new GraphicsContext();
			// Sprite and draw helper capacities; the screen size can be read from the GL context
			// only after this.
			Director.Initialize (500, 400, graphics);
			GameState.Instance.ScreenWidth = Director.Instance.GL.Context.Screen.Width;
			GameState.Instance.ScreenHeight = Director.Instance.GL.Context.Screen.Height;
			
			scaleBackground();
			
			// A first run has no settings file, so a fresh UUID is made and saved; later runs
			// reuse it as the analytics client id.
			if (GameState.Instance.IsThereASavedSettingsFile) {
				GameState.Instance.LoadGameSettings();
			}
			else {
				GameState.Instance.UUID = Guid.NewGuid().ToString();
				GameState.Instance.SaveGameSettings();
			}

			Scene mainMenu = new CreditsIntro();

			Director.Instance.RunWithScene(mainMenu, false);
		}
		
		private static void scaleBackground()
		{
			// Background scale fitted to the screen; written to GameState before any scene reads
			// BgScale.
			int width = GameState.Instance.ScreenWidth;
			int height = GameState.Instance.ScreenHeight;
			
			float scale = 1.0f;
			// 960x544  ratio = 1.7647
			//constant aspect ratio
			float gameworldRatio = 960.0f/544.0f;
			float screenRatio;
			
			screenRatio =  (float)width / (float)height;
			
			// A wider screen is limited by its height, a taller one by its width, so the 960x544
			// world always fits. Example: 1280x720 gives 1.778 > 1.765, so scale = 720/544 = 1.32.
			// Equal ratios keep 1.0.
			if(screenRatio > gameworldRatio)
			{
				// scale by the height
				scale = (float)height/544.0f;
				
			}
			else if(screenRatio < gameworldRatio)
			{
				// scale by the width
				scale = (float)width/960.0f;
			}
			
			GameState.Instance.BgScale = scale;		
		}	
	}
}
