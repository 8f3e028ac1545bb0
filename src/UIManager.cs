/*
 * Lays out the in-game HUD against the corners of UICamera and refreshes it every frame from
 * MainGame. Score and gold counters keep their icons left of the number, and a time gauge blinks
 * when time runs low. Stage text, fever display, time highlight and the ability icon's cooldown
 * are changed through public methods. Start must find the child sprites before Update can use
 * them.
 */
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public MainGame             mainGame;
    public Camera               UICamera;
    public GameObject           Score;
    public GameObject           Gold;
    public GameObject           Stage;
    public FeverUI              rainbowUI;
    public GameObject           timeGauge;
    public GameObject           btnPause;
    public GameObject           abilityIcon;
    /// <summary>
    /// This sprite and the following fields are found by child name in Start.
    /// </summary>
    private exSprite            
                                timeGaugeBar;
    private exSprite
                                timeHighlight;
    private exSprite
                                timeRedMark;
    private exSpriteFont
                                scoreNum;
    private Transform
                                scoreIcon;
    private exSpriteFont
                                goldNum;
    private Transform
                                goldIcon;
    private exSpriteFont
                                stageNum;
    /// <summary>
    /// Ability icon state: 0 is idle and 1 is cooling down. While it is 1, Update refreshes the
    /// countdown and gauge.
    /// </summary>
    private int
                                abilityState = 0;
    private exSprite            ability_guage;
    private exSpriteFont        ability_time_count;
    [HideInInspector]
    public ezButton             ability_button;
    private UserProfile     userProfile;

    /// <summary>
    /// Remaining time as a percentage of maxGameTime, passed to DrawGuage.
    /// </summary>
    private float time = 100;

    // Use this for initialization
    private void Start()
    {
        userProfile = UserProfile.Instance();
        // Aspect ratios of 1.5 or less use size 390; wider screens keep the inspector value. The
        // second test is an exact float comparison, which 960x640 meets.
        if ((float)Screen.width / (float)Screen.height < 1.5f )
        {
            UICamera.orthographicSize = 390.0f;
        }
        else if ((float)Screen.width / (float)Screen.height == 1.5f)
        {
            UICamera.orthographicSize = 390.0f;
        }

        // Corners are converted at depth 1 and offset in world units; z -50 is used for every
        // element.
        Vector3 leftUp = UICamera.ScreenToWorldPoint(new Vector3(0, Screen.height, 1));
        Stage.transform.position = new Vector3(leftUp.x + 26, leftUp.y - 90, -50);
        Vector3 rightUp = UICamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 1));
        Score.transform.position = new Vector3(rightUp.x - 70, rightUp.y - 24, -50);
        Gold.transform.position = new Vector3(rightUp.x - 70, rightUp.y - 68, -50);
        leftUp = UICamera.ScreenToWorldPoint(new Vector3(0, Screen.height, 1));
        timeGauge.transform.position = new Vector3(leftUp.x + 42, leftUp.y - 12, -50);
        // leftUp is reused for the top-centre point that places the fever UI.
        leftUp = UICamera.ScreenToWorldPoint(new Vector3(Screen.width/2, Screen.height, 1));
        rainbowUI.transform.position = new Vector3(leftUp.x - 170, leftUp.y - 47, -50);
        btnPause.transform.position = new Vector3(rightUp.x - 10, rightUp.y - 10, -50);
        leftUp = UICamera.ScreenToWorldPoint(new Vector3(0, 0, 1));
        abilityIcon.transform.position = new Vector3(leftUp.x + 60, leftUp.y + 60, -50);


        
        scoreNum = Score.transform.FindChild("score_num").GetComponent<exSpriteFont>();
        scoreIcon = Score.transform.FindChild("score_title");
        goldNum = Gold.transform.FindChild("gold_num").GetComponent<exSpriteFont>();
        goldIcon = Gold.transform.FindChild("gold_title");
        stageNum = Stage.transform.FindChild("text").GetComponent<exSpriteFont>();
        timeGaugeBar = timeGauge.transform.FindChild("front").GetComponent<exSprite>();
        timeHighlight = timeGauge.transform.FindChild("highlight").GetComponent<exSprite>();
        timeRedMark = timeGauge.transform.FindChild("redMark").GetComponent<exSprite>();
        abilityState = 0;
        // Only animals 4 and 6 get a visible icon: 4 uses comboplus and 6 uses rebirth.
        if (userProfile.SelectedAnimal == 4 || userProfile.SelectedAnimal == 6)
        {
            exSprite ab_img = abilityIcon.GetComponent<exSprite>();
            if (userProfile.SelectedAnimal == 4)
            {
                ab_img.SetSprite(ab_img.atlas, ab_img.atlas.GetIndexByName("icon_comboplus"), false);
            }
            else
            {
                ab_img.SetSprite(ab_img.atlas, ab_img.atlas.GetIndexByName("icon_rebirth"), false);
            }
            abilityIcon.SetActive(true);
        }
        else
        {
            abilityIcon.SetActive(false);
        }
        // The gauge and countdown stay hidden until StartAbilityCool.
        ability_guage = abilityIcon.transform.FindChild("guage").GetComponent<exSprite>();
        ability_guage.gameObject.SetActive(false);
        ability_time_count = abilityIcon.transform.FindChild("timeCount").GetComponent<exSpriteFont>();
        ability_time_count.gameObject.SetActive(false);
        ability_button = abilityIcon.GetComponent<ezButton>();
        ability_button.SetManualyTouch(true);
    }

    // Update is called once per frame
    private void Update()
    {
        // {0:n0} adds group separators and no decimals, so 1234567 becomes "1,234,567" under an
        // English culture.
        scoreNum.text = string.Format("{0:n0}", mainGame.score);
        // Keeps the icon left of the number: a width of 100 puts the icon at x = -70 - 8 = -78.
        scoreIcon.localPosition = new Vector3(-(scoreNum.boundingRect.width * 0.7f) - 8.0f, -5.0f, 0.0f);

        goldNum.text = string.Format("{0:n0}", mainGame.CurrentGetGold());
        goldIcon.localPosition = new Vector3(-(goldNum.boundingRect.width * 0.7f) - 8.0f, -5.0f, 0.0f);

        // Example: 30 seconds left of 60 gives 50.
        time = mainGame.gameTime * 100 / mainGame.maxGameTime;

        exSpriteUtil.DrawGuage(timeGaugeBar, time);

        if(mainGame.gameTime <= GlobalData.underTime)
        {
            // The highlight alpha is a sawtooth from 0 to 2 repeating every 0.2 s. The red mark
            // uses a triangle wave: (gameTime*3)%2 above 1 is mirrored, so 0.5 s gives 1.5, then
            // 0.5, while 0.2 s gives 0.6.
            timeHighlight.color = new Color(1, 1, 1, ((mainGame.gameTime * 10) % 2));
            float colorFloat = (mainGame.gameTime * 3) % 2;
            colorFloat = (colorFloat > 1) ? 1 - ((colorFloat % 1)) : colorFloat;
            timeRedMark.color = new Color(1, 1, 1, colorFloat);
        }
        UpdateAbilityIcon();
    }

    public void SetStage(int stage)
    {
        // Splits a zero-based stage into a group and a step, both shown from 1: 0 becomes "1 - 1"
        // and 23 becomes "3 - 4".
        stageNum.text = string.Empty + ((stage / 10) + 1) + " - " + ((stage % 10)+ 1);
    }

    public void SetFever(int [] feverState)
    {
        rainbowUI.UpdateFeverUI(feverState);
    }

    public void StartFever()
    {
        rainbowUI.SetRainbowGuage(true);
    }

    public void EndFever()
    {
        rainbowUI.SetRainbowGuage(false);
    }

    public void SetTimeHighlight(bool b)
    {
        // Shows or hides both the highlight and the red mark fully.
        if (b)
        {
            timeHighlight.color = new Color(1, 1, 1, 1);
            timeRedMark.color = new Color(1, 1, 1, 1);
        }
        else
        {
            timeHighlight.color = new Color(1, 1, 1, 0);
            timeRedMark.color = new Color(1, 1, 1, 0);
        }
    }
    /// <summary>
    /// Starts the cooldown display: sets the state to 1, seeds the gauge cutoff and shows the grey
    /// "_g" icon (4 gets comboplus, any other animal rebirth). The countdown is truncated to whole
    /// seconds.
    /// </summary>
    public void StartAbilityCool()
    {
        abilityState = 1;
        ability_guage.renderer.material.SetFloat("_CutOff", mainGame.GetAbilityTimePercent());
        ability_guage.gameObject.SetActive(true);
        exSprite ab_img = abilityIcon.GetComponent<exSprite>();
        if (userProfile.SelectedAnimal == 4)
        {
            ab_img.SetSprite(ab_img.atlas, ab_img.atlas.GetIndexByName("icon_comboplus_g"), false);
        }
        else
        {
            ab_img.SetSprite(ab_img.atlas, ab_img.atlas.GetIndexByName("icon_rebirth_g"), false);
        }
        ability_time_count.text = string.Empty + (int)mainGame.abilityCoolTime;
        ability_time_count.gameObject.SetActive(true);
    }
    /// <summary>
    /// Ends the cooldown display: returns the state to 0, hides the gauge and countdown, and
    /// restores the coloured icon.
    /// </summary>
    public void ActivateAbility()
    {
        abilityState = 0;
        ability_guage.gameObject.SetActive(false);
        ability_time_count.gameObject.SetActive(false);
        exSprite ab_img = abilityIcon.GetComponent<exSprite>();
        if (userProfile.SelectedAnimal == 4)
        {
            ab_img.SetSprite(ab_img.atlas, ab_img.atlas.GetIndexByName("icon_comboplus"), false);
        }
        else
        {
            ab_img.SetSprite(ab_img.atlas, ab_img.atlas.GetIndexByName("icon_rebirth"), false);
        }
    }

    /// <summary>
    /// Called every frame, but changes the icon only while the cooldown runs.
    /// </summary>
    private void UpdateAbilityIcon()
    {
        if (abilityState == 1)
        {
            ability_time_count.text = string.Empty + (int)mainGame.abilityCoolTime;
            ability_guage.renderer.material.SetFloat("_CutOff", mainGame.GetAbilityTimePercent());
        }
    }
}
