/*
 * An alien enemy sprite that takes its look from a shared frame atlas, using its type name plus a
 * two-digit frame number, and cycles between two frames on a scheduler callback. When hit, it can
 * briefly swap to a white variant of the current frame. Damage lowers its health, and at zero or
 * below it spawns an explosion and floating score and gold labels. It also adds its rewards to the
 * shared game state, refreshes the interface labels and marks itself dead. Rewards are fixed at
 * construction from the type name and the level number at that moment. It can also fire one
 * delayed bullet into the world and the shared enemy-bullet list.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace EarthAssault
{
	public class Enemy : SpriteTile
	{		
		protected string	_alienTypeName;
		/// <summary>
		/// Frame counter that alternates 1, 2, 1, 2. It is formatted as two digits, so "alienGreen"
		/// with frame 1 looks up "alienGreen01".
		/// </summary>
		protected int		_frameNum = 1;
		protected int		_speed;
		protected int		_points;
		protected int		_gold;
		/// <summary>
		/// While true, AlienAnimation leaves the tile alone so the white frame is not overwritten.
		/// _isWhite records which half of the flash toggle comes next.
		/// </summary>
		protected bool		_isFlashingWhite = false;
		protected bool		_isWhite = false;
		protected bool		_isDead = false;
		
		private int 		_speedY;
		private float 		_health;
		private float 		_enemyAngle;
		private int 		_radius;
		
		private bool		_isCenterOfFormation;
		
		private float		_centerY;
		
		public string EnemyTypeStr
		{ 
			get { return _alienTypeName; }
		}
		
		public int Speed
		{
			get {return _speed;}
			set {_speed = value;}
		}
		
		public int SpeedY
		{ 
			get { return _speedY; }
			set { _speedY = value; }
		}
		
		public float Health
		{
			get {return _health;}
			set {_health=value;}
		}
		
		public float EnemyAngle
		{
			get {return _enemyAngle;}
			set {_enemyAngle=value;}
		}
		
		public int Radius
		{
			get {return _radius;}
			set {_radius=value;}
		}

		public bool IsCenterOfFormation
		{
			get {return _isCenterOfFormation;}
			set {_isCenterOfFormation=value;}
		}
		
		public float CenterY
		{
			get {return _centerY;}
			set {_centerY=value;}
		}
		
		/// <summary>
		/// A box 42 by 26 units before scaling, centred on Position. For example, with BgScale 2
		/// and Position (100, 50) it spans (58, 24) to (142, 76).
		/// </summary>
		public virtual Bounds2 CollisionRect
		{
			get {
					Vector2 min = new Vector2 (Position.X - 21*GameState.Instance.BgScale, Position.Y - 13*GameState.Instance.BgScale);
					Vector2 max = new Vector2 (Position.X + 21*GameState.Instance.BgScale, Position.Y + 13*GameState.Instance.BgScale);
		
					return new Bounds2 (min, max);
				}
		}
		

		public bool ISDead
		{
			get{return _isDead;}
			set {_isDead=value;}
		}

		/* Constructors */
		public Enemy() {}
		
		public Enemy(string alienTypeName)
		{
			IsCenterOfFormation = false;
			
			_alienTypeName = alienTypeName;
			
			// Texture, tile index and quad size all come from the same frame key, for example
			// "UFOA01".
			TextureInfo = GameEngine.Instance.AliensAnimationFrames.GetFrame (_alienTypeName + string.Format ("{0:d2}", _frameNum)).TextureInfo;
			TileIndex2D = GameEngine.Instance.AliensAnimationFrames.GetFrame (_alienTypeName + string.Format ("{0:d2}", _frameNum)).TileIndex2D;
			Quad.S = (GameEngine.Instance.AliensAnimationFrames.GetFrame (_alienTypeName + string.Format ("{0:d2}", _frameNum))).Quad.S;
			
			// Centring makes Position the sprite's middle, which matches CollisionRect extending
			// equally to each side.
			CenterSprite ();
			Scale = new Vector2 (GameState.Instance.BgScale, GameState.Instance.BgScale);
			
			// Computed once from the current LevelNumber. An unrecognised type name gives -1 for
			// both values.
			_points = enemyPointsValue();
			_gold = enemyGoldValue();
			
			// Calls AlienAnimation at 0.6-second intervals.
			Scheduler.Instance.Schedule (this, AlienAnimation, 0.6f, true, 0);
		}	
		
		~Enemy() {}
		
		
		/// <summary>
		/// Shows the current frame, then advances the counter. Resetting at 3 keeps the frames at 1
		/// and 2. During a flash the counter still advances, so the restore step in FlashEnemyWhite
		/// shows whichever frame is current by then.
		/// </summary>
		private void AlienAnimation(float dt)
		{
			if (!_isFlashingWhite)
				TileIndex2D = GameEngine.Instance.AliensAnimationFrames.GetFrame (_alienTypeName + string.Format ("{0:d2}", _frameNum)).TileIndex2D;
			
			_frameNum++;
			
			if (_frameNum >=3)
				_frameNum = 1;
		}
		
		
		/// <summary>
		/// Two-step toggle driven by Flash. The first call shows the "W" variant of the current
		/// frame, for example "alienBlueW02". The next call restores the normal frame, clears both
		/// flags and unschedules itself, so a flash lasts about one 0.05-second interval.
		/// </summary>
		private void FlashEnemyWhite(float dt)
		{
			if (!_isWhite) {
				TileIndex2D = GameEngine.Instance.AliensAnimationFrames.GetFrame (_alienTypeName + "W" + string.Format ("{0:d2}", _frameNum)).TileIndex2D;
				_isWhite = true;
				_isFlashingWhite = true;
			}
			else {
				TileIndex2D = GameEngine.Instance.AliensAnimationFrames.GetFrame (_alienTypeName + string.Format ("{0:d2}", _frameNum)).TileIndex2D;
				_isWhite = false;
				_isFlashingWhite = false;
				
				Scheduler.Instance.Unschedule(this, FlashEnemyWhite);
			}
		}
		
		
		public virtual void Flash()
		{
			Scheduler.Instance.Schedule(this, FlashEnemyWhite, 0.05f, false, 0);
		}
		
		
		/// <summary>
		/// Health is checked after subtracting, so exactly one sound plays. For example, Health 3
		/// and damage 5 leave -2, which runs the kill steps. Health 8 and damage 5 leave 3, which
		/// plays the hit sound.
		/// </summary>
		public virtual void TakeDamage(float damage)
		{
			Flash ();
			Health -= damage;
			
			if (Health <= 0) { 
				DisplayEnemyExplosion();
				DisplayEnemyPoints();
				DisplayEnemyCashValue();
				
				GameState.Instance.Score += _points;
				GameEngine.Instance.gameInterface.UpdateScoreLabel(GameState.Instance.Score);
				
				GameState.Instance.Gold += _gold;
				GameEngine.Instance.gameInterface.UpdateGoldLabel(GameState.Instance.Gold);
				
				_isDead = true;
				
				GameState.Instance.soundPlayerAlienExplosion.Play();
			}
			
			if (Health > 0) {
				GameState.Instance.soundPlayerAlienHit.Play();	
			}
		}
		
		/// <summary>
		/// Same kill steps as TakeDamage, but with no white flash and no hit sound while the enemy
		/// survives.
		/// </summary>
		public void TakeDamageFromRay(float damage)
		{
			Health -= damage;
			
			if (Health <= 0) { 
				DisplayEnemyExplosion();
				DisplayEnemyPoints();
				DisplayEnemyCashValue();
				
				GameState.Instance.Score += _points;
				GameEngine.Instance.gameInterface.UpdateScoreLabel(GameState.Instance.Score);
				
				GameState.Instance.Gold += _gold;
				GameEngine.Instance.gameInterface.UpdateGoldLabel(GameState.Instance.Gold);
				
				_isDead = true;
				
				GameState.Instance.soundPlayerAlienExplosion.Play();
			}
		}
		

		/// <summary>
		/// The explosion is added both to the sprite list that draws it and to the AlienExplosions
		/// collection.
		/// </summary>
		public void DisplayEnemyExplosion()
		{
			Explosion explosion = new Explosion();
			
			explosion.Position = Position;
			GameEngine.Instance.ExplosionsSpriteList.AddChild(explosion);
			
			GameEngine.Instance.AlienExplosions.Add (explosion);
		}
		
		
		/// <summary>
		/// Shows "+points" in blue, 20 scaled units left of the enemy. Two actions run together on
		/// the label. pt moves it 50 scaled units up over 0.8 seconds and then removes it. fd
		/// lowers alpha to 0.75, 0.5 and 0.25 at 0.2-second steps, so the fade ends at 0.6 seconds,
		/// before the move does. The move target uses the enemy's Position at the moment of the
		/// call.
		/// </summary>
		public void DisplayEnemyPoints()
		{
			Label pointsLabel;
			pointsLabel = new Label("+" + _points, GameEngine.Instance.Font_Map);
			pointsLabel.Color = new Vector4(0.0f, 0.0f, 1.0f, 1.0f);
			pointsLabel.Position = new Vector2(Position.X-20*GameState.Instance.BgScale, Position.Y);
			GameEngine.Instance.EffectsLayer.AddChild(pointsLabel, -1);
			
			Sequence pt = new Sequence();
			pt.Add( new MoveTo(new Vector2(Position.X-20*GameState.Instance.BgScale, Position.Y + 50*GameState.Instance.BgScale), 0.8f) );
			pt.Add( new CallFunc( ( ) => pointsLabel.StopActionByTag(1) ) );
			pt.Add( new CallFunc( ( ) => GameEngine.Instance.EffectsLayer.RemoveChild(pointsLabel, true) ) );
			
			Sequence fd = new Sequence();
			fd.Add( new DelayTime(0.2f) );
        	fd.Add( new CallFunc( ( ) => pointsLabel.Color = new Vector4(0.0f, 0.0f, 1.0f, 0.75f) ) );
			fd.Add( new DelayTime(0.2f) );
        	fd.Add( new CallFunc( ( ) => pointsLabel.Color = new Vector4(0.0f, 0.0f, 1.0f, 0.50f) ) );
			fd.Add( new DelayTime(0.2f) );
        	fd.Add( new CallFunc( ( ) => pointsLabel.Color = new Vector4(0.0f, 0.0f, 1.0f, 0.25f) ) );

			pointsLabel.RunAction(pt);
			pointsLabel.RunAction(fd);
		}
		
		/// <summary>
		/// Same pattern as DisplayEnemyPoints, showing "$gold". It starts 30 scaled units below the
		/// enemy and rises to 30 above, a 60-unit move, so it stays below the points label.
		/// </summary>
		public void DisplayEnemyCashValue()
		{
			Label cashLabel;
			cashLabel = new Label("$" + _gold, GameEngine.Instance.Font_Map);
			cashLabel.Color = new Vector4(0.0f, 0.0f, 1.0f, 1.0f);
			cashLabel.Position = new Vector2(Position.X-20*GameState.Instance.BgScale, Position.Y-30*GameState.Instance.BgScale);
			GameEngine.Instance.EffectsLayer.AddChild(cashLabel, -1);
			
			Sequence ct = new Sequence();
			ct.Add( new MoveTo(new Vector2(Position.X-20*GameState.Instance.BgScale, Position.Y + 30*GameState.Instance.BgScale), 0.8f) );
			ct.Add( new CallFunc( ( ) => cashLabel.StopActionByTag(1) ) );
			ct.Add( new CallFunc( ( ) => GameEngine.Instance.EffectsLayer.RemoveChild(cashLabel, true) ) );
			
			Sequence fd = new Sequence();
			fd.Add( new DelayTime(0.2f) );
        	fd.Add( new CallFunc( ( ) => cashLabel.Color = new Vector4(0.0f, 0.0f, 1.0f, 0.75f) ) );
			fd.Add( new DelayTime(0.2f) );
        	fd.Add( new CallFunc( ( ) => cashLabel.Color = new Vector4(0.0f, 0.0f, 1.0f, 0.50f) ) );
			fd.Add( new DelayTime(0.2f) );
        	fd.Add( new CallFunc( ( ) => cashLabel.Color = new Vector4(0.0f, 0.0f, 1.0f, 0.25f) ) );

			cashLabel.RunAction(ct);
			cashLabel.RunAction(fd);
		}
		
		/// <summary>
		/// The delay is the time until the first callback. FireEnemyBullet unschedules itself, so
		/// each call fires one bullet.
		/// </summary>
		public void FireBullet(float delay)
		{
			Scheduler.Instance.Schedule (this, FireEnemyBullet, delay, false, 0);
		}

    	protected void FireEnemyBullet(float dt)
    	{
			// Unscheduling first stops the interval from firing further bullets.
			Scheduler.Instance.Unschedule(this, FireEnemyBullet);
			EnemyBullet bullet = new EnemyBullet();			
			bullet.Position = new Vector2(Position.X, Position.Y);           
			GameEngine.Instance.World.AddChild(bullet);
			GameEngine.Instance.EnemyBullets.Add (bullet);
		}		
		
		/// <summary>
		/// Score value by type, rising in bands of ten levels. For example, alienBlue gives 100
		/// below level 10, 300 at level 25 and 500 from level 40 on. bigAlien reaches 500 at level
		/// 30 and stays there. The three boss names are fixed regardless of level. Any other name
		/// gives -1, which TakeDamage adds to Score as it is.
		/// </summary>
		protected int enemyPointsValue()
		{
			if (_alienTypeName=="alienGreen" || _alienTypeName=="alienBlue" || _alienTypeName=="alienBrown") {
		       if (GameState.Instance.LevelNumber <10) return 100; 
		       if (GameState.Instance.LevelNumber >=10 && GameState.Instance.LevelNumber <20) return 200;
		       if (GameState.Instance.LevelNumber >=20 && GameState.Instance.LevelNumber <30) return 300;
		       if (GameState.Instance.LevelNumber >=30 && GameState.Instance.LevelNumber <40) return 400;
		       return 500;
			}
			
			else if (_alienTypeName == "UFOA") {
		       if (GameState.Instance.LevelNumber <10) return 200; 
		       if (GameState.Instance.LevelNumber >=10 && GameState.Instance.LevelNumber <20) return 300;
		       if (GameState.Instance.LevelNumber >=20 && GameState.Instance.LevelNumber <30) return 400;
		       if (GameState.Instance.LevelNumber >=30 && GameState.Instance.LevelNumber <40) return 500;
		       return 600;
			}
			
			else if (_alienTypeName == "bigAlien") {
		       if (GameState.Instance.LevelNumber <10) return 200; 
		       if (GameState.Instance.LevelNumber >=10 && GameState.Instance.LevelNumber <20) return 300;
		       if (GameState.Instance.LevelNumber >=20 && GameState.Instance.LevelNumber <30) return 400;
		       if (GameState.Instance.LevelNumber >=30 && GameState.Instance.LevelNumber <40) return 500;
		       return 500;
			}
			
			else if (_alienTypeName == "brownBoss") 
		       return 1000;
			
			else if (_alienTypeName == "greenBoss") 
		       return 2000;
			
			else if (_alienTypeName == "bossBody") 
		       return 3000;
			
			else return -1;
		}
		
		/// <summary>
		/// Gold value by type, with the same ten-level bands as enemyPointsValue but its own
		/// amounts. For example, UFOA gives 20 up to level 19, 60 at level 35 and 80 from level 40.
		/// The common aliens give 10 until level 20. Unknown names give -1.
		/// </summary>
		protected int enemyGoldValue()
		{
			if (_alienTypeName=="alienGreen" || _alienTypeName=="alienBlue" || _alienTypeName=="alienBrown") {
		       if (GameState.Instance.LevelNumber <10) return 10; 
		       if (GameState.Instance.LevelNumber >=10 && GameState.Instance.LevelNumber <20) return 10;
		       if (GameState.Instance.LevelNumber >=20 && GameState.Instance.LevelNumber <30) return 20;
		       if (GameState.Instance.LevelNumber >=30 && GameState.Instance.LevelNumber <40) return 40;
		       return 40;
			}
			
			else if (_alienTypeName == "UFOA") {
		       if (GameState.Instance.LevelNumber <10) return 20; 
		       if (GameState.Instance.LevelNumber >=10 && GameState.Instance.LevelNumber <20) return 20;
		       if (GameState.Instance.LevelNumber >=20 && GameState.Instance.LevelNumber <30) return 30;
		       if (GameState.Instance.LevelNumber >=30 && GameState.Instance.LevelNumber <40) return 60;
		       return 80;
			}
			
			else if (_alienTypeName == "bigAlien") {
		       if (GameState.Instance.LevelNumber <10) return 20; 
		       if (GameState.Instance.LevelNumber >=10 && GameState.Instance.LevelNumber <20) return 30;
		       if (GameState.Instance.LevelNumber >=20 && GameState.Instance.LevelNumber <30) return 40;
		       if (GameState.Instance.LevelNumber >=30 && GameState.Instance.LevelNumber <40) return 100;
		       return 100;
			}
			
			else if (_alienTypeName == "brownBoss") 
		       return 200;
			
			else if (_alienTypeName == "greenBoss") 
		       return 300;
			
			else if (_alienTypeName == "bossBody") 
		       return 400;
			
			else return -1;
		}
	
	}
}
