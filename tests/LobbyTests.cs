// The lobby the host builds: the profile, animals, boosts, gold purchases, the daily reward,
// options, the back key and play, each through its buttons, then the rules they rest on.
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the lobby scene through taps, key presses and elapsed time, then checks its texts, panel
/// positions, saved preferences and profile values. Each test starts from Profile, which resets the
/// device and returns the new profile so the test can fill it before Load builds the lobby. A panel
/// counts as open or closed by its position: open panels sit at 0 or 30, closed ones at -2000 to
/// -4000, and a hidden popup at 2000. The later tests pin the rules behind the buttons: unlock
/// thresholds, prices, the daily challenge wrap and purchases that fail.
/// </summary>
public class LobbyTests
{
	// A fresh device whose profile the test fills before the lobby loads.
	static UserProfile Profile()
	{
		// No scene is loaded yet, so the caller can fill the profile first. Instance builds a new
		// profile because Start cleared the singleton.
		Harness.Start();
		return UserProfile.Instance();
	}

	static UILobby Load()
	{
		Engine.LoadScene("lobby");
		// Two frames let the lobby scripts run their start-up before the test reads the scene.
		Host.Frames(2);
		return Host.Find("UILobby").GetComponent<UILobby>();
	}

	static string Text(string path)
	{
		GameObject go = Host.Find(path);
		TextMesh t = go.GetComponent<TextMesh>();
		// A label is either a TextMesh or an exSpriteFont. Any other object fails here with a null
		// reference.
		return t != null ? t.text : go.GetComponent<exSpriteFont>().text;
	}

	static float Y(string path) { return Host.Find(path).transform.position.y; }

	static float X(string path) { return Host.Find(path).transform.position.x; }

	/// <summary>
	/// The item list index is the animal id, so id 1 is the sheep and id 2 the pig.
	/// </summary>
	static CharacterBar Bar(UILobby lobby, int id) { return lobby.characterList.GetItemList()[id].GetComponent<CharacterBar>(); }

	static void Tap(Component c) { Host.Tap(Host.ScreenPoint(c.gameObject)); }

	/// <summary>
	/// True when the object lies within ±640 by ±360 of the world origin. This tells a shown panel
	/// from one moved out.
	/// </summary>
	static bool OnScreen(string path) { return Mathf.Abs(X(path)) < 640 && Mathf.Abs(Y(path)) < 360; }

	[Fact]
	public void LobbyShowsTheProfileAndPlaysTheBgm()
	{
		UserProfile p = Profile();
		p.Gold = 12345;
		p.Level = 3;
		p.Exp = 150;
		p.Boost = new[] { 1, 2, 3, 4 };
		// Level 1 marks the sheep as owned, so selecting it shows the Sheep portrait.
		p.AnimalLevel[1] = 1;
		p.SelectedAnimal = 1;
		p.DailyChallengeProgress = 100;
		UILobby lobby = Load();
		Assert.Equal("12,345", Text("goldNum"));
		Assert.Equal("3", Text("levelNum"));
		Assert.Equal("25%", Text("expNum"));
		Assert.Equal(0.25f, Host.Find("levelBar/front").transform.localScale.x, 3);
		Assert.Equal("v.1.1.0", Text("TopBar/version"));
		Assert.Equal("1 2 3 4", Text("boostCount0") + " " + Text("boostCount1") + " " + Text("boostCount2") + " " + Text("boostCount3"));
		Assert.Equal("Sheep(Clone)", lobby.characterPortrait.transform.GetChild(0).name);
		Assert.Equal("Eat jellies", Text("mission_title"));
		Assert.Equal("100/100", Text("mission_count"));
		Assert.Equal("200", Text("btn_reward/gold_num"));
		Assert.Equal("trophy", Host.Find("dailyChallenge/icon").GetComponent<exSprite>().GetCurrentElement().name);
		Assert.True(lobby.newItemAvailable.activeSelf);
		Assert.True(lobby.audio.isPlaying);
		Assert.Equal("lobby_bgm", lobby.audio.clip.name);
		Harness.NoErrors();
	}

