// The game scene ("scene00") as the host builds it: a run, items, fever, boosts and abilities,
// pause, game over and continue, cloud planets and the test level; then the rules they rest on.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives scene00 through the host: each test loads it with Play, advances frames or seconds, taps
/// or sends keys, and then checks MainGame's state, the text the host shows and what was saved.
/// Private members are reached by reflection through Get, Set and Call. The jump helpers act on the
/// current planet, found as the prince's parent, and on MainGame's planet list, which slides
/// forward as the run goes on.
/// </summary>
public class GameTests
{
	static readonly Vector2 Centre = new Vector2(640, 360);
	MainGame game;

	// A run of scene00: the tutorial already seen unless asked, the profile set up first.
	void Play(bool tutorialSeen = true, int testLevel = -1, Action<UserProfile> setup = null)
	{
		Harness.Start();
		// The first test shows a tap writing 1 here, so storing it beforehand skips the tutorial.
		if (tutorialSeen) PlayerPrefs.SetInt("tutorial", 1);
		if (setup != null) setup(UserProfile.Instance());
		// testLevel is static and is read while the scene loads; the finally resets it even if the
		// load throws, so it cannot leak into the next test.
		Scenes.testLevel = testLevel;
		try { Engine.LoadScene("scene00"); }
		finally { Scenes.testLevel = -1; }
		Host.Frames(1);
		game = MainGame.GetInstance();
	}

	/// <summary>
	/// These lookups search only the runtime type, so private members declared on a base class are
	/// not found; a missing field gives null, which throws on use, and an overloaded method name
	/// makes GetMethod throw.
	/// </summary>
	static readonly BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	static T Get<T>(object o, string field) { return (T)o.GetType().GetField(field, All).GetValue(o); }

	static void Set(object o, string field, object value) { o.GetType().GetField(field, All).SetValue(o, value); }

	static object Call(object o, string method, params object[] args) { return o.GetType().GetMethod(method, All).Invoke(o, args); }

	Prince Prince { get { return Get<Prince>(game, "prince"); } }

	Planet Current { get { return Prince.transform.parent.GetComponent<Planet>(); } }

	List<Planet> Planets { get { return game.GetPlanetList(); } }

	static string Text(string path) { return Host.Find(path).GetComponent<exSpriteFont>().text; }

	LPEditPlanet Data(Planet p)
	{
		// In fever the planets come from level data 10 at the entry held in rainbowSelectlevel;
		// otherwise the index splits into tens and units, so planet 23 reads GetPlanet(2, 3).
		if (game.isFever) return game.levelDataInfo.GetLevelData(10)[Get<int>(game, "rainbowSelectlevel")].planets[p.Index];
		return (LPEditPlanet)Call(game, "GetPlanet", p.Index / 10, p.Index % 10);
	}

	// Waits until the prince faces the starAngle (world z 360 - starAngle) and taps.
	void JumpAt(float starAngle)
	{
		// step is one frame's turn at 60 frames a second. Adding 720 keeps the left side of %
		// non-negative, because C#'s remainder takes the dividend's sign: z 10 against a target of
		// 300 gives 430 % 360 = 70. With a speed of 0 or less, no value is below step and all 900
		// frames run.
		float target = 360 - starAngle, step = Current.Speed / 60f;
		for (int i = 0; i < 900 && (Prince.transform.eulerAngles.z - target + 720) % 360 >= step; i++) Host.Frames(1);
		Host.Tap(Centre);
	}

	// A jump along the planet's jelly arc, run until the prince stands again.
	Planet Hop()
	{
		JumpAt(Data(Current).starAngle);
		for (int i = 0; i < 300 && Prince.state != 0; i++) Host.Frames(1);
		Host.Frames(1);
		return Current;
	}

