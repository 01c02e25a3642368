// Stand-in for the phone's keyboard dialog (XNA's Guide): the title and the description are
// printed on standard output and the text is read as one line of standard input.
using System;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
	public static class Guide
	{
		public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, String title, String description, String defaultText, AsyncCallback callback, Object state)
		{
			Console.WriteLine(title);
			Console.WriteLine(description);
			// The line is read on another thread, so the game loop goes on while it waits.
			Task<String> read = Task.Factory.StartNew(s => Console.ReadLine(), state);
			read.ContinueWith(t => callback(t));
			return read;
		}
		
		// Null where input has ended, as the phone's dialog gives null when cancelled.
		public static String EndShowKeyboardInput(IAsyncResult result)
		{
			return ((Task<String>)result).Result;
		}
	}
}
