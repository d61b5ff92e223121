/*
 * Restores earlier purchases: OK subscribes three handlers to PurchaseManager events and then
 * starts RestorePurchase. Each handler detaches subscriptions. The Ku result hides the popup, and
 * the not-Ku result also shows a server failure popup. The unlock result returns to the menu.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class RestorePopup : PopupBase {
    public TextMesh titleText;

    public override void BuildGUI() {
        titleText.text = LocaleManager.GetText("Restore.title");
    }

    void OnOK () {
        PurchaseManager.RestorKu_Event += RestoreKuHandler;
        PurchaseManager.RestorNotKu_Event += RestoreNotKuHandler;

        PurchaseManager.RestorUnlock_Event += UnlockHdfghdfanmdler;

        PurchaseManager.RestorePurchase();
    }

    void OnCancel () {
        PopupManager.instance.HidePopup(this);
    }

    void RestoreKuHandler() {
        PurchaseManager.RestorKu_Event -= RestoreKuHandler;
        PurchaseManager.RestorNotKu_Event -= RestoreNotKuHandler;
        
       

        PopupManager.instance.HidePopup(this);
    }

    void RestoreNotKuHandler() {
        PurchaseManager.RestorKu_Event -= RestoreKuHandler;
        PurchaseManager.RestorNotKu_Event -= RestoreNotKuHandler;
        PurchaseManager.RestorUnlock_Event -= UnlockHdfghdfanmdler;

        PopupManager.instance.HidePopup(this);
        PopupManager.instance.ShowFailPopup(FailPopupTypes.SERV);
    }

    /// <summary>
    /// Static, so it touches no instance state; it unlocks everything only when the restored list
    /// contains Unlock, then closes every popup.
    /// </summary>
    static void UnlockHdfghdfanmdler(List<string> list) {
        PurchaseManager.RestorUnlock_Event -= UnlockHdfghdfanmdler;
        
        if (list.Contains("Unlock")) {
            PlayerProfile.instance.UnlockEverything();
        }
        
        PopupManager.instance.CloseAll();
        // Without a CameraController the menu is loaded directly; otherwise input is disabled and
        // the camera fades out to it.
        if (CameraController.isNull) {
            SceneLoader.LoadScene(SceneType.MENU);
        } else {
            InputManager.instance.SetEnable(false);        
            CameraController.instance.UnloadWithFade(SceneType.MENU); 
        }
    }        
}