	// A jump that comes down at once on the planet so many places ahead, leaving the jellies.
	void LandOn(int ahead = 1)
	{
		// The target is chosen by its place in the list, so -1 goes back one planet, and stepping
		// past either end of the list throws.
		Planet target = Planets[Planets.IndexOf(Current) + ahead];
		Prince.TouchJump();
		Host.Frames(1);
		// Landing is forced straight after the jump, so no arc is flown and no jelly is taken.
		Prince.LandedPlanet(target.gameObject);
		Host.Frames(1);
	}

	// A jelly of the first planet that has one, made into the given type.
	Star Jelly(Star.TYPE type)
	{
		Star star = Planets.Find(p => p.GetStarCount() > 0).GetStarList()[0];
		star.Create(type);
		return star;
	}

	[Fact]
	public void ARunOpensTheTutorialJumpsLandsAndScores()
	{
		Play(tutorialSeen: false);
		Assert.Equal(10, Planets.Count);
		Assert.Same(Planets[0], Current);
		// After two seconds the tutorial panel stands at z -250 in front of the scene, and the
		// first planet is held still.
		Host.Seconds(2);
		Assert.Equal(new Vector3(0, 0, -250), game.tutorialPanel.transform.position);
		Assert.Contains("tutorialPanel/title: Tap to jump", Host.Show());
		Assert.True(Planets[0].Stop);

		int jellies = Planets[0].GetStarCount();
		Host.Tap(Centre);
		Assert.False(game.tutorialPanel.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("tutorial"));
		for (int i = 0; i < 60 && Prince.state != 0; i++) Host.Frames(1);
		Host.Frames(1);
		Assert.Equal(1, Current.Index);
		Assert.Equal(jellies, game.combo);
		// The expected score is 10 × (0 + 1 + … + (j − 1)) for j jellies, so five jellies give
		// 100.
		Assert.Equal(10 * jellies * (jellies - 1) / 2, game.score);
		// The list stays ten long and slides: landing on planet 1 makes the last one 11, and
		// reaching 2 makes the first one 1.
		Assert.Equal(11, Planets[Planets.Count - 1].Index);
		Assert.Equal(9 / 13f, Prince.guideLine.GetComponent<exSprite>().color.a, 4);

		Vector3 layer = game.backGround[0].layer1[0].localPosition;
		Assert.Equal(2, Hop().Index);
		Assert.Equal(1, Planets[0].Index);
		string shown = Host.Show();
		// The stage text is tens plus one, then units plus one: planet 2 reads 1 - 3, planet 10
		// reads 2 - 1, and planet 20 reads 3 - 1.
		Assert.Contains("Stage/text: 1 - 3", shown);
		Assert.Contains("Score/score_num: " + game.score.ToString("n0"), shown);
		Assert.Contains("ComboBonus/ComboAni/Combo/num: " + game.combo, shown);
		Assert.True(game.gameTime < game.maxGameTime);
		Assert.Equal(game.gameTime / game.maxGameTime, Host.Find("timeGauge/front").transform.localScale.x, 3);
		Assert.NotEqual(layer, game.backGround[0].layer1[0].localPosition);
		Harness.NoErrors();
	}

	[Fact]
	public void TheTenthPlanetCrossfadesTheBackground()
	{
		Play();
		for (int i = 1; i < 10; i++) LandOn();
		Assert.Equal(9, Current.Index);
		// The landing on planet 10 enters the second background; over about 0.8 s bgBackPanel
		// crossfades in and hides again.
		LandOn();
		Host.Frames(1);
		Assert.True(game.bgBackPanel.gameObject.activeSelf);
		Host.Seconds(0.4f);
		Assert.False(game.backGround[0].gameObject.activeSelf);
		Assert.True(game.backGround[1].gameObject.activeSelf);
		Host.Seconds(0.4f);
		Assert.False(game.bgBackPanel.gameObject.activeSelf);
		Assert.Equal("2 - 1", Text("Stage/text"));
		Harness.NoErrors();
	}

