using UnityEngine;

/// <summary>
/// Counters the game adds to for achievements, reached through Instance().
/// </summary>
public class AchievementMgr
{
	static AchievementMgr _instance = null;

	public int ateJelly;
	public int ateMagnet;
	public int ateShield;
	public int ateTicket;
	public int bestCombo;
	public int bestStage;
	public int boughtBoost;
	public int crashCount;
	public int fallingDead;
	public int rainbowCount;

	public static AchievementMgr Instance()
	{
		if (_instance == null)
		{
			_instance = new AchievementMgr();
		}
		return _instance;
	}
}
