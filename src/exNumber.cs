/*
 * Draws a non-negative integer as a row of sprite digits from an atlas. Each digit is the element
 * named imgName plus the digit, and imgName plus 10 is the comma. Init builds a fixed pool of
 * child sprites once; SetNum formats the number and shows, hides and places pool sprites to spell
 * it. Left anchors lay characters rightward from x 0, other anchors lay them leftward from the
 * last character, and center anchors re-lay them afterwards around the middle.
 */
using UnityEngine;

public class exNumber : MonoBehaviour
{
	public exAtlas		numAtlas;
	public int			number;
	public string		imgName;
	public bool			comma;		//3자리 마다 콤마.
	
	public int			maxDigitNum = 10;
	public float		size = 1.0f;
	
	public int			offset;
	public exPlane.Anchor align = exPlane.Anchor.BotLeft;
	
	private exSprite[]	sprNums;
	private int			maxSprNum;
	private int			avgWidth;
	
	private bool		isInit;
	
	
	// Use this for initialization
	void Start ()
	{
		if (isInit == false)
		{
			// SetNum runs Init itself, so if SetNum was called before Start, Start does nothing.
			Init();
			SetNum(number);
		}
	}
	
	public void Init()
	{
		int		i; float x = 0;
		int		direction;
		
		// direction makes each width negative for non-left anchors, so this first layout and
		// avgWidth run leftward.
		if (align == exPlane.Anchor.BotLeft || align == exPlane.Anchor.TopLeft || align == exPlane.Anchor.MidLeft)
			direction = 1;
		else
			direction = -1;
		
		maxSprNum	= maxDigitNum;
		// Comma mode adds one slot per three digits; for example, 10 digits give 13 sprites.
		if (comma == true)
			maxSprNum	+= maxDigitNum / 3;
		
		//SpriteList 구성
		sprNums		= new exSprite[maxSprNum];
		
		avgWidth	= 0;
		for (i = 0; i < maxSprNum; i++)
		{
			GameObject obj	= new GameObject("num" + i);
			sprNums[i]		= obj.AddComponent("exSprite") as exSprite;
			
			int subIndex = 0;
			
			if (comma == true)
			{
				// With commas, slots 3, 7, 11 and so on start with the comma image; SetNum later
				// reassigns every shown slot.
				if ((i + 1) % 4 == 0)
					subIndex = 10;
			}
			sprNums[i].SetSprite(numAtlas, numAtlas.GetIndexByName(imgName + subIndex), false);
			
			int w		= sprNums[i].GetCurrentElement().originalWidth * direction;
			obj.transform.parent		= transform;
			sprNums[i].anchor			= align;
			obj.transform.localPosition	= new Vector3(x, 0, 0);
			
			x			+= w;
			avgWidth	+= w;
			
			// Each digit copies this object's layer, so cameras that cull by layer draw it with
			// its parent.
			obj.layer	= gameObject.layer;
		}
		// i equals maxSprNum here, so it must be at least 1. avgWidth is the signed average
		// sprite width, used for centering.
		avgWidth	= avgWidth / i;
		
		// size scales the whole row uniformly.
		transform.localScale = new Vector3(size, size, size);
		isInit = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	////////////////////////////////////////////////////////////////////////////////////////////////
	//Public Methodes.
	public void SetNum(int n)
	{
		if (isInit == false)
			Init();
		
		// Negative input is clamped to 0.
		if (n < 0)
			n = 0;
		
		number = n;
		
		string str;
		// The "n0" format adds the current culture's group separator and no decimals; only a ','
		// character maps to the comma image below.
		if (comma == true)
			str = number.ToString("n0");
		else
			str = number.ToString();
		
		int i, j;
		int totalWidth = 0;
		int activeNum = 0;
		
		float x = 0;
		
		bool isLeftAlign;
		if (align == exPlane.Anchor.BotLeft || align == exPlane.Anchor.TopLeft || align == exPlane.Anchor.MidLeft)
			isLeftAlign = true;
		else
			isLeftAlign = false;
		
		for (i = 0; i < maxSprNum; i++)
		{
			//Align이 right인 경우는 뒤부터 출력함.
			if (isLeftAlign == true)
				j = i;
			else
				j = (str.Length - 1) - i;
			
			// Pool slots past the string length are hidden. A longer string is cut: left anchors
			// keep its first characters and other anchors keep its last.
			if (i >= str.Length)
			{
				sprNums[i].gameObject.SetActive(false);
			}
			else
			{
				sprNums[i].gameObject.SetActive(true);
				if (comma == false)
				{
					sprNums[i].SetSprite(numAtlas, numAtlas.GetIndexByName(imgName + str[j]), false);
					sprNums[i].transform.localPosition = new Vector3(x, 0, 0);
					
					// offset is taken off every sprite width, so a positive offset tightens
					// spacing.
					int w = sprNums[i].GetCurrentElement().originalWidth - offset;
					
					if (isLeftAlign == true)
						x += w;
					else
						x -= w;
					
					totalWidth	+= w;
					activeNum ++;
				}
				else
				{
					if (str[j].CompareTo(',') == 0)
						sprNums[i].SetSprite(numAtlas, numAtlas.GetIndexByName(imgName + "10"), false);
					else
						sprNums[i].SetSprite(numAtlas, numAtlas.GetIndexByName(imgName + str[j]), false);

					sprNums[i].transform.localPosition = new Vector3(x, 0, 0);
					
					int w = sprNums[i].GetCurrentElement().originalWidth - offset;
					
					if (isLeftAlign == true)
						x += w;
					else
						x -= w;
					
					totalWidth	+= w;
					activeNum ++;
				}
			}
		}
		
		//가운데 정렬 문제 작업.
		if (align == exPlane.Anchor.BotCenter || align == exPlane.Anchor.MidCenter || align == exPlane.Anchor.TopCenter)
		{
			// Re-lays the active sprites from the right half-width, e.g. totalWidth 60 and
			// avgWidth 20 start at x = 40. Integer division truncates odd widths.
			x = totalWidth / 2 + avgWidth / 2;
			
			// This pass walks sprites in index order. For center anchors those hold characters
			// from the last one backward, so the number still reads left to right.
			for (i = 0; i < activeNum; i++)
			{
				sprNums[i].transform.localPosition = new Vector3(x, 0, 0);
				x -= sprNums[i].GetCurrentElement().originalWidth - offset;
			}
		}
	}
}