	[Fact]
	public void CharactersAreListedSelectedBoughtAndUpgraded()
	{
		UserProfile p = Profile();
		// 3000 gold pays 2,000 for the sheep, leaving 1,000. The sheep's first upgrade then costs
		// 500, leaving 500.
		p.Gold = 3000;
		p.Level = 3;
		// At level 3 the sheep is for sale, while the squirrel needs level 10 or a $3.00 payment.
		// The pig is owned at level 2, so two of its five level cells show.
		p.AnimalLevel[2] = 2;
		UILobby lobby = Load();
		Host.Tap("BtnCharacter");
		Host.Seconds(0.5f);
		Assert.Equal(0, Y("characterSelectPanel"));
		Assert.Equal(8, lobby.characterList.GetItemList().Count);
		CharacterBar sheep = Bar(lobby, 1), pig = Bar(lobby, 2), squirrel = Bar(lobby, 3);
		Assert.True(sheep.btnBuy.gameObject.activeSelf);
		Assert.Equal("2,000", sheep.buyNum.text);
		Assert.Equal("Reach level 10", squirrel.unlockText.text);
		Assert.Equal("＄3.00", squirrel.buyNowPrice.text);
		Assert.Equal("76", pig.hpNum.text);
		Assert.Equal(new[] { true, true, false, false, false }, System.Array.ConvertAll(pig.lv_cells, c => c.gameObject.activeSelf));

		Tap(pig.btnSelect);
		Assert.Equal(2, p.SelectedAnimal);
		// The selection is kept both on the profile and in PlayerPrefs.
		Assert.Equal(2, PlayerPrefs.GetInt("SelectedAnimal"));
		Assert.Equal("Pig(Clone)", lobby.characterPortrait.transform.GetChild(0).name);

		Tap(sheep.btnBuy);
		Assert.Equal(1, p.AnimalLevel[1]);
		Assert.Equal("1,000", Text("goldNum"));
		Assert.True(sheep.btnUpgrade.gameObject.activeSelf);
		// After the purchase only the bought bar changes: the sheep's price label hides and the
		// squirrel's stays.
		Assert.False(sheep.buyNum.gameObject.activeInHierarchy);
		Assert.True(squirrel.buyNum.gameObject.activeInHierarchy);
		Assert.Equal("Character purchased.", Text("SuccessBuyMsg/Text"));
		Assert.Equal(0, Y("SuccessBuyMsg"));
		// The success message stays at 0 for one second, then moves out to 2000.
		Host.Seconds(1);
		Assert.Equal(2000, Y("SuccessBuyMsg"));

		Tap(sheep.btnUpgrade);
		Assert.Equal(0, X("characterUpgradePanel"));
		Assert.Equal("500", Text("BtnDoUpgrade/price"));
		Host.Tap("BtnDoUpgrade");
		Assert.Equal(2, p.AnimalLevel[1]);
		Assert.Equal("500", Text("goldNum"));
		Assert.Equal("2", sheep.levelNum.text);
		Host.Tap("BtnUpgradeClose");
		Assert.Equal(-2000, X("characterUpgradePanel"));

		// No payment is set to go through, so the squirrel stays at level 0.
		Tap(squirrel.btnBuyNow);
		Host.Frames(2);
		Assert.Equal(0, p.AnimalLevel[3]);
		Tap(pig.btnUpgrade);
		Assert.Equal(0, X("characterUpgradePanel"));
		Host.Tap("BtnUpgradeClose");
		Host.Tap("BtnClose");
		Host.Seconds(0.5f);
		// Closing the character panel moves it to -3000 and brings the ranking panel back to 0.
		Assert.Equal(-3000, X("characterSelectPanel"));
		Assert.Equal(0, X("lobbyRankPanel"));
		Harness.NoErrors();
	}

