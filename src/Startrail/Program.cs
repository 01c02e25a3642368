/*
 * Runs one Game until it ends, disposing it when Run returns.
 */
namespace Startrail
{
	static class Program
	{
		static void Main()
		{
			using(Game game = new Game()){
				game.Run();
			}
		}
	}
}
