// Stand-in for the phone's Back key: the Escape key. Back shows Pressed on the one call after
// Escape goes down, as the phone shows one press in one update.
namespace Microsoft.Xna.Framework.Input
{
	public static class GamePad
	{
		static bool escapeDown;
		
		public static GamePadState GetState(PlayerIndex playerIndex)
		{
			bool down = Keyboard.GetState().IsKeyDown(Keys.Escape);
			bool back = down && !escapeDown;
			escapeDown = down;
			return new GamePadState(Vector2.Zero, Vector2.Zero, 0f, 0f, back ? new Buttons[]{Buttons.Back} : new Buttons[0]);
		}
	}
}
