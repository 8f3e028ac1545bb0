/*
 * Drives one row of the lobby character list. Init stores the lobby and the animal id, puts an
 * instance of the animal prefab inside the row, and calls UpdateData. UpdateData chooses the
 * frame, buttons and numbers from UserProfile.AnimalLevel. A level of 0 means locked, with a cash
 * buy-now button and unlock text. A level of 9 means not bought, with a gold buy button. Any other
 * value means owned, with select and upgrade buttons. The button handlers pass the id to UILobby,
 * and the buy-now path runs Google in-app billing on Android before UILobby is told to grant the
 * animal.
 */
using UnityEngine;

public class CharacterBar : MonoBehaviour 
{
	public exGUIBorder[] frames;
	public ezButton btnBuy;
	public ezButton btnSelect;
	public ezButton btnSelected;
	public ezButton btnUpgrade;
	public ezButton btnBuyNow;
	
	public exSpriteFont buyNum;
	public exSpriteFont levelNum;
	public exSpriteFont hpNum;
	public TextMesh ability;
	public exSprite[] lv_cells;
	public exSprite buy_deco;

	public TextMesh buyNowPrice;

	public TextMesh animalName;

	public GameObject unlockBar;
	public TextMesh unlockText;

	private UILobby uiLobby;
	private exSpriteBorder frameBorder;
	private int _charID;

	public int CharID 
	{
		get { return _charID; }
		set { _charID = value; }
	}
	
	private void Start () 
	{
	
	}
	
	// Update is called once per frame
	private void Update () 
	{
	
	}
	
	/// <summary>
	/// Call this before UpdateData or any button handler, because they read uiLobby and
	/// frameBorder, which are set here. frameBorder is read before UpdateData runs, since
	/// UpdateData uses its atlas.
	/// </summary>
	public void Init(UILobby _uiLobby, int char_id)
	{
		uiLobby = _uiLobby;
		CharID = char_id;
		
		// The prefab is loaded from Resources under "Animals/" plus the name from
		// GlobalData.animalName at this id.
		GameObject newCharacter = Instantiate(Resources.Load("Animals/" + GlobalData.Instance().animalName[char_id])) as GameObject;
		newCharacter.transform.parent = transform;
		newCharacter.transform.localPosition = new Vector3(150, -200, -2);
		newCharacter.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);

