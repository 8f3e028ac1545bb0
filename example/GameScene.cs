// The game ("scene00"): "Main Game" with its level data and prefabs, the game and UI cameras, the
// HUD, the panels and dialogs, the backgrounds, the rainbow change effect and the sound object;
// and the Resources effects that only the game loads.
using UnityEngine;

/// <summary>
/// Register fills the static atlases and prefabs below once, and Game reads them each time
/// "scene00" is built. If Register has not run, the atlases are null and the first Build.Sprite
/// call in Game fails.
/// </summary>
public static class GameScene
{
	/// <summary>
	/// Every element name used in this class must appear in these atlas lists, because Build.Sprite
	/// throws ArgumentException when the atlas returns a negative index for a name.
	/// </summary>
	static exAtlas jelly, ui, digits;
	/// <summary>
	/// These prefabs are built once in Register and handed to every new game scene.
	/// </summary>
	static GameObject prince, star, band, hpEffect;
	/// <summary>
	/// The length 8 drives the planet loop in Register, which names the prefabs and their sprites
	/// planet0 to planet7.
	/// </summary>
	static GameObject[] planets = new GameObject[8];

	public static void Register()
	{
		// Only the builder is registered here. It uses the fields filled below, so they must be
		// set before the scene is first built.
		Engine.RegisterScene("scene00", Game);

		// The order of the names fixes each element's index and tile, at 16 tiles per row. For
		// example, jelly_gold (index 8) gets u = 8/16, v = 0, and rainbow_0_0 (index 18) gets u =
		// 2/16, v = 1/16.
		jelly = Build.Atlas("jelly", 64, 64, "jelly01", "jelly02", "jelly03", "jelly04", "jelly05", "jelly06", "jelly07", "jelly08",
			"jelly_gold", "item_gold", "item_goldbar", "item_shield", "item_redbull", "item_yogurt", "item_bear", "item_obstacle",
			"item_magnet", "Bearjelly", "rainbow_0_0", "rainbow_0_1", "rainbow_0_2", "rainbow_0_3", "rainbow_0_4", "rainbow_0_5", "rainbow_0_6");
		// There are 41 names, so they fill two rows of tiles and part of a third. For example,
		// gold_title (index 40) sits at u = 8/16, v = 2/16. The planet names must match "planet" +
		// i for the prefab loop below.
		ui = Build.Atlas("game_ui", 64, 64, "planet0", "planet1", "planet2", "planet3", "planet4", "planet5", "planet6", "planet7",
			"guide", "shield", "band", "black", "white", "bg", "bg_cloud", "bg_mountain", "time_back", "time_front", "time_highlight",
			"time_redMark", "rainbow_gauge", "icon_comboplus", "icon_rebirth", "icon_comboplus_g", "icon_rebirth_g", "ability_guage",
			"btn_pause", "panel", "btn_resume", "btn_quit", "btn_close", "btn_popupcon", "btn_popupcon_price1", "btn_popupcon_price2",
			"btn_popupcon_price3", "btn_popupcon_price4", "combo", "bonus", "break", "score_title", "gold_title");
		// This makes num0 to num9 plus num10 for the comma, each 24 x 32. Every exNumber in this
		// scene uses it with imgName "num".
		digits = Build.Digits("num", 24, 32);

		// Each effect is registered under the name it is loaded by. Particles makes a bare
		// ParticleSystem prefab, and Effect also adds an Effect script with the given lifeTime.
		Resources.Register("Rabbit_TailEffect", Particles("Rabbit_TailEffect"));
		Resources.Register("Pig_TailEffect", Particles("Pig_TailEffect"));
		Resources.Register("Panda_TailEffect", Particles("Panda_TailEffect"));
		Resources.Register("Chicken_TailEffect", Particles("Chicken_TailEffect"));
		Resources.Register("eff_Jelly_Shine", Particles("eff_Jelly_Shine"));
		Resources.Register("eff_shield_item", Particles("eff_shield_item"));
		Resources.Register("eff_item_light", Particles("eff_item_light"));
		Resources.Register("eff_EatStar_C", Effect("eff_EatStar_C", 0.5f));
		Resources.Register("eff_magnet", Effect("eff_magnet", 1f));

		string[] names = GlobalData.Instance().animalName;
		GameObject[] animals = new GameObject[names.Length];
		// Animal prefabs are loaded in the order of GlobalData's animalName, so prefabAnimals[i]
		// matches animalName[i]. The cast throws if the asset at a path isn't a GameObject.
		for (int i = 0; i < names.Length; i++) animals[i] = (GameObject)Resources.Load("Animals/" + names[i]);
		// These two are built outside the fill lambda, so the Prince prefab refers to these
		// prefabs instead of making its own.
		GameObject foot = Effect("eff_foot", 0.5f), dead = Particles("eff_dead");
		prince = Build.Prefab("Prince", go =>
		{
			Prince p = go.AddComponent<Prince>();
			p.power = 8.32f;
			p.prefabFootEffect = foot;
			p.prefabEffDead = dead;
			p.prefabAnimals = animals;
			// The guide line and the shield sprite are children of the prince, both at its origin.
			p.guideLine = Build.Sprite("guideLine", go.transform, ui, "guide").gameObject;
			p.shieldBarrier = Build.Sprite("shieldBarrier", go.transform, ui, "shield").gameObject;
			// The shield stays hidden until something turns it on.
			p.shieldBarrier.SetActive(false);
			// The footstep point sits 0.3 units below the prince's centre.
			p.footstepPoint = Build.Obj("footstepPoint", go.transform, 0, -0.3f).transform;
		});
		for (int i = 0; i < planets.Length; i++)
		{
			// This is a per-iteration copy. A for loop's i is a single shared variable, so a
			// lambda that ran after the loop would read 8, and the ui atlas has no planet8.
			int index = i;
			planets[i] = Build.Prefab("planet" + i, go =>
			{
				go.AddComponent<Planet>();
				go.AddComponent<SphereCollider>();
				// Each planet gets a default sphere collider and the sprite planetN that matches
				// its prefab.
				go.AddComponent<exSprite>().SetSprite(ui, ui.GetIndexByName("planet" + index));
			});
		}
		// All star instances share this one pickup effect prefab.
		GameObject eat = Effect("eff_EatStar", 0.5f);
		star = Build.Prefab("Star", go =>
		{
			go.AddComponent<Star>().gettingEffect = eat;
			// The collider radius is 0.2 on the star root, and the sprite sits on a child showing
			// jelly01.
			go.AddComponent<SphereCollider>().radius = 0.2f;
			Build.Sprite("sprite", go.transform, jelly, "jelly01");
		});
		band = Build.Prefab("RainbowBand", go =>
		{
			RainbowBand b = go.AddComponent<RainbowBand>();
			// The band field points at the prefab's own sprite, which is then set to the band
			// element.
			b.band = go.AddComponent<exSprite>();
			b.band.SetSprite(ui, ui.GetIndexByName("band"));
		});
		// This prefab is not registered in Resources. Game instantiates it twice for the effHpUp
		// object.
		hpEffect = Particles("eff_hpup");
	}

