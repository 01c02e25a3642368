/*
 * Star sways its rotation along a sine within ±0.2 radians, stepping the phase by 0.2 per Update
 * regardless of dt.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

class Star : Sprite
{
	private float mPhase;
	
	public Star()
	{
		Random r = new Random();
		mPhase = r.Next(0,100);
	}
	
	public override void Update(int dt)
	{
		mRot = (float)Math.Sin(mPhase) * 0.2f;
		mPhase += 0.2f;
	}
}
