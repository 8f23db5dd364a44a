/*
 * Shows a pause scene with one red, centered text label, and frees its font when the scene is
 * left.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.GameEngine2D.Util;

namespace EarthAssault
{
	public class PauseScene : Scene
	{
		FontMap _fontMap;

		public PauseScene ()
		{
			// Makes the camera match the viewport, so the label's position is in screen units.
			Camera.SetViewFromViewport ();
			_fontMap = new FontMap (new Font ("/Application/resources/Adore64.ttf", 20, FontStyle.Regular), 512);
			Label pauseText = new Label ("This is the Pause Screen!", _fontMap);
			pauseText.Color = Colors.Red;
			// Centers the label: half the screen size minus half the label's extent, e.g. width
			// 960 and a 400-wide label give X = 280.
			pauseText.Position = new Vector2 (GameState.Instance.ScreenWidth / 2 - pauseText.GetlContentLocalBounds().Max.X / 2,
				GameState.Instance.ScreenHeight / 2 - pauseText.GetlContentLocalBounds().Max.Y / 2);
			this.AddChild (pauseText);
			this.ScheduleUpdate(1);
			// Releases this scene's nodes when the scene is left; OnExit releases the font map,
			// which belongs to no node.
			RegisterDisposeOnExitRecursive ();
		}
		// deconstructor
		~PauseScene()
		{
		}

		public override void OnExit()
		{
			base.OnExit();
			_fontMap.Dispose();
		}

		/// <summary>
		/// Runs every frame through ScheduleUpdate but does nothing.
		/// </summary>
		public override void Update(float dt)
		{
		}
	}
}
