/*
 * Tests drive Startrail.Game one update at a time on the game thread, reading and setting its
 * private fields by name through TestGame. Meet places a sprite in the rocket's path, steps once
 * and isolates the score of that meeting. Started readies a game for Meet. The high-score test
 * uses a plain Game and checks the saved table through a second Game's load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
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
			
			// Equalling the tenth, lowest entry is not enough, so the table stays as it was.
			game.PutHighScore("Low", before[9].Value);
			Assert.Equal(before, game.highScore);
			
			game.PutHighScore("Ace", before[3].Value + 1);
			KeyValuePair<String, Int32> ace = new KeyValuePair<String, Int32>("Ace", before[3].Value + 1);
			// One above the fourth entry lands at index 3, the six after it shift down, and the
			// old tenth falls off.
			Assert.Equal(before.Take(3).Append(ace).Concat(before.Skip(3).Take(6)), game.highScore);
			
			Startrail.Game next = new Startrail.Game();
			next.LoadHighscore();
			Assert.Equal(game.highScore, next.highScore);
		});
	}
	
	static TestGame Started()
	{
		TestGame game = new TestGame();
		game.Start();
		game.Step();
		return game;
	}
	
	/// <summary>
	/// Puts the sprite where the rocket climbs to in the next update, runs that update and
	/// gives the score it made beside the score every update makes.
	/// </summary>
	static int Meet(TestGame game, String list, Sprite sprite)
	{
		Sprite player = game.Get<Sprite>("player");
		sprite.mPos = new Vector2(player.mPos.X, player.mPos.Y - game.Get<int>("mSpeed") * 0.1f);
		game.Get<List<Sprite>>(list).Add(sprite);
		int score = game.Get<int>("score");
		game.Step();
		// Removes the update's own points, 1 + mSpeed / 40 in integer division: 2 at mSpeed 55, 9
		// at 350.
		return game.Get<int>("score") - score - (1 + game.Get<int>("mSpeed") / 40);
	}
	
	[Fact]
	public void StarsScoreTimesTheMultiplierChainInSpawnOrderAndHealOrAddAShield()
	{
		TestGame.OnGameThread(() => {
			TestGame game = Started();
			game.Set("health", 0.5f);
			
			Assert.Equal(10, Meet(game, "stars", new Star(){ID = 5}));
			Assert.Equal(0.51f, game.Get<float>("health"), 4);
			Assert.Equal(55, game.Get<int>("mSpeed"));
			
			// ID 6 follows 5, so the chain raises the multiplier to 1.1 and 10 points become 11.
			Assert.Equal(11, Meet(game, "stars", new Star(){ID = 6}));
			Assert.Equal(1.1f, game.Get<float>("multiplier"), 4);
			
			// ID 9 breaks the chain, so the multiplier falls back to 1, while this red star inside
			// a PSpawn scores 50 and heals to 0.62.
			Assert.Equal(50, Meet(game, "stars", new PSpawn(new Star(){ID = 9, mColor = Color.Red}, 0f, 2.3f, 0.3f, 40)));
			Assert.Equal(1f, game.Get<float>("multiplier"));
			Assert.Equal(0.62f, game.Get<float>("health"), 4);
			
			game.Set("mSpeed", 350);
			Assert.Equal(55, Meet(game, "stars", new Star(){ID = 10, mColor = Color.PowderBlue}));
			Assert.Equal(3, game.Get<int>("shieldCount"));
			Assert.Equal(350, game.Get<int>("mSpeed"));
		});
	}
	
	[Fact]
	public void AnEnemyCostsAShieldWhileOneIsLeftElseHealth()
	{
		TestGame.OnGameThread(() => {
			TestGame game = Started();
			game.Set("shieldCount", 1);
			
			// No finger holds the rocket, so the shield is up.
			Meet(game, "enemies", new Enemy());
			Assert.Equal(0, game.Get<int>("shieldCount"));
			Assert.Equal(1f, game.Get<float>("health"));
			
			// No shield is left, so this enemy takes 0.2 of health.
			Meet(game, "enemies", new Enemy());
			Assert.Equal(0, game.Get<int>("shieldCount"));
			Assert.Equal(0.8f, game.Get<float>("health"), 4);
		});
	}
	
	[Fact]
	public void NoHealthOrNoSpeedEndsTheGameAndANewGameStartsAfresh()
	{
		TestGame.OnGameThread(() => {
			TestGame game = Started();
			game.Set("health", -0.1f);
			game.Set("score", 2000000);
			Console.SetIn(new StringReader("Ace\n"));
			game.Step();
			Assert.Equal(TestGame.HIGH, game.Get<int>("state"));
			// The name is read from the standard-input line on another thread, so the test waits
			// up to five seconds for it.
			Assert.True(SpinWait.SpinUntil(() => game.highScore[0].Key == "Ace", 5000));
			
			game.Start();
			Assert.Equal(1f, game.Get<float>("health"));
			Assert.Equal(0, game.Get<int>("score"));
			Assert.Equal(2, game.Get<int>("shieldCount"));
			
			// A missed star costs 5 speed.
			game.Set("mSpeed", 5);
			game.Get<List<Sprite>>("stars")[0].mPos = new Vector2(0, 10000);
			game.Step();
			Assert.Equal(TestGame.HIGH, game.Get<int>("state"));
		});
	}
}