	[Fact]
	public void BoostsShowTheirPricesAndAreBought()
	{
		UserProfile p = Profile();
		p.Gold = 2000;
		UILobby lobby = Load();
		// BtnBoost2 opens the buy panel for boost 2. Its three options cost 300, 1,350 and 2,400.
		Host.Tap("BtnBoost2");
		Assert.Equal(30, Y("boostBuyPanel"));
		Assert.Equal(new[] { "300", "1,350", "2,400" }, System.Array.ConvertAll(lobby.boostPrice, f => f.text));
		Assert.Equal("Gold jellies, 5 runs", lobby.boostDesc[1].text);
		Assert.Equal("buy_boost2_2", lobby.boostImg[2].GetCurrentElement().name);
		// BtnBuyBoost2 takes the second option: 2000 - 1350 = 650 gold left, and boost 2 gains 5
		// runs.
		Host.Tap("BtnBuyBoost2");
		Assert.Equal(5, p.Boost[2]);
		Assert.Equal("5", Text("boostCount2"));
		Assert.Equal("650", Text("goldNum"));
		Assert.Equal("Boost purchased.", Text("SuccessBuyMsg/Text"));
		Host.Seconds(1);
		Host.Tap("BtnCloseBoost");
		Assert.Equal(-2000, X("boostBuyPanel"));
		Host.Tap("BtnBoost0");
		Assert.Equal(30, Y("boostBuyPanel"));
		Harness.NoErrors();
	}

	[Fact]
	public void GoldAndStarterPackGoThroughBillingWhichCancels()
	{
		UserProfile p = Profile();
		// Level 5 with IsLevelup set opens the starter pack on load. No payment is set to pass, so
		// billing cancels, no gold is added and starterpack stays 0.
		p.Level = 5;
		GlobalData.IsLevelup = true;
		Load();
		Assert.Equal(0, X("starterPackPanel"));
		Assert.Equal("＄3.00", Text("starterPackPanel/Price"));
		Assert.Equal("＄6.00", Text("starterPackPanel/disPrice"));
		Host.Tap("BtnBuyStarterPack");
		// The cancel reply arrives one frame after the tap.
		Host.Frames(1);
		Assert.Equal("Cancel purchase.", Text("SuccessBuyMsg/Text"));
		Host.Seconds(1);
		Host.Tap("BtnCloseStarterPack");
		Assert.Equal(-4000, X("starterPackPanel"));
		Assert.Equal(0, PlayerPrefs.GetInt("starterpack"));

		Host.Tap("BtnGoldShop");
		Assert.Equal(30, Y("goldPurchasePanel"));
		Assert.Equal("＄3.00 ＄6.00 ＄9.00", Text("goldPurchasePanel/price0") + " " + Text("goldPurchasePanel/price1") + " " + Text("goldPurchasePanel/price2"));
		Host.Tap("BtnBuyGold3");
		Host.Frames(1);
		Assert.Equal("Cancel purchase.", Text("SuccessBuyMsg/Text"));
		Assert.Equal(0, p.Gold);
		Host.Seconds(1);
		Host.Tap("BtnCloseGold");
		Assert.Equal(-4000, X("goldPurchasePanel"));
		Harness.NoErrors();
	}

	[Fact]
	public void DailyRewardAddsGoldMovesOnAndFliesTheEffect()
	{
		UserProfile p = Profile();
		// Challenge 4 at progress 10 is complete. Its reward is 100 gold, and challenge 5 starts
		// at 0 of 5.
		p.DailyChallengeID = 4;
		p.DailyChallengeProgress = 10;
		UILobby lobby = Load();
		Host.Tap("btn_reward");
		Assert.Equal(100, p.Gold);
		Assert.Equal(5, p.DailyChallengeID);
		Assert.Equal(0, p.DailyChallengeProgress);
		Assert.Equal("0/5", Text("mission_count"));
		Assert.False(Host.Find("btn_reward").activeSelf);
		// The gold effect flies from the reward button to the gold counter. After 0.4 s it is
		// within 5 units left of the counter, and after 1.4 s it is destroyed.
		GameObject eff = Host.Find("eff_gold(Clone)");
		Host.Seconds(0.4f);
		Assert.InRange(eff.transform.position.x - lobby.goldNum.transform.position.x, -5, 0);
		Host.Seconds(1);
		// A destroyed Unity object compares as false, so this checks that the effect was removed.
		Assert.False(eff);
		Harness.NoErrors();
	}

