/*
 * Base drawable holding texture, position, source rectangle, scale, rotation, tint and an ID. Draw
 * centres the texture on mPos by using its midpoint as origin, so LoadTexture must run before
 * Draw. Enemy spins by a fixed 0.2 radians per Update call, whatever dt is.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

 class Sprite
{
	public Texture2D mTexture {
		get;
		set;
	}
	
	public Vector2 mPos {
		get;
		set;
	}
	
	public Rectangle mDim {
		get;
		set;
	}
	
	public float mScale {
		get;
		set;
	}
	
	public float mRot {
		get;
		set;
	}
	
	public int ID {get;set;}
	
	public Color mColor{
		get;
		set;
	}
	
	public Sprite()
	{
		mColor = Color.White;
		mScale = 1f;
		mRot = 0f;
		mTexture = null;
		mPos = new Vector2(0f,0f);
	}
	
	public virtual void SetPosition(Vector2 pos)
	{
		mPos = pos;
	}
	
	public void LoadTexture(ContentManager cm, String name)
	{
		mTexture = cm.Load<Texture2D>(name);
		// The source rectangle starts as the whole texture; callers shrink it to crop what is
		// drawn, as with the health bar and trails.
		mDim = new Rectangle(0,0,mTexture.Width, mTexture.Height);
	}
	
	public virtual void Draw(SpriteBatch sb)
	{
		sb.Draw(mTexture, mPos, mDim, mColor, mRot, new Vector2(mTexture.Width/2f, mTexture.Height/2f), mScale, SpriteEffects.None, 0f);
	}
	
	public virtual void Update(int dt)
	{
		
	}
}

class Enemy : Sprite{
	public Enemy(){
		Random ran = new Random();
		// Starting rotation is a random whole number from 0 to 99, in radians.
		mRot = ran.Next(0,100);
	}
	
	public override void Update(int dt)
	{
		mRot += 0.2f;
	}
}
