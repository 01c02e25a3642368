/*
 * Sprite, SpeedDecorator, PSpawn and SpriteDecorator are checked alone, with no game running.
 */
using System;
using System.Collections;
using System.Reflection;
using Microsoft.Xna.Framework;
using Xunit;

public class SpriteTests
{
	[Fact]
	public void SpeedDecoratorCropsTheWrappedSpriteToItsLen()
	{
		Sprite trail = new Sprite(){mDim = new Rectangle(0, 0, 4, 40)};
		SpeedDecorator speed = new SpeedDecorator(trail, 20);
		speed.len = 12;
		speed.Update(33);
		// Only the height changes, from 40 to len 12.
		Assert.Equal(new Rectangle(0, 0, 4, 12), trail.mDim);
	}
	
	[Fact]
	public void PSpawnEmitsAParticleEachRespawnTimeAndKeepsAtMostTwenty()
	{
		PSpawn spawn = new PSpawn(new Star(), 0f, 2.3f, 0.3f, 40);
		// particles is private, so it is reached by reflection and counted as an ICollection.
		ICollection particles = (ICollection)typeof(PSpawn).GetField("particles", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(spawn);
		spawn.Update(1);
		Assert.Single(particles);
		spawn.Update(39);
		Assert.Single(particles);
		spawn.Update(1);
		// A particle comes at 1 ms, none more by 40, then a second at 41.
		Assert.Equal(2, particles.Count);
		for(int i = 0; i < 30; i++){
			spawn.Update(41);
		}
		// Thirty updates of 41 ms each go past the cap, yet the count stays at 20.
		Assert.Equal(20, particles.Count);
	}
	
	[Fact]
	public void SetPositionOfADecoratorMovesTheWrappedSprite()
	{
		Sprite star = new Star();
		SpriteDecorator decorator = new SpriteDecorator(star);
		decorator.SetPosition(new Vector2(3, 4));
		Assert.Equal(new Vector2(3, 4), star.mPos);
		Assert.Equal(new Vector2(3, 4), decorator.mPos);
	}
}