	[Fact]
	public void ItemsGiveGoldTimeAndAShield()
	{
		Play();
		game.RemoveStar(Jelly(Star.TYPE.coin));
		Assert.Equal(1, game.CurrentGetGold());

		// From 30 neither candy reaches the cap: the big one adds 20 and the small one adds 10.
		game.gameTime = 30;
		game.RemoveStar(Jelly(Star.TYPE.bigCandy));
		Assert.Equal(50, game.gameTime);
		Assert.True(game.eff_hpup.eff_hpup[1].activeSelf);
		game.RemoveStar(Jelly(Star.TYPE.smallCandy));
		Assert.Equal(60, game.gameTime);
		Assert.True(game.eff_hpup.eff_hpup[0].activeSelf);

		game.RemoveStar(Jelly(Star.TYPE.shield));
		Assert.True(Prince.shieldBarrier.activeSelf);
		// The shield absorbs the first obstacle and is used up; the second obstacle costs
		// crashDamage, makes the prince blink and shakes the camera.
		game.RemoveStar(Jelly(Star.TYPE.obstacle));
		Assert.Equal(60, game.gameTime);
		Assert.False(Prince.shieldBarrier.activeSelf);

		game.RemoveStar(Jelly(Star.TYPE.obstacle));
		Assert.Equal(60 - GlobalData.crashDamage, game.gameTime);
		Assert.True(Prince.IsBlink);
		Assert.True(Get<bool>(game.gameCamera, "isShake"));
		Harness.NoErrors();
	}

	[Fact]
	public void MagnetSlowsTimeAndPullsTheJellies()
	{
		Play();
		Planet from = Planets[0];
		Star magnet = from.GetStarList()[0];
		// The magnet is taken off its planet first, so only the jellies left there are checked for
		// being pulled in.
		from.RemoveStar(magnet);
		magnet.Create(Star.TYPE.magnet);
		game.RemoveStar(magnet);
		Assert.Equal(0.1f, Time.timeScale);
		for (int i = 0; i < 30 && Time.timeScale < 1; i++) Host.Frames(1);
		Assert.Equal(1f, Time.timeScale);
		foreach (Star star in from.GetStarList()) Assert.True((star.transform.position - Prince.transform.position).magnitude < 0.02f);
		Harness.NoErrors();
	}

	[Fact]
	public void TicketsTurnTenJelliesOnTheNextLanding()
	{
		Play();
		game.RemoveStar(Jelly(Star.TYPE.goldTicket));
		Assert.Equal(1, game.jellyChangeType);
		Hop();
		Host.Seconds(1);
		Assert.Equal(0, game.jellyChangeType);
		int coins = 0;
		foreach (Planet p in Planets) coins += p.GetStarList().FindAll(s => s.Type == Star.TYPE.coin).Count;
		Assert.Equal(10, coins);

		game.RemoveStar(Jelly(Star.TYPE.bearTicket));
		Assert.Equal(2, game.jellyChangeType);
		Harness.NoErrors();
	}

	[Fact]
	public void FruitBoostMakesGoldJellies()
	{
		Play(setup: p => p.usedBoost[2] = 1);
		foreach (Planet p in Planets)
		{
			foreach (Star s in p.GetStarList()) Assert.True(s.Type == Star.TYPE.goldjelly || s.Type == Star.TYPE.rainbow || Data(p).hasBox);
		}
		Harness.NoErrors();
	}

