/*
 * Shows a full-screen end-of-story background image and waits for the Circle button on the first
 * gamepad, then cross-fades back to a new main menu over four seconds.
 */
using System;
using System.Xml.Serialization;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace EarthAssault
{
	public class StoryEndScene : Scene
	{
		GamePadData gamePadData;
		
		Sce.PlayStation.Core.Graphics.Texture2D _textureBackground;
		TextureInfo _textureInfoBackground;
		SpriteUV _spriteBackground;
		
		public StoryEndScene()
		{
			// The view must match the viewport before CalcBounds is used below, or the sprite
			// would not be centred on screen.
			this.Camera.SetViewFromViewport ();
			
			_textureBackground = new Texture2D("/Application/resources/storyEnd.png", false);
			_textureInfoBackground = new TextureInfo (_textureBackground);
			_spriteBackground = new SpriteUV (_textureInfoBackground);
			// Sizing the quad to the texture shows the image at its pixel size; CenterSprite then
			// moves its pivot so Position and Scale act about the image's middle.
			_spriteBackground.Quad.S = _textureInfoBackground.TextureSizef;
			_spriteBackground.CenterSprite();
			_spriteBackground.Position = Camera.CalcBounds().Center;
			_spriteBackground.Scale = new Vector2( GameState.Instance.BgScale, GameState.Instance.BgScale );
			this.AddChild (_spriteBackground);
			
			this.ScheduleUpdate (1);
			
			this.RegisterDisposeOnExitRecursive();
		}
		
		~StoryEndScene ()
		{
			_textureBackground.Dispose();
			_textureInfoBackground.Dispose();
		}
		
		public override void Update (float dt)
		{
			gamePadData = GamePad.GetData(0);
			
			//Return to the main menu
			if( ( gamePadData.ButtonsDown & GamePadButtons.Circle) != 0 )
			{
				// Stops further updates so no second scene replacement is requested while the fade
				// runs.
				UnscheduleUpdate();
				Director.Instance.ReplaceScene(new TransitionCrossFade(new MainMenu ())
				            { Duration = 4f, Tween = (x) => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.PowEaseOut(x, 3f) } );
			}		
		}
	}
}
