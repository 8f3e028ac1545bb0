using UnityEngine;

/// <summary>
/// Google in-app billing through the Android side, reached through GetInstance(). A purchase
/// answers with the item's index in GlobalData.androidItemId, or an eIABConst code; restored
/// items are handed to the inventory callback one sku at a time.
/// </summary>
public class GoogleIABManager : MonoBehaviour
{
	public enum eIABConst
	{
		IABCONST_IAB_ERROR = -1,
		IABCONST_IAB_CANCLE = -2,
	}

	public delegate void cbBuyItemFunc(int result);
	public delegate void cbQueryInventoryFunc(string sku);

	static GoogleIABManager _instance = null;

	AndroidJavaObject curActivity;
	cbBuyItemFunc cbBuyItem;
	cbQueryInventoryFunc cbQueryInventory;

	public static GoogleIABManager GetInstance()
	{
		if (_instance == null)
		{
			GameObject go = new GameObject("GoogleIABManager");
			_instance = go.AddComponent<GoogleIABManager>();
			DontDestroyOnLoad(go);
		}
		return _instance;
	}

	void Awake()
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		curActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
	}

	public void InAppInit(bool debug)
	{
		curActivity.Call("InAppInit", debug);
	}

	public void SetCBFunc(cbQueryInventoryFunc cb)
	{
		cbQueryInventory = cb;
	}

	public void InAppBuyItem(string sku, cbBuyItemFunc cb)
	{
		cbBuyItem = cb;
		curActivity.Call("InAppBuyItem", sku);
	}

	void OnPurchaseResult(string data)
	{
		int result;
		if (int.TryParse(data, out result) == false)
		{
			result = System.Array.IndexOf(GlobalData.Instance().androidItemId, data);
		}

		if (cbBuyItem != null)
		{
			cbBuyItem(result);
		}
	}

	void OnQueryInventory(string sku)
	{
		if (cbQueryInventory != null)
		{
			cbQueryInventory(sku);
		}
	}
}