	[Fact]
	public void SevenRainbowPiecesPlayTheFeverStageAndReturn()
	{
		Play();
		// Six slots are filled, and a jelly of the first planet becomes the seventh piece, index
		// 6, so the hop completes the set.
		for (int i = 0; i < 6; i++) game.feverCollection[i] = 1;
		Star piece = Planets[0].GetStarList()[1];
		piece.Create(Star.TYPE.rainbow);
		piece.rainbowIndex = 6;
		Planet last = Hop();
		Assert.Equal(new[] { 1, 1, 1, 1, 1, 1, 1 }, game.feverCollection);
		Assert.Equal(1, game.rainbowSceneChangeEffect.GetState());
		Assert.True(game.rainbowSceneChangeEffect.GetComponentInChildren<RainbowBand>().gameObject.activeSelf);

		for (int i = 0; i < 120 && !game.isFever; i++) Host.Frames(1);
		Assert.True(game.isFever);
		Assert.Equal(9f, game.maxFeverTime);
		Assert.Equal(10, Planets.Count);
		Assert.Equal("planet7(Clone)", Planets[0].name);
		Assert.Equal(3 * Data(Planets[0]).starCount, Planets[0].GetStarCount());
		// The planet left behind is hidden, and the first fever planet carries three times its
		// data's jellies; fever jumps raise the combo without spending time.
		Assert.False(last.gameObject.activeSelf);
		Assert.True(game.uiManger.rainbowUI.rainbowGaugeBar.gameObject.activeSelf);
		float time = game.gameTime;
		int combo = game.combo;
		Assert.Equal(1, Hop().Index);
		Assert.True(game.combo > combo);
		Assert.Equal(time, game.gameTime);

		for (int i = 0; i < 900 && game.isFever; i++) Host.Frames(1);
		Host.Seconds(1.5f);
		// Once fever ends and 1.5 s pass, the prince is back on that same planet, it is shown
		// again, and the collection is cleared to seven zeros.
		Assert.Same(last, Current);
		Assert.True(last.gameObject.activeSelf);
		Assert.Equal(new int[7], game.feverCollection);
		Assert.False(game.uiManger.rainbowUI.rainbowGaugeBar.gameObject.activeSelf);
		Harness.NoErrors();
	}

	[Fact]
	public void DashBoostFliesTwentyPlanetsEatingTheJellies()
	{
		Play(setup: p => p.Boost[3] = 1);
		// The boost is spent at the start, and the prince's state is 4 while the dash lasts; the
		// dash ends on planet 20, stage 3 - 1.
		Host.Seconds(0.2f);
		Assert.True(game.isDash);
		Assert.Equal(0, UserProfile.Instance().Boost[3]);
		Assert.Equal(4, Prince.state);
		Assert.True(GameObject.Find("dash_effect").activeSelf);
		for (int i = 0; i < 900 && game.isDash; i++) Host.Frames(1);
		Host.Frames(2);
		Assert.Equal(20, Current.Index);
		Assert.Equal("3 - 1", Text("Stage/text"));
		Assert.True(game.score > 0);
		Assert.Null(GameObject.Find("dash_effect"));

		// A second dash in the same game flies, at most 20 units a second, to this dash's planets.
		UserProfile.Instance().Boost[3] = 1;
		float x = Prince.transform.position.x, step = 0;
		int score = game.score;
		Call(game, "BtnDash");
		for (int i = 0; i < 900 && game.isDash; i++)
		{
			Host.Frames(1);
			step = Math.Max(step, Prince.transform.position.x - x);
			x = Prince.transform.position.x;
		}
		// The largest x move in any one frame must lie between 0.2 and 20/60 units, with 0.01 of
		// slack.
		Assert.InRange(step, 0.2f, 20f / 60 + 0.01f);
		Assert.True(game.score > score * 2);
		Harness.NoErrors();
	}

	[Fact]
	public void TimeAndGuideLineBoosts()
	{
		// InitUseBoost runs after the counts are set; the time boost adds 20 to the HP of animal 0
		// at level 1.
		Play(setup: p => { p.Boost[0] = p.Boost[1] = 1; p.InitUseBoost(); });
		Assert.Equal(GlobalData.GetAnimalHP(0, 1) + 20, game.maxGameTime);
		Hop();
		Assert.True(Prince.guideLine.activeSelf);
		Assert.Equal(1f, Prince.guideLine.GetComponent<exSprite>().color.a);
		Harness.NoErrors();
	}

