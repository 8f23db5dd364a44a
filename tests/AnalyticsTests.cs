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

			Game.Save (level: 7);
			Game.Run (Game.ToSavedGame, KillAll, "2");
			Assert.NotNull (Game.Hit ("ec=GameLevel&ea=CompletedLevel7"));

			Game.Save (level: 6, lives: 1);
			Game.Run (Game.ToSavedGame, FireOnTank, "2");
			Assert.True (Engine.GameOver);
			Assert.NotNull (Game.Hit ("ec=GameLevel&ea=GameOverAtLevel6"));
		}
	}
}
