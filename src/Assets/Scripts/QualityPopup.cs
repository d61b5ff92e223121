/*
 * Lets the player pick a LOW, MIDDLE or HIGH hardware level with three check buttons. Each choice
 * is applied at once through Platform.SetLevel, and the buttons are redrawn. BuildGUI records the
 * level that was active on open, and CloseGUI compares it with the current one. If the level
 * changed, every popup closes, the change is logged and a scene is reloaded.
 */
using UnityEngine;
using System.Collections.Generic;

public class QualityPopup : PopupBase {
    public TextMesh text;
    public GameObject[] CheckButtons;

    private CheckButton[] _buttons;
    private HardwareLevel _curlevel;
    public override void BuildGUI() {
        _curlevel = Platform.hardwareLevel;
        text.text = LocaleManager.GetText("settings");
        // CheckButtons needs at least three entries, in the order low, middle, high, matching the
        // indices CheckBox uses.
        CheckButtons[0].GetComponentInChildren<TextMesh>().text =
            LocaleManager.GetText("settings.low");
        CheckButtons[1].GetComponentInChildren<TextMesh>().text =
            LocaleManager.GetText("settings.mid");
        CheckButtons[2].GetComponentInChildren<TextMesh>().text =
            LocaleManager.GetText("settings.high");

        _buttons = new CheckButton[CheckButtons.Length];
        for (int i = 0; i < _buttons.Length; i++) {
            _buttons[i] = CheckButtons[i].GetComponent<CheckButton>();
        }
        CheckBox();
    }

    protected override void CloseGUI() {
        if (_curlevel != Platform.hardwareLevel) {
            PopupManager.instance.CloseAll();
            const string eventName = "Change graphics";
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add ("SET_TO:",Platform.hardwareLevel.ToString());
            AnalyticsManager.LogEventWithArgs(eventName, dict);
            // From the menu scene, input is disabled and the menu is reloaded; from any other
            // scene, the opening scene loads.
            if (Application.loadedLevelName == "MenuScene") {
                InputManager.instance.SetEnable(false);
                SceneLoader.LoadScene (SceneType.MENU);
            } else {
                SceneLoader.LoadScene (SceneType.OPENING);
            }
        }
    }

    private void CheckBox() {
        // All buttons are cleared first so that only the matching one stays active; a level
        // outside the three cases leaves none active.
        for (int j = 0; j < _buttons.Length; j++) {
            _buttons[j].Deactivate();
        }
        switch(Platform.hardwareLevel) {
        case HardwareLevel.LOW:
            _buttons[0].Activate();
            break;
        case HardwareLevel.MIDDLE:
            _buttons[1].Activate();
            break;
        case HardwareLevel.HIGH:
            _buttons[2].Activate();
            break;
        }

    }

    void OnBack () {
        PopupManager.instance.HidePopup(this);
    }

    void On1() {
        Platform.SetLevel (HardwareLevel.LOW);
        CheckBox();
    }

    void On2() {
        Platform.SetLevel (HardwareLevel.MIDDLE);
        CheckBox();
    }
    
    void On3() {
        Platform.SetLevel (HardwareLevel.HIGH);
        CheckBox();
    }
}