	[Fact]
	public void PandaKeepsTheComboOnceThenCoolsDown()
	{
		Play(setup: p => { p.AnimalLevel[4] = 1; p.SelectedAnimal = 4; });
		Assert.True(game.uiManger.abilityIcon.activeSelf);
		// The first landing cannot break the combo, so the combo is set only after it. The second
		// landing leaves jellies behind, which the ability forgives once and then starts a
		// cooldown near 55, during which the third landing breaks the combo.
		LandOn();
		game.combo = 5;
		LandOn();
		Assert.Equal(5, game.combo);
		Assert.Equal(55, game.abilityCoolTime, 1);
		Assert.Equal("icon_comboplus_g", game.uiManger.abilityIcon.GetComponent<exSprite>().GetCurrentElement().name);
		Assert.Contains("abilityIcon/timeCount: 55", Host.Show());
		LandOn();
		Assert.Equal(0, game.combo);
		Harness.NoErrors();
	}

	[Fact]
	public void PenguinRevivesFromAFallWithTheCount()
	{
		Play(setup: p => { p.AnimalLevel[6] = 1; p.SelectedAnimal = 6; });
		// The jump at 240 ends in a fall. Instead of game over, the ability shows a count from 3
		// with the planet held, and after 3.2 s play goes on from the same planet.
		JumpAt(240);
		for (int i = 0; i < 300 && !game.readyCount.activeSelf; i++) Host.Frames(1);
		Assert.False(game.isGameOver);
		Assert.Contains("readyCount/num: 3", Host.Show());
		Assert.True(Planets[0].Stop);
		Assert.Equal(50, game.abilityCoolTime, 1);
		Host.Seconds(3.2f);
		Assert.False(game.readyCount.activeSelf);
		Assert.False(Planets[0].Stop);
		Assert.Same(Planets[0], Current);
		Harness.NoErrors();
	}

	[Fact]
	public void SheepChickenAndMoonRabbitAbilities()
	{
		Play(setup: p => { p.AnimalLevel[1] = 2; p.SelectedAnimal = 1; });
		game.RemoveStar(Jelly(Star.TYPE.obstacle));
		// At level 2 the sheep takes 6 off crashDamage.
		Assert.Equal(game.maxGameTime - (GlobalData.crashDamage - 6), game.gameTime);

		// Each Play restarts with another animal: the chicken turns the 9 seconds of the plain
		// fever test into 9.6, and the moon rabbit still takes a jelly lifted 0.7 off the arc.
		Play(setup: p => { p.AnimalLevel[5] = 1; p.SelectedAnimal = 5; });
		for (int i = 0; i < 7; i++) game.feverCollection[i] = 1;
		game.CheckFever();
		Hop();
		for (int i = 0; i < 120 && !game.isFever; i++) Host.Frames(1);
		Assert.Equal(9.6f, game.maxFeverTime, 3);

		Play(setup: p => { p.AnimalLevel[7] = 1; p.SelectedAnimal = 7; });
		Star far = Planets[0].GetStarList()[1];
		far.transform.position += new Vector3(0, 0.7f, 0);
		Hop();
		Assert.Equal(0, Planets[0].GetStarCount());
		Harness.NoErrors();
	}

	[Fact]
	public void MenuEscapeAndTheBackgroundPauseTheGame()
	{
		Play();
		Host.Tap("btnPause");
		Assert.True(game.isPause);
		Assert.True(Planets[1].Stop);
		Assert.Contains("pausePanel/title: PAUSE", Host.Show());
		Host.Tap("btnResume");
		Assert.False(game.isPause);
		Assert.DoesNotContain("PAUSE", Host.Show());
		Host.Key(KeyCode.Escape);
		Assert.True(game.isPause);
		Host.Key(KeyCode.Escape);
		Assert.False(game.isPause);
		Engine.Broadcast("OnApplicationPause", true);
		Assert.True(game.isPause);
		Assert.Equal(Vector3.zero, Vector3.Scale(game.pausePanel.transform.position, new Vector3(1, 1, 0)));

		Host.Tap("btnQuit");
		Assert.Equal("loading", Engine.sceneName);
		Assert.Equal("lobby", GlobalData.LoadNextScene);
		Harness.NoErrors();
	}

