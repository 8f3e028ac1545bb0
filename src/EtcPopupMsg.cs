/*
 * Shows shared modal messages over whichever panel calls it. Start finds each message child by
 * name. Opening a message moves it in front of the caller panel, 100 units closer on z, and turns
 * off input for every ezButton and exScrollView under that panel. Closing moves it to y 2000 and
 * turns input back on for the stored panel. The gold message uses panelStack, the network error
 * and disconnect messages share netPanelStack, and the success and loading messages share
 * modalPopupPanel. A second open in the same slot replaces the panel that gets input back.
 */
using UnityEngine;
using System.Collections;

public class EtcPopupMsg : MonoBehaviour {
	GameObject successBuyMsg;
	GameObject notEnoughGoldMsg;
	GameObject disconnectNetworkMsg;
	GameObject networkErrorMsg;
	GameObject networkLoadingMsg;

	GameObject panelStack;
	GameObject netPanelStack;

	GameObject modalPopupPanel;

	void Start () 
	{
		successBuyMsg = transform.FindChild("SuccessBuyMsg").gameObject;
		notEnoughGoldMsg = transform.FindChild("NotEnoughGoldMsg").gameObject;
		disconnectNetworkMsg = transform.FindChild("DisconnectNetworkMsg").gameObject;
		networkErrorMsg = transform.FindChild("NetworkErrorMsg").gameObject;
		networkLoadingMsg = transform.FindChild("NetworkLoadingMsg").gameObject;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	private void EnableInputPanel(GameObject obj, bool b)
	{
		// A null panel is skipped, so opening or closing with no stored panel changes no input.
		if(obj == null)
			return;		//nullptr check

		// GetComponentsInChildren includes obj itself but by default only active components, so
		// buttons that are inactive now keep their input state.
		ezButton[] buttons = obj.GetComponentsInChildren<ezButton>();

		foreach(ezButton btn in buttons)
		{
			btn.SetInputEnable(b);
		}

		exScrollView[] scroll = obj.GetComponentsInChildren<exScrollView>();

		foreach(exScrollView scv in scroll)
		{
			scv.SetInputEnable(b);
		}
	}

	public void OpenNotEnoghGoldMsg(GameObject panel)
	{
		panelStack = panel;

		notEnoughGoldMsg.transform.position = new Vector3( 0,0, panelStack.transform.position.z-100);
		
		EnableInputPanel(panel, false);
	}
	
	private void OnBtnOpenGoldPurchasePanel()
	{
		// Moves the message away but leaves panelStack's input as it is. Only the close button
		// handler turns it back on.
		notEnoughGoldMsg.transform.position = new Vector3( 0,2000,0);
	}
	
	private void OnBtnCloseNotEnoughGoldMsg()
	{
		notEnoughGoldMsg.transform.position = new Vector3( 0,2000,0);
		
		EnableInputPanel(panelStack, true);
	}

	public void OpenNetworkErrorMsg(GameObject panel)
	{
		netPanelStack = panel;

		networkErrorMsg.transform.position = new Vector3( 0,0, netPanelStack.transform.position.z-100);

		EnableInputPanel(panel, false);
	}

	private void OnBtnCloseNetworkErrorMsg()
	{
		networkErrorMsg.transform.position = new Vector3( 0,2000,0);
		
		EnableInputPanel(netPanelStack, true);
	}

	public void OpenDisconnectNetworkMsg(GameObject panel)
	{
		netPanelStack = panel;

		disconnectNetworkMsg.transform.position = new Vector3( 0,0, netPanelStack.transform.position.z-100);

		EnableInputPanel(panel, false);
	}

	private void OnBtnCloseDisconnectNetworkMsg()
	{
		disconnectNetworkMsg.transform.position = new Vector3( 0,2000,0);
		
		EnableInputPanel(netPanelStack, true);
	}

	IEnumerator WaitForSuccessBuyMsg()
	{
		float time = 0;
		while(true)
		{
			// The first yield comes before any time is counted. The message then stays for at
			// least 0.7 seconds of frame time before it hides and input returns.
			yield return null;
			time += Time.deltaTime;
			if(time >= 0.7f)
			{
				successBuyMsg.transform.position = new Vector3( 0,2000,0);
				
				EnableInputPanel(modalPopupPanel, true);

				break;
			}
		}

	}

	public void OpenSuccessBuyMsg(GameObject panel, string msg)
	{
		modalPopupPanel = panel;
		successBuyMsg.transform.position = new Vector3( 0,0, modalPopupPanel.transform.position.z-100);
		exSpriteFont spriteFont = successBuyMsg.transform.Find("Text").GetComponent<exSpriteFont>();
		spriteFont.text = msg;

		EnableInputPanel(panel, false);

		// The coroutine is started by name, so it can also be stopped by that name.
		StartCoroutine("WaitForSuccessBuyMsg");
	}

	public void OpenNetworkLoadingMsg(GameObject panel)
	{
		modalPopupPanel = panel;

		EnableInputPanel(panel, false);

		networkLoadingMsg.transform.position = new Vector3(0, 0, modalPopupPanel.transform.position.z-100);
		networkLoadingMsg.SetActive(true);

		StartCoroutine(NetworkLoading());
	}

	IEnumerator NetworkLoading()
	{
		GameObject icon = networkLoadingMsg.transform.Find("icon").gameObject;
		// The loop stops once CloseNetworkLoadingMsg deactivates the message. Until then the icon
		// turns 100 degrees per second about Vector3.back.
		while(networkLoadingMsg.activeSelf)
		{
			yield return null;
			
			icon.transform.Rotate(Vector3.back, Time.deltaTime * 100);
			Debug.Log("while in networkLoadingMsg");
		}
	}

	public void CloseNetworkLoadingMsg()
	{
		networkLoadingMsg.transform.position = new Vector3(0,2000,0);
		// Deactivating the message is what ends the NetworkLoading loop.
		networkLoadingMsg.SetActive(false);

		EnableInputPanel(modalPopupPanel, true);
	}

}
