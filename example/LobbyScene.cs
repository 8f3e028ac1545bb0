// The lobby ("lobby"): the profile's top bar, the rank panel (the Google Play ranking, or the
// Facebook one with --facebook), the character list and upgrade panel, the boost, gold, starter
// pack and option panels and the popups holder; and the prefabs and Resources only it loads.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Register builds the atlas, textures, bar prefabs and gold effect once, and Lobby builds the
/// scene on each load. Lobby's buttons are collected in toLobby while they are made and are pointed
/// at UILobby only once it exists at the end.
/// </summary>
public static class LobbyScene
{
	/// <summary>
	/// This one atlas serves all lobby art. Border always uses its element 0, panel.
	/// </summary>
	static exAtlas atlas;
	static GameObject rankBar, characterBar, inviteBar;
	/// <summary>
	/// This list is static and is cleared at the start of each Lobby build, so it only holds the
	/// buttons of the latest build.
	/// </summary>
	static readonly List<ezButton> toLobby = new List<ezButton>();

	public static void Register()
	{
		List<string> names = new List<string> { "panel", "gauge", "gold", "badge", "lv_cell", "loading", "trophy", "trophy1",
			"btn_upgrade_0", "btn_upgrade_1", "character_0", "character_1", "lobby_rank_0", "lobby_rank_1", "lobby_rank_2",
			"lobby_ranking_0", "lobby_ranking_1" };
		// This adds buy_boost0_0 to buy_boost3_2, where i / 3 picks the boost and i % 3 the pack.
		// For example, i = 7 gives buy_boost2_1, and the atlas ends with 29 elements.
		for (int i = 0; i < 12; i++) names.Add("buy_boost" + i / 3 + "_" + i % 3);
		atlas = Build.Atlas("LobbyAtlas", 64, 64, names.ToArray());
		foreach (string tex in new[] { "gp_pic", "lobby_picture", "line_pic" }) Resources.Register(tex, Build.Blank(tex));
		// This picks index 2, gold, by number rather than name, so reordering the names list
		// changes this sprite.
		Resources.Register("eff_gold", Build.Prefab("eff_gold", go => go.AddComponent<exSprite>().SetSprite(atlas, 2)));
		rankBar = Build.Prefab("RankBar", RankBarPrefab);
		characterBar = Build.Prefab("CharacterBar", CharacterBarPrefab);
		// The invite bar is 560 x 90 like a rank bar. Its button is made with Build.Button and a
		// null target, not with Btn, so the end of Lobby does not wire it to UILobby.
		inviteBar = Build.Prefab("InviteBar", go =>
		{
			Border(go, 560, 90);
			Build.Text("Text", go.transform, 150, -45, "Invite your friends");
			Build.Button("BtnInvite", go.transform, 420, -45, null, "OnBtnInvite", 160, 60);
		});
		// Lobby uses the atlas and the three bar prefabs set above.
		Engine.RegisterScene("lobby", Lobby);
	}

	static exSpriteBorder Border(GameObject go, float w, float h)
	{
		exSpriteBorder b = go.AddComponent<exSpriteBorder>();
		// A fresh exGUIBorder with atlas element 0. The width and height are set afterwards in
		// world units.
		b.SetBorder(new exGUIBorder(), atlas, 0);
		b.width = w;
		b.height = h;
		return b;
	}

	static exSprite Sprite(string name, Transform parent, string element, float x = 0, float y = 0)
	{
		return Build.Sprite(name, parent, atlas, element, x, y);
	}

	// A button wired to UILobby, which the builder makes last.
	static ezButton Btn(string name, Transform parent, float x, float y, string method, float w = 120, float h = 60)
	{
		// The target stays null for now. Lobby later sets scriptWithMethodToInvoke on every button
		// collected here.
		ezButton b = Build.Button(name, parent, x, y, null, method, w, h);
		toLobby.Add(b);
		return b;
	}

	static Transform Panel(string name, float x, float y, float z)
	{
		GameObject go = Build.Obj(name, null, x, y, z);
		// A full panel is a 1100 x 560 border. Callers place it off screen by x or y.
		Border(go, 1100, 560);
		return go.transform;
	}