	[Fact]
	public void GameOverOffersAContinueThatBillingRefusesUntilPaid()
	{
		Play();
		Hop();
		game.gameTime = 0;
		Host.Frames(1);
		Assert.True(game.isGameOver);
		Host.Seconds(1.1f);
		string shown = Host.Show();
		Assert.Contains("continueDialog/BestScoreValue: 0", shown);
		Assert.Contains("continueDialog/CurScoreValue: " + game.score.ToString("n0"), shown);
		Assert.Equal("btn_popupcon_price1", Host.Find("BtnOk/price").GetComponent<exSprite>().GetCurrentElement().name);

		// Without payNext, the tap leaves the game over; with it, the continue restores full time
		// and starts the count from 3.
		Host.Tap("BtnOk");
		Assert.True(game.isGameOver);
		Assert.Contains("continueDialog/title", Host.Show());
		UnityPlayer.currentActivity.payNext = true;
		Host.Tap("BtnOk");
		Assert.False(game.isGameOver);
		Assert.DoesNotContain("continueDialog", Host.Show());
		Assert.Equal(game.maxGameTime, game.gameTime);
		Assert.Contains("readyCount/num: 3", Host.Show());
		Host.Seconds(3.2f);
		Assert.False(game.readyCount.activeSelf);

		// The second game over prices the continue at 2; Escape declines it, saves the best score
		// and reaches the result scene a second later.
		game.gameTime = 0;
		Host.Seconds(1.2f);
		Assert.Equal("btn_popupcon_price2", Host.Find("BtnOk/price").GetComponent<exSprite>().GetCurrentElement().name);
		int score = game.score;
		Host.Key(KeyCode.Escape);
		Assert.Equal(score, PlayerPrefs.GetInt("BestScore"));
		Host.Seconds(1);
		Assert.Equal("result", Engine.sceneName);
		Harness.NoErrors();
	}

	[Fact]
	public void WithNoContinueTheResultIsWrittenAtOnce()
	{
		// Against a best of 100000 no continue is offered, so gold and experience are saved the
		// moment the game ends.
		Play(setup: p => { p.BestScore = 100000; p.Gold = 5; });
		game.RemoveStar(Jelly(Star.TYPE.coin));
		Hop();
		game.gameTime = 0;
		Host.Frames(1);
		Assert.True(game.isGameOver);
		Assert.Equal(5 + game.CurrentGetGold(), PlayerPrefs.GetInt("Gold"));
		Assert.True(PlayerPrefs.GetInt("Exp") > 0);
		Host.Seconds(1.1f);
		Assert.DoesNotContain("continueDialog", Host.Show());
		Host.Seconds(1);
		Assert.Equal("result", Engine.sceneName);
		Harness.NoErrors();
	}

	[Fact]
	public void ACloudPlanetDropsAndTheFallEndsTheRun()
	{
		// In test level 3, planet 1 is a cloud: it empties on landing and is falling within 0.3 s.
		// The run then ends as a fall, counted once, with the prince in state 2.
		Play(tutorialSeen: false, testLevel: 3);
		Host.Seconds(2);
		Host.Tap(Centre);
		for (int i = 0; i < 60 && Prince.state != 0; i++) Host.Frames(1);
		Planet cloud = Current;
		Assert.Equal(1, cloud.Index);
		Assert.Equal(Planet.STATE.empty, cloud.state);
		float y = cloud.transform.position.y;
		Host.Seconds(0.3f);
		Assert.True(cloud.transform.position.y < y);
		for (int i = 0; i < 180 && !game.isGameOver; i++) Host.Frames(1);
		Assert.True(game.isGameOver);
		Assert.Equal(1, AchievementMgr.Instance().fallingDead);
		Assert.Equal(2, Prince.state);
		Harness.NoErrors();
	}

