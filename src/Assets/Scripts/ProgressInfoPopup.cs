/*
 * Shows the localized reset title and message; its cancel handler only asks PopupManager to hide
 * this popup.
 */
using UnityEngine;

public class ProgressInfoPopup : PopupBase {

    public TextMesh titleText;
    public TextMesh messageText;

    public override void BuildGUI() {
        titleText.text = LocaleManager.GetText("Reset.title");
        messageText.text = LocaleManager.GetText("Reset.message");
    }


    void OnCancel () {
        PopupManager.instance.HidePopup(this);        
    }
}
