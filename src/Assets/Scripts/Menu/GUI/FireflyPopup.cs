/*
 * Shop popup for four energy packs. Building it subscribes to the product-load events, starts
 * loading, blanks the prices and shows a wheel in each slot; whichever load handler runs fills the
 * prices and unsubscribes both. Each buy button subscribes to the purchase events and shows a
 * loading wheel popup, and a purchase outcome or closing the popup removes those subscriptions and
 * hides that wheel.
 */
using UnityEngine;
using System.Collections.Generic;

public class FireflyPopup : PopupBase
{
    /// <summary>
    /// Both arrays are read at indexes 0 to 3, and slot i shows product "FFEnergyPack" + (i + 1).
    /// </summary>
    public TextMesh[] prices;
    public GameObject[] loadingWheels;

    /// <summary>
    /// Loading wheel popup for a purchase in progress; null when none is shown.
    /// </summary>
    PopupBase _loadingPopup;
	
	public override void BuildGUI() 
    {
        PurchaseManager.ProductsLoaded_Event += ProductsLoaded_Handler;
        PurchaseManager.ProductsLoadFailed_Event += ProductsLoadFailed_Handler;
        PurchaseManager.LoadProducts();

        for (int i = 0; i < 4; i++)
        {
            prices[i].text = string.Empty;
            loadingWheels[i].SetActive(true);
        }

        string souceLevel;

        // In the game scene the analytics place is the level name built from 1-based world and
        // level numbers; elsewhere it is the scene name.
        if (Application.loadedLevelName == "GameScene")
            souceLevel = ValuesConverter.LevelName(PlayerProfile.currentLevel.Key + 1, PlayerProfile.currentLevel.Value + 1);
        else
            souceLevel = Application.loadedLevelName;

        AnalyticsManager.LogEventWithArgs("Go to Shop", new Dictionary<string, string>() { { "PLACE:", souceLevel } });
    }

    protected override void CloseGUI()
    {
        // The load handlers are still attached if the popup closes before loading reports back;
        // the purchase cleanup also hides any pending loading wheel.
        PurchaseManager.ProductsLoaded_Event -= ProductsLoaded_Handler;
        PurchaseManager.ProductsLoadFailed_Event -= ProductsLoadFailed_Handler;

        UnsubscribePurchaseEvents();
    }

    private void OnBack()
    {
        PopupManager.instance.HidePopup(this);
    }

    private void OnProduct1()
    {
        SubscribePurchasesEvents();
        PurchaseManager.MakePurchase("FFEnergyPack1");
    }

    private void OnProduct2()
    {
        SubscribePurchasesEvents();
        PurchaseManager.MakePurchase("FFEnergyPack2");
    }

    private void OnProduct3()
    {
        SubscribePurchasesEvents();
        PurchaseManager.MakePurchase("FFEnergyPack3");
    }

    private void OnProduct4()
    {
        SubscribePurchasesEvents();
        PurchaseManager.MakePurchase("FFEnergyPack4");
    }

    private void SubscribePurchasesEvents()
    {
        // These subscriptions are released by UnsubscribePurchaseEvents when the purchase is done,
        // cancelled or failed.
        PurchaseManager.PurchchaseDone_Event += PurchaseDone_Handler;
        PurchaseManager.PurchaseCancelled_Event += PurchaseCansel_Handler;
        PurchaseManager.PurchaseFailed_Event += PurchaseNotDone_Handler;

        _loadingPopup = PopupManager.instance.ShowPopup(PopupTypes.LOADING_WHEEL);
    }

    private void UnsubscribePurchaseEvents()
    {
        PurchaseManager.PurchchaseDone_Event -= PurchaseDone_Handler;
        PurchaseManager.PurchaseCancelled_Event -= PurchaseCansel_Handler;
        PurchaseManager.PurchaseFailed_Event -= PurchaseNotDone_Handler;

        if (_loadingPopup != null)
        {
            PopupManager.instance.HidePopup(_loadingPopup);
            _loadingPopup = null;
        }
    }

    private void PurchaseCansel_Handler()
    {
        UnsubscribePurchaseEvents();
    }

    private void PurchaseNotDone_Handler()
    {
        UnsubscribePurchaseEvents();
        // Only the failure case shows an error popup; cancel and success just clean up.
        PopupManager.instance.ShowFailPopup(FailPopupTypes.SERV); 
    }

    private void PurchaseDone_Handler(string obj)
    {
        UnsubscribePurchaseEvents();
    }

    private void ProductsLoaded_Handler()
    {
        // Unsubscribing first makes this a one-shot reaction to the LoadProducts call in BuildGUI.
        PurchaseManager.ProductsLoaded_Event -= ProductsLoaded_Handler;
        PurchaseManager.ProductsLoadFailed_Event -= ProductsLoadFailed_Handler;

        for (int i = 0; i < 4; i++)
        {
            var buyedItem = PurchaseManager.purchaseItems["FFEnergyPack" + (i + 1)];
            prices[i].text = buyedItem != null ? buyedItem.formattedPrice : "#ERROR#";
            loadingWheels[i].SetActive(false);
        }
    }

    private void ProductsLoadFailed_Handler()
    {
        PurchaseManager.ProductsLoaded_Event -= ProductsLoaded_Handler;
        PurchaseManager.ProductsLoadFailed_Event -= ProductsLoadFailed_Handler;

        for (int i = 0; i < 4; i++)
        {
            var buyedItem = PurchaseManager.purchaseItems["FFEnergyPack" + (i + 1)];
            prices[i].text = buyedItem != null ? buyedItem.formattedPrice : "#ERROR#";
            // Here a slot's wheel is hidden only when some text was written into its price, and
            // the fail popup follows the loop.
            if (prices[i].text != string.Empty) loadingWheels[i].SetActive(false);
        }

        PopupManager.instance.ShowFailPopup(FailPopupTypes.SERV); 
    }
}