	[Fact]
	public void TestLevelPlaysTheChosenEntry()
	{
		Play(testLevel: 4);
		Assert.True(game.isTest);
		TestLevel test = game.GetComponent<TestLevel>();
		Assert.True(test.justOne);
		Assert.Equal(4, test.selectedLevel);
		LevelData entry = game.levelDataInfo.GetLevelData(3)[1];
		for (int i = 0; i < 10; i++)
		{
			// Editor pixels become units by dividing by 50 and flipping y, so (100, 50) lands at
			// (2, -1, 0).
			Vector2 p = entry.planets[i].position / 50;
			Assert.Equal(new Vector3(p.x, -p.y, 0), Planets[i].transform.position);
		}
		Assert.Equal(Star.TYPE.goldTicket, Planets[2].GetStarList()[entry.planets[2].starCount - 1].Type);
		Assert.Equal(1, Hop().Index);
		Harness.NoErrors();
	}

	[Fact]
	public void LeavingAJellyBehindBreaksTheComboButNotOnTheFirstJump()
	{
		Play();
		game.combo = 5;
		// The first jump never breaks the combo; the second leaves jellies behind, shows Break and
		// hides the count.
		LandOn();
		Assert.Equal(5, game.combo);
		LandOn();
		Assert.Equal(0, game.combo);
		Assert.Contains("ComboBonus/ComboAni/Break: Break", Host.Show());
		Assert.DoesNotContain("ComboBonus/ComboAni/Combo", Host.Show());

		game.combo = 5;
		// A planet whose jellies are all dead and whose list is emptied can be left without a
		// break; going back one planet then leaves jellies behind again.
		foreach (Star star in Current.GetStarList()) star.State = Star.STATE.Dead;
		Current.GetStarList().Clear();
		LandOn();
		Assert.Equal(5, game.combo);
		LandOn(-1);
		Assert.Equal(0, game.combo);
		Harness.NoErrors();
	}

	[Fact]
	public void TheJellyPoolHandsOutDeadStarsWrappingAround()
	{
		Play();
		Star[] pool = Get<Star[]>(game, "JellyList");
		Assert.Equal(1000, pool.Length);
		// All thousand are marked busy and only 3 and 998 are made ready. From 500 the search
		// finds 998, wraps to 3 and then gives null, and a start of 1000 wraps straight to 0. next
		// marks each star it gets as busy, so no star is handed out twice.
		foreach (Star s in pool) s.State = Star.STATE.Spawning;
		pool[3].Initialize();
		pool[998].Initialize();
		Func<Star> next = () =>
		{
			Star s = (Star)Call(game, "GetNewJelly");
			if (s != null) s.State = Star.STATE.Spawning;
			return s;
		};
		Set(game, "currentMakeJellyIndex", 500);
		Assert.Same(pool[998], next());
		Assert.Same(pool[3], next());
		Assert.Null(next());
		pool[0].Initialize();
		Set(game, "currentMakeJellyIndex", 1000);
		Assert.Same(pool[0], next());
		Harness.NoErrors();
	}

	[Fact]
	public void AContinueNeedsEightyPercentOfTheBestADashOrStageSixAndTwoAtMost()
	{
		Play(setup: p => p.BestScore = 1000);
		Func<bool> offered = () => (bool)Call(game, "CheckContinueAvaliable");
		// With a best of 1000, a score of 800 (80%) is enough and 799 is not. Two continues
		// already used block it, a dash allows it even at score 0, and check level 50 (stage 6 -
		// 1) allows it where 49 does not.
		game.score = 799;
		Assert.False(offered());
		game.score = 800;
		Assert.True(offered());
		Set(game, "continueCount", 2);
		Assert.False(offered());
		Set(game, "continueCount", 1);
		game.score = 0;
		Set(game, "dashCount", 1);
		Assert.True(offered());
		Set(game, "dashCount", 0);
		Set(game, "continueCheckLevel", 49);
		Assert.False(offered());
		Set(game, "continueCheckLevel", 50);
		Assert.True(offered());
		Harness.NoErrors();
	}