	static GameObject Particles(string name)
	{
		return Build.Prefab(name, go => go.AddComponent<ParticleSystem>());
	}

	static GameObject Effect(string name, float life)
	{
		// Same as Particles, plus an Effect script. The calls here pass a life of 0.5 or 1.
		return Build.Prefab(name, go =>
		{
			go.AddComponent<ParticleSystem>();
			go.AddComponent<Effect>().lifeTime = life;
		});
	}

	/// <summary>
	/// The build order follows the dependencies. Cameras come first, because backgrounds parent to
	/// the game camera's transform and buttons need the UI camera. MainGame comes next, because the
	/// HUD, buttons and effects point back to it.
	/// </summary>
	static void Game()
	{
		// An orthographic size is half the view height, so the game camera spans 6.666 world units
		// top to bottom. Build.Camera places it at z -500, and GameCamera's zPos is a separate
		// value of -10.
		Camera cam = Build.Camera("Main Camera", 3.333f);
		GameCamera gameCamera = cam.gameObject.AddComponent<GameCamera>();
		gameCamera.zPos = -10;
		// A half-height of 360 gives the UI camera a view from y -360 to 360, which the UI offsets
		// below are measured against.
		Camera uiCam = Build.Camera("UICamera", 360);

		GameObject main = Build.Obj("Main Game");
		MainGame game = main.AddComponent<MainGame>();
		game.levelDataInfo = main.AddComponent<LevelDataInfo>();
		TestLevel test = main.AddComponent<TestLevel>();
		// When Scenes.testLevel is 0 or more, the game runs as a test of that level and TestLevel
		// plays just that one. When it is negative, both flags are false and selectedLevel stays
		// negative.
		game.isTest = Scenes.testLevel >= 0;
		test.justOne = game.isTest;
		test.selectedLevel = Scenes.testLevel;
		game.gameCamera = gameCamera;
		game.uiCamera = uiCam;
		game.prefabPrince = prince;
		game.prefabPlanet = planets;
		game.prefabStar = new Object[] { star };

		game.backGround = new BackGround[3];
		// Three normal backgrounds, only the first one active.
		for (int i = 0; i < 3; i++) game.backGround[i] = Background("backGround" + i, 0, cam.transform, i == 0);
		game.backGround_rainbow = new BackGround[2];
		// Two rainbow backgrounds of type 1, all starting inactive.
		for (int i = 0; i < 2; i++) game.backGround_rainbow[i] = Background("backGround_rainbow" + i, 1, cam.transform, false);
		// The white back panel sits at the origin with no parent and starts hidden.
		game.bgBackPanel = Build.Sprite("bgBackPanel", null, ui, "white", 0, 0);
		game.bgBackPanel.gameObject.SetActive(false);

		// UIManager and MainGame refer to each other through game.uiManger and hud.mainGame.
		UIManager hud = Build.Obj("UIManager").AddComponent<UIManager>();
		game.uiManger = hud;
		hud.mainGame = game;
		hud.UICamera = uiCam;
		hud.Score = Build.Obj("Score");
		// The score and gold numbers are exSpriteFonts starting at "0" and anchored top right,
		// with their title sprites at the same local origin.
		Build.Font("score_num", hud.Score.transform, 0, 0, "0").anchor = exPlane.Anchor.TopRight;
		Build.Sprite("score_title", hud.Score.transform, ui, "score_title");
		hud.Gold = Build.Obj("Gold");
		Build.Font("gold_num", hud.Gold.transform, 0, 0, "0").anchor = exPlane.Anchor.TopRight;
		Build.Sprite("gold_title", hud.Gold.transform, ui, "gold_title");
		hud.Stage = Build.Obj("Stage");
		Build.Font("text", hud.Stage.transform, 0, 0, "1 - 1").anchor = exPlane.Anchor.TopLeft;
		hud.timeGauge = Build.Obj("timeGauge");
		Build.Sprite("back", hud.timeGauge.transform, ui, "time_back");
		// The front, highlight and redMark parts use the elements time_front, time_highlight and
		// time_redMark, anchored middle-left.
		foreach (string part in new[] { "front", "highlight", "redMark" })
		{
			Build.Sprite(part, hud.timeGauge.transform, ui, "time_" + part).anchor = exPlane.Anchor.MidLeft;
		}
		FeverUI fever = Build.Obj("rainbowUI").AddComponent<FeverUI>();
		fever.mainGame = game;
		fever.fever_text_atlas = jelly;
		fever.rainbowGaugeBar = Build.Sprite("rainbowGauge", fever.transform, ui, "rainbow_gauge");
		hud.rainbowUI = fever;
		// The 80 x 80 pause button calls BtnMenu on MainGame and is hit through the UI camera. It
		// is stored twice, as hud.btnPause (its GameObject) and game.btnMenu.
		ezButton pause = Build.Button("btnPause", null, 0, 0, game, "BtnMenu", 80, 80);
		pause.cam = uiCam;
		pause.gameObject.AddComponent<exSprite>().SetSprite(ui, ui.GetIndexByName("btn_pause"));
		hud.btnPause = pause.gameObject;
		game.btnMenu = pause;
		// The ability icon is built with no target and no method. Its gauge and timeCount children
		// sit at its origin.
		ezButton ability = Build.Button("abilityIcon", null, 0, 0, null, null, 100, 100);
		ability.cam = uiCam;
		ability.gameObject.AddComponent<exSprite>().SetSprite(ui, ui.GetIndexByName("icon_rebirth"));
		Build.Sprite("guage", ability.transform, ui, "ability_guage");
		Build.Font("timeCount", ability.transform, 0, 0);
		hud.abilityIcon = ability.gameObject;

		// The pause panel starts 2000 units left, and the other two panels 2000 units above. The
		// camera looks down +z, so their z of -250 and -220 puts them nearer the camera than the
		// ready count and combo at -200.
		game.pausePanel = Panel("pausePanel", -2000, 0, -250, "PAUSE");
		// Resume and quit sit 120 units either side of centre, 80 below, and are hit through the
		// UI camera.
		Build.Button("btnResume", game.pausePanel.transform, -120, -80, game, "OnBtnResume").cam = uiCam;
		Build.Button("btnQuit", game.pausePanel.transform, 120, -80, game, "OnBtnQuit").cam = uiCam;
		game.tutorialPanel = Panel("tutorialPanel", 0, 2000, -250, "Tap to jump");
		game.continueDialog = Panel("continueDialog", 0, 2000, -220, "Continue?");
		// The best and current score texts start empty.
		Build.Text("BestScoreValue", game.continueDialog.transform, 80, 60);
		Build.Text("CurScoreValue", game.continueDialog.transform, 80, 20);
		// BtnOk calls OnBtnBuyContinue, and its price sprite shows the first price element.
		ezButton ok = Build.Button("BtnOk", game.continueDialog.transform, 0, -80, game, "OnBtnBuyContinue", 200, 70);
		ok.cam = uiCam;
		Build.Sprite("price", ok.transform, ui, "btn_popupcon_price1");
		Build.Button("BtnClose", game.continueDialog.transform, 220, 140, game, "OnBtnCloseContinue", 60, 60).cam = uiCam;
		game.readyCount = Build.Obj("readyCount", null, 0, 0, -200);
		// This number is centred and uses no comma.
		Build.Number("num", game.readyCount.transform, 0, 0, digits, "num", false, exPlane.Anchor.MidCenter);

		GameObject combo = Build.Obj("ComboBonus", null, 0, 0, -200);
		GameObject comboAni = Build.Obj("ComboAni", combo.transform);
		comboAni.AddComponent<Animation>();
		foreach (string part in new[] { "Combo", "Bonus", "Break" })
		{
			// Bonus sits 40 below Combo and Break. Combo and Bonus each get a comma-formatted
			// number 100 units to the right, and Break gets none.
			GameObject label = Build.Text(part, comboAni.transform, 0, part == "Bonus" ? -40 : 0, part).gameObject;
			if (part != "Break") Build.Number("num", label.transform, 100, 0, digits, "num", true);
		}
		// As a child of the game camera at local z 5, dash_effect moves with the camera.
		// dash_energy_eff stays at the origin.
		Build.Obj("dash_effect", cam.transform, 0, 0, 5).AddComponent<ParticleSystem>();
		Build.Obj("dash_energy_eff").AddComponent<ParticleSystem>();

		// The change effect starts 740 units right of the origin, and its black panel starts
		// hidden.
		RainbowChangeEffect change = Build.Obj("RainbowChangeEffect", null, 740, 0, -150).AddComponent<RainbowChangeEffect>();
		change.prefabRainbowBand = band;
		change.atlas = jelly;
		change.blackPanel = Build.Sprite("blackPanel", null, ui, "black", 0, 0);
		change.blackPanel.gameObject.SetActive(false);
		game.rainbowSceneChangeEffect = change;

		effHpUp hp = Build.Obj("eff_hpup").AddComponent<effHpUp>();
		hp.GameCamera = cam;
		hp.UICamera = uiCam;
		hp.target = hud.timeGauge;
		hp.eff_hpup = new GameObject[2];
		// Two copies of the hpup particle prefab are parented under effHpUp, which aims at the
		// time gauge.
		for (int i = 0; i < 2; i++)
		{
			hp.eff_hpup[i] = (GameObject)Object.Instantiate(hpEffect);
			hp.eff_hpup[i].transform.parent = hp.transform;
		}
		game.eff_hpup = hp;

		MainGameSound sound = Build.Obj("MainGameSound").AddComponent<MainGameSound>();
		sound.gameObject.AddComponent<AudioSource>();
		// Every clip is an empty AudioClip carrying only a name. The order in each array is the
		// order listed, for example bgm_game then bgm_rainbow.
		sound.bgm = Clips("bgm_game", "bgm_rainbow");
		sound.itemSounds = Clips("coin", "item", "heal", "obstacle", "magnet");
		sound.comboSounds = Clips("combo", "good", "great", "awesome", "break");
		sound.jelly = new AudioClip { name = "jelly" };
		sound.jump = new AudioClip { name = "jump" };
		sound.landing = new AudioClip { name = "landing" };
		sound.gameOver = new AudioClip { name = "gameover" };
		sound.rainbow = new AudioClip { name = "rainbow" };
	}

