using System;
using System.Linq;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Xunit;
using static EarthAssault.Tests.Game;

namespace EarthAssault.Tests
{
	public class AnalyticsTests
	{
		[Fact]
		public void TheMainMenuAClearedWaveAndAGameOverSendTheirHits ()
		{
			Game.Run (Game.ToMainMenu);
			string menu = Game.Hit ("cid=" + GameState.Instance.UUID + "&", "ec=ScreenSize&ea=960x544");
			Assert.NotNull (menu);
			Assert.StartsWith ("GET http://", menu);

			// The game closes the answer to each hit, and with it the connection.
			Game.Save (level: 7);
			Game.Run (Game.ToSavedGame, KillAll, "2");
			string completed = Game.Hit ("ec=GameLevel&ea=CompletedLevel7");
			Assert.NotNull (completed);
			Assert.True (Game.Closed (completed));

			Game.Save (level: 6, lives: 1);
			Game.Run (Game.ToSavedGame, FireOnTank, "2");
			// The menu hit carries the player's UUID as the cid parameter and the 960x544 screen
			// size.
			Assert.True (Engine.GameOver);
			string gameOver = Game.Hit ("ec=GameLevel&ea=GameOverAtLevel6");
			Assert.NotNull (gameOver);
			Assert.True (Game.Closed (gameOver));
		}
	}
}