	// Bars are laid out from their top left corner, as exScrollView places them.
	static void RankBarPrefab(GameObject go)
	{
		RankBar bar = go.AddComponent<RankBar>();
		Transform t = go.transform;
		Border(go, 560, 90);
		// rankPanel holds two empty borders.
		bar.rankPanel = new[] { new exGUIBorder(), new exGUIBorder() };
		bar.rankMark = Sprite("rankMark", t, "lobby_rank_0", 40, -45);
		// This makes its own rank_num digits atlas each time the prefab is filled. The number is
		// anchored bottom centre, 15 below the rank mark.
		bar.rankNum = Build.Number("rankNum", t, 40, -60, Build.Digits("rank_num", 24, 32), "rank_num", false, exPlane.Anchor.BotCenter);
		bar.pic = Build.Obj("pic", t, 120, -45);
		// pic gets only a MeshRenderer here.
		bar.pic.AddComponent<MeshRenderer>();
		bar.nameText = Build.Text("name", t, 180, -30);
		bar.levelNum = Build.Font("level", t, 180, -65);
		bar.scoreNum = Build.Font("score", t, 440, -45);
	}

	static void CharacterBarPrefab(GameObject go)
	{
		CharacterBar bar = go.AddComponent<CharacterBar>();
		Transform t = go.transform;
		Border(go, 300, 480);
		// Child positions run downward from the top-left corner, from the name at -30 to the
		// buttons at -435 on a 300 x 480 border.
		bar.frames = new[] { new exGUIBorder(), new exGUIBorder() };
		bar.animalName = Build.Text("name", t, 150, -30);
		bar.unlockBar = Build.Obj("unlockBar", t, 150, -100);
		bar.unlockText = Build.Text("unlockText", bar.unlockBar.transform, 0, 0);
		bar.ability = Build.Text("ability", t, 150, -260);
		bar.hpNum = Build.Font("hp", t, 80, -295);
		bar.levelNum = Build.Font("level", t, 220, -295);
		bar.lv_cells = new exSprite[5];
		// Five level cells 50 units apart, from x 50 to 250 at y -335.
		for (int i = 0; i < 5; i++) bar.lv_cells[i] = Sprite("lv" + i, t, "lv_cell", 50 + 50 * i, -335);
		bar.buy_deco = Sprite("buy_deco", t, "gold", 90, -375);
		bar.buyNum = Build.Font("price", bar.buy_deco.transform, 90, 0);
		// btnBuy and btnBuyNow share one spot, and btnSelect and btnSelected nearly share another,
		// 5 units apart. All of them call methods on the CharacterBar itself, not on UILobby.
		bar.btnBuy = Build.Button("btnBuy", t, 150, -435, bar, "OnBtnBuy", 200, 60);
		bar.btnBuyNow = Build.Button("btnBuyNow", t, 150, -435, bar, "OnBtnBuyNow", 200, 60);
		bar.buyNowPrice = Build.Text("cash", bar.btnBuyNow.transform, 0, 0);
		bar.btnSelect = Build.Button("btnSelect", t, 80, -435, bar, "OnBtnSelect");
		bar.btnSelected = Build.Button("btnSelected", t, 80, -440, bar, "OnBtnSelect");
		bar.btnUpgrade = Build.Button("btnUpgrade", t, 220, -435, bar, "OnBtnUpgrade");
		Sprite("icon", bar.btnUpgrade.transform, "btn_upgrade_0");
	}

	static exScrollView List(string name, Transform parent, float x, float y, float w, float h, Camera cam)
	{
		// The scroll view and its w x h clipping share one object at z -3. The scroll view reads
		// input through cam.
		GameObject go = Build.Obj(name, parent, x, y, -3);
		exClipping clip = go.AddComponent<exClipping>();
		clip.width = w;
		clip.height = h;
		exScrollView list = go.AddComponent<exScrollView>();
		list.cam = cam;
		return list;
	}