	// A scrolling background: clouds and three mountain layers that follow the game camera.
	static BackGround Background(string name, int type, Transform gameCamera, bool active)
	{
		// Type 0 backgrounds sit at y 0 and the rainbow ones at y 1500. A z of 100 puts every
		// background farther from the cameras than anything else built here.
		GameObject go = Build.Obj(name, null, 0, type == 0 ? 0 : 1500, 100);
		BackGround bg = go.AddComponent<BackGround>();
		bg.type = type;
		bg.gameCamera = gameCamera;
		Build.Sprite("sky", go.transform, ui, "bg");
		bg.clouds = Layer(go, "cloud", "bg_cloud");
		bg.layer1 = Layer(go, "layer1_", "bg_mountain");
		bg.layer2 = Layer(go, "layer2_", "bg_mountain");
		bg.layer3 = Layer(go, "layer3_", "bg_mountain");
		go.SetActive(active);
		return bg;
	}

	static Transform[] Layer(GameObject bg, string name, string element)
	{
		// Each layer is two sprites, name0 and name1, both at the background's origin. For
		// example, "layer1_" gives layer1_0 and layer1_1.
		return new[] { Build.Sprite(name + 0, bg.transform, ui, element).transform, Build.Sprite(name + 1, bg.transform, ui, element).transform };
	}

	// A panel kept off screen until the game moves it in, with its title.
	static GameObject Panel(string name, float x, float y, float z, string title)
	{
		// Callers pass off-screen positions. The bg sprite sits at the panel's origin, with the
		// title 120 above it.
		GameObject go = Build.Obj(name, null, x, y, z);
		Build.Sprite("bg", go.transform, ui, "panel");
		Build.Text("title", go.transform, 0, 120, title);
		return go;
	}

	static AudioClip[] Clips(params string[] names)
	{
		AudioClip[] clips = new AudioClip[names.Length];
		// One named empty clip per name, in the same order as the names.
		for (int i = 0; i < names.Length; i++) clips[i] = new AudioClip { name = names[i] };
		return clips;
	}
}