	[Fact]
	public void OptionsToggleMusicAndSoundAndSave()
	{
		UserProfile p = Profile();
		UILobby lobby = Load();
		Host.Tap("BtnOption");
		Assert.Equal(0, Y("configPanel"));
		Host.Tap("BtnBGM");
		// Turning music off stops the lobby audio at once. Turning it on again restarts it and
		// sets confBGM.
		Assert.False(lobby.audio.isPlaying);
		Host.Tap("BtnSF");
		Host.Tap("BtnOptionClose");
		Assert.Equal(-3000, Y("configPanel"));
		// Both settings are saved when the panel closes, with 0 meaning off.
		Assert.Equal(0, PlayerPrefs.GetInt("confBGM"));
		Assert.Equal(0, PlayerPrefs.GetInt("confSF"));
		Host.Tap("BtnOption");
		Host.Tap("BtnBGM");
		Assert.True(lobby.audio.isPlaying && p.confBGM);
		Harness.NoErrors();
	}

	[Fact]
	public void BackKeyClosesPanelsThenAsksToExit()
	{
		UserProfile p = Profile();
		p.Level = 5;
		GlobalData.IsLevelup = true;
		// starterpack 1 keeps the starter pack from opening on load, even though level 5 and
		// IsLevelup would show it.
		PlayerPrefs.SetInt("starterpack", 1);
		UILobby lobby = Load();
		Assert.Equal(0, PlayerPrefs.GetInt("marketreview"));
		// A review reply of ok pays 2000 gold and sets marketreview to 1.
		lobby.SendMessage("cbReviewRequest", "{\"result\":\"ok\"}");
		Assert.Equal(2000, p.Gold);
		Assert.Equal(1, PlayerPrefs.GetInt("marketreview"));

		Host.Tap("BtnBoost1");
		// The first Escape closes the open boost panel. With nothing open, the next Escape shows
		// the exit prompt, moves the ranking panel off screen and asks the ad plugin for a
		// rectangle view.
		Host.Key(KeyCode.Escape);
		Assert.Equal(-2000, X("boostBuyPanel"));
		Host.Key(KeyCode.Escape);
		Assert.True(OnScreen("ExitGameMsg"));
		Assert.False(OnScreen("lobbyRankPanel"));
		Assert.Contains("ShowRectView", AdMobPlugin.calls);
		Host.Tap("btnNo");
		Assert.False(Host.Find("ExitGameMsg").activeSelf);
		Assert.Equal(0, X("lobbyRankPanel"));
		Host.Key(KeyCode.Escape);
		// The more-games panel opens a store search. btnOk quits after a short delay, so the test
		// waits 0.5 s.
		Host.Tap("MoreGamePanel");
		Assert.Contains("market://search?q=Evrador", UnityPlayer.currentActivity.opened);
		Host.Tap("btnOk");
		Host.Seconds(0.5f);
		Assert.True(Engine.quitRequested);
		Harness.NoErrors();
	}

	[Fact]
	public void PlaySpendsTheHeldBoostsAndLoadsTheGame()
	{
		UserProfile p = Profile();
		// Play spends one of each held boost: {1,3,0,2} gives used {1,1,0,1} and leaves {0,2,0,2}.
		// A boost at 0 is skipped.
		p.Boost = new[] { 1, 3, 0, 2 };
		Load();
		Host.Tap("BtnPlay");
		Assert.Equal(new[] { 1, 1, 0, 1 }, p.usedBoost);
		Assert.Equal(new[] { 0, 2, 0, 2 }, p.Boost);
		Assert.Equal("loading", Engine.sceneName);
		// Play goes through the loading scene, which opens the scene named in LoadNextScene.
		Assert.Equal("scene00", GlobalData.LoadNextScene);
		Harness.NoErrors();
	}

