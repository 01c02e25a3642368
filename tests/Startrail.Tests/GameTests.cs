using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class GameTests
{
	[Fact]
	public void AScoreThatBeatsTheLowestEntersTheTableWhichIsSavedAndReadBack()
	{
		TestGame.OnGameThread(() => {
			Startrail.Game game = new Startrail.Game();
			game.LoadHighscore();
			KeyValuePair<String, Int32>[] before = game.highScore.ToArray();
			
			game.PutHighScore("Low", before[9].Value);
			Assert.Equal(before, game.highScore);
			
			game.PutHighScore("Ace", before[3].Value + 1);
			KeyValuePair<String, Int32> ace = new KeyValuePair<String, Int32>("Ace", before[3].Value + 1);
			Assert.Equal(before.Take(3).Append(ace).Concat(before.Skip(3).Take(6)), game.highScore);
			
			Startrail.Game next = new Startrail.Game();
			next.LoadHighscore();
			Assert.Equal(game.highScore, next.highScore);
		});
	}
}
