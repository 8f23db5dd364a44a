using System;
using System.IO;
using System.Linq;
using Xunit;

namespace EarthAssault.Tests
{
	public class StartAndMenuTests
	{
		[Fact]
		public void FirstStartWritesANewUuidThatLaterStartsKeep ()
		{
			File.Delete ("/Documents/settings.xml");
			Assert.Equal (new[] { "CreditsIntro" }, Game.Scenes (Game.Run ("900")));

			Assert.Equal (new[] { "CreditsIntro", "MainMenu" }, Game.Scenes (Game.Run (Game.ToMainMenu)));
			string uuid = GameState.Instance.UUID;
			Assert.True (Guid.TryParse (uuid, out _));
			Assert.Contains (uuid, File.ReadAllText ("/Documents/settings.xml"));

			GameState.Instance.UUID = null;
			Game.Run ("1");
			Assert.Equal (uuid, GameState.Instance.UUID);
		}
	}
}