	[Fact]
	public void PopupsHolderShowsAndHidesItsPopupsAndLocksThePanelUnder()
	{
		Profile();
		UILobby lobby = Load();
		EtcPopupMsg popups = lobby.etcPopupMsg.GetComponent<EtcPopupMsg>();
		// The popup is opened over the ranking panel. That panel ignores taps such as BtnOption
		// until the popup closes.
		popups.OpenNotEnoghGoldMsg(lobby.lobbyRankPanel);
		Assert.Equal(0, Y("NotEnoughGoldMsg"));
		Host.Tap("BtnOption");
		Assert.Equal(-3000, Y("configPanel"));
		// SendMessage calls the close handler by name, as the popup's button would.
		popups.SendMessage("OnBtnCloseNotEnoughGoldMsg", null);
		Assert.Equal(2000, Y("NotEnoughGoldMsg"));
		Host.Tap("BtnOption");
		Assert.Equal(0, Y("configPanel"));

		// Opened over the config panel at z -200, the popup shows in front. While it is up,
		// BtnOptionClose does nothing; after one second it hides and the panel closes normally.
		popups.OpenSuccessBuyMsg(lobby.configPanel, "Done");
		Assert.Equal("Done", Host.Find("SuccessBuyMsg/Text").GetComponent<exSpriteFont>().text);
		Assert.Equal(-200, Host.Find("SuccessBuyMsg").transform.position.z);
		Host.Tap("BtnOptionClose");
		Assert.Equal(0, Y("configPanel"));
		Host.Seconds(1);
		Assert.Equal(2000, Y("SuccessBuyMsg"));
		Host.Tap("BtnOptionClose");
		Assert.Equal(-3000, Y("configPanel"));

		popups.OpenNetworkErrorMsg(lobby.lobbyRankPanel);
		popups.OpenDisconnectNetworkMsg(lobby.lobbyRankPanel);
		// Adding the two positions checks both popups at once: 0 when both are open, 4000 when
		// both have moved out.
		Assert.Equal(0, Y("NetworkErrorMsg") + Y("DisconnectNetworkMsg"));
		popups.SendMessage("OnBtnCloseNetworkErrorMsg", null);
		popups.SendMessage("OnBtnCloseDisconnectNetworkMsg", null);
		Assert.Equal(4000, Y("NetworkErrorMsg") + Y("DisconnectNetworkMsg"));
		popups.OpenNetworkLoadingMsg(lobby.lobbyRankPanel);
		Host.Frames(3);
		// The loading icon turns every frame, so after three frames it has left its starting
		// rotation.
		Assert.NotEqual(Quaternion.identity, Host.Find("NetworkLoadingMsg/icon").transform.rotation);
		popups.CloseNetworkLoadingMsg();
		// Closing deactivates this popup instead of moving it, and unlocks the ranking panel
		// again.
		Assert.False(Host.Find("NetworkLoadingMsg").activeSelf);
		Host.Tap("BtnOption");
		Assert.Equal(0, Y("configPanel"));
		Harness.NoErrors();
	}

	// Rules

	[Fact]
	public void AnimalsUnlockAtTheirThresholds()
	{
		UserProfile p = Profile();
		// Level 9 and a best score of 699,999 open only the sheep. A value of 9 marks an animal
		// for sale, and 0 a locked one.
		p.Level = 9;
		p.BestScore = 699999;
		Load();
		Assert.Equal(new[] { 1, 9, 0, 0, 0, 0, 0, 0 }, p.AnimalLevel);

		p = Profile();
		p.Level = 25;
		p.BestScore = 1500000;
		p.AnimalLevel = new[] { 5, 5, 0, 0, 0, 0, 0, 0 };
		// Level 25, a best score of 1,500,000 and a remembered Google sign-in open the other six
		// animals. The two owned at 5 keep their level.
		PlayerPrefs.SetInt("google_login", 1);
		Load();
		Assert.Equal(new[] { 5, 5, 9, 9, 9, 9, 9, 9 }, p.AnimalLevel);
		Harness.NoErrors();
	}

	[Fact]
	public void UpgradingASecondAnimalToFiveUnlocksThePanda()
	{
		UserProfile p = Profile();
		p.Gold = 2000;
		// Upgrading the sheep from 4 to 5 gives a second animal at 5. This puts the panda (id 4)
		// up for sale and shows the max-level bar.
		p.AnimalLevel = new[] { 5, 4, 0, 0, 0, 0, 0, 0 };
		UILobby lobby = Load();
		Host.Tap("BtnCharacter");
		Host.Seconds(0.5f);
		Tap(Bar(lobby, 1).btnUpgrade);
		Host.Tap("BtnDoUpgrade");
		Assert.Equal(9, p.AnimalLevel[4]);
		Assert.True(Bar(lobby, 4).btnBuy.gameObject.activeSelf);
		Assert.True(Host.Find("characterUpgradePanel/maxLevelBar").activeSelf);
		Harness.NoErrors();
	}

