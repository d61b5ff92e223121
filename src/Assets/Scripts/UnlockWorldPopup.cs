/*
 * Offers a purchase that unlocks all levels, showing its price and the stars needed for the
 * current world while the menu GUI is hidden. OnPurchase subscribes to three PurchaseManager
 * events, shows a loading wheel and starts the purchase. Every outcome handler and CloseGUI call
 * UnsubscribePurchaseEvents, which detaches the handlers and hides the wheel. A completed purchase
 * unlocks everything and fades the camera back to the menu.
 */
using UnityEngine;

public class UnlockWorldPopup : PopupBase {
    public TextMesh[] titleText;
    public TextMesh starsText;
    public TextMesh buttonText;
    public Transform star1;
    public Transform star2;

    readonly float SHIFT_FACTOR = 0.1f;

    PopupBase _loadingPopup;
    

    public override void BuildGUI() {
        // Until the product list arrives, the price shows as ???.
        string curPrice = PurchaseManager.isProductListReceived ? PurchaseManager.purchaseItems["Unlock"].formattedPrice : "???";

        buttonText.text = LocaleManager.GetText("AllLevelsUnlockMoney").Replace("*", curPrice);

        int worldNum = MainMenuManager.instance.currentWorldNum;
        // The stars needed scale with the world number; for example, world number 2 needs twice
        // REQUIRED_STARS_PER_WORLD_AMOUNT.
        int worldStars = PlayerProfile.REQUIRED_STARS_PER_WORLD_AMOUNT * worldNum;

        // Each line of the localized text goes to the title mesh with the same index, so titleText
        // needs at least as many entries as there are lines.
        string[] text = LocaleManager.GetText("Unlock" + (worldNum + 1)).Split('\n');
        int starLineIndex = 0;

        for (int i = 0; i < text.Length; i++) {
            // A line containing * is the star line: the * becomes a space, the star count is
            // appended, and star1 is placed relative to the line's rendered width. The last such
            // line is remembered for star2.
            if (text[i].Contains("*")) {
                starLineIndex = i;
                text[i] = text[i].Replace('*',' ');
                int commaIndex = text[i].IndexOf(",");

                if(commaIndex >= 0) {
                    titleText[i].text = text[i].Substring(0, commaIndex) + worldStars + "       ,";
                    if(LocaleManager.CurLang == "ru") {
                    // With a width of 4, ru gives x = 2 - 0.2 = 1.8, other languages give 2 - 0.4
                    // = 1.6, and a line without a comma gives 2 + 0.4 = 2.4.
                    star1.localPosition = new Vector3(titleText[i].renderer.bounds.size.x * 0.5f - titleText[i].renderer.bounds.size.x * (SHIFT_FACTOR * 0.5f), 0, 0);
                    } else {
                        star1.localPosition = new Vector3(titleText[i].renderer.bounds.size.x * 0.5f - titleText[i].renderer.bounds.size.x * (SHIFT_FACTOR), 0, 0);
                    }
                } else {
                    titleText[i].text = text[i] + worldStars;
                    star1.localPosition = new Vector3(titleText[i].renderer.bounds.size.x * 0.5f + titleText[i].renderer.bounds.size.x * SHIFT_FACTOR, 0, 0);
                }

            }
            else 
                titleText[i].text = text[i];
        }

        starsText.text = PlayerProfile.starsAmount + "/" + worldStars;
        star2.localPosition = new Vector3(starsText.renderer.bounds.size.x * 0.5f + titleText[starLineIndex].renderer.bounds.size.x * SHIFT_FACTOR, 0, 0);

        MenuGUI.instance.Hide();  
        AnalyticsManager.LogEventSimple("Unlock_worlds pressed");
    }

    protected override void CloseGUI() {
        UnsubscribePurchaseEvents();
        MenuGUI.instance.Show();
    }

    void OnClose () {
        PopupManager.instance.HidePopup(this);
    }

    void OnPurchase() {
        SubscribePurchasesEvents();
        PurchaseManager.MakePurchase("Unlock");
    }

    void SubscribePurchasesEvents() {
        PurchaseManager.PurchchaseDone_Event += PurchaseDone_Handler;
        PurchaseManager.PurchaseCancelled_Event += PurchaseCansel_Handler;
        PurchaseManager.PurchaseFailed_Event += PurchaseNotDone_Handler;
        _loadingPopup = PopupManager.instance.ShowPopup(PopupTypes.LOADING_WHEEL);
    }

    void UnsubscribePurchaseEvents() {
        PurchaseManager.PurchchaseDone_Event -= PurchaseDone_Handler;
        PurchaseManager.PurchaseCancelled_Event -= PurchaseCansel_Handler;
        PurchaseManager.PurchaseFailed_Event -= PurchaseNotDone_Handler;
        if (_loadingPopup != null) {
            PopupManager.instance.HidePopup(_loadingPopup);
            _loadingPopup = null;
        }

    }

    #region Purchases Hndlers

    void PurchaseDone_Handler(string obj) {
        UnsubscribePurchaseEvents();
        PlayerProfile.instance.UnlockEverything();
        AnalyticsManager.LogEventSimple("com.elnodor.godoflight.unlock Successful");

        InputManager.instance.SetEnable(false);        
        CameraController.instance.UnloadWithFade(SceneType.MENU); 

        PopupManager.instance.HidePopup(this);
    }

    void PurchaseNotDone_Handler() {
        UnsubscribePurchaseEvents();
        PopupManager.instance.ShowFailPopup(FailPopupTypes.SERV);
    }

    void PurchaseCansel_Handler() {
        UnsubscribePurchaseEvents();
    }
    #endregion
}
