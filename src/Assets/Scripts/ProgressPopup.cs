/*
 * Confirms a progress reset. OK clears saved progress, reloads profile, score, achievements and
 * sound, closes every popup, disables input and unloads to the opening scene. Cancel only hides
 * the popup.
 */
using UnityEngine;

public class ProgressPopup : PopupBase {
    public TextMesh titleText;
    public TextMesh messageText;

    public override void BuildGUI() {
        titleText.text = LocaleManager.GetText("Reset.title");
        messageText.text = LocaleManager.GetText("Reset.confirm");
    }

    void OnOK () {
        AnalyticsManager.LogEventSimple("Reset game");
        SaveManager.ClearProgress();

        // The singletons reload after ClearProgress so they reflect the cleared save before the
        // scene changes.
        PlayerProfile.instance.Load();
        ScoreManager.instance.UpdateScore();
        AchManager.instance.Load();
        SoundManager.Init();

        PopupManager.instance.HidePopup(this);        
        PopupManager.instance.CloseAll();

        InputManager.instance.SetEnable(false);        
        CameraController.instance.UnloadWithFade(SceneType.OPENING);        
    }

    void OnCancel () {
        PopupManager.instance.HidePopup(this);        
    }
}
