/*
 * Wraps a sprite and emits a particle from the wrapped sprite's position once every respawnTime of
 * accumulated dt, keeping at most 20 and dropping the oldest first. Each particle flies at angle
 * dir plus a random offset within dirTolerance. Particles are drawn with the decorator's texture,
 * source rectangle, tint and scale, and the wrapped sprite is drawn over them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

class PSpawn : SpriteDecorator
{
	/// <summary>
	/// Particle is a struct, so the update loop must copy each one out, move it and write it back
	/// into the list; changes to the copy alone would be lost.
	/// </summary>
	private struct Particle{
		public Vector2 pos{
			get;set;
		}
		public Vector2 speed{
			get;set;
		}
		public float rot{
			get;set;
		}
	}
	
	private float dir;
	private float speed;
	
	List<Particle> particles;
	
	Random ran = new Random();
	
	public float dirTolerance{get; set;}
	
	int respawnTime;
	long t;
	
	public PSpawn(Sprite sprite, float dir, float speed, float scale, int respawnTime) : base(sprite)
	{
		this.speed = speed;
		this.dir = dir;
		this.respawnTime = respawnTime;
		// Starting t at respawnTime means the first Update with any positive dt emits a particle
		// at once.
		t = respawnTime;
		
		this.mScale = scale;
		dirTolerance = 0f;
		
		particles = new List<Particle>();
	}
	
	public override void Update(int dt)
	{
		sprite.Update(dt);
		mPos = sprite.mPos;
		
		t += dt;
		if(t > respawnTime){
			// Subtracting keeps the remainder: with respawnTime 40 and dt 33, t goes 40→73 (emit,
			// 33)→66 (emit, 26), but at most one particle per call.
			t -= respawnTime;
			
			
			Particle p = new Particle();
			
			p.pos = new Vector2(mPos.X, mPos.Y);
			
			// NextDouble is in [0,1), so rd lies in [-dirTolerance, dirTolerance); at the default
			// 0 every particle uses dir exactly.
			float rd = ((float)ran.NextDouble() - 0.5f) * 2 * dirTolerance;
			
			p.speed = new Vector2(
				(float)Math.Cos(dir+rd) * speed,
				(float)Math.Sin(dir+rd) * speed
			);
			p.rot = 0;
			
			particles.Add(p);
			if(particles.Count > 20){particles.RemoveAt(0);}
		}
		for(int i = 0; i < particles.Count; i++){
			Particle p = particles[i];
			// Velocity is added once per call and is not scaled by dt.
			p.pos+=p.speed;
			particles[i] = p;
		}
	}
	public override void Draw(SpriteBatch sb)
	{
		foreach(Particle p in particles){
			sb.Draw(mTexture, p.pos, mDim, mColor, p.rot, new Vector2(mTexture.Width/2f, mTexture.Height/2f), mScale, SpriteEffects.None, 0f);	
		}
		sprite.Draw(sb);
	}
}
