/*
 * Runs a vertical scroller with three screens picked by state: menu, play and high-score table.
 * Each Update checks Back, reads touch, then either scrolls the trails alone or runs GameLoop. The
 * world scrolls by growing mDistance and translating the camera by it; stars, enemies and trails
 * that fall below the screen are removed and respawned above the highest one in their list. Init
 * must run before GameLoop, since it builds the lists and sprites it uses. High scores are ten
 * pairs kept sorted highest first in isolated storage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace Startrail
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public class Game : Microsoft.Xna.Framework.Game
	{
		GraphicsDeviceManager graphics;
		SpriteBatch spriteBatch;
		
		float enemySpacing;
		float starSpacing;
		
		int WIDTH;
		int HEIGHT;
		Random ran;
		
		int shieldCount = 2;
		int mSpeed;
		/// <summary>
		/// Total scroll; the camera shifts world y by +mDistance, so an object at world y appears
		/// at screen y + mDistance.
		/// </summary>
		float mDistance;
		
		const int MAIN = 0;
		const int GAME = 1;
		const int HIGH = 2;
		
		int state;
		
		float health = 1f;
		float multiplier = 1f;
		
		Sprite player, shieldSprite, healthSprite, boxSprite, shieldIcon;
		
		Vector2 target;
		SpriteFont font;
		SpriteFont smallerFont;
		/// <summary>
		/// ID of the star picked up last, used to detect a streak of consecutive pickups.
		/// </summary>
		int lastStarID;
		
		/// <summary>
		/// Exactly ten entries; after sorting, index 9 holds the lowest score, which IsInHighscores
		/// and PutHighScore rely on.
		/// </summary>
		public KeyValuePair<String, Int32>[] highScore = new KeyValuePair<String, Int32>[]{
			new KeyValuePair<String, Int32>("TheOwner", 1000000),
			new KeyValuePair<String, Int32>("TheMaster", 500000),
			new KeyValuePair<String, Int32>("TheApprentice", 250000),
			new KeyValuePair<String, Int32>("TheBeginner", 125000),
			new KeyValuePair<String, Int32>("TheBaby", 100000),
			new KeyValuePair<String, Int32>("TheLoser", 50000),
			new KeyValuePair<String, Int32>("TheSadOne", 25000),
			new KeyValuePair<String, Int32>("TheLonelyOne", 12500),
			new KeyValuePair<String, Int32>("TheLastOne", 1000),
		    new KeyValuePair<String, Int32>("WhyBother?", 500),
			};
		
		int nextStarID;
		int score;
		bool shieldOn;
		
		List<Sprite> enemies;
		List<Sprite> stars;
		List<Sprite> trails;
		
		int dt;
		
		/// <summary>
		/// Latch set on a touch and cleared only when no finger is down, so a held touch triggers a
		/// menu choice just once.
		/// </summary>
		bool touching;
		
		public Game()
		{
			ran = new Random();
			graphics = new GraphicsDeviceManager(this);
			Content.RootDirectory = "Content";
			graphics.PreferredBackBufferWidth = 480;
			graphics.PreferredBackBufferHeight = 800;
			// 333333 ticks of 100 ns is about 33.3 ms, roughly 30 updates per second.
			TargetElapsedTime = TimeSpan.FromTicks(333333);
			InactiveSleepTime = TimeSpan.FromSeconds(1);
		}

		/// <summary>
		/// Allows the game to perform any initialization it needs to before starting to run.
		/// This is where it can query for any required services and load any non-graphic
		/// related content.  Calling base.Initialize will enumerate through any components
		/// and initialize them as well.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
		}
		
		/// <summary>
		/// Places each new trail 60 units above the last one added, or 60 above HEIGHT when the
		/// list is empty; 30 trails from empty span world y 740 up to -1000.
		/// </summary>
		void SpawnTrail(){
			float y = HEIGHT;
			if(trails.Count>0){
				Sprite last = trails.Last();
				y = last.mPos.Y;
			}
			Sprite trail = new Sprite(){
				mPos = new Vector2(ran.Next(0,WIDTH),y - 60f)
			};
			trail.LoadTexture(Content, "trail");
			// Trails are wrapped so UpdateTrail can set len; its cast needs every trail in the
			// list to be a SpeedDecorator. Integer division: speed 50 gives len 5.
			trail = new SpeedDecorator(trail, mSpeed / 10);
			trails.Add(trail);
		}
		
		/// <summary>
		/// Enemies are added in rising order, so Last() is the highest and the new one goes
		/// enemySpacing above it, starting from HEIGHT / 2 when empty.
		/// </summary>
		void SpawnEnemy(){
			float y = HEIGHT / 2;
			if(enemies.Count > 0){
				Sprite last = enemies.Last();
				y = last.mPos.Y;
			}
			Sprite enemy = new Enemy(){
				mPos = new Vector2(ran.Next(64, WIDTH-64), y - enemySpacing)
			};
			enemy.LoadTexture(Content, "kill");
			
			// Spacing shrinks 1% per spawn while above 460 (1000, 990, 980.1 …), so enemies grow
			// denser over a run.
			if(enemySpacing > 460){
				enemySpacing -= enemySpacing * 0.01f;
			}
			
			enemies.Add(enemy);
		}
		
		void SpawnStar(){
			float y = HEIGHT / 2;
			if(stars.Count>0){
				Sprite last = stars.Last();
				y = last.mPos.Y;
			}
			Sprite star = new Star();
			star.LoadTexture(Content, "star");
			star.mPos = new Vector2(ran.Next(64, WIDTH-64),y-starSpacing);
			star.ID = nextStarID++;
			
			// Star spacing grows 5% per spawn while below 392 (100, 105, 110.25 …), so stars thin
			// out over a run.
			if(starSpacing < 392){
				starSpacing += starSpacing* 0.05f;
			}
			
			// Next(0,100) > 95 matches 96 to 99, a 4% roll; blue takes a second 4% roll only when
			// red fails. Red stars become PSpawn emitters scattering particles in all directions
			// every 40 ms, and GameLoop tells them apart by type and colour.
			if(ran.Next(0,100) > 95){
				star.mColor = Color.Red;
				star = new PSpawn(star, 0f, 2.3f,0.3f, 40){
					dirTolerance = MathHelper.TwoPi
				};
			}else if(ran.Next(0,100) > 95){
				star.mColor = Color.PowderBlue;
			}
			
			stars.Add(star);
		}

		/// <summary>
		/// LoadContent will be called once per game and is the place to load
		/// all of your content.
		/// </summary>
		protected override void LoadContent()
		{
			// Create a new SpriteBatch, which can be used to draw textures.
			LoadHighscore();
			
			// WIDTH and HEIGHT must be set before SpawnTrail, which reads both.
			WIDTH = GraphicsDevice.PresentationParameters.BackBufferWidth;
			HEIGHT = GraphicsDevice.PresentationParameters.BackBufferHeight;
			
			spriteBatch = new SpriteBatch(GraphicsDevice);
			font = Content.Load<SpriteFont>("font");
			smallerFont = Content.Load<SpriteFont>("smaller");
			
			trails = new List<Sprite>();
			
			mDistance = 0f;
			
			for(int i = 0; i < 30; i++)
			{
				SpawnTrail();
			}
			
			
		}
		
		/// <summary>
		/// Resets a run: counters, fresh lists (dropping the menu's trails), HUD and player
		/// sprites, and mDistance 0 so new spawns measured from HEIGHT line up with the camera.
		/// </summary>
		void Init(){
			nextStarID = 0;
			lastStarID = 0;
			
			multiplier = 1f;
			health = 1f;
			score = 0;
			shieldCount = 2;
			
			
			stars = new List<Sprite>();
			enemies = new List<Sprite>();
			trails = new List<Sprite>();
			
			starSpacing = 100f;
			enemySpacing = 1000f;
			
			boxSprite = new Sprite();
			boxSprite.LoadTexture(Content, "box");
			boxSprite.mPos = new Vector2(WIDTH/2, HEIGHT - 17);
			
			healthSprite = new Sprite();
			healthSprite.LoadTexture(Content, "health");
			healthSprite.mPos = new Vector2(WIDTH/2, HEIGHT - 17);
			
			shieldSprite = new Sprite();
			shieldSprite.LoadTexture(Content, "shield");
			shieldSprite.mColor = Color.PowderBlue;
			
			shieldIcon = new Sprite();
			shieldIcon.LoadTexture(Content, "shield");
			shieldIcon.mColor = Color.PowderBlue;
			shieldIcon.mScale = 0.2f;
			
			player = new Sprite();
			player.LoadTexture(Content, "rocket");
			player.mPos = new Vector2(WIDTH/2, HEIGHT- 72);
			
			// target is the point whose X the rocket eases toward; touch input sets it.
			target = player.mPos;
			
			mSpeed = 50;
			
			mDistance = 0;
			for(int i = 0; i < 30; i++)
			{
				SpawnTrail();
			}
			for(int i = 0; i < 20; i++)
			{
				SpawnStar();
				SpawnEnemy();
			}
		}

		/// <summary>
		/// UnloadContent will be called once per game and is the place to unload
		/// all content.
		/// </summary>
		protected override void UnloadContent()
		{
		}

		/// <summary>
		/// Allows the game to run logic such as updating the world,
		/// checking for collisions, gathering input, and playing audio.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Update(GameTime gameTime)
		{
			
			// Back returns to the menu from play or the high-score table and quits from the menu.
			if(GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed){
				switch(state){
					case MAIN:Exit();break;
					case HIGH:state = MAIN;break;
					case GAME:state = MAIN;break;
				}
			}
			
			HandleInput();
			
			switch(state){
				case MAIN:
				case HIGH:
					mSpeed = 200;
					// Menu and table scroll at a fixed 20 units per update.
					mDistance+=mSpeed * 0.1f;
					UpdateTrail();
				break;
				case GAME:
					GameLoop(gameTime);
				break;
				
			}
			
			base.Update(gameTime);
		}

		/// <summary>
		/// This is called when the game should draw itself.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Draw(GameTime gameTime)
		{
			GraphicsDevice.Clear(Color.Black);
			
			switch(state){
				case MAIN:
					Matrix tranform = Matrix.CreateTranslation(new Vector3(0,mDistance,0));
					
					spriteBatch.Begin(SpriteSortMode.FrontToBack,BlendState.Additive, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, null, tranform);
					foreach(Sprite trail in trails){
						trail.Draw(spriteBatch);	
					}
					spriteBatch.End();
					MenuDraw();
					
				break;
				
				case GAME:
					GameDraw(gameTime);
				break;
				case HIGH:
					Matrix transform =  Matrix.CreateTranslation(new Vector3(0,mDistance,0));
					
					spriteBatch.Begin(SpriteSortMode.FrontToBack,BlendState.Additive, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, null, transform);
					foreach(Sprite trail in trails){
						trail.Draw(spriteBatch);	
					}
					spriteBatch.End();
					
					int y = 64;
					
					spriteBatch.Begin();
					spriteBatch.DrawString(font, "Highscore",new Vector2(16,6),Color.White);
					int i = 1;
					foreach(KeyValuePair<String, Int32> k in highScore){
						// Rank right-aligned in 2 columns, name left-aligned in 14, score
						// right-aligned in 10.
						String line = String.Format("{0,2} {1,-14} {2,10}", i, k.Key, k.Value);
						i++;
							spriteBatch.DrawString(smallerFont, line, new Vector2(20,y), Color.White);
							y+=32;
					}
					spriteBatch.End();
					
				break;
			}
			base.Draw(gameTime);
		}
		
		void MenuDraw(){
			spriteBatch.Begin();
			// These rows match the touch bands in HandleInput (y 64–104, 112–152, 192–232); moving
			// text needs the bands moved too.
			spriteBatch.DrawString(font, "Start Game", new Vector2(WIDTH/2 - 120, 64), Color.White);
			spriteBatch.DrawString(font, "Highscore", new Vector2(WIDTH/2 - 108, 112), Color.White);
			spriteBatch.DrawString(font, "Quit", new Vector2(WIDTH/2 - 40, 192), Color.White);
			
			spriteBatch.End();
		}
		
		void GameLoop(GameTime gameTime){
			// Milliseconds is only the millisecond part of the elapsed time, about 33 at the
			// target rate.
			dt = gameTime.ElapsedGameTime.Milliseconds;
			mDistance+=mSpeed * 0.1f;
			
			// Keeps the player at a fixed screen y: world y HEIGHT - 128 - mDistance shows at
			// HEIGHT - 128 on screen.
			player.SetPosition(new Vector2(player.mPos.X,-mDistance + HEIGHT - 128f));
			
			
			// Closes half the gap to target.X each update (240 toward 400: 320, 360, 380 …) and
			// stops once within 0.5.
			float diffX = player.mPos.X - target.X;
			if(diffX > 0.5 || diffX < -0.5){
				player.SetPosition(new Vector2(player.mPos.X-diffX/2f, player.mPos.Y));
			}
			
			for(int i = 0; i < stars.Count; i++){
				Sprite star = stars[i];
				
				// Same off-screen test used for every list: screen y past HEIGHT + 64.
				if(star.mPos.Y > HEIGHT - mDistance + 64){
					// A missed star costs 5 speed; reaching zero sets health to 0, which ends the
					// game.
					mSpeed -= 5;
					if(mSpeed <= 0){
						health = 0;
					}
					stars.Remove(star);
					SpawnStar();
				}else{
					Vector2 diff = star.mPos - player.mPos;
					// Pickup when centres are closer than 40 units.
					if(diff.Length() < 40){
						// Consecutive IDs raise the multiplier by 10% (1, 1.1, 1.21 …); any other
						// pickup resets it to 1.
						if(star.ID == lastStarID+1){
							multiplier *= 1.1f;
						}else{
							multiplier = 1;
						}
						lastStarID = star.ID;
						
						stars.Remove(star);
						// Red gives 50 × multiplier and 0.1 health, blue 50 × multiplier and a
						// shield, plain 10 × multiplier and 0.01 health.
						if(star is PSpawn){
							if(star.mColor == Color.Red){
								score += (int)(50*multiplier);
								health += 0.1f;
							}
						}else{
							if(star.mColor == Color.PowderBlue){
								score += (int)(50*multiplier);
								shieldCount++;
							}else{
								score += (int)(10*multiplier);
								health += 0.01f;
							}
						}
						
						// Each pickup adds 5 speed while under 350, capping speed at 350.
						if(mSpeed < 350){
							mSpeed += 5;
						}
						
						SpawnStar();
					}else{
						star.Update(dt);
					}
				}
			}
			
			for(int i = 0; i < enemies.Count; i++){
				Sprite enemy = enemies[i];
				if(enemy.mPos.Y > HEIGHT - mDistance+64){
					enemies.Remove(enemy);
					SpawnEnemy();
				}else{
					
					
					Vector2 diff = enemy.mPos - player.mPos;
					if(diff.Length() < 40){
						// The shield is raised only while no finger touches the screen, so a hit
						// costs a shield only when the player has let go and one is left.
						if(shieldOn && shieldCount > 0){
							shieldCount--;
						}else{
							health-=0.2f;
						}
						enemies.Remove(enemy);
						SpawnEnemy();
					}
					enemy.Update(dt);
				}
			}
			
			UpdateTrail();
			
			// Pickups can push health past 1; it is clamped so the bar never exceeds the texture
			// width.
			if(health > 1){
				health = 1;
			}
			// Bar width is the texture width times health, so at 0.5 a 400-pixel bar shows 200
			// pixels.
			healthSprite.mDim = new Rectangle(0,0,(int)(healthSprite.mTexture.Width * health),healthSprite.mDim.Height);
			shieldSprite.mPos = player.mPos;
			
			// Integer division: speed 50 adds 2 per update, speed 350 adds 9.
			score += 1+mSpeed/40; // Punkteberechnung
			
			// When the score qualifies, a keyboard dialog opens asynchronously and HighscoreUpdate
			// stores the name once it closes; touching is set so the finger still down is not read
			// as a menu tap.
			if(health <= 0){
								
				if(IsInHighscores(score)){
					Guide.BeginShowKeyboardInput(PlayerIndex.One, "Game Over", "New Highscore: " + score, "", HighscoreUpdate, null);
					state = MAIN;
				}
				state = HIGH;
				
				touching = true;
			}
		}
		
		/// <summary>
		/// Recycles trails that left the screen and sets each trail's len to mSpeed / 10, so trails
		/// lengthen with speed: 200 gives 20.
		/// </summary>
		void UpdateTrail(){
			for(int i = 0; i < trails.Count; i++){
				Sprite trail = trails[i];
				
				if(trail.mPos.Y > HEIGHT - mDistance+64){
					trails.Remove(trail);
					SpawnTrail();
				}else{
					((SpeedDecorator)trail).len = mSpeed/10;
					trail.Update(dt);
				}
			}
		}
		
		/// <summary>
		/// Completion callback of the keyboard dialog; stores the entered name with the run's final
		/// score and returns to the table.
		/// </summary>
		void HighscoreUpdate(IAsyncResult result){
		    String name = Guide.EndShowKeyboardInput(result);
			PutHighScore(name, score);
			touching = true;
			state = HIGH;
		}
		
		/// <summary>
		/// World pass uses the camera translation and additive blending; the HUD pass is
		/// untranslated so it stays fixed on screen.
		/// </summary>
		void GameDraw(GameTime gameTime){
			Matrix transform =  Matrix.CreateTranslation(new Vector3(0,mDistance,0));
			
			spriteBatch.Begin(SpriteSortMode.FrontToBack,BlendState.Additive, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, null, transform);
			foreach(Sprite star in stars){
				star.Draw(spriteBatch);	
			}
			foreach(Sprite enemy in enemies){
				enemy.Draw(spriteBatch);	
			}
			foreach(Sprite trail in trails){
				trail.Draw(spriteBatch);	
			}
			if(shieldOn && shieldCount > 0){
				shieldSprite.Draw(spriteBatch);
			}
			
			player.Draw(spriteBatch);
			spriteBatch.End();
			
			spriteBatch.Begin();
			boxSprite.Draw(spriteBatch);
			healthSprite.Draw(spriteBatch);
			
			// One icon per remaining shield, 32 pixels apart.
			for(int i = 0; i < shieldCount; i++){
				shieldIcon.mPos = new Vector2(12 + i*32, 64);
				shieldIcon.Draw(spriteBatch);
			}
			
			// Multiplier shown right-aligned in 5 columns with one decimal, as in "x   1.1".
			string multi = string.Format("x {0,5:F1}", multiplier);
			spriteBatch.DrawString(font, ""+score, new Vector2(0,0), Color.White);
			spriteBatch.DrawString(font, multi, new Vector2(WIDTH-190,0), Color.White);
			spriteBatch.End();
			
		}
		
		/// <summary>
		/// Averages all touch points into one position. On the menu only a new press acts; in play
		/// a touch steers and drops the shield; with no touch the latch clears and the shield rises
		/// if any remain.
		/// </summary>
		void HandleInput(){
			
			
			TouchCollection collection = TouchPanel.GetState();
			
			if(collection.Count > 0){
				
				Vector2 touch = new Vector2(0, 0);
				foreach(TouchLocation tl in collection){
					touch+=tl.Position;
				}
				touch/=collection.Count;
				
				
				switch(state){
					case MAIN:
						if(!touching){
							touching = true;
							if(touch.Y >= 64 && touch.Y < 104){
								Init();
								state = GAME;
							}
							if(touch.Y >= 112 && touch.Y < 152){
								state = HIGH;
							}
							if(touch.Y >= 192 && touch.Y < 232){
								Exit();
							}
						}
					break;
					case GAME:
						target = new Vector2(touch.X, player.mPos.Y);
						shieldOn = false;
					break;
				}
			}else{
				touching = false;
				if(shieldCount > 0){
					shieldOn = true;
				}
			}
		}
		
		private void OrderGameScore(){
			highScore = highScore.OrderByDescending(e => e.Value).ToArray();
		}

		/// <summary>
		/// Strictly greater than the lowest entry, so a score tying tenth place does not enter.
		/// </summary>
		public bool IsInHighscores(int score){
			return score>highScore[9].Value;
		}
		public void PutHighScore(String playerName, int score){
			if(IsInHighscores(score)){
				// Overwrites the lowest entry, then re-sorts and saves.
				highScore[9] = new KeyValuePair<String, Int32>(playerName, score);
				OrderGameScore();
				SaveHighscore();
			}
		}
		
		/// <summary>
		/// Writes two lines per entry, name then score; FileMode.Create replaces any earlier file.
		/// </summary>
		private void SaveHighscore(){
			using(IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication()){
				using(var stream = new IsolatedStorageFileStream("highscores.txt",FileMode.Create,isoFile)){
					using(var writer = new StreamWriter(stream)){
						for(int i = 0; i < highScore.Length; i++){
							writer.WriteLine(highScore[i].Key);
							writer.WriteLine(highScore[i].Value.ToString());
						}
						writer.Flush();
						writer.Close();
					}
				}
			}
		}
		/// <summary>
		/// Reads name and score line pairs in the same order SaveHighscore writes them, then sorts,
		/// so the table is ordered even when no file exists.
		/// </summary>
		public void LoadHighscore(){
			using(IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication()){
				if(isoFile.FileExists("highscores.txt")){
					using(var stream = new IsolatedStorageFileStream("highscores.txt",FileMode.Open,isoFile)){
						using(var reader = new StreamReader(stream)){
							int i = 0;
							while(!reader.EndOfStream){
								highScore[i++] = new KeyValuePair<String, Int32>(reader.ReadLine(), int.Parse(reader.ReadLine()));
							}
						}
					}
				}
			}
			OrderGameScore();
		}
	}
}
