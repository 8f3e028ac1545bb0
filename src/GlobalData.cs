/*
 * Holds game-wide constants and tables: versions, ad and Facebook ids, per-animal price and HP,
 * experience and daily-challenge tables, and store item ids. Static helpers turn these into HP,
 * upgrade and boost prices, ability values and price strings for the system language. Instance
 * tables are reached through Instance(), which returns the cached component, or one found on an
 * object named GlobalData, or a new one. Localized text is loaded lazily from a JSON resource
 * picked by the language and read by key and line index.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalData : MonoBehaviour {

    public static int[] ClientVer = {1, 0, 1};
    public static string DisplayClientVer = "v.1.1.0";

    /// <summary>
    /// Passed to FacebookManager.Init by LibTest.InitFacebook.
    /// </summary>
    public static string FacebookAppID = "YOUR_FACEBOOK_APP_ID";

    public static string AdmobUnitID = "YOUR_ADMOB_UNIT_ID";
    public static string AdmobUnitID1 = "YOUR_ADMOB_UNIT_ID_1";    
    public static string AdmobUnitID2 = "YOUR_ADMOB_UNIT_ID_2";

    public static bool useFacebook = false;

    public static string LoadNextScene;

    /// <summary>
    /// Width over height, set once in Awake; e.g. 1920 by 1080 gives about 1.78.
    /// </summary>
    public float screenRatio;

    public static string rankpic_name = "gp_pic";


    static GlobalData _instance = null;
    public static bool IsLevelup = false;

    public int[] nextExp = { 0, 150, 300, 600, 900, 1200, 1400, 1500, 1600, 1700,
                             1850, 2000, 2150, 2300, 2450, 2600, 2750, 2900, 3000, 3100,
                             3200, 3300, 3400, 3500, 3600, 3800, 4000, 4300, 4600, 4900};

    //////////////////////////////////////////////////////

    public static int underTime = 10;
    public static int crashDamage = 20;
    public static int ignoreBreakCoolTime = 60;
    public static int rebirthCoolTime = 60;

    public static int animalCount = 8;

    //////////////////////////////////////////
	// Character infomation						

    public string[] animalName = {"Rabbit", "Sheep", "Pig", "Squirrel", "Panda", "Chicken", "Penguin", "MoonRabbit"};
    /// <summary>
    /// Indexed by the same animal id as animalName and defaultAnimalHp; all three hold eight
    /// entries, matching animalCount.
    /// </summary>
    public int[] animalPrice = { 0, 2000, 5000, 5000, 10000, 15000, 15000, 27000 };
    public int[] defaultAnimalHp = { 60, 60, 70, 60, 70, 70, 65, 70 };

    public string[] goldPurchaseDesc = { "10,000 Gold", "20,000 Gold + 5,000 Gold", "30,000 Gold + 10,000 Gold" };
    //////////////////////////////////////////
    
    // LevelUpPrice
    static int[,] animalLevelUpPrice = new int[8, 4] { { 500, 1000, 1500, 2000 }, { 500, 1000, 1500, 2000 }, { 1000, 2000, 3000, 4000 }, { 1000, 2000, 3000, 4000 }, { 2000, 4000, 6000, 8000 }, { 2000, 4000, 6000, 8000 }, { 2000, 4000, 6000, 8000 }, { 3000, 6000, 9000, 12000 } };

    ///////////////////////////////////////
	// Daily ChallengeInfo
    public static int DailyChallengeCount = 89;
    /// <summary>
    /// Parallel to dailyChallengeRewardGold: entry i gives the goal and gold of challenge type i,
    /// nine types each.
    /// </summary>
    public int[] dailyChallengeGoal = { 100, 30, 10, 10, 10, 5, 100, 100, 100 };
    public int[] dailyChallengeRewardGold = { 200, 100, 200, 100, 100, 200, 200, 200, 200 };

    public string[] androidItemId = {"donut_9000gold", "donut_21000gold", "donut_30000gold", 
        "donut_sale_18000gold", "donut_sale_42000gold", "donut_sale_66000gold",
        "donut_startpack", "donut_relay_01", "donut_relay_02", "donut_cha_pogeuri","donut_cha_pigo",
        "donut_cha_datori","donut_cha_panpan","donut_cha_kokori","donut_cha_pengki","donut_cha_rabbit"};

    public string[] iosItemId = {"donut_9000gold","donut_21000gold","donut_33000gold",
        "donut_sale_18000gold","donut_sale_42000gold","donut_sale_66000gold",
        "donut_startpack01","donut_relay01","donut_relay02","donut_pogeuri","donut_pigo",
        "donut_datori","donut_panpan","donut_kokori","donut_pengki","donut_rabbit"}; 


	public static GlobalData Instance ()
	{
        

		if (_instance != null) 
        {
            return _instance;
        }

        if (_instance == null)
        {
            // A scene object named GlobalData is reused before one is created, so a pre-placed
            // instance keeps its inspector values.
            GameObject go = GameObject.Find("GlobalData");
            
            if(go != null)
            {
                _instance = go.GetComponent <GlobalData>();
            }
        }

        if (_instance == null)
        {
            // Created under the same name, so later Find calls locate it.
            GameObject go = new GameObject ("GlobalData");
            _instance = go.AddComponent (typeof(GlobalData)) as GlobalData;
        }
        
        return _instance;
	}

	void Awake()	
	{
        // Caps Time.deltaTime at 0.1 seconds, so a long stall advances time-based logic by at most
        // that much per frame.
        Time.maximumDeltaTime = 0.1f;

        screenRatio = (float)Screen.width / Screen.height;        


        // Keeps the object across scene loads, so the cached _instance stays in use after a scene
        // change.
        DontDestroyOnLoad(gameObject);
	}
    

	//////////////////////////////////////////////////////////////////////
    //  사용자들에 대한 HP 정보 제공
    //				-함수-				//
    //  char_id : 캐릭터 id번호			//
    //  level : 캐릭터 레벨				//
    //////////////////////////////////////////////////////////////////////
    
    public static int GetAnimalHP(int char_id, int level)
    {
        // HP grows by 6 per level above 1; e.g. animal 2 at level 3 gives 70 + 2*6 = 82.
        return Instance().defaultAnimalHp[char_id] + (level-1)*6;
    }// end GetAnimalHP()

    //////////////////////////////////////////////////////////////////////
    //  캐릭터 업그레이드 가격 정보 제공
    //				-함수-				//
    //  char_id : 캐릭터 id번호			//
    //  level : 캐릭터 레벨				//
    //////////////////////////////////////////////////////////////////////
    public static int GetCharacterUpgradePrice (int char_id, int level)
    {
        // Level is 1-based: level 1 reads column 0, and only levels 1 to 4 fall inside the table;
        // e.g. animal 7 at level 2 costs 6000.
        return animalLevelUpPrice[char_id, level-1];
    }// end GetCharacterUpgradePrice()

    //////////////////////////////////////////////////////////////////////
    // 부스팅 가격
    //						-함수-							/////////////
    //  type : [0]안정적인 비행, [1]클릭한 행성으로 가속, 
    //         [2]최고 속도로 비행, [3]피버타임 늘고 속도는 1/2
    //  count : 부스팅 횟수
    //////////////////////////////////////////////////////////////////////
    public static int GetBoostPrice(int type, int count)
    {
        // Unit price per boost type; a count of 5 takes 10% off and a count of 10 takes 20% off.
        int[] price = {300, 100, 300, 300};
        // Stays -1 for any count other than 1, 5 or 10.
        int t = -1;

        if(count==1)
        {
            t = price[type];
        }
        else if(count==5) 
        {
            // Multiplies before dividing, so integer division drops nothing early; e.g. type 0
            // with 5 boosts gives 300*5*90/100 = 1350.
            t = (price[type]*5*90)/100;         
        }
        else if(count==10) 
        { 
            // E.g. type 1 with 10 boosts gives 100*10*80/100 = 800.
            t = (price[type]*10*80)/100;
        }

        return t;
    }// end GetBoostPrice()

    //////////////////////////////////////////////////////////////////////
    //  선택한 캐릭터의 능력치 변수값 제공
    //							-함수-							/////////////
    //////////////////////////////////////////////////////////////////////
    public static float GetCurrentAbilityValue()
    {
        UserProfile profile = UserProfile.Instance();

        // Reads the selected animal and its stored level from UserProfile.
        return GetAbilityValue(profile.SelectedAnimal, profile.AnimalLevel[profile.SelectedAnimal]);
    }

    //////////////////////////////////////////////////////////////////////
	//	능력치 변수 값 제공
	//							-함수-							/////////////
    //  char_id : 캐릭터 id번호			//
    //  level : 캐릭터 레벨				//
    //////////////////////////////////////////////////////////////////////
    public static float GetAbilityValue(int char_id, int level)
	{
        switch (char_id)
        {           
            // 토끼;
            case 0:
                // Same numbers as the rabbit's HP: 60 plus 6 per level above 1, so level 3 gives
                // 72.
                return 60 + (level * 6) -6;
            // 양;
            case 1:
                return 3 * level;
            // 돼지;
            case 2:
                return 20 * level;
            // 다람쥐
            case 3:
                return 20 * level;
            // 판다
            case 4:
                return -5 * level;
            // 닭
            case 5:
                // The float factor gives fractions; level 5 gives 3.0.
                return 0.6f * level;
            // 펭귄
            case 6:
                return -10 * level;
            // 달토끼
            case 7:
                // 100 plus 10 per level above 1; level 4 gives 130.
                return 100 + ((level * 10)-10);
            default:
                // Ids outside 0 to 7 give 0.
                return 0;
        }

	}// end GetAbilityValue()    

	//////////////////////////////////////////////////////////////////////
	//	업그레이드 경험치 제공
	//							-함수-							/////////////
    //  level : 현재 레벨
    //////////////////////////////////////////////////////////////////////
    public static int GetLevelUpGold(int level)
	{
        return level * 100;
	}

    //////////////////////////////////////////////////////////////////////
	//	캐쉬 아이템 가격
	//							-함수-							/////////////
    //////////////////////////////////////////////////////////////////////
    public static string GetAnimalCashPrice(int id)
	{
       
        // Entry 0 is empty, matching animal 0, whose animalPrice is 0; ids 1 to 7 pick a price
        // string.
        string[] price_usa = {"",
                     "＄1.00", // 1
                     "＄3.00", // 2
                     "＄3.00", // 3
                     "＄6.00", // 4
                     "＄9.00", // 5
                     "＄9.00", // 6
                     "＄9.00", // 7
                     };

        string[] price_jpn = {string.Empty, 
                     "￥100",  //1
                     "￥300",  //2
                     "￥300",  //3
                     "￥600",  //4
                     "￥900",  //5
                     "￥900",  //6
                     "￥900",  //7
                     };

        string[] price_kr = {string.Empty,
                 "￦1,100",
                 "￦3,300",
                 "￦3,300",
                 "￦6,600",
                 "￦9,900",
                 "￦9,900",
                 "￦9,900"
        };
        
        // Korean and Japanese get their own tables; every other system language gets the dollar
        // prices.
        switch (GetLanguage())
        {
            case SystemLanguage.Korean:
                return price_kr[id];

            case SystemLanguage.Japanese:
                return price_jpn[id];

            default:
                return price_usa[id];
                
        }
        
    }// end GetAnimalCashPrice()

    // 골드 구매 가격
    //        -함수-
    // l : 구매 목록
    public static string GetGoldPurchasePrice(int l)
    {
        // Three packs in the same order as goldPurchaseDesc; l must be 0 to 2.
        string[] price_usa = {"＄3.00"
                     ,"＄6.00"
                     ,"＄9.00"};

        string[] price_jpn = {
                 "￥300",
                 "￥600",
                 "￥900"
        };

        string[] price_kr = {
                 "￦3,300",
                 "￦6,600",
                 "￦9,900"
        };

        switch (GetLanguage())
        {
            case SystemLanguage.Korean:
                return price_kr[l];

            case SystemLanguage.Japanese:
                return price_jpn[l];

            default:
                return price_usa[l];

        }                

    }// end GetGoldPurchasePrice()

    // 기본 패키지 가격
    //      -함수-
    public static string GetStarterPackPrice()
    {        
        switch (GetLanguage())
        {
            case SystemLanguage.Korean:
                return "￦3,300";

            case SystemLanguage.Japanese:
                return "￥300";

            default:
                return "＄3.00";

        }                

    }// end GetStarterPackPrice()

    // 기본 패키지 할인 전 가격
    //      -함수-
    public static string GetStarterPackDisPrice()
    {        
        switch (GetLanguage())
        {
            case SystemLanguage.Korean:
                return "￦6,600";

            case SystemLanguage.Japanese:
                return "￥600";

            default:
                return "＄6.00";

        }                

    }// end GetStarterPackDisPrice()

    // 구매한 골드의 값
    // i : 구매 목록 코드
    public static int GetPurchaseGoldValue(int i)
    {
        // Codes 0 to 5 give fixed gold amounts; any other code returns -1.
        if(i==0) return 9000;
        else if(i==1) return 21000;
        else if(i==2) return 33000;
        else if(i==3) return 18000;
        else if(i==4) return 42000;
        else if(i==5) return 66000;

        return -1;
    }

    // 이벤트 기간 확인 함수
    public static bool CheckEventTime(System.DateTime start, System.DateTime end)
    {
        System.DateTime startTime = start;
        // Local time is used, so start and end are compared as local times.
        System.DateTime eventTime = System.DateTime.Now;
        System.DateTime endTime = end;

        // 시작 시간에서 이벤트 시간
        System.TimeSpan check1 = startTime - eventTime;

        // 끝나는 시간에서 이벤트 시간
        System.TimeSpan check2 = endTime - eventTime;

        // 시작 시간에 도달하여 시간이 0보다 적어지면 시작함
        if((check1.TotalSeconds <= 0) && check2.TotalSeconds > 0)
        {
            return true;
        }
        
        return false;
    }
    /// <summary>
    /// Parsed text table, null until the first GetString or LoadLocalText call.
    /// </summary>
    static Dictionary<string, object> stringDic = null;

    public static void LoadLocalText()
    {
        TextAsset textAsset;

        string _fileName = string.Empty;
        SystemLanguage lan = GetLanguage();
        // The resource name is local_ plus the language code, e.g. local_ko for Korean.
        _fileName = "local_" + GetLocalCode();
        textAsset = Resources.Load(_fileName) as TextAsset;

        // The top-level JSON object maps each key to a list that GetString indexes by line.
        stringDic = MiniJSON.Json.Deserialize(textAsset.ToString()) as Dictionary<string,object>;
    }

    public static string GetString(string name, int line)
    {
        // Loads on first use, so callers need no setup call.
        if(stringDic == null)
        {
            LoadLocalText();
        }

        // A missing key or an out-of-range line throws rather than returning a default.
        return ((List<object>)stringDic[name])[line].ToString();
    }

    public static SystemLanguage GetLanguage()
    {
        return Application.systemLanguage;
    }

    public static string GetLocalCode()
    {        
        switch (GetLanguage())
        {
            case SystemLanguage.Korean:
                return "ko";

            case SystemLanguage.Japanese:
                return "ja";

            // Chinese maps to zh_rtw; any language not listed falls back to en.
            case SystemLanguage.Chinese:
                return "zh_rtw";

            default:
                return "en";
        }
    }
}
