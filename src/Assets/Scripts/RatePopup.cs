/*
 * Asks the player to rate the game and hides the menu GUI while open. Ok, never and later each
 * report to RateManager, show the menu again if it was hidden, and then hide the popup.
 */
using UnityEngine;

public class RatePopup : PopupBase {
    
    public TextMesh titleLabel;
    public TextMesh okLabel;
    public TextMesh cancelLabel;
    public TextMesh laterLabel;

    /// <summary>
    /// Set only when BuildGUI hid a showing menu, so the handlers restore the menu only in that
    /// case.
    /// </summary>
    private bool _returnMenuGui;

    public override void BuildGUI() {
        titleLabel.text = LocaleManager.GetText("Rate.title");
        okLabel.text = LocaleManager.GetText("Rate.ok");
        cancelLabel.text = LocaleManager.GetText("Rate.never");
        laterLabel.text = LocaleManager.GetText("Rate.later");
        // выключаем меню, если вдруг включено
        if (MenuGUI.instance.isShowing) {
            MenuGUI.instance.Hide();
            _returnMenuGui = true;
        }
        SoundManager.PlaySound("RatePopUp", false);
    }

    void OnOk() {
        RateManager.instance.Rate();
        if (_returnMenuGui) MenuGUI.instance.Show();
        PopupManager.instance.HidePopup(this);
    }

    void OnCancel() {
        RateManager.instance.Done();
        if (_returnMenuGui) MenuGUI.instance.Show();
        PopupManager.instance.HidePopup(this);                
    }

    void OnLater() {
        RateManager.instance.Later();
        if (_returnMenuGui) MenuGUI.instance.Show();
        PopupManager.instance.HidePopup(this);
    }
}
