using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Xunit;

/// <summary>
/// Startrail.Game as the program runs it, with its private fields and methods reached by name.
/// </summary>
class TestGame : Startrail.Game
{
	public const int MAIN = 0, GAME = 1, HIGH = 2;
	
	Action<TestGame> watch;
	
	// MonoGame takes the thread of the first game for the one thread that may draw, so every
	// game of the tests is made and run on that thread.
	static BlockingCollection<Action> work = new BlockingCollection<Action>();
	static Thread gameThread;
	static int played;
	
	[ModuleInitializer]
	internal static void UseFreshStore()
	{
		// Isolated storage lies under XDG_DATA_HOME, so no player's table is touched.
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
	}
	
	public static void OnGameThread(Action test)
	{
		lock(work){
			if(gameThread == null){
				gameThread = new Thread(() => { foreach(Action a in work.GetConsumingEnumerable()) a(); }){IsBackground = true};
				gameThread.Start();
			}
		}
		ExceptionDispatchInfo failure = null;
		using(ManualResetEventSlim done = new ManualResetEventSlim()){
			work.Add(() => {
				try{
					test();
				}catch(Exception e){
					failure = ExceptionDispatchInfo.Capture(e);
				}
				done.Set();
			});
			done.Wait();
		}
		if(failure != null){
			failure.Throw();
		}
	}
	
	public T Get<T>(String name)
	{
		return (T)Field(name).GetValue(this);
	}
	
	public void Set(String name, Object value)
	{
		Field(name).SetValue(this, value);
	}
	
	static FieldInfo Field(String name)
	{
		return typeof(Startrail.Game).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
	}
	
	/// <summary>Loads the content, then starts a game as a tap on "Start Game" does.</summary>
	public void Start()
	{
		RunOneFrame();
		typeof(Startrail.Game).GetMethod("Init", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, null);
		Set("state", GAME);
	}
	
	public void Step()
	{
		Update(new GameTime(TimeSpan.Zero, TimeSpan.FromTicks(333333)));
	}
	
	protected override void Update(GameTime gameTime)
	{
		base.Update(gameTime);
		if(watch != null){
			watch(this);
		}
	}
	
	/// <summary>
	/// Runs the game, sends it the xdotool commands that script makes of the window's place on
	/// the screen, and shows watch every update. True where the game ended by itself; else it
	/// is ended a second after the commands.
	/// </summary>
	public static bool Play(Func<Rectangle, String> script, Action<TestGame> watch)
	{
		bool quit = true;
		OnGameThread(() => {
			// Not disposed: MonoGame 3.8.3 crashes in a later Game.Run once a game is disposed.
			TestGame game = new TestGame();
			game.Window.Title = "StartrailTest" + (++played);
			int updates = 0, end = 600;
			Process xdotool = null;
			game.watch = g => {
				watch(g);
				updates++;
				if(updates == 1){
					xdotool = Process.Start("xdotool", "search --sync --onlyvisible --name ^" + g.Window.Title + "$ windowfocus --sync" + script(g.Window.ClientBounds));
				}
				if(xdotool != null && xdotool.HasExited && end == 600){
					end = updates + 30;
				}
				if(updates >= end){
					quit = false;
					g.Exit();
				}
			};
			game.Run();
			xdotool.WaitForExit();
			Assert.Equal(0, xdotool.ExitCode);
		});
		return quit;
	}
	
	/// <summary>A press at x, y in the window that outlasts one update.</summary>
	public static String Tap(Rectangle window, int x, int y)
	{
		return String.Format(" mousemove {0} {1} mousedown 1 sleep 0.1 mouseup 1 sleep 0.3", window.X + x, window.Y + y);
	}
	
	public const String Back = " keydown Escape sleep 0.1 keyup Escape sleep 0.3";
}
