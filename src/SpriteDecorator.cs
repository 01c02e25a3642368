/*
 * Decorators wrap a Sprite and forward SetPosition, Draw and Update to it. The fields copied in
 * the constructor are a snapshot; only SetPosition keeps the decorator's mPos in step afterwards.
 * SpeedDecorator crops the wrapped sprite's drawn height to len after every update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

class SpriteDecorator : Sprite
{
	protected Sprite sprite;
	
	public SpriteDecorator(Sprite sprite)
	{
		this.sprite = sprite;
		this.mTexture = sprite.mTexture;
		this.mPos = sprite.mPos;
		this.mRot = sprite.mRot;
		this.mScale = sprite.mScale;
		this.mDim = sprite.mDim;
		this.mColor = sprite.mColor;
		this.ID = sprite.ID;
	}
	
	
	public override void SetPosition(Vector2 pos)
	{
		sprite.SetPosition(pos);
		this.mPos = pos;
	}
	
	public override void Draw (SpriteBatch sb)
	{
		sprite.Draw(sb);		
	}
	
	public override void Update(int dt)
	{
		sprite.Update(dt);
	}
}

class SpeedDecorator : SpriteDecorator{
	
	public int len{
		get;set;
	}
	
	public SpeedDecorator(Sprite sprite, int len) : base(sprite)
	{
		this.len = len;
	}
	
	public override void Update(int dt)
	{
		base.Update(dt);
		// Drawing goes through the wrapped sprite, so its mDim, not the decorator's own, has to
		// change; width stays the texture's and height becomes len.
		sprite.mDim = new Rectangle(0,0,sprite.mDim.Width, len);
	}
}
