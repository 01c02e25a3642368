/*
 * Tests run the real window through TestGame.Play, where xdotool taps the menu and presses Escape,
 * and check the states seen and whether the game quit by itself.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;

public class InputTests
{
	// The menu's lines, as HandleInput reads them: "Start Game" y 64–104, "Highscore" 112–152,
	// "Quit" 192–232.
	static void StatesSeen(TestGame game, List<int> states)
	{
		int state = game.Get<int>("state");
		if(states.Count == 0 || states[states.Count - 1] != state){
			states.Add(state);
		}
	}
	
	[Fact]
	public void StartGameStartsAGameWhoseRocketFollowsTheFingerAndShieldsWhenLetGo()
	{
		List<int> states = new List<int>();
		bool steered = false, shieldedBefore = false, shieldedAfter = false;
		// After the tap on Start Game, the finger lands at window x 100, holds for 0.8 seconds,
		// then lifts.
		bool quit = TestGame.Play(b => TestGame.Tap(b, 240, 84) + String.Format(" mousemove {0} {1} mousedown 1 sleep 0.8 mouseup 1 sleep 0.3", b.X + 100, b.Y + 600), g => {
			StatesSeen(g, states);
			if(g.Get<int>("state") == TestGame.GAME){
				Sprite player = g.Get<Sprite>("player");
				bool atFinger = Math.Abs(player.mPos.X - 100) < 1;
				steered |= atFinger && !g.Get<bool>("shieldOn");
				// The shield must show both before the finger steers and after it lifts.
				shieldedBefore |= !steered && g.Get<bool>("shieldOn");
				shieldedAfter |= steered && g.Get<bool>("shieldOn");
			}
		});
		Assert.False(quit);
		Assert.Equal(new List<int>{TestGame.MAIN, TestGame.GAME}, states);
		Assert.True(steered);
		Assert.True(shieldedBefore);
		Assert.True(shieldedAfter);
	}
	
	[Fact]
	public void BackLeavesTheTableAndAGameForTheMenuAndQuitsFromTheMenu()
	{
		List<int> states = new List<int>();
		// Highscore, Back, Start Game, Back, then Back from the menu ends the program.
		bool quit = TestGame.Play(b => TestGame.Tap(b, 240, 132) + TestGame.Back + TestGame.Tap(b, 240, 84) + TestGame.Back + TestGame.Back, g => StatesSeen(g, states));
		Assert.True(quit);
		Assert.Equal(new List<int>{TestGame.MAIN, TestGame.HIGH, TestGame.MAIN, TestGame.GAME, TestGame.MAIN}, states);
	}
	
	[Fact]
	public void QuitEndsTheProgram()
	{
		Assert.True(TestGame.Play(b => TestGame.Tap(b, 240, 212), g => {}));
	}
}
