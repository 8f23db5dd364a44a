/*
 * Declares two plain value structs: one holding a single string setting, and one holding a
 * player's progress such as score, gold, level numbers, lives, four tank add-on flags and upgrade
 * levels. Being structs, they are copied whole on assignment.
 */
using System.Xml.Serialization;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace EarthAssault
{
	public struct SettingsData
	{
		public string Data01;
	}
	
	public struct SaveGameData
	{
		public int Score;
		public int Gold;
		public int LevelNumber;
		public int BgLevelNumber;
		public int Lives;
		public bool TankAddOn01;
		public bool TankAddOn02;
		public bool TankAddOn03;
		public bool TankAddOn04;
		public int MaxRegularBullets;
		public float GunPowerLevel;
		public int FiringRateLevel;
		public int AddOnsLevel;
		public bool GoToUpgrades;
	}
}
