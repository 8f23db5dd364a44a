/*
 * Builds a level's enemy formations from an XML file and moves them every frame. GameLevel reads
 * levelN.xml and builds one EnemyGroup per enemyGroup element. Each EnemyGroup creates its
 * enemies, scales their positions and speeds to the current background, and adds them to both its
 * own list and the shared GameEngine.Instance.Enemies list. GameLevel.Tick drives each group's
 * Tick, which applies the group's movement pattern and then removes dead enemies. Each removal
 * calls back into GameLevel.CheckIfEnemiesShouldSpeedUp, which speeds up every remaining enemy
 * when the shared enemy count hits a threshold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace EarthAssault
{
	/// <summary>
	/// One formation of enemies that share a movement pattern, chosen by the moveType value from
	/// the XML.
	/// </summary>
	public class EnemyGroup
	{
		/// <summary>
		/// Members of this group that are still alive. The same enemies are also kept in
		/// GameEngine.Instance.Enemies, and CleanUpDeadEnemies removes them from both.
		/// </summary>
		private List<Enemy> _enemies = new List<Enemy>();
		/// <summary>
		/// Filled only for movement type 10. SendBonusUFO pops it, so the last enemy listed in the
		/// XML is sent first.
		/// </summary>
		private Stack<Enemy> _enemiesStack = new Stack<Enemy>();
		
		/// <summary>
		/// Picks the branch in Tick. Types 3, 4 and 5 are circle formations around
		/// _centerPointPosition.
		/// </summary>
		private int _movementType;
		/// <summary>
		/// Shared orbit centre for types 3 to 5, taken from the first enemy of the group.
		/// </summary>
		private Vector2 _centerPointPosition;
		/// <summary>
		/// Horizontal step of the centre per tick. It holds the raw XML speed of the first enemy,
		/// not the width-scaled one.
		/// </summary>
		private int _speedOfCenterPoint;
		private int _radius;
		/// <summary>
		/// Vertical step of the centre, used only by type 5. It starts at -2, so the centre first
		/// moves toward lower Y.
		/// </summary>
		private int _speedY;
		
		/// <summary>
		/// Divides the circle for ring placement, so it includes the centre enemy. For example, 5
		/// gives 4 ring slots.
		/// </summary>
		private int _numberOfEnemies;
		
		/// <summary>
		/// Set during a type 1 pass when any enemy reaches an edge. It is then applied to the whole
		/// group at once.
		/// </summary>
		private bool changeSpeed = false;
		/// <summary>
		/// Set and cleared within the same MovingLeftRightDown call, so the movement loop always
		/// sees it as false.
		/// </summary>
		private bool movingDown = false;
		/// <summary>
		/// Expects numberOfEnemies, moveType and enemy children, plus radius for types 3 to 5. A
		/// missing element makes the int casts throw.
		/// </summary>
		public EnemyGroup(XElement enemyGroup)
		{	
			_numberOfEnemies = (int)enemyGroup.Element("numberOfEnemies");
			_movementType = (int)enemyGroup.Element("moveType");
			var enemies = enemyGroup.Elements("enemy");
			
			if (_movementType == 3 || _movementType == 4 || _movementType == 5)
			{
				_radius = (int)enemyGroup.Element("radius");
				// The radius scales with background width over 960. For example, radius 100 at
				// BgWidth 1920 becomes 200.
				_radius = (int)Math.Round(GameState.Instance.BgWidth * _radius / 960f, 0, MidpointRounding.AwayFromZero);
			}

			foreach (var enemy in enemies)
			{
				Enemy enemyToAdd;
				// The type string picks the subclass here and the sprite container below, and
				// CleanUpDeadEnemies repeats the same choice when it removes the enemy.
				var enemyType = enemy.Attribute("type").Value;
				if (enemyType.Equals("UFOA"))
				{
					enemyToAdd = new EnemyUFOA(enemyType);
				}
				else if (enemyType.Equals("bigAlien"))
				{
					enemyToAdd = new EnemyBigAlien(enemyType);
				}
				else if (enemyType.Equals("bossBody"))
				{
					enemyToAdd = new EnemyFinalBoss(enemyType);
				}
				else if (enemyType.Equals("brownBoss"))
				{
					enemyToAdd = new EnemyBrownBoss(enemyType);
				}
				else if (enemyType.Equals("greenBoss"))
				{
					enemyToAdd = new EnemyGreenBoss(enemyType);
				}
				else
				{
					enemyToAdd = new Enemy(enemyType);
				}		
				
				// The position text is "x,y" in background units. Each part is parsed with
				// int.Parse, so non-integer text throws.
				var arrayEnemyPosition = enemy.Element("position").Value.Split(',').Select(numberStr => int.Parse(numberStr)).ToArray();
				
				enemyToAdd.Position = new Vector2((arrayEnemyPosition[0] * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetX, (arrayEnemyPosition[1] * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetY);
				
				var originalSpeed = (int)enemy.Element("speed");
				// Speed scales the same way as the radius. For example, 3 at BgWidth 1440 gives
				// 4.5, which rounds away from zero to 5.
				enemyToAdd.Speed = (int)Math.Round(GameState.Instance.BgWidth * originalSpeed / 960f, 0, MidpointRounding.AwayFromZero);
				
				enemyToAdd.Health = (int)enemy.Element("health");
				// UFOs and ordinary enemies go into their own sprite lists, and bigAlien and the
				// bosses go straight into World.
				if (enemyType.Equals("UFOA"))
					GameEngine.Instance.UFOEnemiesSpriteList.AddChild(enemyToAdd);
				else if (enemyType.Equals("bigAlien"))
					GameEngine.Instance.World.AddChild(enemyToAdd);
				else if (enemyType.Equals("bossBody"))
					GameEngine.Instance.World.AddChild(enemyToAdd);
				else if (enemyType.Equals("brownBoss"))
					GameEngine.Instance.World.AddChild(enemyToAdd);
				else if (enemyType.Equals("greenBoss"))
					GameEngine.Instance.World.AddChild(enemyToAdd);
				else
					GameEngine.Instance.EnemiesSpriteList.AddChild(enemyToAdd);
				
				if (_movementType == 3 || _movementType == 4 || _movementType == 5)
				{
					// The first enemy in a circle group becomes the pinned centre. Later enemies
					// are laid out around it.
					if (_enemies.Count <= 0)
					{
						_centerPointPosition = enemyToAdd.Position;
						_speedOfCenterPoint = originalSpeed;
						_speedY = -2;
						enemyToAdd.IsCenterOfFormation = true;
					}
					else
					{
						var arrayEnemyIndex = _enemies.Count-1;
						// The ring index starts at 0 for the second enemy. With numberOfEnemies 5,
						// the ring enemies sit at 0, 90, 180 and 270 degrees, and 0.017453292
						// converts degrees to radians.
						var angle = arrayEnemyIndex * 360f / (_numberOfEnemies-1);
						var enemyIndexPosX = _centerPointPosition.X + (_radius * FMath.Cos(angle * 0.017453292f));
						var enemyIndexPosY = _centerPointPosition.Y + (_radius * FMath.Sin(angle * 0.017453292f));
						enemyToAdd.Position = new Vector2(enemyIndexPosX, enemyIndexPosY);
						enemyToAdd.EnemyAngle = angle;
					}
				}
				
				if (_movementType == 6)
				{
					// Type 6 bounces each enemy on both axes, starting toward lower Y.
					enemyToAdd.SpeedY = -2;
				}
				
				if (_movementType == 8 || _movementType == 9)
				{
					// Types 8 and 9 use the starting Y as the midline of their sine wave.
					enemyToAdd.CenterY = enemyToAdd.Position.Y;
				}
				
				// Adding to the global list here is what GameLevel counts to set its speed-up
				// threshold.
				GameEngine.Instance.Enemies.Add(enemyToAdd);
				_enemies.Add(enemyToAdd);
				
				if (_movementType == 10)
				{
					_enemiesStack.Push(enemyToAdd);
				}
			}
			
			if (_movementType == 10)
			{
				// A zero-interval schedule makes the first bonus UFO launch on the next scheduler
				// pass.
				Scheduler.Instance.Schedule(GameEngine.Instance, SendBonusUFO, 0.0f, false, 0);
			}
		}
		
		/// <summary>
		/// Clears both lists when the group is finalized.
		/// </summary>
		~EnemyGroup()
		{
			for (int i = 0; i < _enemies.Count; i++)
			{
				_enemies[i] = null;
			}
			_enemies.Clear();
			_enemiesStack.Clear();
		}
		
		/// <summary>
		/// Any moveType outside 1 to 10 leaves the enemies still, but dead ones are still cleaned
		/// up.
		/// </summary>
		public void Tick() 
		{
			// 1 is move left to right then down
			if (_movementType == 1)
				MovingLeftRightDown();
			else if (_movementType == 2)
				MovingLeftOrRight();
			else if (_movementType == 3)
				Movement3();
			else if (_movementType == 4)
				Movement4();
			else if (_movementType == 5)
				Movement5();
			else if (_movementType == 6)
				Movement6();
			else if (_movementType == 7)
				Movement7();
			else if (_movementType == 8)
				Movement8();
			else if (_movementType == 9)
				Movement9();
			else if (_movementType == 10)
				Movement10();
			
			// Cleanup runs after movement, so an enemy killed this frame still moved once more.
			CleanUpDeadEnemies();
		}
		
		/// <summary>
		/// Every enemy moves by its own Speed. If any one reaches a side margin, all of them
		/// reverse and drop together after the pass, keeping the block in shape.
		/// </summary>
		public void MovingLeftRightDown()
		{	
			foreach (var enemy in _enemies)
			{
				if (movingDown == false)
				{
					// The margins are 32 scaled units inside the background. At BgWidth 960, scale
					// 1 and offset 0, the enemies turn at X 928 or X 32.
					float rightMostSpot = GameState.Instance.BgWidth - (32 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetX;
					float leftMostSpot = (32 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetX;
					float posX = enemy.Position.X + enemy.Speed;
					
					enemy.Position = new Vector2(posX, enemy.Position.Y);
					
					if (changeSpeed == false)
					{
						if (posX >= rightMostSpot || posX <= leftMostSpot)
						{
							changeSpeed = true;
						}
					}	
				}
			}

			// The reversal runs after the loop so every enemy gets the same move this tick before
			// the direction changes.
			if (changeSpeed)
			{
				movingDown = true;
				foreach (var enemy in _enemies)
				{
					enemy.Speed = -enemy.Speed;
					if (movingDown)
					{
						// Subtracting from Y moves the group down by 10 scaled units on each turn.
						enemy.Position = new Vector2(enemy.Position.X, enemy.Position.Y - 10 * GameState.Instance.BgScale);
					}
				}
				changeSpeed = false;
				movingDown = false;
			}
		}
		
		/// <summary>
		/// Type 2 wraps instead of bouncing. The bounds are 40 scaled units beyond each side of the
		/// camera-centred view, so enemies leave the screen before reappearing.
		/// </summary>
		public void MovingLeftOrRight()
		{
			foreach (var enemy in _enemies)
			{
				float rightMostSpot = GameEngine.Instance.Camera.CalcBounds().Center.X + (GameState.Instance.BgWidth / 2) + (40 * GameState.Instance.BgScale);
				float leftMostSpot = GameEngine.Instance.Camera.CalcBounds().Center.X - (GameState.Instance.BgWidth / 2) - (40 * GameState.Instance.BgScale);
				float posX = enemy.Position.X + enemy.Speed;
				
				enemy.Position = new Vector2(posX, enemy.Position.Y);
				
				if (enemy.Position.X >= rightMostSpot)
				{
					// The enemy reappears at the opposite bound and steps 4 units lower in Y.
					enemy.Position = new Vector2(leftMostSpot, enemy.Position.Y - 4);
				}
				else if (enemy.Position.X <= leftMostSpot)
				{
					enemy.Position = new Vector2(rightMostSpot, enemy.Position.Y - 4);
				}
			}
		}
		
		// 3 is move in circle
		public void Movement3()
		{
			// The centre moves horizontally and the ring follows it.
			float rightMostSpot = GameState.Instance.BgWidth - (32 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetX;
			float leftMostSpot = (32 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetX;
			float posXCenter = _centerPointPosition.X + _speedOfCenterPoint;
			_centerPointPosition = new Vector2(posXCenter, _centerPointPosition.Y);
			// On a side hit, the centre reverses and drops 10 scaled units, like type 1, but as
			// one formation.
			if (posXCenter >= rightMostSpot || posXCenter <= leftMostSpot)
			{
				_speedOfCenterPoint = -_speedOfCenterPoint;
				_centerPointPosition = new Vector2(_centerPointPosition.X, _centerPointPosition.Y - 10 * GameState.Instance.BgScale);
			}
			
			foreach (var enemy in _enemies)
			{
				if (enemy.IsCenterOfFormation)
				{
					enemy.Position = _centerPointPosition;
				}
				else
				{
					float enemyIndexPosX = _centerPointPosition.X + (_radius * FMath.Cos(enemy.EnemyAngle * 0.017453292f));
					float enemyIndexPosY = _centerPointPosition.Y + (_radius * FMath.Sin(enemy.EnemyAngle * 0.017453292f));
					enemy.Position = new Vector2(enemyIndexPosX, enemyIndexPosY);
				
					// The angle advances after placement, so Speed works as degrees per tick for
					// ring enemies.
					enemy.EnemyAngle = enemy.EnemyAngle + enemy.Speed;
				}
			}
		}
		
		/// <summary>
		/// Type 4 keeps the centre fixed. Only the ring rotates, and the centre enemy is never
		/// moved.
		/// </summary>
		public void Movement4()
		{
			foreach (var enemy in _enemies)
			{
				if (!enemy.IsCenterOfFormation)
				{
					float enemyIndexPosX = _centerPointPosition.X + (_radius * FMath.Cos(enemy.EnemyAngle * 0.017453292f));
					float enemyIndexPosY = _centerPointPosition.Y + (_radius * FMath.Sin(enemy.EnemyAngle * 0.017453292f));
					enemy.Position = new Vector2(enemyIndexPosX, enemyIndexPosY);
				
					enemy.EnemyAngle = enemy.EnemyAngle + enemy.Speed;
				}
			}
		}
		
		/// <summary>
		/// Type 5 bounces the centre inside a box. The box spans 100 scaled units above the bottom
		/// offset up to 32 below the top.
		/// </summary>
		public void Movement5()
		{
			float rightMostSpot = GameState.Instance.BgWidth - (32 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetX;
			float leftMostSpot = (32 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetX;
			float posXCenter = _centerPointPosition.X + _speedOfCenterPoint;
			
			float topMostSpot = GameState.Instance.BgHeight - (32 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetY;
			float bottomMostSpot = (100 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetY;
			float posYCenter = _centerPointPosition.Y + _speedY;
			
			_centerPointPosition = new Vector2(posXCenter, posYCenter);
			
			// The centre is not clamped, so it can pass a bound by one step before its direction
			// flips.
			if (posXCenter >= rightMostSpot || posXCenter <= leftMostSpot)
			{
				_speedOfCenterPoint = -_speedOfCenterPoint;
			}
			if (posYCenter >= topMostSpot || posYCenter <= bottomMostSpot)
			{
				_speedY = -_speedY;
			}
			
			foreach (var enemy in _enemies)
			{
				if (enemy.IsCenterOfFormation)
				{
					enemy.Position = _centerPointPosition;
				}
				else
				{
					float enemyIndexPosX = _centerPointPosition.X + (_radius * FMath.Cos(enemy.EnemyAngle * 0.017453292f));
					float enemyIndexPosY = _centerPointPosition.Y + (_radius * FMath.Sin(enemy.EnemyAngle * 0.017453292f));
					enemy.Position = new Vector2(enemyIndexPosX, enemyIndexPosY);
				
					enemy.EnemyAngle = enemy.EnemyAngle + enemy.Speed;
				}
			}
		}
		
		/// <summary>
		/// Each type 6 enemy bounces independently. It is clamped into the box first, so reaching
		/// an edge both pins it there and triggers the reversal.
		/// </summary>
		public void Movement6()
		{	
			foreach (var enemy in _enemies)
			{
				float rightMostSpot = GameState.Instance.BgWidth - (32 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetX;
				float leftMostSpot = (32 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetX;
				float posX = enemy.Position.X + enemy.Speed;
				posX = FMath.Min(FMath.Max(posX, leftMostSpot), rightMostSpot);
				
				float topMostSpot = GameState.Instance.BgHeight - (32 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetY;
				float bottomMostSpot = (50 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetY;
				float posY = enemy.Position.Y + enemy.SpeedY;
				posY = FMath.Min(FMath.Max(posY, bottomMostSpot), topMostSpot);
				
				enemy.Position = new Vector2(posX, posY);

				// These tests compare the clamped values, so they fire exactly when the clamp was
				// applied.
				if (posX >= rightMostSpot || posX <= leftMostSpot)
				{
					enemy.Speed = -enemy.Speed;					
				}
				if (posY >= topMostSpot || posY <= bottomMostSpot)
				{
					enemy.SpeedY = -enemy.SpeedY;					
				}
			}
		}
		
		/// <summary>
		/// Type 7 is per-enemy: each enemy reverses and drops 10 scaled units on its own side hit,
		/// unlike the group-wide turn of type 1.
		/// </summary>
		public void Movement7()
		{
			foreach (var enemy in _enemies)
			{
				float rightMostSpot = GameState.Instance.BgWidth - (32 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetX;
				float leftMostSpot = (32 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetX;
				float posX = enemy.Position.X + enemy.Speed;
				posX = FMath.Min(FMath.Max(posX, leftMostSpot), rightMostSpot);
				
				enemy.Position = new Vector2(posX, enemy.Position.Y);

				if (posX >= rightMostSpot || posX <= leftMostSpot)
				{
					enemy.Speed = -enemy.Speed;
					enemy.Position = new Vector2(enemy.Position.X, enemy.Position.Y - 10 * GameState.Instance.BgScale);
				}

			}
		}
		
		/// <summary>
		/// Type 8 wraps horizontally like type 2 while bobbing on a sine wave of its X position.
		/// </summary>
		public void Movement8()
		{
			foreach (var enemy in _enemies)
			{
				float rightMostSpot = GameEngine.Instance.Camera.CalcBounds().Center.X + (GameState.Instance.BgWidth / 2) + (40 * GameState.Instance.BgScale);
				float leftMostSpot = GameEngine.Instance.Camera.CalcBounds().Center.X - (GameState.Instance.BgWidth / 2) - (40 * GameState.Instance.BgScale);
				float posX = enemy.Position.X + enemy.Speed;
				
				float posKsiAmp = 50.0f;
				int posYAmp = 40; // aplituda

            	// The wave repeats every 2π×50 ≈ 314 units of X and swings 40 units above and
            	// below CenterY.
            	float posY = enemy.CenterY + FMath.Sin(posX / posKsiAmp) * posYAmp;
				
				enemy.Position = new Vector2(posX, posY);
				
				if (enemy.Position.X >= rightMostSpot)
				{
					enemy.Position = new Vector2(leftMostSpot, enemy.Position.Y);
					// Wrapping lowers the wave's midline by 10 unscaled units. The next tick
					// recomputes Y from the new midline.
					enemy.CenterY -= 10.0f;
				}
				else if (enemy.Position.X <= leftMostSpot)
				{
					enemy.Position = new Vector2(rightMostSpot, enemy.Position.Y);
					enemy.CenterY -= 10.0f;
				}
			}
		}
			
		/// <summary>
		/// Type 9 bounces between the side margins like type 7 while following the same sine wave
		/// as type 8.
		/// </summary>
		public void Movement9()
		{
			foreach (var enemy in _enemies)
			{
				float rightMostSpot = GameState.Instance.BgWidth - (32 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetX;
				float leftMostSpot = (32 * GameState.Instance.BgScale) + GameState.Instance.ScreenOffsetX;
				float posX = enemy.Position.X + enemy.Speed;
				posX = FMath.Min(FMath.Max(posX, leftMostSpot), rightMostSpot);
				
				float posKsiAmp = 50.0f;
				int posYAmp = 40; // aplituda

            	float posY = enemy.CenterY + FMath.Sin(posX / posKsiAmp) * posYAmp;
				
				enemy.Position = new Vector2(posX, posY);			
				
				if (posX >= rightMostSpot || posX <= leftMostSpot)
				{
					enemy.Speed = -enemy.Speed;
					// Each bounce lowers the midline, not the current position, so the whole wave
					// shifts down 10 units.
					enemy.CenterY -= 10.0f;
				}
			}
		}
		
		/// <summary>
		/// Type 10 leaves movement to each UFO's own Tick and casts every member to EnemyUFOA.
		/// </summary>
		public void Movement10()
		{
			foreach (var enemy in _enemies)
			{
				((EnemyUFOA)enemy).Tick();
			}
		}
		
		/// <summary>
		/// Scheduler callback that launches one UFO from the stack per run. When the stack is
		/// empty, it removes itself.
		/// </summary>
		public void SendBonusUFO(float dt)
		{
			if (_enemiesStack.Count <= 0)
			{
				Scheduler.Instance.Unschedule(GameEngine.Instance, SendBonusUFO);
				return;
			}
			
			// The entry is removed and then added back below with a fresh random interval, so the
			// gaps between UFOs vary.
			Scheduler.Instance.Unschedule(GameEngine.Instance, SendBonusUFO);
			
			var enemy = _enemiesStack.Pop();

			((EnemyUFOA)enemy).SetUpUFO();						
			
			// set next time it comes
			Scheduler.Instance.Schedule(GameEngine.Instance, SendBonusUFO, GameEngine.Instance.EARand.Next(1, 4), false, 0);
							
		}
		
		/// <summary>
		/// Dead enemies are gathered first and removed afterwards, because removing from _enemies
		/// inside its own foreach would throw.
		/// </summary>
		public void CleanUpDeadEnemies()
		{
			if (_enemies.Count <= 0)
			   return;
			
			var enemiesToRemove = new List<Enemy>();
			foreach (var enemy in _enemies)
			{
				if (enemy.ISDead)
				{
					enemiesToRemove.Add(enemy);
				}
			}
			
			foreach (var enemy in enemiesToRemove)
			{
				_enemies.Remove(enemy);
				GameEngine.Instance.Enemies.Remove(enemy);
				// The check runs after each removal from the global list, so it sees every
				// intermediate count. It tests for an exact match, so a count that skipped past
				// the threshold would not trigger it.
				GameEngine.Instance.Game_Level.CheckIfEnemiesShouldSpeedUp();
				
				// The container chosen here mirrors the one the constructor used for the type.
				// Bosses also unschedule everything and run their own cleanup before they are
				// detached.
				if (enemy.EnemyTypeStr.Equals("UFOA"))
					GameEngine.Instance.UFOEnemiesSpriteList.RemoveChild(enemy, true);
				else if (enemy.EnemyTypeStr.Equals("bigAlien"))
					GameEngine.Instance.World.RemoveChild(enemy, true);
				else if (enemy.EnemyTypeStr.Equals("bossBody"))
				{
					enemy.UnscheduleAll();
					var enemyFinalBoss = (EnemyFinalBoss)enemy;
					enemyFinalBoss.CleanUpFinalBoss();
					GameEngine.Instance.World.RemoveChild(enemy, true);
				}
				else if (enemy.EnemyTypeStr.Equals("brownBoss"))
				{
					enemy.UnscheduleAll();
					var enemyBrownBoss = (EnemyBrownBoss)enemy;
					enemyBrownBoss.CleanUpBrownBoss();
					GameEngine.Instance.World.RemoveChild(enemy, true);
				}
				else if (enemy.EnemyTypeStr.Equals("greenBoss"))
				{
					enemy.UnscheduleAll();
					var enemyGreenBoss = (EnemyGreenBoss)enemy;
					enemyGreenBoss.CleanUpGreenBoss();
					GameEngine.Instance.World.RemoveChild(enemy, true);
				}
				else
					GameEngine.Instance.EnemiesSpriteList.RemoveChild(enemy, true);
			}
			
			enemiesToRemove.Clear();
		}
	}
	
	
	
	/// <summary>
	/// Owns all enemy groups of one level and tracks when the surviving enemies should speed up.
	/// </summary>
	public class GameLevel
	{
		private List<EnemyGroup> _enemyGroups = new List<EnemyGroup>();
		
		/// <summary>
		/// Count of enemies in GameEngine.Instance.Enemies at which the next speed-up happens. The
		/// value 0 disables it.
		/// </summary>
		private int _numEnemiesWhenToSpeedUp;
		
		/// <summary>
		/// Builds an empty level with no groups. The threshold stays 0, so no speed-up ever
		/// happens.
		/// </summary>
		public GameLevel()
		{

		}
		
		/// <summary>
		/// Reads the whole XML file into memory and closes it before parsing. A missing file or bad
		/// XML throws here.
		/// </summary>
		public GameLevel(int levelNumber)
		{
			var filePath = "/Application/levels/level" + levelNumber + ".xml";
			var xmlStream = File.Open(filePath, FileMode.Open, FileAccess.Read);
			var reader = new  StreamReader(xmlStream);
			var xmlContent = reader.ReadToEnd();
			reader.Close();
			xmlStream.Close();
			XDocument doc = XDocument.Parse(xmlContent);
			
			var groups = doc.Root.Elements("enemyGroup");
			foreach(var gr in groups)
			{
				var group = new EnemyGroup(gr);
				_enemyGroups.Add(group);
			}
			
			// The threshold is set only after all groups are built, because their constructors
			// fill the shared enemy list. For example, 20 enemies give 15.
			_numEnemiesWhenToSpeedUp = (int)Math.Round(GameEngine.Instance.Enemies.Count * 0.75, 0, MidpointRounding.AwayFromZero);
		}
		
		public void Tick() 
		{
			foreach (var enemyGroup in _enemyGroups)
			{
				enemyGroup.Tick();
			}
		}
		
		~GameLevel()
		{
			for (int i = 0; i < _enemyGroups.Count; i++)
			{
				_enemyGroups[i] = null;
			}
			_enemyGroups.Clear();
		}
		
		/// <summary>
		/// Called by EnemyGroup after each dead enemy is removed.
		/// </summary>
		public void CheckIfEnemiesShouldSpeedUp()
		{
			if (GameEngine.Instance.Enemies.Count == _numEnemiesWhenToSpeedUp && _numEnemiesWhenToSpeedUp > 0)
			{
				// Each hit halves the next threshold, for example 15 → 8 (7.5 rounds up) → 4 → 2 →
				// 1. At 1 it stays 1 and cannot match again once the list empties.
				_numEnemiesWhenToSpeedUp = (int)Math.Round(GameEngine.Instance.Enemies.Count * 0.50, 0, MidpointRounding.AwayFromZero);
				
				foreach(var enemy in GameEngine.Instance.Enemies)
				{
					if (enemy.Speed < 0)
					{
						// Each speed grows in magnitude while keeping its direction. A speed of 0
						// counts as positive. At BgWidth 960 the step is 1, and at 480 the 0.5
						// rounds away from zero to 1.
						enemy.Speed = enemy.Speed - (int)Math.Round(GameState.Instance.BgWidth / 960f, 0, MidpointRounding.AwayFromZero);
					}
					else
					{
						enemy.Speed = enemy.Speed + (int)Math.Round(GameState.Instance.BgWidth / 960f, 0, MidpointRounding.AwayFromZero);
					}
				}
			}
		}
	}
}