	static void Lobby()
	{
		// This drops the buttons of a previous build, so only this scene's buttons are wired at
		// the end.
		toLobby.Clear();
		Build.Camera("Main Camera", 360);
		Camera cam2 = Build.Camera("Camera2", 360);
		// Camera2 has the same half-height of 360. It carries viewport, and both scroll lists use
		// it.
		cam2.gameObject.AddComponent<viewport>();

		// The top bar: level, exp gauge, gold and its two shop buttons, version.
		Transform top = Build.Obj("TopBar", null, 0, 330).transform;
		GameObject levelBar = Build.Obj("levelBar", top, -480, 0);
		Sprite("back", levelBar.transform, "gauge");
		// The back and front of the level gauge both use the gauge element.
		Sprite("front", levelBar.transform, "gauge");
		exSpriteFont levelNum = Build.Font("levelNum", top, -600, 0);
		exSpriteFont expNum = Build.Font("expNum", top, -380, 0);
		GameObject goldBar = Build.Obj("goldBar", top, -150, 0);
		exSpriteFont goldNum = Build.Font("goldNum", goldBar.transform, 0, 0);
		// Both buttons open the gold purchase panel. One covers the gold number at 200 x 50, and
		// the other sits at x 100 on the top bar.
		ezButton[] btnBuyGold = { Btn("BtnGold", goldBar.transform, 0, 0, "OnBtnOpenGoldPurchasePanel", 200, 50),
			Btn("BtnGoldShop", top, 100, 0, "OnBtnOpenGoldPurchasePanel", 120, 50) };
		TextMesh version = Build.Text("version", top, 560, 10);

		// The lobby's own panel: portrait, character and boost buttons, daily challenge, play,
		// options and the ranking.
		GameObject rankPanel = Build.Obj("lobbyRankPanel");
		Transform lp = rankPanel.transform;
		GameObject portrait = Build.Obj("characterPortrait", lp, 0, -180);
		Btn("BtnCharacter", lp, -284, -50, "OnBtnCharacter", 200, 60);
		GameObject badge = Sprite("newItemAvailable", lp, "badge", -170, -30).gameObject;
		exSpriteFont[] boostCount = new exSpriteFont[4];
		for (int i = 0; i < 4; i++)
		{
			// Four boost buttons 120 units apart, from x -580 to -220, call OnBtnBoost0 to
			// OnBtnBoost3. Each has its count font 55 units below.
			Btn("BtnBoost" + i, lp, -580 + 120 * i, -160, "OnBtnBoost" + i, 100, 80);
			boostCount[i] = Build.Font("boostCount" + i, lp, -580 + 120 * i, -215);
		}
		Btn("BtnPlay", lp, -300, -290, "OnBtnPlay", 240, 80);
		Btn("BtnOption", lp, -590, 260, "OnBtnOption", 80, 60);
		GameObject daily = Build.Obj("dailyChallenge", lp, -380, 230);
		// The daily challenge has its own AudioSource holding the reward clip.
		daily.AddComponent<AudioSource>().clip = new AudioClip { name = "reward" };
		Build.Text("mission_title", daily.transform, 0, 40);
		Build.Font("mission_count", daily.transform, 0, 0);
		Sprite("icon", daily.transform, "trophy1", -140, 0);
		// The reward button's gold number is a child of the button, at the button's origin.
		Build.Font("gold_num", Btn("btn_reward", daily.transform, 150, -10, "OnBtnDailyChallengeReward").transform, 0, 0);

		bool fb = GlobalData.useFacebook;
		GameObject rankGo = Build.Obj(fb ? "UIFacebookRank" : "UIGoogleRank", lp);
		Transform rt = rankGo.transform;
		// The first branch is cast to MonoBehaviour so both branches share one type. Through
		// dynamic, every rank.x assignment below is bound against the component's actual type at
		// run time, so a member missing on that type throws a binder exception only when that line
		// runs.
		dynamic rank = fb ? (MonoBehaviour)rankGo.AddComponent<UIFacebookRank>() : rankGo.AddComponent<UIGoogleRank>();
		// A vertical list of 560 x 470, matching the 560-wide rank bars, seen through Camera2.
		exScrollView rankList = List("rankList", rt, 40, 270, 560, 470, cam2);
		rankList.scrollType = exScrollView.SCROLLTYPE.vert;
		rank.prefabRankBar = rankBar;
		rank.rankList = rankList;
		rank.inviteBar = inviteBar;
		rank.scrollCamera = cam2;
		GameObject loading = Sprite("loadingIcon", rt, "loading", 320, 40).gameObject;
		// The loading icon starts hidden.
		loading.SetActive(false);
		rank.loadingIcon = loading;
		GameObject best = Build.Obj("BestScorePanel", rt, 320, 150);
		Build.Text("title", best.transform, 0, 0, "BEST SCORE");
		rank.bestScoreFont = Build.Font("bestScore", best.transform, 0, -40);
		rank.BestScorePanel = best;
		GameObject login = Build.Obj("FBLoginPanel", rt, 320, 20);
		rank.FBLoginPanel = login;
		// These login and logout buttons target the rank component directly, not UILobby.
		if (fb)
		{
			Build.Text("Text", login.transform, 0, 0, "Log in with Facebook to rank with your friends");
			Build.Button("BtnFBLogin", login.transform, -120, -300, rankGo.GetComponent<UIFacebookRank>(), "OnBtnLogin", 200, 60);
			rank.FBLogoutButton = Build.Button("BtnFBLogout", rt, 480, -280, rankGo.GetComponent<UIFacebookRank>(), "Logout").gameObject;
		}
		else
		{
			UIGoogleRank g = rankGo.GetComponent<UIGoogleRank>();
			Build.Text("Text", login.transform, 0, 0, "Sign in to Google Play to see the ranking");
			// In this branch FBLogoutButton is an empty object, so the field is still filled.
			rank.FBLogoutButton = Build.Obj("FBLogoutButton", rt);
			// Four buttons 140 units apart along y -280, each calling a method on the rank
			// component.
			g.gplusLoginIcon = Build.Button("BtnGoogleSignIn", rt, 120, -280, g, "OnBtnGooglePlusLogin").gameObject;
			g.gplusLeaderboardIcon = Build.Button("BtnLeaderBoard", rt, 260, -280, g, "OnBtnLeaderBoard").gameObject;
			g.gplusAchievementIcon = Build.Button("BtnAchievement", rt, 400, -280, g, "OnBtnAchievement").gameObject;
			g.gplusLogoutButton = Build.Button("BtnGoogleLogout", rt, 540, -280, g, "OnBtnLogout").gameObject;
			g.gplusGameCenterLogo = Sprite("gameCenterLogo", rt, "panel", 10, -280).gameObject;
		}

		// The character list (its Start runs before UILobby's, which fills it).
		Transform cs = Build.Obj("characterSelectPanel", null, -3000, 0).transform;
		// A 1260 x 620 border under a panel 3000 units left. The close button sits near its top
		// right.
		Transform bg = Border(Build.Obj("bg", cs), 1260, 620).transform;
		Sprite("leftTop", bg, "panel");
		Sprite("rightBottom", bg, "panel");
		Btn("BtnClose", bg, 583, 270, "OnBtnCloseCharacter", 80, 60);
		exScrollView characterList = List("characterList", cs, -623, 242, 1240, 480, cam2);
		// This sets a margin of 10 on the list's x axis.
		characterList.Margin = new Vector2(10, 0);

		Transform up = Panel("characterUpgradePanel", -2000, 0, -200);
		CharacterUpgradePanel upgrade = up.gameObject.AddComponent<CharacterUpgradePanel>();
		upgrade.char_name = Build.Text("name", up, -300, 220);
		upgrade.portrait = Build.Obj("portrait", up, -300, 60);
		upgrade.desc_text = Build.Text("desc", up, -300, -150).gameObject;
		upgrade.levelNum = Build.Font("level", up, 100, 220);
		upgrade.levelCells = new exSprite[5];
		for (int i = 0; i < 5; i++) upgrade.levelCells[i] = Sprite("lv" + i, up, "lv_cell", 60 + 50 * i, 170);
		upgrade.currentHp = Build.Font("hp", up, 60, 100);
		upgrade.nextHp = Build.Font("nextHp", up, 300, 100);
		upgrade.currentAbility = Build.Text("ability", up, 60, 40);
		upgrade.nextAbility = Build.Text("nextAbility", up, 300, 40);
		upgrade.unlock_text = Build.Text("unlock", up, 150, -40);
		// BtnDoUpgrade goes to UILobby through Btn. The buy-now and buy buttons at the same spot
		// call CharacterUpgradePanel itself, and maxLevelBar shares that spot too.
		upgrade.btnUpgrade = Btn("BtnDoUpgrade", up, 150, -200, "OnBtnCharacterUpgrade", 200, 70).gameObject;
		upgrade.upgradePriceNum = Build.Font("price", upgrade.btnUpgrade.transform, 0, 0);
		upgrade.btnBuyNow = Build.Button("BtnUpgradeBuyNow", up, 150, -200, upgrade, "OnBtnBuyNow", 200, 70).gameObject;
		Build.Text("price", upgrade.btnBuyNow.transform, 0, 0);
		upgrade.btnBuy = Build.Button("BtnUpgradeBuy", up, 150, -200, upgrade, "OnBtnBuy", 200, 70).gameObject;
		upgrade.buyPriceNum = Build.Font("price", upgrade.btnBuy.transform, 0, 0);
		upgrade.maxLevelBar = Build.Text("maxLevelBar", up, 150, -200, "MAX LEVEL").gameObject;
		// The close button calls CloseCharacterUpgradePanel on UILobby.
		Btn("BtnUpgradeClose", up, 480, 230, "CloseCharacterUpgradePanel", 80, 60);

		// Boosts: 1, 5 and 10 of the chosen one.
		Transform boost = Panel("boostBuyPanel", -2000, 0, -100);
		exSprite[] boostImg = new exSprite[3];
		exSpriteFont[] boostPrice = new exSpriteFont[3];
		TextMesh[] boostDesc = new TextMesh[3];
		TextMesh[] goldPrice = new TextMesh[3];
		// The gold panel sits 4000 units left, farther out than the boost panel at -2000. Both lay
		// out three columns at x -320, 0 and 320.
		Transform gold = Panel("goldPurchasePanel", -4000, 0, -100);
		for (int i = 0; i < 3; i++)
		{
			// The images start showing the packs of the first boost, buy_boost0_0 to buy_boost0_2.
			boostImg[i] = Sprite("img" + i, boost, "buy_boost0_" + i, -320 + 320 * i, 80);
			boostPrice[i] = Build.Font("price" + i, boost, -320 + 320 * i, -30);
			boostDesc[i] = Build.Text("desc" + i, boost, -320 + 320 * i, -80);
			// Buttons and methods are numbered 1 to 3 while i runs 0 to 2. For example, i = 2
			// gives BtnBuyBoost3 calling BtnBuyBoost3. The boost methods have no On prefix, unlike
			// the gold ones.
			Btn("BtnBuyBoost" + (i + 1), boost, -320 + 320 * i, -160, "BtnBuyBoost" + (i + 1), 200, 70);
			// GlobalData's goldPurchaseDesc needs at least three entries, or this indexing throws.
			Build.Text("desc" + i, gold, -320 + 320 * i, 40, GlobalData.Instance().goldPurchaseDesc[i]);
			goldPrice[i] = Build.Text("price" + i, gold, -320 + 320 * i, -60);
			Btn("BtnBuyGold" + (i + 1), gold, -320 + 320 * i, -160, "OnBtnBuyGold" + (i + 1), 200, 70);
		}
		Btn("BtnCloseBoost", boost, 480, 220, "CloseBoostBuyPanel", 80, 60);
		Btn("BtnCloseGold", gold, 480, 220, "CloseGoldPurchasePanel", 80, 60);

		// The starter pack panel shares x -4000 with the gold panel.
		Transform starter = Panel("starterPackPanel", -4000, 0, -100);
		Build.Text("Text", starter, 0, 120, "Starter pack: 10,000 gold and the Pig");
		Build.Text("Price", starter, 0, 0);
		Build.Text("disPrice", starter, 0, -50);
		Btn("BtnBuyStarterPack", starter, 0, -160, "OnBtnBuyStarterPack", 200, 70);
		Btn("BtnCloseStarterPack", starter, 480, 220, "OnBtnCloseStarterPack", 80, 60);

		// The option panel waits 3000 units below. Its two toggle buttons are kept so UILobby can
		// reach them.
		Transform config = Panel("configPanel", 0, -3000, -100);
		Build.Text("bgm", config, -150, 80, "BGM");
		Build.Text("sf", config, 150, 80, "Sound");
		ezButton btnBGM = Btn("BtnBGM", config, -150, 0, "OnBtnBGM");
		ezButton btnSF = Btn("BtnSF", config, 150, 0, "OnBtnSF");
		Btn("BtnOptionClose", config, 480, 220, "OnBtnOptionClose", 80, 60);

		// The popups holder: hidden popups wait above the screen.
		GameObject popups = Build.Obj("EtcPopupMsg");
		popups.AddComponent<EtcPopupMsg>();
		Transform p = popups.transform;
		// Each popup waits 2000 units above, and msg is reused for each popup in turn.
		Transform msg = Build.Obj("NotEnoughGoldMsg", p, 0, 2000).transform;
		Build.Text("Text", msg, 0, 40, "Not enough gold.");
		Btn("BtnGoToShop", msg, -120, -80, "OnBtnOpenGoldPurchasePanel");
		Btn("BtnCloseNotEnough", msg, 120, -80, "OnBtnCloseNotEnoughGoldMsg");
		// The success text object carries both a TextMesh and an exSpriteFont.
		Build.Text("Text", Build.Obj("SuccessBuyMsg", p, 0, 2000).transform, 0, 0).gameObject.AddComponent<exSpriteFont>();
		msg = Build.Obj("DisconnectNetworkMsg", p, 0, 2000).transform;
		Build.Text("Text", msg, 0, 40, "The network is disconnected.");
		Btn("BtnCloseDisconnect", msg, 0, -80, "OnBtnCloseDisconnectNetworkMsg");
		msg = Build.Obj("NetworkErrorMsg", p, 0, 2000).transform;
		Build.Text("Text", msg, 0, 40, "Network error.");
		Btn("BtnCloseNetworkError", msg, 0, -80, "OnBtnCloseNetworkErrorMsg");
		msg = Build.Obj("NetworkLoadingMsg", p, 0, 2000).transform;
		Sprite("icon", msg, "loading");
		// The network loading popup also starts inactive.
		msg.gameObject.SetActive(false);
		msg = Build.Obj("ExitGameMsg", p, 0, 2000, -100).transform;
		// The exit popup sits at z -100 behind a full 1280 x 720 border. btnOk and btnNo share its
		// origin.
		Border(msg.gameObject, 1280, 720);
		Build.Text("Text", msg, 0, -150, "Quit the game?");
		Btn("btnOk", msg, 0, 0, "OnBtnExitGame");
		Btn("btnNo", msg, 0, 0, "CloseExitGameMsg");
		Btn("MoreGamePanel", msg, 0, 100, "OnBtnMoregames", 400, 200);

		// UILobby is built last so every field below can point at objects already made.
		GameObject go = Build.Obj("UILobby");
		go.AddComponent<AudioSource>();
		UILobby lobby = go.AddComponent<UILobby>();
		lobby.prefabRankBar = rankBar;
		lobby.prefabCharacterBar = characterBar;
		lobby.etcPopupMsg = popups;
		lobby.camera2 = cam2;
		lobby.goldNum = goldNum;
		lobby.levelNum = levelNum;
		lobby.expNum = expNum;
		lobby.levelBar = levelBar;
		lobby.goldBar = goldBar;
		lobby.btnBuyGold = btnBuyGold;
		lobby.lobbyRankPanel = rankPanel;
		lobby.characterPortrait = portrait;
		lobby.rankList = rankList;
		lobby.newItemAvailable = badge;
		lobby.boostBuyPanel = boost.gameObject;
		lobby.boostImg = boostImg;
		lobby.boostPrice = boostPrice;
		lobby.boostDesc = boostDesc;
		lobby.starterPackPanel = starter.gameObject;
		lobby.boostCount = boostCount;
		lobby.dailyChallenge = daily;
		lobby.characterSelectPanel = cs.gameObject;
		lobby.characterList = characterList;
		lobby.characterUpgradePanel = upgrade;
		lobby.goldPurchasePanel = gold.gameObject;
		lobby.goldPurchasePrice = goldPrice;
		lobby.configPanel = config.gameObject;
		lobby.displayVersion = version;
		lobby.btnBGM = btnBGM;
		lobby.btnSF = btnSF;
		lobby.lobbyBgm = new AudioClip { name = "lobby_bgm" };
		// The rank component gets a reference back to UILobby.
		rank.uilobby = lobby;
		// This wires every Btn-made button to UILobby, including those inside panels and popups.
		foreach (ezButton b in toLobby) b.scriptWithMethodToInvoke = lobby;
	}
}
