/*
 * Checks that a new game reports itself playable and opens on the map with no cash.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void a_new_game_starts_playable_on_the_map()
	{
		using (GameRun game = new GameRun())
		{
			Assert.Equal("playable\n", game.Started);
			string screen = game.run("show");
			Assert.Contains("[ScreenMap]", screen);
			Assert.Contains("CurrencySoft/m_label: $0", screen);
		}
	}
}