		animalName.text = GlobalData.GetString("AnimalRealName", char_id);
		frameBorder = GetComponent<exSpriteBorder>();
		UpdateData();
	}
	
	public void UpdateData()
	{
		UserProfile userProfile = UserProfile.Instance();
		ability.text = GlobalData.GetString("AbilityDesc", CharID);

		// Both 0 and 9 are status values, not levels. For them the row shows level 1 and the HP
		// for level 1.
		if(userProfile.AnimalLevel[CharID] == 0)//locked
		{
				
			GetComponent<exSpriteBorder>().SetBorder(frames[0], frameBorder.atlas, frameBorder.atlas.GetIndexByName("character_0"));
			unlockBar.SetActive(true);
			btnBuyNow.gameObject.SetActive(true);
			unlockText.text = GlobalData.GetString("UnlockQualified", CharID);

			btnUpgrade.gameObject.SetActive(false);
			btnSelect.gameObject.SetActive(false);
			btnSelected.gameObject.SetActive(false);
			btnBuy.gameObject.SetActive(false);
			buy_deco.gameObject.SetActive(true);
			buyNowPrice.text = GlobalData.GetAnimalCashPrice(CharID);

			// "{0:n0}" adds digit grouping with no decimals, for example 12000 becomes "12,000"
			// under an English culture.
			buyNum.text = string.Format("{0:n0}", GlobalData.Instance().animalPrice[CharID]);
			hpNum.text = "" +GlobalData.GetAnimalHP(CharID, 1);
			SetLevelNum(1);
		}
		else if(userProfile.AnimalLevel[CharID] == 9)//미구매
		{
			GetComponent<exSpriteBorder>().SetBorder(frames[0], frameBorder.atlas, frameBorder.atlas.GetIndexByName("character_0"));
			unlockBar.SetActive(false);
			btnBuyNow.gameObject.SetActive(false);
			btnSelect.gameObject.SetActive(false);
			btnSelected.gameObject.SetActive(false);
			btnUpgrade.gameObject.SetActive(false);
			btnBuy.gameObject.SetActive(true);
			buy_deco.gameObject.SetActive(true);

			buyNum.text = string.Format("{0:n0}", GlobalData.Instance().animalPrice[CharID]);
			hpNum.text = "" +GlobalData.GetAnimalHP(CharID, 1);
			SetLevelNum(1);
		}
		else//구매
		{
			// Owned animals switch to frames[1] and the "character_1" sprite. Locked and unbought
			// animals use frames[0] and "character_0".
			GetComponent<exSpriteBorder>().SetBorder(frames[1], frameBorder.atlas, frameBorder.atlas.GetIndexByName("character_1"));
			unlockBar.SetActive(false);
			btnBuyNow.gameObject.SetActive(false);
			btnBuy.gameObject.SetActive(false);
			buy_deco.gameObject.SetActive(false);
			btnSelect.gameObject.SetActive(true);
			btnSelected.gameObject.SetActive(true);
			btnUpgrade.gameObject.SetActive(true);
			
			// Level 5 uses the btn_upgrade_1 sprite and every other owned level uses
			// btn_upgrade_0. Level 5 is also the level at which CharacterUpgradePanel shows its
			// max bar.
			if(userProfile.AnimalLevel[CharID] == 5)
			{
				exSprite up = btnUpgrade.GetComponentInChildren<exSprite>();
				up.SetSprite(up.atlas, up.atlas.GetIndexByName("btn_upgrade_1"),false);
			}
			else
			{
				exSprite up = btnUpgrade.GetComponentInChildren<exSprite>();
				up.SetSprite(up.atlas, up.atlas.GetIndexByName("btn_upgrade_0"),false);
			}
			
			// Select and Selected stay active and are swapped by scale, so a zero scale hides one
			// of them. Input on btnSelected is turned off so the current choice can't be pressed.
			if(userProfile.SelectedAnimal == CharID)
			{
				btnSelect.transform.localScale = Vector3.zero;
				btnSelected.transform.localScale = Vector3.one;
				btnSelected.SetInputEnable(false);
			}else
			{
				btnSelect.transform.localScale = Vector3.one;
				btnSelected.transform.localScale = Vector3.zero;
			}
			
			hpNum.text = ""+ GlobalData.GetAnimalHP(CharID, userProfile.AnimalLevel[CharID]);
			SetLevelNum(userProfile.AnimalLevel[CharID]);
		}
	}
	
	/// <summary>
	/// Shows lv as text and lights the first lv of the five level cells. For example, lv 3 turns on
	/// cells 0 to 2 and turns off cells 3 and 4. Any lv of 5 or more lights all five. lv_cells
	/// needs at least five entries.
	/// </summary>
	public void SetLevelNum(int lv)
	{
		
		levelNum.text = ""+lv;
		for(int i =0; i< 5; i++)
		{
			if(lv>i)
			{
				lv_cells[i].gameObject.SetActive(true);
			}else
			{
				lv_cells[i].gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Reverses the scale swap so this row shows Select again. This is for when another row takes
	/// the selection.
	/// </summary>
	public void SetUnSelect()
	{
		Debug.Log("setUnSelect");
		btnSelect.transform.localScale = Vector3.one;
		btnSelected.transform.localScale = Vector3.zero;
	}
	

	public void OnBtnSelect()
	{
		// Pressing Select on the animal that is already chosen does nothing.
		if(CharID == UserProfile.Instance().SelectedAnimal)
		{
			return ;
		}
		
		uiLobby.ChangeSelectCharacter(CharID);
		btnSelect.transform.localScale = Vector3.zero;
		btnSelected.transform.localScale = Vector3.one;
		btnSelected.SetInputEnable(false);
	}
	
	public void OnBtnBuy()
	{
		// BuyCharacter is a UILobby coroutine, but it runs on this row's MonoBehaviour, so it
		// stops if this row is disabled or destroyed.
		StartCoroutine(uiLobby.BuyCharacter(CharID));
	}

	public void OnBtnBuyNow()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			// The store item id is read from androidItemId at CharID plus 8. The result comes back
			// later through cbBuyNowResult.
			GoogleIABManager.GetInstance().InAppBuyItem( GlobalData.Instance().androidItemId[8 + CharID], cbBuyNowResult );
		}
		// The character panel stays disabled while the store flow runs. cbBuyNowResult enables it
		// again.
		uiLobby.EnableCharacterPanel(false);
	}

	private void cbBuyNowResult(int result)
	{
		uiLobby.EnableCharacterPanel(true);

		// Any result other than cancel or error counts as a purchase.
		if (result != (int)GoogleIABManager.eIABConst.IABCONST_IAB_CANCLE
			&& result != (int)GoogleIABManager.eIABConst.IABCONST_IAB_ERROR)	// success
		{
			uiLobby.BuyNowCharacter(CharID);
		}
	}
	
	public void OnBtnUpgrade()
	{
		uiLobby.OpenCharacterUpgradePanel(CharID);
	}
}
