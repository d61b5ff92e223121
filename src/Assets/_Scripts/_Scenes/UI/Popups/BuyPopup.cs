/*
 * Offers a paid unlock. BuildGUI hides the menu GUI and writes the localized price into the button
 * text. OnDonate subscribes to the purchase events, shows a loading wheel, and starts the "Unlock"
 * purchase. Cancel or failure unsubscribes and hides the wheel, and failure also shows the server
 * failure popup. Closing shows the menu GUI again.
 */
using UnityEngine;

public class BuyPopup : PopupBase
{
	public TextMesh buttonText;
	public TextMesh title;

	#region Private Members

	PopupBase _loadingPopup;
	MainMenuLevelItem _levelItem;

	public MainMenuLevelItem levelItem
	{
		get { return _levelItem; }
		set { _levelItem = value; }
	}

	#endregion

	#region PopupBase
	public override void BuildGUI()
	{
		// The isNull check covers scenes without a MenuGUI instance.
		if (!MenuGUI.isNull)
		{
			MenuGUI.instance.Hide();
		}
		RefreshTexta();
	}

	public void RefreshTexta()
	{
		// Until the product list arrives the price shows "???". The "*" in the localized text is
		// replaced, so "Unlock for *" becomes "Unlock for ???".
		string moneyText = PurchaseManager.isProductListReceived ? PurchaseManager.purchaseItems["Unlock"].formattedPrice : "???";
		buttonText.text = LocaleManager.GetText("CurrentWorldUnlockMoney").Replace("*", moneyText);
		title.text = LocaleManager.GetText("more.levels.incoming");
	}

	protected override void CloseGUI()
	{
		if (!MenuGUI.isNull)
		{
			MenuGUI.instance.Show();
		}
	}
	#endregion

	#region Private Methods
	private void OnDonate()
	{
		SubscribePurchasesEvents();
		PurchaseManager.MakePurchase("Unlock", 1);
	}

	private void OnClose()
	{
		PopupManager.instance.HidePopup(this);
	}

	void PurchaseDone_Handler(string obj)
	{
	}

	void PurchaseNotDone_Handler()
	{
		UnsubscribePurchaseEvents();
		PopupManager.instance.ShowFailPopup(FailPopupTypes.SERV);
	}

	void PurchaseCansel_Handler()
	{
		UnsubscribePurchaseEvents();
	}

	void SubscribePurchasesEvents()
	{
		PurchaseManager.PurchchaseDone_Event += PurchaseDone_Handler;
		PurchaseManager.PurchaseCancelled_Event += PurchaseCansel_Handler;
		PurchaseManager.PurchaseFailed_Event += PurchaseNotDone_Handler;
		// The wheel is pushed on the popup stack above this popup and kept so
		// UnsubscribePurchaseEvents can close it.
		_loadingPopup = PopupManager.instance.ShowPopup(PopupTypes.LOADING_WHEEL);
	}

	void UnsubscribePurchaseEvents()
	{
		PurchaseManager.PurchchaseDone_Event -= PurchaseDone_Handler;
		PurchaseManager.PurchaseCancelled_Event -= PurchaseCansel_Handler;
		PurchaseManager.PurchaseFailed_Event -= PurchaseNotDone_Handler;
		// Clearing the field after hiding keeps a later unsubscribe from hiding the wheel twice.
		if (_loadingPopup != null)
		{
			PopupManager.instance.HidePopup(_loadingPopup);
			_loadingPopup = null;
		}

	}
	#endregion

}
