using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The player's state, reached through Instance(). It is loaded from and saved to PlayerPrefs.
/// </summary>
public class UserProfile
{
	static UserProfile _instance = null;

	public string uid = string.Empty;
	public string fid = string.Empty;
	public bool IsFBLogin;

	public int Level = 1;
	public int Exp;
	public int Gold;
	public int BestScore;
	public int SelectedAnimal;
	// 0 locked, 9 unlocked but not bought, 1-5 owned at that level.
	public int[] AnimalLevel = { 1, 0, 0, 0, 0, 0, 0, 0 };
	public int[] Boost = new int[4];
	public int[] usedBoost = new int[4];
	public int DailyChallengeID;
	public int DailyChallengeProgress;
	public bool confBGM = true;
	public bool confSF = true;

	public string netError;
	public List<RankInfo> rankInfoList = new List<RankInfo>();

	public static UserProfile Instance()
	{
		if (_instance == null)
		{
			_instance = new UserProfile();
			_instance.LoadAllData();
		}
		return _instance;
	}

	public string SelectedAnimalName()
	{
		return GlobalData.Instance().animalName[SelectedAnimal];
	}

	/// <summary>
	/// Marks the boosts the player holds for this run.
	/// </summary>
	public void InitUseBoost()
	{
		for (int i = 0; i < Boost.Length; i++)
		{
			usedBoost[i] = (Boost[i] > 0) ? 1 : 0;
		}
	}

	public void LoadAllData()
	{
		Level = PlayerPrefs.GetInt("Level", 1);
		Exp = PlayerPrefs.GetInt("Exp", 0);
		Gold = PlayerPrefs.GetInt("Gold", 0);
		BestScore = PlayerPrefs.GetInt("BestScore", 0);
		SelectedAnimal = PlayerPrefs.GetInt("SelectedAnimal", 0);
		LoadArray("AnimalLevel", AnimalLevel);
		LoadArray("Boost", Boost);
		DailyChallengeID = PlayerPrefs.GetInt("DailyChallengeID", 0);
		DailyChallengeProgress = PlayerPrefs.GetInt("DailyChallengeProgress", 0);
		confBGM = PlayerPrefs.GetInt("confBGM", 1) == 1;
		confSF = PlayerPrefs.GetInt("confSF", 1) == 1;
	}

	public void SaveAllData()
	{
		PlayerPrefs.SetInt("Level", Level);
		PlayerPrefs.SetInt("Exp", Exp);
		PlayerPrefs.SetInt("Gold", Gold);
		PlayerPrefs.SetInt("BestScore", BestScore);
		PlayerPrefs.SetInt("SelectedAnimal", SelectedAnimal);
		PlayerPrefs.SetString("AnimalLevel", string.Join(",", AnimalLevel));
		PlayerPrefs.SetString("Boost", string.Join(",", Boost));
		PlayerPrefs.SetInt("DailyChallengeID", DailyChallengeID);
		PlayerPrefs.SetInt("DailyChallengeProgress", DailyChallengeProgress);
		PlayerPrefs.SetInt("confBGM", confBGM ? 1 : 0);
		PlayerPrefs.SetInt("confSF", confSF ? 1 : 0);
	}

	void LoadArray(string key, int[] values)
	{
		string saved = PlayerPrefs.GetString(key, string.Empty);
		if (saved.Length == 0)
			return;

		string[] parts = saved.Split(',');
		for (int i = 0; i < values.Length && i < parts.Length; i++)
		{
			values[i] = int.Parse(parts[i]);
		}
	}

	/// <summary>
	/// Adds a run's gold, keeps the best score and adds exp; each nextExp reached raises the level
	/// and sets GlobalData.IsLevelup.
	/// </summary>
	public void SetResult(int score, int gold, int exp)
	{
		int[] nextExp = GlobalData.Instance().nextExp;

		Gold += gold;
		if (score > BestScore)
		{
			BestScore = score;
		}

		GlobalData.IsLevelup = false;
		Exp += exp;
		while (Level < nextExp.Length - 1 && Exp >= nextExp[Level])
		{
			Exp -= nextExp[Level];
			Level++;
			GlobalData.IsLevelup = true;
		}

		SaveAllData();
	}

	/// <summary>
	/// Best score first; entries with equal scores keep their order.
	/// </summary>
	public void SortRankInfo()
	{
		List<RankInfo> sorted = new List<RankInfo>();
		foreach (RankInfo info in rankInfoList)
		{
			int i = 0;
			while (i < sorted.Count && sorted[i].score >= info.score)
			{
				i++;
			}
			sorted.Insert(i, info);
		}
		rankInfoList.Clear();
		rankInfoList.AddRange(sorted);
	}

	public RankInfo GetRankInfo(string fid)
	{
		foreach (RankInfo info in rankInfoList)
		{
			if (info.fid == fid)
				return info;
		}
		return null;
	}

	public exAtlas GetLocalizeAtlas()
	{
		return Resources.Load("LocalizeAtlas_" + GlobalData.GetLocalCode()) as exAtlas;
	}

	// The game has no server call for these: each saves the profile and reports no error.
	public IEnumerator eNetSendBuyCharacter()
	{
		NetSend();
		yield break;
	}

	public IEnumerator eNetSendBuyBoost()
	{
		NetSend();
		yield break;
	}

	public IEnumerator eNetSendUpdateDaily()
	{
		NetSend();
		yield break;
	}

	public void NetSendPurchaseGold(int gold)
	{
		NetSend();
	}

	public void NetSendSelectCharacter()
	{
		NetSend();
	}

	void NetSend()
	{
		SaveAllData();
		netError = null;
	}
}
