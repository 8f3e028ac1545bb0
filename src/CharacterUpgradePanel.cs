/*
 * Fills a detail popup for one animal. UpdateData first hides every action object and swaps in a
 * fresh portrait instance. It then shows the name, ability and HP for the shown level, lights the
 * level cells, and picks a state from AnimalLevel. The states are 0 for a locked animal with a
 * cash buy-now button, 9 for an unbought one with a gold buy button, 1 to 4 for an upgrade with
 * current and next-level stats, and 5 or more for the max bar. The buy handlers work as in
 * CharacterBar, through a UILobby that Start looks up by object name.
 */
using UnityEngine;

public class CharacterUpgradePanel : MonoBehaviour {
	
	public exSpriteFont upgradePriceNum;
	public GameObject portrait;
	public GameObject desc_text;

	public exSpriteFont levelNum;
	public exSprite[] levelCells;
	public exSpriteFont currentHp;
	public exSpriteFont nextHp;
	public TextMesh currentAbility;
	public TextMesh nextAbility;
	public exSpriteFont buyPriceNum;

	public TextMesh unlock_text;
	public TextMesh char_name;

	public GameObject btnUpgrade;
	public GameObject btnBuyNow;
	public GameObject btnBuy;
	public GameObject maxLevelBar;

	private int selIndex;
	private UILobby uiLobby;
	
	// Use this for initialization
	void Start () 
	{
		// UILobby is found by the name "UILobby". The buy handlers need this lookup to have run
		// first.
		uiLobby = GameObject.Find("UILobby").GetComponent<UILobby>();
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	public void UpdateData(int _selIndex)
	{
		selIndex = _selIndex;
		
		UserProfile userProfile = UserProfile.Instance();
		
		int lv = userProfile.AnimalLevel[selIndex];
		// The status values 9 and 0 are shown as level 1, so every stat lookup below uses level 1
		// for them.
		if(lv == 9 || lv == 0)//자물쇠 | 미구매
		{
			lv = 1;
			
		}
		levelNum.text = ""+lv;

		// Every action object is hidden first, so each branch below only has to turn on the one it
		// needs.
		btnBuyNow.SetActive(false);
		btnBuy.SetActive(false);
		maxLevelBar.SetActive(false);
		btnUpgrade.SetActive(false);
		
		//destroy old portrait
		foreach(Transform child in portrait.transform)
		{
			// Destroy takes effect at the end of the frame, so the children stay in place while
			// this loop walks them.
			Destroy(child.gameObject);
		}
		
		GameObject newCharacter = Instantiate(Resources.Load("Animals/" + GlobalData.Instance().animalName[selIndex])) as GameObject;
		newCharacter.transform.parent = portrait.transform;
		newCharacter.transform.localPosition = Vector3.zero;
		newCharacter.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
		newCharacter.layer = 10;

		char_name.text = GlobalData.GetString("AnimalRealName", _selIndex);
		currentAbility.text = "" + GlobalData.GetString("AbilityDesc", selIndex) + " " + GlobalData.GetAbilityValue(selIndex, lv);
		currentHp.text = "" + GlobalData.GetAnimalHP(selIndex, lv);
		for(int i=0; i<5; i++)
		{
			if(lv > i)
				levelCells[i].gameObject.SetActive(true);
			else
				levelCells[i].gameObject.SetActive(false);
		}
		
		if(userProfile.AnimalLevel[selIndex] == 0)//locked
		{
			btnUpgrade.SetActive(false);
			btnBuy.SetActive(false);
			maxLevelBar.SetActive(false);
			btnBuyNow.SetActive(true);
			Transform cash_price = btnBuyNow.transform.FindChild("price");
			cash_price.GetComponent<TextMesh>().text = GlobalData.GetAnimalCashPrice(selIndex);
			unlock_text.text = GlobalData.GetString("UnlockQualified", selIndex);
		}
		else if(userProfile.AnimalLevel[selIndex] == 9)//미구매
		{
			btnUpgrade.SetActive(false);
			btnBuyNow.SetActive(false);
			maxLevelBar.SetActive(false);
			btnBuy.SetActive(true);
			buyPriceNum.text = string.Format("{0:n0}", GlobalData.Instance().animalPrice[selIndex]);
		}else if(userProfile.AnimalLevel[selIndex] < 5)//구매
		{
			// The price is for upgrading from the current level. The next values use level + 1, so
			// a level 3 animal shows the HP for levels 3 and 4.
			upgradePriceNum.text = "" + GlobalData.GetCharacterUpgradePrice(selIndex, userProfile.AnimalLevel[selIndex]);
			currentHp.text = "" + GlobalData.GetAnimalHP(selIndex, userProfile.AnimalLevel[selIndex]);
			nextHp.text = ""+ GlobalData.GetAnimalHP(selIndex, userProfile.AnimalLevel[selIndex]+1);
			nextAbility.text = GlobalData.GetString("AbilityDesc", selIndex) + " " + GlobalData.GetAbilityValue(selIndex, userProfile.AnimalLevel[selIndex]+1);

			btnBuyNow.SetActive(false);
			btnBuy.SetActive(false);
			maxLevelBar.SetActive(false);
			btnUpgrade.SetActive(true);
			btnUpgrade.GetComponent<ezButton>().SetInputEnable(true);
		}else//max
		{
			// This is reached for levels 5 and above, because 0 and 9 were handled earlier.
			Debug.Log("MaxLevel");
			maxLevelBar.SetActive(true);
		}
		
		desc_text.GetComponent<TextMesh>().text = GlobalData.GetString("AnimalDesc", selIndex);
	}

	private void OnBtnBuy()
	{
		StartCoroutine(uiLobby.BuyCharacter(selIndex));
	}

	private void OnBtnBuyNow()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			GoogleIABManager.GetInstance().InAppBuyItem( GlobalData.Instance().androidItemId[8 + selIndex], cbBuyNowResult );
		}
		uiLobby.EnableCharacterPanel(false);
	}

	private void cbBuyNowResult(int result)
	{
		uiLobby.EnableCharacterPanel(true);

		if (result != (int)GoogleIABManager.eIABConst.IABCONST_IAB_CANCLE
			&& result != (int)GoogleIABManager.eIABConst.IABCONST_IAB_ERROR)	// success
		{
			uiLobby.BuyNowCharacter(selIndex);
		}
	}
}
