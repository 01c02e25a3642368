// Stand-in for the phone's touch screen: while the left mouse button is held, one finger touches
// at the pointer's place in the window.
namespace Microsoft.Xna.Framework.Input.Touch
{
	public static class TouchPanel
	{
		public static TouchCollection GetState()
		{
			MouseState mouse = Mouse.GetState();
			if(mouse.LeftButton == ButtonState.Pressed){
				return new TouchCollection(new TouchLocation[]{
					new TouchLocation(0, TouchLocationState.Moved, new Vector2(mouse.X, mouse.Y))
				});
			}
			return new TouchCollection(new TouchLocation[0]);
		}
	}
}