	[Fact]
	public void TheCameraFramesBothPlanetsButNeverCloserThanTwoAndAHalf()
	{
		Play();
		// The width spans both planets edge to edge, and half of it over screenRatio is the wanted
		// size; it is held at 2.5 at the start and used as is after the hop.
		float width = Planets[1].transform.position.x - Planets[0].transform.position.x + Planets[0].Size / 2 + Planets[1].Size / 2;
		Assert.True(width / GlobalData.Instance().screenRatio / 2 < 2.5f);
		Assert.Equal(2.5f, game.gameCamera.orthoSize);
		Assert.Equal(2.5f, game.gameCamera.camera.orthographicSize);
		Hop();
		width = Planets[2].transform.position.x - Planets[1].transform.position.x + Planets[1].Size / 2 + Planets[2].Size / 2;
		Assert.Equal(width / GlobalData.Instance().screenRatio / 2, game.gameCamera.orthoSize, 4);
		Harness.NoErrors();
	}

	[Fact]
	public void AnArcThatMissesTheNextPlanetMakesNoJellies()
	{
		Play();
		LPEditPlanet from = new LPEditPlanet { size = 6, starAngle = 45, starCount = 5, starGap = 3 };
		LPEditPlanet near = new LPEditPlanet { position = new Vector2(330, 0), size = 6 };
		LPEditPlanet far = new LPEditPlanet { position = new Vector2(3000, 0), size = 6 };
		Planet planet = new GameObject("p").AddComponent<Planet>();
		// The same arc aims at planets at 3000 and at 330; only the near one gets starCount's five
		// jellies.
		Call(game, "GenerateStar", planet, from, far, Vector2.zero);
		Assert.Equal(0, planet.GetStarCount());
		Call(game, "GenerateStar", planet, from, near, Vector2.zero);
		Assert.Equal(5, planet.GetStarCount());
		Harness.NoErrors();
	}

	[Fact]
	public void DailyChallengeProgressIsCappedAtTheGoalThatGrowsEachCycle()
	{
		// Challenge 0 at 98 stops at its goal of 100, while challenge 10 at 50 gains only one.
		Play(setup: p => { p.BestScore = 100000; p.DailyChallengeID = 0; p.DailyChallengeProgress = 98; });
		Hop();
		game.gameTime = 0;
		Host.Frames(1);
		Assert.Equal(100, UserProfile.Instance().DailyChallengeProgress);

		Play(setup: p => { p.BestScore = 100000; p.DailyChallengeID = 10; p.DailyChallengeProgress = 50; });
		Hop();
		game.gameTime = 0;
		Host.Frames(1);
		Assert.Equal(51, UserProfile.Instance().DailyChallengeProgress);
		Harness.NoErrors();
	}

	[Fact]
	public void AddTimeStopsAtTheMaximumAndClearsTheLowTimeHighlight()
	{
		Play();
		exSprite highlight = Host.Find("timeGauge/highlight").GetComponent<exSprite>();
		// At full time a big candy adds nothing; at 5.05 s the low-time highlight is at half
		// alpha, and a small candy adds 10 and clears it.
		game.RemoveStar(Jelly(Star.TYPE.bigCandy));
		Assert.Equal(game.maxGameTime, game.gameTime);
		game.gameTime = 5.05f;
		Host.Frames(1);
		Assert.Equal(0.5f, highlight.color.a, 3);
		game.RemoveStar(Jelly(Star.TYPE.smallCandy));
		Assert.Equal(15.05f, game.gameTime, 3);
		Assert.Equal(0f, highlight.color.a);
		Harness.NoErrors();
	}
}