	[Fact]
	public void TooLittleGoldOpensTheNotEnoughPopupAndBuysNothing()
	{
		UserProfile p = Profile();
		p.Level = 3;
		// 1999 is one short of the sheep's 2,000, and 499 one short of the 500 upgrade. Each tap
		// opens the popup and changes nothing.
		p.Gold = 1999;
		UILobby lobby = Load();
		Host.Tap("BtnCharacter");
		Host.Seconds(0.5f);
		Tap(Bar(lobby, 1).btnBuy);
		Assert.Equal(0, Y("NotEnoughGoldMsg"));
		Assert.Equal(9, p.AnimalLevel[1]);
		Host.Tap("BtnCloseNotEnough");
		Tap(Bar(lobby, 0).btnUpgrade);
		// Gold is lowered after the upgrade panel opens, so the price is checked when the buy
		// button is tapped.
		p.Gold = 499;
		Host.Tap("BtnDoUpgrade");
		Assert.Equal(0, Y("NotEnoughGoldMsg"));
		Assert.Equal(1, p.AnimalLevel[0]);
		// From the popup, the shop opens at z -400, in front of the upgrade panel.
		Host.Tap("BtnGoToShop");
		Assert.Equal(30, Y("goldPurchasePanel"));
		Assert.Equal(-400, Host.Find("goldPurchasePanel").transform.position.z);
		Host.Tap("BtnCloseGold");
		Host.Tap("BtnUpgradeClose");
		Host.Tap("BtnClose");
		Host.Seconds(0.5f);

		Host.Tap("BtnBoost0");
		p.Gold = 299;
		// 299 is one short of the 300 single boost. Exactly 300 buys it and leaves 0.
		Host.Tap("BtnBuyBoost1");
		Assert.Equal(0, Y("NotEnoughGoldMsg"));
		Assert.Equal(0, p.Boost[0]);
		Host.Tap("BtnCloseNotEnough");
		p.Gold = 300;
		Host.Tap("BtnBuyBoost1");
		Assert.Equal(1, p.Boost[0]);
		Assert.Equal(0, p.Gold);
		Harness.NoErrors();
	}

	[Fact]
	public void DailyChallengeWrapsBackEightAtTheCount()
	{
		UserProfile p = Profile();
		// Moving past the last id, Count - 1, lands on Count - 8 rather than Count. The new id is
		// saved in PlayerPrefs, and its goal is again 1000.
		p.DailyChallengeID = GlobalData.DailyChallengeCount - 1;
		p.DailyChallengeProgress = 1000;
		Load();
		Assert.Equal("1000/1000", Text("mission_count"));
		Host.Tap("btn_reward");
		Assert.Equal(2000, p.Gold);
		Assert.Equal(GlobalData.DailyChallengeCount - 8, p.DailyChallengeID);
		Assert.Equal(GlobalData.DailyChallengeCount - 8, PlayerPrefs.GetInt("DailyChallengeID"));
		Assert.Equal("0/1000", Text("mission_count"));
		Harness.NoErrors();
	}

	[Fact]
	public void PaidPurchasesAddTheirGoldOrAnimal()
	{
		UserProfile p = Profile();
		UILobby lobby = Load();
		Host.Tap("BtnGold");
		// payNext makes the next billing call succeed. BtnBuyGold2 then adds 21000 gold to a
		// profile that starts at 0.
		UnityPlayer.currentActivity.payNext = true;
		Host.Tap("BtnBuyGold2");
		Assert.Equal(21000, p.Gold);
		Assert.Equal("Gold purchased.", Text("SuccessBuyMsg/Text"));
		Host.Seconds(1);
		Host.Tap("BtnCloseGold");
		Host.Tap("BtnCharacter");
		Host.Seconds(0.5f);
		UnityPlayer.currentActivity.payNext = true;
		// A paid animal comes in at level 1 and can be selected at once.
		Tap(Bar(lobby, 3).btnBuyNow);
		Assert.Equal(1, p.AnimalLevel[3]);
		Assert.True(Bar(lobby, 3).btnSelect.gameObject.activeSelf);
		Harness.NoErrors();
	}
}
