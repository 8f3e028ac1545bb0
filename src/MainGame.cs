/*
 * Runs one play session: a prince jumps between rotating planets built from level data, collecting
 * jellies laid along each jump arc while a timer drains. Update works as a chain of early-return
 * states (tutorial, quit, menu and ability touches, back key, dash start, pause, rainbow
 * transition, combo text, game over, ready countdown, dash) before normal play. In normal play, a
 * landing flag makes UpdateLanded run until the prince is idle; it then generates planets ahead,
 * judges missed jellies, reframes the camera and trims planets behind. Jellies and option items
 * come from a fixed pool of 1000 Star objects that are reused once marked Dead. Collecting all
 * seven rainbow pieces switches to a separate fever stage, and EndFever restores the normal one.
 * Game over either offers a paid continue or writes the result to UserProfile and loads the result
 * scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MainGame : MonoBehaviour
{
    /// <summary>
    /// Cached by GetInstance on first use; it stays null while no object named "Main Game" exists.
    /// </summary>
    private static MainGame _instance;

    public LevelDataInfo levelDataInfo;

    public GameCamera gameCamera;
    public Camera uiCamera;
    public UIManager uiManger;

    /// <summary>
    /// Indexed by currentMapIndex, which UpdateBackground cycles modulo 3, so three entries are
    /// read in turn.
    /// </summary>
    public BackGround[] backGround;
    /// <summary>
    /// InitRainbowStage picks index 0 or 1 with Random.Range(0, 2).
    /// </summary>
    public BackGround[] backGround_rainbow;

    public exSprite bgBackPanel;


    public ezButton btnMenu;
    public GameObject pausePanel;
    public GameObject tutorialPanel;
    public UnityEngine.Object prefabPrince;
    /// <summary>
    /// Index 0 to 3 is a random theme, 4 is data theme 1, 6 is data theme 2, and 7 is used for
    /// every rainbow planet.
    /// </summary>
    public UnityEngine.Object[] prefabPlanet;
    public UnityEngine.Object[] prefabStar;
    public RainbowChangeEffect rainbowSceneChangeEffect;
    public effHpUp eff_hpup;

    /// <summary>
    /// When set, GetPlanet and GetLevelData read their choices from a TestLevel component on this
    /// object instead of selectLevel.
    /// </summary>
    public bool isTest;

    [HideInInspector]
    public bool isPause;
    [HideInInspector]
    public bool isPlay;
    [HideInInspector]
    public bool isReadyCount;

    /// <summary>
    /// Reset to 0 on a break. A jelly scores before combo is incremented, so the first jelly after
    /// a break adds 0 points.
    /// </summary>
    [HideInInspector]
    public int combo;
    [HideInInspector]
    public int score;
    /// <summary>
    /// Cleared whenever the prince reports the landing state in Update, then summed per jelly and
    /// shown by ShowComboBonusText.
    /// </summary>
    [HideInInspector]
    public int bonusScore;

    [HideInInspector]
    public bool isFever;
    /// <summary>
    /// Set by CheckFever when the collection is complete. The stage switch waits for the next
    /// settled landing in UpdateLanded and is cleared in InitRainbowStage.
    /// </summary>
    bool isCheckFever;
    [HideInInspector]
    public float feverTime;
    [HideInInspector]
    public float maxFeverTime;

    [HideInInspector]
    public bool isGameOver;
    /// <summary>
    /// Keeps counting while the continue dialog is open, so closing the dialog without buying
    /// usually finds it past 2 s and loads the result scene at once.
    /// </summary>
    float gameOverTime;

    bool isContinue;
    /// <summary>
    /// Caps continues at 2 and selects both the price sprite and the Android item id for the next
    /// continue.
    /// </summary>
    int continueCount;

    float readyCountTime;

    /// <summary>
    /// Normal planets in generation order. Planets behind the prince are removed from the front, so
    /// a list position differs from a planet's Index once trimming starts.
    /// </summary>
    List<Planet> planetList = new List<Planet>();
    /// <summary>
    /// Magnets and obstacles from level data, in generation order; UpdateOptionItem trims it from
    /// the front.
    /// </summary>
    List<Star> optionItemList = new List<Star>();
    /// <summary>
    /// Only filled during fever; InitRainbowStage clears it and EndFever destroys its planets.
    /// </summary>
    List<Planet> rainbowPlanetList = new List<Planet>();
    List<Star> rainbowOptionItemList = new List<Star>();

    bool isChangeEffect;

    /// <summary>
    /// 0 idle, 1 begin the overlay fade, 2 fade in and swap the background, 3 fade out.
    /// </summary>
    int bgChangeState;
    float bgChangeTime;

    private const int MAX_JELLY_CNT = 1000;
    /// <summary>
    /// Every jelly and option item comes from this pool. A Star in the Dead state is free for
    /// GetNewJelly.
    /// </summary>
    Star[] JellyList = new Star[MAX_JELLY_CNT];
    /// <summary>
    /// Starts true so the first idle frame processes the start planet. Set true when the prince
    /// reports the landing state. While it is true, UpdateLanded runs each frame until the prince
    /// is idle, and then handles the arrival once.
    /// </summary>
    bool checkGeneratePlanet = true;
    int currentMakeJellyIndex;
    /// <summary>
    /// Index of the last planet built, rainbow planets included. New jellies copy it so RemoveStar
    /// can find their planet.
    /// </summary>
    int generatedPlanet;
    /// <summary>
    /// Only normal generation updates this. The generate-ahead loops compare it with a target
    /// Index.
    /// </summary>
    int lastGeneratedPlanet;
    /// <summary>
    /// One entry per generated level: the stage-0 planet's world position with y flipped back into
    /// data orientation. The next level is offset from it.
    /// </summary>
    List<Vector2> basePosition = new List<Vector2>();
    List<Vector2> rainbowBasePosition = new List<Vector2>();

    /// <summary>
    /// Entry index into the level data lists. InitGame adds two per data tier, and GeneratePlanet
    /// appends more as levels grow past that.
    /// </summary>
    List<int> selectLevel = new List<int>();
    int rainbowSelectlevel;

    /// <summary>
    /// Number of data tiers used for normal levels. Rainbow data is read from tier 10 + level,
    /// regardless of this value.
    /// </summary>
    public int maxLevel = 10;

    Prince prince;
    int currentMapIndex;
    int currentRainbowMapIndex;

    /// <summary>
    /// The planet the prince last settled on in normal play. It drives the missed-jelly check, the
    /// doughnut count, rebirth placement and the return from fever.
    /// </summary>
    Planet prevPlanet;

    /// <summary>
    /// 0 none, 1 turn jellies into coins, 2 turn them into bear jellies. A ticket sets it, and the
    /// next normal landing consumes it.
    /// </summary>
    [HideInInspector]
    public int jellyChangeType;
    int changeJellyCount;
    int changeJellyPlanetIndex;

    GameObject ComboBonus;
    GameObject ComboText;
    GameObject BonusText;
    GameObject BreakText;
    exNumber ComboNum;
    exNumber BonusNum;

    bool isShowComboBonus;
    float showedComboBonusTime;
    float oldPlayPosY;
    bool isQuit;


    /// <summary>
    /// One flag per rainbow piece, indexed by Star.rainbowIndex. Fever is armed when all seven are
    /// 1.
    /// </summary>
    [HideInInspector]
    public int[] feverCollection = new int[7];
    public static string[] feverAtlasName = new string[] { "rainbow_0_0", "rainbow_0_1", "rainbow_0_2", "rainbow_0_3", "rainbow_0_4", "rainbow_0_5", "rainbow_0_6" };

    /// <summary>
    /// Counts down only while isPlay is set and fever is off. Reaching 0 ends the game at the next
    /// settled frame.
    /// </summary>
    [HideInInspector]
    public float gameTime;
    [HideInInspector]
    public float maxGameTime;

    /// <summary>
    /// Counts down in Update. On reaching 0, the ability button is reactivated, and abilities
    /// checked against exactly 0 become usable.
    /// </summary>
    [HideInInspector]
    public float abilityCoolTime;
    [HideInInspector]
    public float maxAbilityCoolTime;

    int currentGetGold;
    int hitJellyCount;
    int hitDoughnutCount;
    int curHitJellyCount;
    int comboGrade;
    int hitShield = 0;
    int hitCandy = 0;
    int hitMagnet = 0;
    int hitRainbow = 0;
    int hitBearJelly = 0;
    int hitCoin = 0;
    int hitTicket = 0;
    bool dailyChallengeSuccess;

    /// <summary>
    /// Set to 9 in InitGame. Without the guide-line boost, each landing lowers it and updates the
    /// guide grade, and the boost visual turns off at 0.
    /// </summary>
    int startGuideCount;

    [HideInInspector]
    public bool isDash;

    bool isDashStart;
    float dashTime;
    /// <summary>
    /// Number of planets passed in the current dash; FinishDash runs when it reaches 20. It is not
    /// reset after the dash, so a finished dash still counts toward CheckContinueAvaliable.
    /// </summary>
    int dashCount;
    /// <summary>
    /// Waypoints for the dash: entry k + 1 is the point 0.5 above the collider of planet k + 1.
    /// </summary>
    List<Vector3> dashPosList = new List<Vector3>();
    GameObject dashEffect;
    GameObject dashEnergyEff;

    bool isMagnetEffect;
    float magnetTime;
    /// <summary>
    /// Filled by BeginMagnetEffect and pulled toward the prince by UpdateMagnetEffect.
    /// </summary>
    List<Star> magnetJellyList = new List<Star>();

    AchievementMgr achievementMgr;

    bool isTutorialDone;
    bool showTutorialView;

    // view
    public GameObject continueDialog;
    public GameObject readyCount;

    /// <summary>
    /// Last stage index reached. CheckContinueAvaliable allows a continue once this is 50 or more.
    /// </summary>
    int continueCheckLevel;
    exNumber readyCountNumber;

    bool isFruitJelly;
    bool isGuideLine;
    bool isShield;

    UserProfile userProfile;

    /// <summary>
    /// Looks the object up by name only while the cache is empty, so later calls return the cached
    /// component.
    /// </summary>
    public static MainGame GetInstance()
    {
        if (_instance == null)
        {
            GameObject obj = GameObject.Find("Main Game");
            if (obj != null)
            {
                _instance = obj.GetComponent<MainGame>();
            }
        }
        return _instance;
    }

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        userProfile = UserProfile.Instance();
        achievementMgr = AchievementMgr.Instance();

        // The prince must exist before InitGame, which parents it to the first planet.
        GameObject obj = (GameObject)GameObject.Instantiate(prefabPrince);
        prince = obj.GetComponent<Prince>();
        gameCamera.prince = this.prince;

        ComboBonus = GameObject.Find("ComboBonus");
        Transform comboTr = ComboBonus.transform.Find("ComboAni");
        ComboText = comboTr.FindChild("Combo").gameObject;
        BonusText = comboTr.FindChild("Bonus").gameObject;
        BreakText = comboTr.FindChild("Break").gameObject;
        ComboNum = comboTr.FindChild("Combo").GetComponentInChildren<exNumber>();
        BonusNum = comboTr.FindChild("Bonus").GetComponentInChildren<exNumber>();
        // Hidden until ShowComboBonusText or ShowBreakText enables it; Update hides it again after
        // 0.6 s.
        ComboBonus.SetActive(false);

        // Update checks ManualyTouch on this button and skips the rest of the frame when it
        // reports a touch, so a menu tap does not also make the prince jump.
        btnMenu.SetManualyTouch(true);

        dashEffect = GameObject.Find("dash_effect");
        dashEffect.SetActive(false);
        dashEnergyEff = GameObject.Find("dash_energy_eff");
        dashEnergyEff.SetActive(false);

        readyCountNumber = readyCount.GetComponentInChildren<exNumber>();
        readyCount.SetActive(false);

        InitGame();
    }

    /// <summary>
    /// Pauses the game when the application goes to the background, but only during play and only
    /// if it is not already paused.
    /// </summary>
    void OnApplicationPause(bool pauseState)
    {
        if(isGameOver)
            return;

        if(!pauseState)
            return;

        if(isPause)
            return;

        pauseMainGame();
        // Shows the pause panel by moving it on screen; BtnMenu hides it again at x = -2000.
        pausePanel.transform.position = new Vector3(0, 0, -250);
    }

    // Update is called once per frame
    void Update()
    {
        // Until the tutorial is done, only the tutorial logic runs. The start planet's rotation is
        // set to 0 in InitGame, and the tutorial opens once the planet's z angle lies in (0, 290].
        if (isTutorialDone == false)
        {
            if (showTutorialView == true)
            {
                UpdateTutorial();
            }
            else
            {
                Planet curPlanet = prince.transform.parent.GetComponent<Planet>();
                if (curPlanet.transform.eulerAngles.z <= 290f && curPlanet.transform.eulerAngles.z > 0f)
                {
                    OpenTutorial();
                }
            }
            return;
        }
        if (isQuit)
            return;

        if(btnMenu.ManualyTouch())
            return;

        if(uiManger.ability_button.ManualyTouch())
        {
            Debug.Log("ability_button touch");
            return;
        }

        // The back key is checked before the pause test, so it still closes the pause menu or the
        // continue dialog while paused.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(isContinue)
            {
                OnBtnCloseContinue();
            }
            else
            {
                BtnMenu();
            }
            return;
        }

        // A dash boost waits 0.1 s before the dash starts. This runs ahead of the pause check.
        if (isDashStart)
        {
            dashTime += Time.deltaTime;
            if(dashTime >= 0.1f)
            {
                isDashStart = false;
                StartDash();
            }
            return;
        }

        if(isPause)
            return;

        // While a rainbow transition plays, nothing else advances.
        if(isChangeEffect)
        {
            UpdateRainbowChange();
            return;
        }

        if(isShowComboBonus)
        {
            showedComboBonusTime += Time.deltaTime;
            if(showedComboBonusTime > 0.6f)
            {
                isShowComboBonus = false;
                ComboBonus.SetActive(false);
            }
        }

        if(isGameOver)
        {
            gameOverTime += Time.deltaTime;
            // The open continue dialog holds the scene change until the player buys or closes it.
            if(isContinue)
                return;

            if(gameOverTime > 2f)
            {
                Application.LoadLevel("result");
            }
            return;
        }

        if(isReadyCount)
        {
            UpdateReadyCount();
            return;
        }

        UpdateBackground();

        if (isDash)
        {
            UpdateDash();
            return;
        }

        // Editor and Windows builds use the mouse; other platforms use the first touch's Began
        // phase.
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            if (Input.GetMouseButtonDown(0))
            {
                prince.TouchJump();
            }
        }
        else if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
        {
            prince.TouchJump();
        }

        // The game timer stands still during fever, and the fever timer drains instead.
        if (isPlay && !isFever)
        {
            gameTime -= Time.deltaTime;
            if (gameTime < 0f)
                gameTime = 0f;
        }

        if(isFever)
        {
            feverTime -= Time.deltaTime;
            if(feverTime < 0f)
                feverTime = 0f;
        }

        if (abilityCoolTime > 0f)
        {
            abilityCoolTime -= Time.deltaTime;
            if(abilityCoolTime <= 0f)
            {
                abilityCoolTime = 0f;
                uiManger.ActivateAbility();
            }
        }

        UpdateMagnetEffect();

        // While the landing flag is set, UpdateLanded handles the prince in the air. Otherwise the
        // prince is settled, and this branch checks the end of fever, the timer, falls and the
        // next jump.
        if (checkGeneratePlanet)
        {
            UpdateLanded();
        }
        else
        {
            if (isFever && feverTime <= 0f)
            {
                StartRainbowChange();
            }
            if(gameTime <= 0f)
            {
                GameOver(0);
                return;
            }
            if (prince.state == Prince.STATE.idle)
            {
                Planet curPlanet = prince.transform.parent.GetComponent<Planet>();
                if (curPlanet.state == Planet.STATE.empty)
                {
                    // The bottom edge of the view plus a 0.5 margin. Example: camera y 10 and
                    // orthographic size 5 give 4.5.
                    float camBottom = gameCamera.transform.position.y - gameCamera.camera.orthographicSize - 0.5f;
                    if (prince.transform.position.y < camBottom)
                    {
                        // Selected animal 6 revives instead of dying, but only when its ability is
                        // off cooldown. Its cooldown is the base plus the (negative) ability value.
                        if(userProfile.SelectedAnimal == 6 && abilityCoolTime == 0f)
                        {
                            Rebirth();
                            abilityCoolTime = GlobalData.rebirthCoolTime + GlobalData.GetCurrentAbilityValue();
                            maxAbilityCoolTime = abilityCoolTime;
                            uiManger.StartAbilityCool();
                        }
                        else
                        {
                            achievementMgr.fallingDead += 1;
                            GameOver(1);
                            return;
                        }
                    }
                }
            }
            if (prince.state == Prince.STATE.landing)
            {
                if(isPlay == false)
                    isPlay = true;
                // The next settled frame is handled by UpdateLanded. The starting height is stored
                // for the background parallax.
                checkGeneratePlanet = true;
                bonusScore = 0;
                oldPlayPosY = prince.transform.position.y;
            }
        }
    }

    /// <summary>
    /// Begins the auto-dash along planetList from position 0. Waypoint 1 sits 0.5 above the sphere
    /// collider of the next planet in world y.
    /// </summary>
    void StartDash()
    {
        isDash = true;
        dashTime = 0f;
        dashCount = 0;
        prince.Dash();
        startGuideCount = 0;
        prince.SetGuideLineBoost(false);

        dashPosList.Clear();
        dashPosList.Add(prince.transform.position);
        float r = (planetList[1].collider as SphereCollider).radius + 0.5f;
        Vector3 pos = new Vector3(planetList[1].transform.position.x, planetList[1].transform.position.y + r, planetList[1].transform.position.z);
        dashPosList.Add(pos);

        dashEffect.SetActive(true);
        // The energy effect is parented to the prince at a fixed local offset, so it follows the
        // prince during the dash.
        dashEnergyEff.transform.parent = prince.transform;
        dashEnergyEff.transform.localPosition = new Vector3(-0.6f, 0f, 0.1f);
        dashEnergyEff.transform.right = prince.transform.right;
        dashEnergyEff.SetActive(true);
    }

    /// <summary>
    /// Lands the prince on the planet at position dashCount (20) and removes the first 8 planets.
    /// Example: the landing planet is read at position 20 before removal and ends at position 12.
    /// prevPlanet at position 19 survives, so UpdateLandedNormal counts one more doughnut.
    /// </summary>
    void FinishDash()
    {
        int i;
        Planet lastPlanet = planetList[dashCount];
        prevPlanet = planetList[dashCount - 1];

        dashEffect.SetActive(false);
        dashEnergyEff.SetActive(false);

        // Each pass takes the current front planet, returning its live jellies to the pool before
        // destroying it.
        for (i = 0; i < 8; i++)
        {
            Planet planet = planetList[0];
            foreach (Star star in planet.GetStarList())
            {
                if (star.State != Star.STATE.Dead)
                {
                    star.State = Star.STATE.Dead;
                }
            }
            planet.GetStarList().Clear();
            GameObject.Destroy(planet.gameObject);
            planetList.Remove(planet);
        }

        prince.transform.parent = lastPlanet.transform;
        prince.LandedPlanet(lastPlanet.gameObject);
        UpdateLandedNormal(lastPlanet);
        isDash = false;

        if (isGuideLine)
        {
            prince.SetGuideLineBoost(true);
        }

        // The landing has already been processed through UpdateLandedNormal, so the flag waits for
        // the next landing state.
        checkGeneratePlanet = false;
    }

    /// <summary>
    /// Pulls jellies on planets 0 to dashCount toward the prince once they are within 3 units ahead
    /// of it. A jelly that has started moving keeps moving because its MoveTime is above 0.
    /// </summary>
    void GainDashJelly()
    {
        int i;
        for (i = 0; i < dashCount + 1; i++)
        {
            Planet planet = planetList[i];
            foreach (Star star in planet.GetStarList())
            {
                if (star.transform.position.x <= prince.transform.position.x + 3f || star.MoveTime > 0f)
                {
                    // MoveTime grows 3 per second and Lerp clamps at 1, so a jelly reaches the
                    // prince after about a third of a second.
                    Vector3 t = Vector3.Lerp(star.transform.position, prince.transform.position, star.MoveTime);
                    star.MoveTime += Time.deltaTime * 3;
                    star.transform.position = new Vector3(t.x, t.y, 0f);
                }
            }
        }
    }

    /// <summary>
    /// Moves the prince toward the next waypoint at 20 units per second. dashTime works as an
    /// arrival flag: it is held at 0 while moving and set to 1 within 0.3 units or once the
    /// waypoint's x is passed.
    /// </summary>
    void UpdateDash()
    {
        if (dashTime >= 1f)
        {
            dashTime = 0f;
            dashCount += 1;

            // The waypoint for position dashCount + 1 is added before the count check, so the list
            // stays one ahead of the planet being approached.
            float r = (planetList[dashCount + 1].collider as SphereCollider).radius + 0.5f;
            Vector3 pos = new Vector3(planetList[dashCount + 1].transform.position.x, planetList[dashCount + 1].transform.position.y + r, planetList[dashCount + 1].transform.position.z);
            dashPosList.Add(pos);

            if (dashCount < 20)
            {
                UpdateOptionItem(optionItemList);

                // Keeps generated planets up to Index dashCount + 10. Example: at dashCount 3 with
                // last generated 9, planets 10 to 13 are built as level 1, stages 0 to 3.
                // GeneratePlanet raises lastGeneratedPlanet, which ends the loop.
                int i = dashCount + 10;
                while (i > lastGeneratedPlanet)
                {
                    int curLevel = (lastGeneratedPlanet + 1) / 10;
                    int curStage = (lastGeneratedPlanet + 1) % 10;
                    GeneratePlanet(curLevel, curStage);
                }

                hitDoughnutCount++;
                uiManger.SetStage(dashCount);
                continueCheckLevel = dashCount;
            }
            else
            {
                FinishDash();
                return;
            }
        }

        Planet curPlanet = planetList[dashCount];
        Planet nextPlanet = planetList[dashCount + 1];
        prince.transform.right = nextPlanet.transform.position - prince.transform.position;

        if (dashPosList[dashCount + 1].x > prince.transform.position.x)
        {
            Vector3 dir = (dashPosList[dashCount + 1] - prince.transform.position).normalized;
            prince.transform.Translate(dir * 20f * Time.deltaTime);
            dashTime = 0f;
            if ((dashPosList[dashCount + 1] - prince.transform.position).magnitude < 0.3f)
            {
                dashTime = 1f;
            }
        }
        else
        {
            dashTime = 1f;
        }

        GainDashJelly();
    }

    /// <summary>
    /// Runs each frame while the landing flag is set. When the prince is idle, the landing is
    /// processed once and the flag is cleared. Otherwise the mountain parallax follows the vertical
    /// movement, and a fall below the view is handled.
    /// </summary>
    void UpdateLanded()
    {
        if (prince.state == Prince.STATE.idle)
        {
            checkGeneratePlanet = false;
            Planet curPlanet = prince.transform.parent.GetComponent<Planet>();

            if (!isGuideLine && startGuideCount > 0)
            {
                startGuideCount--;
                prince.SetGuideLineGrade(startGuideCount);
                if (startGuideCount == 0)
                {
                    prince.SetGuideLineBoost(false);
                }
            }

            if (!isFever)
            {
                UpdateLandedNormal(curPlanet);
                // A completed rainbow collection switches stages only after the normal landing
                // bookkeeping is done.
                if (isCheckFever)
                {
                    StartRainbowChange();
                }
            }
            else
            {
                UpdateRainbowLanded(curPlanet);
            }

            // The per-jump jelly count picks the combo sound, so it restarts at each settled
            // landing.
            curHitJellyCount = 0;
            if(!dailyChallengeSuccess)
            {
                CheckDailyChallengeProgress();
            }
        }
        else
        {
            backGround[currentMapIndex].UpdateMountain(oldPlayPosY - prince.transform.position.y);
            oldPlayPosY = prince.transform.position.y;

            float camBottom = gameCamera.transform.position.y - gameCamera.camera.orthographicSize - 0.5f;
            // Falling below the view ends fever, revives animal 6 when its ability is ready, and
            // otherwise ends the game with type 1.
            if (prince.transform.position.y < camBottom)
            {
                if (isFever)
                {
                    StartRainbowChange();
                }
                else if (userProfile.SelectedAnimal == 6 && abilityCoolTime == 0f)
                {
                    Rebirth();
                    abilityCoolTime = GlobalData.rebirthCoolTime + GlobalData.GetCurrentAbilityValue();
                    maxAbilityCoolTime = abilityCoolTime;
                    uiManger.StartAbilityCool();
                }
                else
                {
                    GameOver(1);
                }
            }
        }
    }

    /// <summary>
    /// Processes a settled landing in normal play. The next planet is read first for the camera.
    /// Planets are generated ahead, the camera is reframed, missed jellies are judged against
    /// prevPlanet before prevPlanet moves, and the planet two positions back is removed.
    /// </summary>
    void UpdateLandedNormal(Planet curPlanet)
    {
        Planet nextPlanet = planetList[planetList.IndexOf(curPlanet) + 1];

        UpdateOptionItem(optionItemList);

        // Generation is driven by the planet's Index, not its list position, so the loop keeps 10
        // planets beyond the current one.
        int i = curPlanet.Index + 10;
        while (i > lastGeneratedPlanet)
        {
            int curLevel = (lastGeneratedPlanet + 1) / 10;
            int curStage = (lastGeneratedPlanet + 1) % 10;
            GeneratePlanet(curLevel, curStage);
        }

        UpdateCamera(curPlanet, nextPlanet);

        if (CheckMissedStar(curPlanet))
        {
            // Animal 4 absorbs a break when its ability is off cooldown, which also starts the
            // cooldown. Otherwise the combo and the awesome-sound threshold reset.
            if (userProfile.SelectedAnimal == 4 && abilityCoolTime == 0f)
            {
                abilityCoolTime = GlobalData.ignoreBreakCoolTime + GlobalData.GetCurrentAbilityValue();
                maxAbilityCoolTime = abilityCoolTime;
                uiManger.StartAbilityCool();
            }
            else
            {
                combo = 0;
                comboGrade = 50;
                ShowBreakText(curPlanet.transform.position + new Vector3(3, 0, 0));
            }
        }
        RemoveOldPlanetNJelly(planetList.IndexOf(curPlanet));

        // Adds the number of planets advanced. Example: from Index 4 to 7 adds 3; landing back on
        // the same planet adds 0.
        for (i = prevPlanet.Index; i < curPlanet.Index; i++)
        {
            hitDoughnutCount++;
        }

        prevPlanet = curPlanet;

        uiManger.SetStage(curPlanet.Index);
        continueCheckLevel = curPlanet.Index;
        // Every tenth planet after the first triggers the background fade in UpdateBackground.
        if (curPlanet.Index % 10 == 0 && curPlanet.Index > 0)
        {
            bgChangeState = 1;
        }

        // Example: Index 23 gives stage 3.
        achievementMgr.bestStage = curPlanet.Index / 10 + 1;

        if (jellyChangeType != 0)
        {
            // Started by name. The coroutine clears jellyChangeType at once, so a later landing
            // restarts it only for a new ticket.
            StartCoroutine("UpdateChangeBearJelly");
        }

        if (gameTime <= 0f)
        {
            GameOver(0);
        }
    }

    /// <summary>
    /// In fever, each settled landing shows the combo text. Running out of fever time starts the
    /// way back.
    /// </summary>
    void UpdateRainbowLanded(Planet curPlanet)
    {
        ShowComboBonusText(curPlanet.transform.position + new Vector3(3, 0, 0));

        if (feverTime <= 0f)
        {
            StartRainbowChange();
        }
    }

    void UpdateBackground()
    {
        if (bgChangeState == 1)
        {
            bgBackPanel.color = new Color(1f, 1f, 1f, 0f);
            bgBackPanel.gameObject.SetActive(true);
            bgChangeTime = 0f;
            bgChangeState = 2;
        }
        else if (bgChangeState == 2)
        {
            // Overlay alpha rises at 3 per second up to 0.7, so each half of the fade takes about
            // a third of a second. The background swaps while the overlay is fully up.
            bgChangeTime += Time.deltaTime * 3;
            bgBackPanel.color = new Color(1f, 1f, 1f, bgChangeTime * 0.7f);
            if (bgChangeTime >= 1f)
            {
                bgChangeTime = 1f;
                bgChangeState = 3;
                backGround[currentMapIndex].gameObject.SetActive(false);
                currentMapIndex = (currentMapIndex + 1) % 3;
                backGround[currentMapIndex].gameObject.SetActive(true);
            }
        }
        else if (bgChangeState == 3)
        {
            bgChangeTime -= Time.deltaTime * 3;
            bgBackPanel.color = new Color(1f, 1f, 1f, bgChangeTime * 0.7f);
            if (bgChangeTime <= 0f)
            {
                bgChangeTime = 0f;
                bgChangeState = 0;
                bgBackPanel.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Builds the planet for a level and stage from level data, places its jelly arc and, at stage
    /// 0, the level's option items. Data positions are pixels: dividing by 50 gives world units,
    /// and y is negated.
    /// </summary>
    void GeneratePlanet(int level, int stage)
    {
        // Past the entries set up in InitGame, each new level takes the next entry after the
        // previous one, wrapping by the size of the last tier's list.
        if (level >= selectLevel.Count)
        {
            selectLevel.Add((selectLevel[level - 1] + 1) % levelDataInfo.GetLevelData(maxLevel - 1).Count);
        }

        LPEditPlanet planet = GetPlanet(level, stage);
        int theme = 0;
        // Theme 0 picks one of prefabs 0 to 3 at random. Any theme other than 0, 1 or 2 falls back
        // to prefab 0.
        if (planet.theme == 0)
        {
            theme = UnityEngine.Random.Range(0, 4);
        }
        else if (planet.theme == 1)
        {
            theme = 4;
        }
        else if (planet.theme == 2)
        {
            theme = 6;
        }

        GameObject obj = (GameObject)GameObject.Instantiate(prefabPlanet[theme]);
        Planet p = obj.GetComponent<Planet>();
        if (planet.theme == 2)
        {
            p.SetDropping();
        }

        Vector2 pos = planet.position / 50;
        Vector2 prevPos = Vector2.zero;
        if (level > 0)
        {
            // A level after the first starts at the previous level's base position plus that
            // level's stage-10 planet position, so each level's data needs 11 planets.
            prevPos = GetPlanet(level - 1, 10).position / 50;
            prevPos += basePosition[level - 1];
        }
        pos += prevPos;

        obj.transform.position = new Vector3(pos.x, -pos.y, 0);
        (obj.collider as SphereCollider).radius = (50f + (planet.size - 1) * 5) / 50 / 2;
        p.Size = planet.size;
        p.Index = level * 10 + stage;
        p.Speed = planet.speed;

        generatedPlanet = p.Index;
        lastGeneratedPlanet = generatedPlanet;

        // The arc is aimed at the next stage's planet from data, so stage 9 reads planets[10] of
        // the same level.
        GenerateStar(p, planet, GetPlanet(level, stage + 1), prevPos);
        obj.transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0, 360), Vector3.forward);
        planetList.Add(p);

        if (stage == 0)
        {
            Vector2 basePos = new Vector2(obj.transform.position.x, -obj.transform.position.y);
            basePosition.Add(basePos);

            LevelData levelData = GetLevelData(level);

            // Option items are only placed with a level's stage-0 planet. A true type means
            // magnet; otherwise the item is an obstacle.
            foreach (LPEditOptionItem item in levelData.optionItems)
            {
                Star.TYPE type;
                if (item.type)
                    type = Star.TYPE.magnet;
                else
                    type = Star.TYPE.obstacle;

                pos = item.position / 50;
                pos += prevPos;

                Star star = GetNewJelly();
                GameObject itemObj = star.gameObject;
                star.Create(type);
                itemObj.transform.position = new Vector3(pos.x, -pos.y, 0);
                optionItemList.Add(star);
            }
        }
    }
    
    /// <summary>
    /// The pool is filled before any planet is generated, because GenerateStar draws jellies from
    /// it. The prince is placed last on planet 0.
    /// </summary>
    void InitGame()
    {
        isPause = false;
        isQuit = false;
        InitJellyList();

        if (userProfile.usedBoost[2] == 1)
        {
            isFruitJelly = true;
        }

        // 맵 레벨 추가
        int i;
        // Each data tier gets two consecutive selectLevel entries, one for each of the two levels
        // mapped to it. When a tier has more than one entry, the second choice is moved off the
        // first by adding 1 with wraparound.
        for (i = 0; i < maxLevel; i++)
        {
            int r = UnityEngine.Random.Range(0, levelDataInfo.GetLevelData(i).Count);
            selectLevel.Add(r);
            r = UnityEngine.Random.Range(0, levelDataInfo.GetLevelData(i).Count);
            if (r == selectLevel[selectLevel.Count - 1])
            {
                r += 1;
                r = r % levelDataInfo.GetLevelData(i).Count;
            }
            selectLevel.Add(r);
        }

        // 시작 스테이지
        for (i = 0; i < 10; i++)
        {
            GeneratePlanet(0, i);
        }

        // fever
        for (i = 0; i < 7; i++)
        {
            feverCollection[i] = 0;
        }

        isPlay = false;
        isReadyCount = false;

        isFever = false;
        isDash = false;
        
        combo = 0;
        score = 0;
        hitJellyCount = 0;
        hitDoughnutCount = 0;

        continueCount = 0;
        curHitJellyCount = 0;
        comboGrade = 50;
        hitShield = 0;
        hitCandy = 0;
        hitMagnet = 0;
        hitRainbow = 0;
        hitBearJelly = 0;
        hitCoin = 0;
        hitTicket = 0;

        // 시간제한
        maxGameTime = GlobalData.GetAnimalHP(userProfile.SelectedAnimal, userProfile.AnimalLevel[userProfile.SelectedAnimal]);
        // Boost slot 0 adds 20 s, slot 1 enables the guide line, slot 2 swaps normal jellies for
        // gold ones, and slot 3 starts a dash.
        if (userProfile.usedBoost[0] == 1)
        {
            maxGameTime += 20f;
        }
        gameTime = maxGameTime;
        currentGetGold = 0;

        startGuideCount = 9;

        prince.SetGuideLineBoost(true);

        if (userProfile.usedBoost[1] == 1)
        {
            isGuideLine = true;
        }

        // 능력
        abilityCoolTime = 0f;
        maxAbilityCoolTime = 0f;

        planetList[0].transform.rotation = Quaternion.AngleAxis(0, Vector3.forward);
        prince.transform.parent = planetList[0].transform;
        // The prince sits 0.3 above the collider radius in the planet's local space.
        prince.transform.localPosition = new Vector3(0, (planetList[0].collider as SphereCollider).radius + 0.3f, -0.1f);
        prevPlanet = planetList[0];

        UpdateCamera(planetList[0], planetList[1]);
        gameCamera.SetCameraPosition(planetList[0].transform.position);

        // The tutorial is considered done once the "tutorial" pref is 1.
        if (PlayerPrefs.GetInt("tutorial", 0) == 0)
        {
            isTutorialDone = false;
        }
        else
        {
            isTutorialDone = true;
        }
        showTutorialView = false;

        isDashStart = false;

        // The dash boost is spent only when the tutorial is already done. Update then waits 0.1 s
        // before StartDash.
        if (userProfile.Boost[3] > 0 && isTutorialDone == true)
        {
            userProfile.Boost[3] -= 1;
            isDashStart = true;
            dashTime = 0f;
        }

        MainGameSound.PlayBGM(0);
    }

    /// <summary>
    /// Creates all 1000 pooled stars up front as children of this object and resets the pool
    /// cursor.
    /// </summary>
    void InitJellyList()
    {
        int i;
        for (i = 0; i < MAX_JELLY_CNT; i++)
        {
            GameObject obj = (GameObject)GameObject.Instantiate(prefabStar[0]);
            obj.name = "generatedStar" + i;
            obj.transform.parent = transform;
            JellyList[i] = obj.GetComponent<Star>();
            JellyList[i].Initialize();
        }

        currentMakeJellyIndex = 0;
        optionItemList.Clear();
    }

    /// <summary>
    /// Searches round-robin from the cursor for a Dead star and wraps to the start. Example: cursor
    /// 998, stars 998 and 999 live, star 5 dead: returns 5 and moves the cursor to 6. Returns null
    /// when all 1000 are in use.
    /// </summary>
    Star GetNewJelly()
    {
        if(currentMakeJellyIndex >= MAX_JELLY_CNT)
        {
            currentMakeJellyIndex = 0;
        }

        int i;
        for(i = currentMakeJellyIndex; i < MAX_JELLY_CNT; i++)
        {
            if(JellyList[i].State == Star.STATE.Dead)
            {
                currentMakeJellyIndex = i + 1;
                return JellyList[i];
            }
        }

        for(i = 0; i < currentMakeJellyIndex; i++)
        {
            if(JellyList[i].State == Star.STATE.Dead)
            {
                currentMakeJellyIndex = i + 1;
                return JellyList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Simulates the jump in data pixels from a point 21 beyond the planet surface along starAngle.
    /// The jump uses speed 416, gravity 544 and 0.03 s steps, and the jellies are placed only if
    /// the arc reaches the next planet within 100 steps.
    /// </summary>
    void GenerateStar(Planet curPlanet, LPEditPlanet planet, LPEditPlanet nextPlanet, Vector2 prevPos)
    {
        float launchSpeed = 416;
        float g = 544f;
        float interval = 0.03f;

        Vector2 srcPos = new Vector2(planet.position.x + (planet.GetPixelRadius() + 21) * Mathf.Sin(planet.starAngle * Planet.DEG2RAD), planet.position.y + (planet.GetPixelRadius() + 21) * -Mathf.Cos(planet.starAngle * Planet.DEG2RAD));
        float velX = launchSpeed * Mathf.Sin(planet.starAngle * Planet.DEG2RAD);
        float velY = launchSpeed * -Mathf.Cos(planet.starAngle * Planet.DEG2RAD);
        float arcVelY = velY;
        Vector2 arcPos = srcPos;
        int i;
        int stepCount = 0;
        // The loop stops either on reaching the next planet or after 101 steps. If the arc never
        // reaches the next planet, stepCount ends above 100 and no jellies are made.
        while (true)
        {
            arcPos += new Vector2(velX * interval, arcVelY * interval);
            arcVelY += g * interval;
            stepCount++;
            if (nextPlanet.Contains(arcPos, 21 * 2))
            {
                break;
            }
            if (stepCount > 100)
            {
                break;
            }
        }
        // A hit on exactly step 100 also leaves the planet without jellies.
        if (stepCount < 100)
        {
            // The jellies are centred on the middle of the flight and start on an even step.
            // Example: stepCount 31 gives 15, bumped to 16; then starCount 5 and starGap 2 give 16 -
            // 2*2 = 12, plus starOffset.
            int startIndex = stepCount / 2;
            if (startIndex % 2 == 1)
            {
                startIndex++;
            }
            startIndex -= (planet.starCount / 2) * planet.starGap;
            startIndex += planet.starOffset;

            for (i = 0; i < planet.starCount; i++)
            {
                Vector2 pos = GetStartPosition(srcPos, velX, velY, startIndex + i * planet.starGap, interval);
                Vector2 worldPos = pos / 50;
                Star.TYPE type = Star.TYPE.normal;

                // Each jelly is normal 80% of the time (gold with the fruit boost) and a rainbow
                // piece otherwise.
                int r = UnityEngine.Random.Range(0, 100);
                if(r < 80)
                {
                    type = Star.TYPE.normal;
                    if(isFruitJelly)
                    {
                        type = Star.TYPE.goldjelly;
                    }
                }
                else
                {
                    type = Star.TYPE.rainbow;
                }

                // The last jelly of a planet with a box becomes an item. Item type 0 picks enum
                // values 1 to 6 at random, and any other value is cast directly.
                if (planet.hasBox && i == planet.starCount - 1)
                {
                    if (planet.itemType == 0)
                    {
                        type = (Star.TYPE)UnityEngine.Random.Range(1, 7);
                    }
                    else
                    {
                        type = (Star.TYPE)planet.itemType;
                    }
                }

                Star jellyScript = GetNewJelly();
                GameObject obj = jellyScript.gameObject;
                jellyScript.Create(type);
                obj.transform.position = new Vector3(worldPos.x + prevPos.x, -worldPos.y + -prevPos.y, 0);
                // The jelly stores the planet's Index, which RemoveStar uses to find the planet
                // again.
                obj.GetComponent<Star>().Index = generatedPlanet;
                curPlanet.AddStar(obj.GetComponent<Star>());
            }
        }
    }
    /// <summary>
    /// Repeats GenerateStar's integration for index + 1 steps, so index k gives the position after
    /// k + 1 steps. A negative index returns startPos unchanged.
    /// </summary>
    Vector2 GetStartPosition(Vector2 startPos, float velX, float velY, int index, float timeDelta)
    {
        Vector2 pos = startPos;
        int i;
        for (i = 0; i <= index; i++)
        {
            pos += new Vector2(velX * timeDelta, velY * timeDelta);
            velY += 544 * timeDelta;
        }
        return pos;
    }

    /// <summary>
    /// getPlanet
    /// </summary>
    LPEditPlanet GetPlanet(int level, int stage)
    {
        // In test mode with justOne, every level uses the selectedLevel-th entry counted across
        // tiers 0 to 9 in order; otherwise each level uses its own selectedLevels entry.
        if(isTest)
        {
            TestLevel testLevel = GetComponent<TestLevel>();
            if (testLevel.justOne)
            {
                int cnt = 0;
                int i, j;
                for (i = 0; i < 10; i++)
                {
                    List<LevelData> items = levelDataInfo.GetLevelData(i);
                    for (j = 0; j < items.Count; j++)
                    {
                        if (cnt == testLevel.selectedLevel)
                        {
                            return levelDataInfo.GetLevelData(i)[j].planets[stage];
                        }
                        cnt++;
                    }
                }
            }
            else
            {
                return levelDataInfo.GetLevelData(level)[testLevel.selectedLevels[level]].planets[stage];
            }
        }
        else
        {
            // Two levels share a data tier. Example: level 7 reads tier 3 with entry
            // selectLevel[7]; level 25 would need tier 12 and is clamped to maxLevel - 1.
            int dLevel = level / 2;
            if (dLevel >= maxLevel)
            {
                dLevel = maxLevel - 1;
            }

            return levelDataInfo.GetLevelData(dLevel)[selectLevel[level]].planets[stage];
        }
        return null;
    }

    /// <summary>
    /// Same lookup as GetPlanet, but returns the whole level entry, whose optionItems
    /// GeneratePlanet places.
    /// </summary>
    LevelData GetLevelData(int level)
    {
        if (isTest)
        {
            TestLevel testLevel = GetComponent<TestLevel>();
            if (testLevel.justOne)
            {
                int cnt = 0;
                int i, j;
                for (i = 0; i < 10; i++)
                {
                    List<LevelData> items = levelDataInfo.GetLevelData(i);
                    for (j = 0; j < items.Count; j++)
                    {
                        if (cnt == testLevel.selectedLevel)
                        {
                            return levelDataInfo.GetLevelData(i)[j];
                        }
                        cnt++;
                    }
                }
            }
            else
            {
                return levelDataInfo.GetLevelData(level)[testLevel.selectedLevels[level]];
            }
        }
        else
        {
            int dLevel = level / 2;
            if (dLevel >= maxLevel)
            {
                dLevel = maxLevel - 1;
            }

            return levelDataInfo.GetLevelData(dLevel)[selectLevel[level]];
        }
        return null;
    }

    public float GetAbilityTimePercent()
    {
        // Goes from 0 when a cooldown starts to 1 when it ends.
        return 1f - (abilityCoolTime / maxAbilityCoolTime);
    }

    /// <summary>
    /// Decides whether a landing breaks the combo. The first landing from list position 0 never
    /// breaks. Landing back on an earlier planet always breaks. Otherwise it breaks when jellies
    /// remain on any planet from prevPlanet up to, but not including, the current one.
    /// </summary>
    bool CheckMissedStar(Planet curPlanet)
    {
        int prevIdx = planetList.IndexOf(prevPlanet);
        int curIdx = planetList.IndexOf(curPlanet);

        if (prevIdx == 0)
        {
            return false;
        }

        if (prevIdx > curIdx)
        {
            return true;
        }

        int starCnt = 0;

        // Example: prevPlanet at position 3 and current at 5 counts the jellies on positions 3 and
        // 4.
        for (; prevIdx < curIdx; prevIdx++)
        {
            Planet planet = planetList[prevIdx];
            starCnt += planet.GetStarCount();
        }

        if (starCnt > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Keeps the current planet and the one before it, and removes only the planet two positions
    /// back. Example: current at position 2 removes position 0, leaving the current planet at
    /// position 1.
    /// </summary>
    void RemoveOldPlanetNJelly(int curPlanetIdx)
    {
        if (curPlanetIdx < 2)
            return;

        Planet planet = planetList[curPlanetIdx - 2];
        foreach (Star star in planet.GetStarList())
        {
            if (star.State != Star.STATE.Dead)
            {
                star.State = Star.STATE.Dead;
            }
        }
        planet.GetStarList().Clear();
        GameObject.Destroy(planet.gameObject);
        planetList.Remove(planet);
    }

    /// <summary>
    /// Called for each star the prince touches. Obstacles and magnets are handled and returned
    /// early. Jellies add multiplier × combo before combo rises: 10 for normal, 11 for gold, 30 for
    /// bear. Example: bear with combo 4 adds 120 to score, then combo becomes 5 and bonusScore
    /// gains 150.
    /// </summary>
    public void RemoveStar(Star star)
    {
        int planetIndex = star.Index;
        int multiplier = 10;

        Planet planet = null;

        if (star.Type == Star.TYPE.obstacle)
        {
            // A shield absorbs one obstacle. During blink, the obstacle is ignored and left in
            // play.
            if (isShield)
            {
                DeactivateShield();
            }
            else
            {
                if (prince.IsBlink)
                    return;   

                if(userProfile.SelectedAnimal == 1)
                {
                    // Animal 1 subtracts its ability value from the crash damage.
                    int crashDecrease = (int)GlobalData.GetCurrentAbilityValue();
                    gameTime -= GlobalData.crashDamage - crashDecrease;
                }
                else
                {
                    gameTime -= GlobalData.crashDamage;
                }
                if (gameTime < 0f)
                    gameTime = 0f;

                prince.SetBlink(2f);
                prince.SetSmash();
                achievementMgr.crashCount += 1;
            }
            star.State = Star.STATE.Dead;
            optionItemList.Remove(star);

            gameCamera.SetShake(0.1f);

            MainGameSound.PlaySoundItem(MainGameSound.ItemSound.obstacle);
            return;
        }
        else if (star.Type == Star.TYPE.magnet)
        {
            BeginMagnetEffect(star);
            star.State = Star.STATE.Dead;
            optionItemList.Remove(star);

            MainGameSound.PlaySoundItem(MainGameSound.ItemSound.magnet);

            achievementMgr.ateMagnet += 1;

            hitMagnet++;
            return;
        }


        hitJellyCount++;
        curHitJellyCount++;

        achievementMgr.ateJelly += 1;

        if (star.Type == Star.TYPE.bearjelly)
        {
            multiplier = 30;

            MainGameSound.PlaySoundJelly();

            hitBearJelly++;
        }
        else if(star.Type == Star.TYPE.goldjelly)
        {
            multiplier++;

            MainGameSound.PlaySoundJelly();
        }

        // In fever every jelly scores 10 × combo whatever its type, and its planet is looked up
        // among the rainbow planets.
        if (isFever)
        {
            score += 10 * combo;
            combo += 1;

            if(combo > achievementMgr.bestCombo)
            {
                achievementMgr.bestCombo = combo;
            }

            bonusScore += 10 * combo;
            CheckItemStar(star);

            MainGameSound.PlaySoundJelly();

            foreach (Planet p in rainbowPlanetList)
            {
                if (p.Index == planetIndex)
                {
                    planet = p;
                    break;
                }
            }
            planet.RemoveStar(star);
        }
        else
        {
            foreach (Planet p in planetList)
            {
                if (p.Index == planetIndex)
                {
                    planet = p;
                    break;
                }
            }
            // A jelly whose planet has already been removed is skipped without scoring.
            if (planet == null)
            {
                return;
            }

            score += multiplier * combo;
            combo += 1;

            if (combo > achievementMgr.bestCombo)
            {
                achievementMgr.bestCombo = combo;
            }

            bonusScore += multiplier * combo;
            CheckItemStar(star);

            if (star.Type == Star.TYPE.normal)
            {
                MainGameSound.PlaySoundJelly();
            }

            planet.RemoveStar(star);

            // Clearing the last jelly on a planet shows the combo and bonus text at that jelly.
            if (planet.GetStarCount() == 0)
            {
                ShowComboBonusText(star.transform.position);
            }
        }
        
        star.State = Star.STATE.Dead;
    }

    /// <summary>
    /// Applies the item effect of a collected jelly and bumps the counters that daily challenges
    /// read.
    /// </summary>
    void CheckItemStar(Star star)
    {
        if (star.Type == Star.TYPE.coin)
        {
            AddCoin(1);

            MainGameSound.PlaySoundItem(MainGameSound.ItemSound.coin);

            hitCoin++;
        }
        else if (star.Type == Star.TYPE.goldTicket)
        {
            ChangeCoinJelly();

            MainGameSound.PlaySoundItem(MainGameSound.ItemSound.item);

            achievementMgr.ateTicket += 1;

            hitTicket++;
        }
        else if (star.Type == Star.TYPE.rainbow)
        {
            // Marks this rainbow piece, refreshes the UI, and arms fever if all seven are now
            // held.
            feverCollection[star.rainbowIndex] = 1;
            uiManger.SetFever(feverCollection);
            CheckFever();

            MainGameSound.PlaySoundItem(MainGameSound.ItemSound.item);
        }
        else if (star.Type == Star.TYPE.bigCandy)
        {
            AddTime(20f);

            MainGameSound.PlaySoundItem(MainGameSound.ItemSound.heal);

            eff_hpup.Init(star.transform.position, 1);

            hitCandy += 1;
        }
        else if (star.Type == Star.TYPE.smallCandy)
        {
            AddTime(10f);

            MainGameSound.PlaySoundItem(MainGameSound.ItemSound.heal);

            eff_hpup.Init(star.transform.position, 0);

            hitCandy += 1;
        }
        else if (star.Type == Star.TYPE.shield)
        {
            ActivateShield();

            MainGameSound.PlaySoundItem(MainGameSound.ItemSound.item);
            achievementMgr.ateShield += 1;
            hitShield += 1;
        }
        else if (star.Type == Star.TYPE.bearTicket)
        {
            ChangeBearJelly();

            MainGameSound.PlaySoundItem(MainGameSound.ItemSound.item);

            achievementMgr.ateTicket += 1;

            hitTicket += 1;
        }
    }

    /// <summary>
    /// Frames the current and next planet together with the current planet's jelly arc. The
    /// orthographic size is the larger of half the height and half the width divided by the screen
    /// ratio, never below 2.5. The position passed is relative to the current planet.
    /// </summary>
    void UpdateCamera(Planet curPlanet, Planet nextPlanet)
    {
        float width = nextPlanet.transform.position.x - curPlanet.transform.position.x + (curPlanet.Size / 2) + (nextPlanet.Size / 2);
        Rect rect = curPlanet.StarBounce();
        float rMin;
        float rMax;

        Rect curRect = curPlanet.GetBound();
        Rect nextRect = nextPlanet.GetBound();


        if (curRect.yMax > nextRect.yMax)
        {
            rMax = curRect.yMax;
        }
        else
        {
            rMax = nextRect.yMax;
        }

        if (rMax < rect.yMax)
        {
            rMax = rect.yMax;
        }

        if (curRect.yMin < nextRect.yMin)
        {
            rMin = curRect.yMin;
        }
        else
        {
            rMin = nextRect.yMin;
        }

        if (rMin > rect.yMin)
        {
            rMin = rect.yMin;
        }

        float height = rMax - rMin;

        Vector2 camPos = new Vector2((width / 2) - (curPlanet.Size / 2), rMax - height / 2 - curPlanet.transform.position.y);
        float sizeForWidth = width / GlobalData.Instance().screenRatio / 2;
        float sizeForHeight = height / 2;

        float size;
        if (sizeForWidth > sizeForHeight)
        {
            size = sizeForWidth;
        }
        else
        {
            size = sizeForHeight;
        }
        if (size < 2.5f)
        {
            size = 2.5f;
        }
        gameCamera.SetOrthoSize(size, camPos);
    }

    /// <summary>
    /// Converts the world point to the UI camera through screen space and shows the text at fixed x
    /// 30, 30 above that point.
    /// </summary>
    public void ShowComboBonusText(Vector3 pos)
    {
        Vector3 screenPos = gameCamera.camera.WorldToScreenPoint(pos);
        Vector3 worldPos = uiCamera.ScreenToWorldPoint(screenPos);

        ComboBonus.SetActive(true);
        ComboBonus.transform.position = new Vector3(30f, worldPos.y + 30f, -200f);
        BreakText.SetActive(false);
        ComboText.SetActive(true);
        BonusText.SetActive(true);
        ComboNum.SetNum(combo);
        BonusNum.SetNum(bonusScore);
        BonusNum.transform.parent.parent.animation.Play();

        isShowComboBonus = true;
        showedComboBonusTime = 0f;

        // No combo sound during a dash. Otherwise, reaching the combo threshold plays awesome and
        // raises the threshold by 50 (50, 100, ...). Failing that, jellies from this jump pick
        // great at 8, good at 5, or plain combo.
        if (!isDash)
        {
            if(combo >= comboGrade)
            {
                comboGrade += 50;
                MainGameSound.PlaySoundCombo(MainGameSound.ComboSound.awesome);
            }
            else if(curHitJellyCount >= 8)
            {
                MainGameSound.PlaySoundCombo(MainGameSound.ComboSound.great);
            }
            else if (curHitJellyCount >= 5)
            {
                MainGameSound.PlaySoundCombo(MainGameSound.ComboSound.good);
            }
            else
            {
                MainGameSound.PlaySoundCombo(MainGameSound.ComboSound.combo);
            }
        }
    }
    public void ShowBreakText(Vector3 pos)
    {
        Vector3 screenPos = gameCamera.camera.WorldToScreenPoint(pos);
        Vector3 worldPos = uiCamera.ScreenToWorldPoint(screenPos);

        ComboBonus.SetActive(true);
        ComboBonus.transform.position = new Vector3(30f, worldPos.y + 30f, -200f);
        BreakText.SetActive(true);
        ComboText.SetActive(false);
        BonusText.SetActive(false);
        BonusNum.transform.parent.parent.animation.Play();

        isShowComboBonus = true;
        showedComboBonusTime = 0f;

        MainGameSound.PlaySoundCombo(MainGameSound.ComboSound.breake);
    }

    /// <summary>
    /// Counts the collected pieces. Values are only 0 or 1, so a sum of 7 means every piece is
    /// held. It only arms the switch; UpdateLanded starts it.
    /// </summary>
    public void CheckFever()
    {
        if (isFever)
            return;

        int sum = 0;
        foreach(int coll in feverCollection)
        {
            sum += coll;
        }

        if (sum < 7)
            return;

        isCheckFever = true;

        achievementMgr.rainbowCount += 1;
        hitRainbow += 1;
    }

    /// <summary>
    /// Builds the fever stage. The normal background is moved 1500 up, and the normal planets,
    /// their jellies and the option items are hidden, not destroyed, so EndFever can restore them.
    /// </summary>
    void InitRainbowStage()
    {
        backGround[currentMapIndex].transform.position = new Vector3(0, 1500f, 0);
        currentRainbowMapIndex = UnityEngine.Random.Range(0, 2);
        backGround_rainbow[currentRainbowMapIndex].transform.position = new Vector3(0, 0, 0);
        backGround_rainbow[currentRainbowMapIndex].gameObject.SetActive(true);

        foreach(Planet planet in planetList)
        {
            if(planet)
            {
                foreach(Star star in planet.GetStarList())
                {
                    star.gameObject.SetActive(false);
                }
                planet.gameObject.SetActive(false);
            }
        }
        ActivateOptionItems(false);

        isCheckFever = false;

        // Fever lasts 9 s, plus the ability value for animal 5.
        float t = 9f;
        if(userProfile.SelectedAnimal == 5)
        {
            t += GlobalData.GetCurrentAbilityValue();
        }
        feverTime = t;
        maxFeverTime = feverTime;
        uiManger.StartFever();

        rainbowBasePosition.Clear();
        rainbowPlanetList.Clear();
        rainbowOptionItemList.Clear();

        rainbowSelectlevel = UnityEngine.Random.Range(0, 5);
        // isFever is true only while the rainbow planets are generated. Play switches to fever
        // when UpdateRainbowChange sees the FADEOUT state.
        isFever = true;
        int i;
        for (i = 0; i < 10; i++)
        {
            GenerateRainbowPlanet(0, rainbowSelectlevel, i);
        }
        isFever = false;

        foreach (Planet planet in rainbowPlanetList)
        {
            // Rainbow planets stay still until the effect reaches RAINBOW_COLOR_CHECK.
            planet.Stop = true;
        }

        rainbowPlanetList[0].transform.rotation = Quaternion.AngleAxis(0, Vector3.up);
        prince.transform.parent = rainbowPlanetList[0].transform;
        prince.transform.localRotation = Quaternion.AngleAxis(0, Vector3.up);
        // The prince sits higher when grown: 0.6 above the collider instead of 0.3.
        prince.transform.localPosition = new Vector3(0, (rainbowPlanetList[0].collider as SphereCollider).radius + (prince.IsGrowth? 0.6f:0.3f), -0.1f);
        prince.StopTailEffect();

        // Turns the first rainbow planet 90 degrees about z after the prince is parented, so the
        // prince turns with it.
        rainbowPlanetList[0].transform.Rotate(Vector3.back * -90);

        UpdateCamera(rainbowPlanetList[0], rainbowPlanetList[1]);
        gameCamera.SetCameraPosition(rainbowPlanetList[0].transform.position);
    }

    /// <summary>
    /// Restores the normal stage. The prince drops onto prevPlanet from above, the rainbow planets,
    /// their jellies and option items are released, and the fever collection is cleared.
    /// </summary>
    void EndFever()
    {
        backGround[currentMapIndex].transform.position = new Vector3(0, 0, 0);
        backGround_rainbow[currentRainbowMapIndex].transform.position = new Vector3(0, 1500f, 0);
        backGround_rainbow[currentRainbowMapIndex].gameObject.SetActive(false);

        foreach (Planet planet in planetList)
        {
            if(planet)
            {
                planet.gameObject.SetActive(true);
                foreach (Star star in planet.GetStarList())
                {
                    star.gameObject.SetActive(true);
                }
            }
        }

        prince.transform.parent = prevPlanet.transform;
        prevPlanet.transform.rotation = Quaternion.AngleAxis(0, Vector3.up);
        // The prince is set 3.15 above the planet's half size and 1 to the left, then dropped, as
        // in RebirthPosition.
        prince.transform.localPosition = new Vector3(-1f, (prevPlanet.Size / 2) + 3.15f, -0.1f);
        prince.transform.localRotation = Quaternion.AngleAxis(0, Vector3.up);

        UpdateCamera(prevPlanet, planetList[planetList.IndexOf(prevPlanet) + 1]);
        gameCamera.SetCameraPosition(prince.transform.position);

        prince.Falling();

        foreach (Planet planet in rainbowPlanetList)
        {
            foreach (Star star in planet.GetStarList())
            {
                if (star.State != Star.STATE.Dead)
                {
                    star.State = Star.STATE.Dead;
                }
            }
            planet.GetStarList().Clear();
            GameObject.Destroy(planet.gameObject);
        }
        rainbowPlanetList.Clear();
        // Rainbow option items are returned to the pool here; InitRainbowStage clears that list at
        // the next fever.
        foreach (Star star in rainbowOptionItemList)
        {
            star.State = Star.STATE.Dead;
        }

        int i;
        for (i = 0; i < 7; i++)
        {
            feverCollection[i] = 0;
        }
        uiManger.SetFever(feverCollection);
        ActivateOptionItems(true);
        uiManger.EndFever();
    }

    /// <summary>
    /// Same placement rules as GeneratePlanet, but for rainbow data. It uses data index 10 + level
    /// and the entry at entryIndex, and always uses prefabPlanet[7]. It does not update
    /// lastGeneratedPlanet, so the normal planet sequence is not disturbed.
    /// </summary>
    void GenerateRainbowPlanet(int level, int entryIndex, int stage)
    {
        LPEditPlanet planet = levelDataInfo.GetLevelData(10 + level)[entryIndex].planets[stage];
        GameObject obj = (GameObject)GameObject.Instantiate(prefabPlanet[7]);
        Planet p = obj.GetComponent<Planet>();

        Vector2 pos = planet.position / 50;
        Vector2 prevPos = Vector2.zero;
        if (level > 0)
        {
            // Later rainbow levels would start from stage 10 of tier 10 + level - 1, entry 0, plus
            // the stored rainbow base position. InitRainbowStage only builds level 0.
            prevPos = levelDataInfo.GetLevelData(10 + level - 1)[0].planets[10].position / 50;
            prevPos += rainbowBasePosition[level - 1];
        }
        pos += prevPos;

        obj.transform.position = new Vector3(pos.x, -pos.y, 0);
        (obj.collider as SphereCollider).radius = (50f + (planet.size - 1) * 5) / 50 / 2;
        p.Size = planet.size;
        p.Index = level * 10 + stage;
        p.Speed = planet.speed;

        generatedPlanet = p.Index;

        GenerateRainbowStageJelly(p, planet, levelDataInfo.GetLevelData(10 + level)[entryIndex].planets[stage + 1], prevPos);
        obj.transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0, 360), Vector3.forward);
        rainbowPlanetList.Add(p);

        if (stage == 0)
        {
            Vector2 basePos = new Vector2(obj.transform.position.x, -obj.transform.position.y);
            rainbowBasePosition.Add(basePos);

            LevelData levelData = levelDataInfo.GetLevelData(10 + level)[entryIndex];

            foreach (LPEditOptionItem item in levelData.optionItems)
            {
                Star.TYPE type;
                if (item.type)
                    type = Star.TYPE.magnet;
                else
                    type = Star.TYPE.obstacle;

                pos = item.position / 50;
                pos += prevPos;

                Star star = GetNewJelly();
                GameObject itemObj = star.gameObject;
                star.Create(type);
                itemObj.transform.position = new Vector3(pos.x, -pos.y, 0);
                rainbowOptionItemList.Add(star);
            }
        }
    }

    /// <summary>
    /// Uses the same arc test and centring as GenerateStar, but places three lanes: a centre jelly
    /// plus one 0.35 units to each side, perpendicular to the direction from the previous jelly.
    /// The three lane types are drawn once per planet, so each lane keeps one type along the arc.
    /// </summary>
    void GenerateRainbowStageJelly(Planet curPlanet, LPEditPlanet planet, LPEditPlanet nextPlanet, Vector2 prevPos)
    {
        float launchSpeed = 416;
        float g = 544f;
        float interval = 0.03f;

        Vector2 srcPos = new Vector2(planet.position.x + (planet.GetPixelRadius() + 21) * Mathf.Sin(planet.starAngle * Planet.DEG2RAD), planet.position.y + (planet.GetPixelRadius() + 21) * -Mathf.Cos(planet.starAngle * Planet.DEG2RAD));
        float velX = launchSpeed * Mathf.Sin(planet.starAngle * Planet.DEG2RAD);
        float velY = launchSpeed * -Mathf.Cos(planet.starAngle * Planet.DEG2RAD);
        float arcVelY = velY;
        Vector2 arcPos = srcPos;
        int i;
        int stepCount = 0;
        while (true)
        {
            arcPos += new Vector2(velX * interval, arcVelY * interval);
            arcVelY += g * interval;
            stepCount++;
            if (nextPlanet.Contains(arcPos, 21 * 2))
            {
                break;
            }
            if (stepCount > 100)
            {
                break;
            }
        }
        if (stepCount < 100)
        {
            int startIndex = stepCount / 2;
            if (startIndex % 2 == 1)
            {
                startIndex++;
            }
            startIndex -= (planet.starCount / 2) * planet.starGap;
            startIndex += planet.starOffset;

            Vector2 prevStarPos = srcPos;
            Star.TYPE[] types = new Star.TYPE[3];
            types[0] = ChooseRainbowJellyType();
            types[1] = ChooseRainbowJellyType();
            types[2] = ChooseRainbowJellyType();
            for (i = 0; i < planet.starCount; i++)
            {
                Vector2 pos = GetStartPosition(srcPos, velX, velY, startIndex + i * planet.starGap, interval);
                Vector2 worldPos = pos / 50;

                float angle = MyMath.getAngle(prevStarPos.x, prevStarPos.y, pos.x, pos.y);

                worldPos = new Vector2(worldPos.x + prevPos.x, -worldPos.y + -prevPos.y);
                Star jellyScript = GetNewJelly();
                GameObject obj = jellyScript.gameObject;

                jellyScript.Create(types[0]);
                obj.transform.position = new Vector3(worldPos.x, worldPos.y, 0);
                obj.GetComponent<Star>().Index = generatedPlanet;
                curPlanet.AddStar(obj.GetComponent<Star>());

                // The side angles are angle − 90 and angle + 90, wrapped back into 0 to 360.
                float sideAngle = angle - 90;
                if (sideAngle < 0)
                    sideAngle = 360 + (angle - 90);
                Vector2 dirVec = new Vector2(-Mathf.Sin(sideAngle * Planet.DEG2RAD) * 0.35f, (Mathf.Cos(sideAngle * Planet.DEG2RAD)) * 0.35f);
                jellyScript = GetNewJelly();
                obj = jellyScript.gameObject;
                jellyScript.Create(types[1]);
                obj.transform.position = new Vector3(worldPos.x + dirVec.x, worldPos.y + dirVec.y, 0);
                jellyScript.Index = generatedPlanet;
                curPlanet.AddStar(obj.GetComponent<Star>());

                sideAngle = angle + 90;
                if (sideAngle > 360)
                    sideAngle = sideAngle - 360;
                dirVec = new Vector2(-Mathf.Sin(sideAngle * Planet.DEG2RAD) * 0.35f, (Mathf.Cos(sideAngle * Planet.DEG2RAD)) * 0.35f);
                jellyScript = GetNewJelly();
                obj = jellyScript.gameObject;
                jellyScript.Create(types[2]);
                obj.transform.position = new Vector3(worldPos.x + dirVec.x, worldPos.y + dirVec.y, 0);
                jellyScript.Index = generatedPlanet;
                curPlanet.AddStar(obj.GetComponent<Star>());

                prevStarPos = pos;
            }
        }
    }

    /// <summary>
    /// Roughly 70% normal (gold with the fruit boost), 15% coin and 15% bear jelly.
    /// </summary>
    Star.TYPE ChooseRainbowJellyType()
    {
        int r = UnityEngine.Random.Range(0, 100);

        if(r < 70)
        {
            if(isFruitJelly)
            {
                return Star.TYPE.goldjelly;
            }
            return Star.TYPE.normal;
        }
        else if(r < 85)
        {
            return Star.TYPE.coin;
        }
        else
        {
            return Star.TYPE.bearjelly;
        }
    }

    /// <summary>
    /// Starts the transition in either direction; repeated calls while one is running are ignored.
    /// Leaving normal play drops the current planet if it is in the rainbowOk state.
    /// </summary>
    void StartRainbowChange()
    {
        if (isChangeEffect)
            return;

        if (!isFever)
        {
            Planet curPlanet = prince.transform.parent.GetComponent<Planet>();
            if (curPlanet.state == Planet.STATE.rainbowOk)
            {
                curPlanet.SetDropping();
            }
        }

        isChangeEffect = true;
        if (isFever)
        {
            rainbowSceneChangeEffect.StartBlackOut();
        }
        else
        {
            rainbowSceneChangeEffect.StartChangeEffect();
        }

        if(isShowComboBonus)
        {
            // Pushes the combo text past its 0.6 s display, so the next combo check that runs
            // hides it.
            showedComboBonusTime = 1f;
        }

        if (!isFever)
        {
            MainGameSound.PlayRainbow();
        }

        MainGameSound.SetFadeoutBGM();
    }

    /// <summary>
    /// Polls the effect's state each frame, and each branch runs on every frame the effect reports
    /// that state. Going in: FADEIN builds the fever stage, RAINBOW_COLOR_CHECK starts the planets,
    /// FADEOUT turns fever on. Going out: FADEIN_FEVER restores the normal stage, FADEOUT_FEVER
    /// turns fever off.
    /// </summary>
    void UpdateRainbowChange()
    {
        if (isFever)
        {
            if (rainbowSceneChangeEffect.GetState() == RainbowChangeEffect.STATE.FADEIN_FEVER)
            {
                EndFever();
                rainbowSceneChangeEffect.FadeoutEffect();

                MainGameSound.PlayBGM(0);
            }
            else if (rainbowSceneChangeEffect.GetState() == RainbowChangeEffect.STATE.FADEOUT_FEVER)
            {
                isChangeEffect = false;
                isFever = false;
            }
        }
        else
        {
            if (rainbowSceneChangeEffect.GetState() == RainbowChangeEffect.STATE.FADEIN)
            {
                InitRainbowStage();
                rainbowSceneChangeEffect.FadeoutEffect();

                MainGameSound.PlayBGM(1);
            }
            else if (rainbowSceneChangeEffect.GetState() == RainbowChangeEffect.STATE.RAINBOW_COLOR_CHECK)
            {
                foreach (Planet planet in rainbowPlanetList)
                {
                    planet.Stop = false;
                }
            }
            else if (rainbowSceneChangeEffect.GetState() == RainbowChangeEffect.STATE.FADEOUT)
            {
                isChangeEffect = false;
                isFever = true;
            }
        }
    }

    /// <summary>
    /// Adds time up to maxGameTime, and clears the low-time highlight once above
    /// GlobalData.underTime.
    /// </summary>
    void AddTime(float t)
    {
        gameTime += t;

        if(gameTime > maxGameTime)
        {
            gameTime = maxGameTime;
        }

        if(gameTime > GlobalData.underTime)
        {
            uiManger.SetTimeHighlight(false);
        }
    }

    void AddCoin(int c)
    {
        currentGetGold += c;
    }

    public int CurrentGetGold()
    {
        return currentGetGold;
    }

    void ActivateShield()
    {
        isShield = true;
        prince.SetBarrier(true);
    }

    void DeactivateShield()
    {
        isShield = false;
        prince.SetBarrier(false);
    }

    /// <summary>
    /// The next normal landing turns 10 normal or gold jellies into coins.
    /// </summary>
    void ChangeCoinJelly()
    {
        jellyChangeType = 1;
        changeJellyCount = 10;
    }

    void ChangeBearJelly()
    {
        jellyChangeType = 2;
        changeJellyCount = 10;
    }

    /// <summary>
    /// Converts one eligible jelly every 0.05 s, starting on the prince's current planet and moving
    /// to the next planet in the list when it runs out, until 10 are converted. ToArray iterates a
    /// snapshot of the planet's stars.
    /// </summary>
    IEnumerator UpdateChangeBearJelly()
    {
        Star.TYPE jellyType;
        if (jellyChangeType == 1)
            jellyType = Star.TYPE.coin;
        else
            jellyType = Star.TYPE.bearjelly;

        jellyChangeType = 0;

        Planet curPlanet = prince.transform.parent.GetComponent<Planet>();
        while (changeJellyCount > 0)
        {
            yield return null;
            foreach (Star star in curPlanet.GetStarList().ToArray())
            {
                if (star.State == Star.STATE.Dead || (star.Type != Star.TYPE.normal && star.Type != Star.TYPE.goldjelly))
                    continue;

                star.Create(jellyType);
                changeJellyCount--;
                if (changeJellyCount == 0)
                    yield break;
                yield return new WaitForSeconds(0.05f);
            }

            int planetIdx = planetList.IndexOf(curPlanet) + 1;
            curPlanet = planetList[planetIdx];
        }
    }

    /// <summary>
    /// Slows time to 0.1 and gathers the jellies on the last planet whose x is not past the magnet,
    /// that is, the planet just before the first one to its right.
    /// </summary>
    void BeginMagnetEffect(Star magnet)
    {
        isMagnetEffect = true;
        magnetTime = 0f;
        Time.timeScale = 0.1f;

        magnetJellyList.Clear();
        Planet prePlanet = null;
        bool found = false;
        List<Planet> targetPlanetList;
        if (!isFever)
        {
            targetPlanetList = planetList;
        }
        else
        {
            targetPlanetList = rainbowPlanetList;
        }
        foreach (Planet planet in targetPlanetList)
        {
            if (planet.transform.position.x > magnet.transform.position.x)
            {
                found = true;
                foreach (Star star in prePlanet.GetStarList())
                {
                    magnetJellyList.Add(star);
                }
            }
            else
            {
                prePlanet = planet;
            }

            if (found == true)
                break;
        }
    }

    void UpdateMagnetEffect()
    {
        if (isMagnetEffect)
        {
            // fixedDeltaTime does not shrink with the 0.1 time scale, so the pull lasts 0.5 /
            // fixedDeltaTime frames. Each frame moves jellies a growing fraction toward the
            // prince.
            magnetTime += Time.fixedDeltaTime;

            foreach (Star star in magnetJellyList)
            {
                star.transform.position = Vector3.Lerp(star.transform.position, prince.transform.position, magnetTime);     
            }
            if (magnetTime >= 0.5f)
            {
                isMagnetEffect = false;
                Time.timeScale = 1f;
            }
        }
    }

    /// <summary>
    /// Type 0 comes from the timer running out and type 1 from a fall. If a continue is possible,
    /// the dialog opens and the result waits; otherwise challenge progress and the result are
    /// written now.
    /// </summary>
    void GameOver(int type)
    {
        isGameOver = true;
        gameOverTime = 0f;

        MainGameSound.PlayGameOver();

        if (CheckContinueAvaliable())
        {
            foreach (Planet planet in planetList)
            {
                planet.Stop = true;
            }

            prince.Die(type);

            StartCoroutine(ShowContinueDialog());
        }
        else
        {
            UpdateDailyChallengeProgress();

            foreach (Planet planet in planetList)
            {
                planet.Stop = true;
            }

            prince.Die(type);
            // The last value is the integer average of jellies eaten and planets passed.
            userProfile.SetResult(score, currentGetGold, (hitJellyCount + hitDoughnutCount) / 2);
        }
    }

    /// <summary>
    /// Revives the prince in place of a fall. Planets stop, the prince drops onto a usable planet
    /// with 2 s of blink, and a 3.1 s ready countdown starts.
    /// </summary>
    void Rebirth()
    {
        foreach (Planet planet in planetList)
        {
            planet.Stop = true;
        }

        RebirthPosition();

        prince.SetBlink(2f);

        isReadyCount = true;
        readyCountTime = 3.1f;
        readyCount.SetActive(true);
        readyCountNumber.SetNum((int)readyCountTime);
    }

    void ShowDailyChallengeMission()
    {
    }

    int GetDailyChallengeMissionCount()
    {
        // The challenge ID picks one of nine counters through modulo 9.
        switch(userProfile.DailyChallengeID%9)
        {
            case 0:
                return hitJellyCount;
            case 1:
                return hitDoughnutCount;
            case 2:
                return hitShield;
            case 3:
                return hitCandy;
            case 4:
                return hitMagnet;
            case 5:
                return hitRainbow;
            case 6:
                return hitBearJelly;
            case 7:
                return hitCoin;
            case 8:
                return hitTicket;
            default:
                return 0;
        }
    }

    /// <summary>
    /// The goal is the base value for ID % 9 times ID / 9 + 1. Example: ID 20 tracks shields with
    /// three times the base. Success stops further checks; progress is saved only at game end.
    /// </summary>
    void CheckDailyChallengeProgress()
    {
        int curCount = GetDailyChallengeMissionCount();
        int curProgress = userProfile.DailyChallengeProgress;
        int goal = GlobalData.Instance().dailyChallengeGoal[userProfile.DailyChallengeID % 9] * (userProfile.DailyChallengeID / 9 + 1);
        if (curProgress + curCount >= goal)
        {
            dailyChallengeSuccess = true;
        }
    }

    void UpdateDailyChallengeProgress()
    {
        int curCount = GetDailyChallengeMissionCount();
        userProfile.DailyChallengeProgress += curCount;
        int goal = GlobalData.Instance().dailyChallengeGoal[userProfile.DailyChallengeID % 9] * (userProfile.DailyChallengeID / 9 + 1);
        // Saved progress is capped at the goal.
        if (userProfile.DailyChallengeProgress > goal)
        {
            userProfile.DailyChallengeProgress = goal;
        }
    }

    /// <summary>
    /// Returns option items more than 10 units behind the prince to the pool, from the front of the
    /// list. This relies on the list being ordered by x.
    /// </summary>
    void UpdateOptionItem(List<Star> list)
    {
        while (list.Count > 0)
        {
            Star star = optionItemList[0];
            if (star.transform.position.x < prince.transform.position.x - 10f)
            {
                list.Remove(star);
                star.State = Star.STATE.Dead;
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Hides or shows the normal option items around fever; rainbow items are not affected.
    /// </summary>
    void ActivateOptionItems(bool b)
    {
        foreach (Star star in optionItemList)
        {
            star.gameObject.SetActive(b);
        }
    }

    void BtnMenu()
    {
        if (isPause)
        {
            pausePanel.transform.position = new Vector3(-2000f, 0, -250);
            resumeMainGame();
        }
        else
        {
            pauseMainGame();
            pausePanel.transform.position = new Vector3(0, 0, -250);
        }
    }

    /// <summary>
    /// Spends one dash boost and starts the dash without the 0.1 s delay.
    /// </summary>
    void BtnDash()
    {
        userProfile.Boost[3] -= 1;
        StartDash();
    }

    void OnBtnQuit()
    { 
        ReturnToLobby();
    }

    /// <summary>
    /// isQuit stops all Update work while the loading scene takes over with "lobby" as its target.
    /// </summary>
    void ReturnToLobby()
    {
        isQuit = true;
        GlobalData.LoadNextScene = "lobby";
        Application.LoadLevel("loading");
    }

    void OnBtnResume()
    {
        BtnMenu();
    }

    /// <summary>
    /// Stops both planet lists, so a pause during fever also freezes the rainbow planets.
    /// </summary>
    void pauseMainGame()
    {
        isPause = true;
        prince.Pause = true;

        foreach (Planet planet in planetList)
        {
            planet.Stop = true;
        }

        foreach (Planet planet in rainbowPlanetList)
        {
            planet.Stop = true;
        }
    }

    void resumeMainGame()
    {
        isPause = false;
        prince.Pause = false;

        foreach (Planet planet in planetList)
        {
            planet.Stop = false;
        }

        foreach (Planet planet in rainbowPlanetList)
        {
            planet.Stop = false;
        }
    }

    /// <summary>
    /// Pauses play and shows the tutorial panel; UpdateTutorial waits for the first tap.
    /// </summary>
    void OpenTutorial()
    {
        pauseMainGame();

        tutorialPanel.transform.position = new Vector3(0, 0, -250);

        showTutorialView = true;
    }

    void UpdateTutorial()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            if (Input.GetMouseButtonDown(0))
            {
                CloseTutorial();
                prince.TouchJump();
            }
        }
        else if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
        {
            prince.TouchJump();
            CloseTutorial();
        }
    }


    /// <summary>
    /// Storing 1 under "tutorial" makes InitGame skip the tutorial in later sessions.
    /// </summary>
    void CloseTutorial()
    {
        tutorialPanel.SetActive(false);
        isTutorialDone = true;
        PlayerPrefs.SetInt("tutorial", 1);
        showTutorialView = false;

        resumeMainGame();
    }

    public Planet GetPrevPlanet()
    {
        return prevPlanet;
    }

    /// <summary>
    /// Returns the list for the current mode, so callers see rainbow planets during fever.
    /// </summary>
    public List<Planet> GetPlanetList()
    {
        if(isFever)
        {
            return rainbowPlanetList;
        }

        return planetList;
    }

    public  List<Star> GetOptionItemList()
    {
        return optionItemList;
    }

    /// <summary>
    /// At most two continues. One is offered when the score is at least 80% of the best score,
    /// after a dash, or from stage index 50 onward.
    /// </summary>
    bool CheckContinueAvaliable()
    {
        if (continueCount >= 2)
        {
            return false;
        }
        if(score >= userProfile.BestScore*0.8f)
        {
            return true;
        }
        if(dashCount > 0)
        {
            return true;
        }
        if(continueCheckLevel / 10 + 1 >= 6)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// isContinue is set before the 1 s wait so Update holds the result scene. The price sprite
    /// name ends in continueCount + 3 on iPhone and continueCount + 1 elsewhere.
    /// </summary>
    IEnumerator ShowContinueDialog()
    {
        isContinue = true;
        yield return new WaitForSeconds(1f);

        Transform obj = continueDialog.transform.FindChild("BestScoreValue");
        obj.GetComponent<TextMesh>().text = string.Format("{0:n0}", userProfile.BestScore);
        obj = continueDialog.transform.FindChild("CurScoreValue");
        obj.GetComponent<TextMesh>().text = string.Format("{0:n0}", score);

        obj = continueDialog.transform.FindChild("BtnOk");
        obj = obj.FindChild("price");
        exSprite spr = obj.GetComponent<exSprite>();
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            spr.SetSprite(spr.atlas, spr.atlas.GetIndexByName("btn_popupcon_price" + (continueCount + 3)), false);
        }
        else
        {
            spr.SetSprite(spr.atlas, spr.atlas.GetIndexByName("btn_popupcon_price" + (continueCount + 1)), false);
        }

        continueDialog.transform.position = new Vector3(0, 0, -220);
    }

    void CloseContinueDialog()
    {
        continueDialog.transform.position = new Vector3(0, 2000, -220);
        isContinue = false;
    }

    /// <summary>
    /// Disables the dialog's buttons while a purchase is pending. The Android item id is taken at 7
    /// + continueCount.
    /// </summary>
    void OnBtnBuyContinue()
    {
        EnableInputPanel(continueDialog, false);

        if (Application.platform == RuntimePlatform.Android)
        {
            GoogleIABManager.GetInstance().InAppBuyItem(GlobalData.Instance().androidItemId[7 + continueCount], cbBuyContinueResult);
        }
    }

    /// <summary>
    /// -1 and -2 leave the dialog open with its buttons re-enabled. Any other result continues the
    /// game and counts the continue.
    /// </summary>
    void cbBuyContinueResult(int result)
    {
        EnableInputPanel(continueDialog, true);

        if (result == -1)
        {
        }
        else if (result == -2)
        {
        }
        else
        {
            CloseContinueDialog();
            ContinueGame();
            continueCount++;
            MainGameSound.PlayBGM(0);
        }
    }

    /// <summary>
    /// Closing without buying saves challenge progress and the result; Update then loads the result
    /// scene once gameOverTime passes 2 s.
    /// </summary>
    void OnBtnCloseContinue()
    {
        CloseContinueDialog();

        UpdateDailyChallengeProgress();
        userProfile.SetResult(score, currentGetGold, (hitJellyCount + hitDoughnutCount) / 2);
    }

    /// <summary>
    /// Refills the whole timer and clears game over. isPlay stays false, so the timer does not
    /// drain until the next landing state, and planets stay stopped until the countdown ends.
    /// </summary>
    void ContinueGame()
    {
        RebirthPosition();

        prince.SetBlink(2f);

        gameTime = maxGameTime;

        isPlay = false;
        isGameOver = false;
        isReadyCount = true;
        readyCountTime = 3f;
        readyCount.SetActive(true);
        readyCountNumber.SetNum((int)readyCountTime);
    }

    /// <summary>
    /// Shows the truncated remaining time plus one, e.g. 2.4 s shows 3, and restarts the normal
    /// planets at 0.
    /// </summary>
    void UpdateReadyCount()
    {
        readyCountTime -= Time.deltaTime;
        if (readyCountTime <= 0f)
        {
            isReadyCount = false;
            readyCount.SetActive(false);
            foreach (Planet planet in planetList)
            {
                planet.Stop = false;
            }
        }
        else
        {
            readyCountNumber.SetNum((int)readyCountTime + 1);
        }
    }

    /// <summary>
    /// Walks forward from prevPlanet to the first planet in the normal or rainbowChangeOk state,
    /// makes it prevPlanet, and drops the prince from above it with the camera reframed.
    /// </summary>
    void RebirthPosition()
    {
        int idx = planetList.IndexOf(prevPlanet);
        Planet p = planetList[idx];

        while (p.state != Planet.STATE.normal && p.state != Planet.STATE.rainbowChangeOk)
        {
            idx++;
            p = planetList[idx];
        }

        prevPlanet = p;

        prince.transform.parent = prevPlanet.transform;
        prevPlanet.transform.rotation = Quaternion.AngleAxis(0, Vector3.up);
        prince.transform.localPosition = new Vector3(-1f, (prevPlanet.Size / 2) + 3.15f, -0.1f);
        prince.transform.localRotation = Quaternion.AngleAxis(0, Vector3.up);

        UpdateCamera(prevPlanet, planetList[planetList.IndexOf(prevPlanet) + 1]);
        gameCamera.SetCameraPosition(prince.transform.position);

        prince.RemoveDeadEffect();
        prince.Falling();
    }

    /// <summary>
    /// Turns input on or off for every button under the object; a null object does nothing.
    /// </summary>
    void EnableInputPanel(GameObject obj, bool b)
    {
        if (obj == null)
            return;

        ezButton[] buttonArr = obj.GetComponentsInChildren<ezButton>();
        foreach (ezButton button in buttonArr)
        {
            button.SetInputEnable(b);
        }
    }
}
