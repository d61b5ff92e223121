/*
 * Settings screen. BuildGUI destroys the objects listed in disablieds and adds a quality button
 * loaded from Resources. It then copies the sound and music flags from SoundManager into local
 * state and sets the matching on/off button pairs. The key handlers either open another popup
 * through PopupManager or toggle sound or music, and RefreshGUI only updates the progress button.
 */
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class SettingsPopup : PopupBase {
   
    private bool _soundEnable;
    private bool _musicEnable;
    
    public GameObject soundButtonOn;
    public GameObject soundButtonOff;
    public GameObject musicButtonOn;
    public GameObject musicButtonOff;
    public GameObject cloudButtonOn;
    public GameObject cloudButtonOff;

    public GameObject progressButton;
    
    public GameObject[] disablieds;

    public override void BuildGUI() {

        //уберем все ненужное
        for (int i = 0; i < disablieds.Length; i++) {
            disablieds[i].SetActive(false);
            // Each object is deactivated before Destroy because Destroy only takes effect at the
            // end of the frame.
            Destroy(disablieds[i]);
       
        }
     
        // The new button sits ten units below the popup on the y axis, at x and z zero, and is
        // parented to the popup's first child, so it is destroyed along with the popup.
        var buttonPos = new Vector3(0, transform.position.y-10, 0);
        const string assetName = "Android/q_button";
        var qualityButton = Instantiate(Resources.Load(assetName), buttonPos, Quaternion.Euler(270, 180, 0)) as GameObject;
        qualityButton.transform.parent = transform.GetChild(0);
        qualityButton.GetComponent<GolButton>().target = gameObject;


        _soundEnable = SoundManager.CanPlaySounds;
        _musicEnable = SoundManager.CanPlayMusic;

        _configureButton(soundButtonOn, soundButtonOff, _soundEnable);
        _configureButton(musicButtonOn, musicButtonOff, _musicEnable);
        
        CheckBtn();
    }

    public override void RefreshGUI() {
        CheckBtn();
    }
    void CheckBtn() {
        // The progress button is hidden on first launch and shown otherwise.
        progressButton.SetActive(!PlayerProfile.isFirstLaunch);  
    }

    #region Key Handlers

    void OnLevels() {
        PopupManager.instance.ShowPopup(PopupTypes.LEVELS);
    }

    void OnCredits() {
        PopupManager.instance.ShowPopup(PopupTypes.CREDITS);
    }        
    
    void OnBack() {
        PopupManager.instance.HidePopup(this);
    }

    void OnReset() {
        PopupManager.instance.ShowPopup(PopupTypes.PROGRESS);
    }

    void OnProgressInfo() {
        PopupManager.instance.ShowPopup(PopupTypes.PROGRESS_INFO);
    }

    void OnAchievments() {        
        AnalyticsManager.LogEventSimple("Achievments menu");
        PopupManager.instance.ShowPopup(PopupTypes.ACHIEVMENTS);
    }

    void OnSound() {
        // The local flag drives both the button pair and the value passed to SoundManager, so it
        // must flip first.
        _soundEnable = !_soundEnable;
        _configureButton (soundButtonOn, soundButtonOff, _soundEnable);
        AnalyticsManager.LogEventSimple("Switch sound state - "+(_soundEnable ? "on" : "off"));
        SoundManager.SwitchSounds (_soundEnable);
    }

    public void OnMusic() {
        _musicEnable = !_musicEnable;
        _configureButton (musicButtonOn, musicButtonOff, _musicEnable);
        AnalyticsManager.LogEventSimple("Switch music state - "+(_musicEnable ? "on":"off"));
        SoundManager.SwitchMusic (_musicEnable);
        // Turning music on also starts the Epic track; turning it off relies on SwitchMusic alone.
        if(_musicEnable) {
            SoundManager.PlayMusic("Epic", false);
        }
    }

    void OnLanguage() { 
        PopupManager.instance.ShowPopup(PopupTypes.LANGUAGE);
    }
	
    void OnRestore() {
        PopupManager.instance.ShowPopup(PopupTypes.RESTORE);
    }
	
    void OnQuality() {
        PopupManager.instance.ShowPopup(PopupTypes.Q_SET);
    }

    #endregion
}
