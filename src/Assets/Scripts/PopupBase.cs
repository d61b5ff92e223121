/*
 * Base for every popup. Awake caches the child named PopupRoot, whose material colour carries the
 * fade. Open and Close drive the life cycle around that object. Open either starts the FadeIn
 * coroutine or sets the colour straight to opaque, then calls BuildGUI. Close calls CloseGUI
 * first, then either runs FadeOut or destroys the object at once. Subclasses fill in the virtual
 * hooks, and isInFade is true only while a fade coroutine runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/*
 * Базовый класс для любого попапа в игре, от него надо наследовать,
 * а потом создавать префаб для попапа, и добавлять этот класс как компонент
 */
public abstract class PopupBase : CustomBehaviour {
    private GameObject _rootObject;
    private const float FADE_SPEED = 2.5f;

    protected bool _isInFade;
    public bool isInFade { get { return _isInFade; } }

    void Awake() {
        // Awake runs before Open, so _rootObject is set before any fade touches it; a prefab
        // without a PopupRoot child throws here.
        _rootObject = transform.Find("PopupRoot").gameObject;
    }

    public void Open(bool withFade = true) {
        if (withFade) {
            // FadeIn runs synchronously up to its first yield, so the root is already fully
            // transparent when BuildGUI is called next.
            StartCoroutine(FadeIn());
        }
        else {            
            _rootObject.renderer.material.SetColor("_Color", new Color(0.0f, 0.0f, 0.0f, 1.0f));
        }

        BuildGUI();
    }
	
    public void Close(bool withFade) {        
        CloseGUI();
        if (withFade) {
            StartCoroutine(FadeOut());            
        }
        else {
            Destroy(gameObject);
        }
    }

    IEnumerator FadeIn() {
        _isInFade = true;
        float alpha = 0.0f;
        while(true) {
            if (alpha < 1.0f) {				
                _rootObject.renderer.material.SetColor("_Color", new Color(0.0f, 0.0f, 0.0f, alpha));
                yield return null;
            }
            else {
                // The last step forces alpha to exactly 1, since the running sum usually
                // overshoots, before PostFadeIn runs.
                _rootObject.renderer.material.SetColor("_Color", new Color(0.0f, 0.0f, 0.0f, 1.0f));	
                PostFadeIn();
                _isInFade = false;
                break;
            }
            // Alpha grows by Time.deltaTime * FADE_SPEED each frame: at 60 fps that is about 0.042
            // per frame, so a full fade takes about 24 frames, or 0.4 s.
            alpha += Time.deltaTime * FADE_SPEED;            
        }
    }
    IEnumerator FadeOut() {
        _isInFade = true;
        float alpha = 1.0f;
        // Children of the root are hidden first, so only the root itself fades out.
        DisableStuff();
        while(true) {
            if (alpha > 0.0f) {                
                _rootObject.renderer.material.SetColor("_Color", new Color(0.0f, 0.0f, 0.0f, alpha));
                yield return null;
            }
            else {
                _rootObject.renderer.material.SetColor("_Color", new Color(0.0f, 0.0f, 0.0f, 0.0f));
                PostFadeOut();
                // Destroy takes effect at the end of the frame, so the flag below is still
                // cleared.
                Destroy(gameObject);
                _isInFade = false;
                break;
            }
            alpha -= Time.deltaTime * FADE_SPEED;
        }
    }

    // изменить содержание попапа.
    public virtual void BuildGUI() {}

    // обновить содержание попапа.
    public virtual void RefreshGUI() {}
    
    // сделать действия перед закрытием попапа.
    // например сохранить параметры попапа.
    protected virtual void CloseGUI() {}

    // выполнить дейтсвия после показа попапа.
    // вызывается в конце корутины FadeIn
    protected virtual void PostFadeIn() { }

    // выполнить действия после скрытия попапа.
    // вызывается в конце корутины FadeOut
    protected virtual void PostFadeOut() {}

    // разбор параметров.
    public virtual void ParseArgs(Dictionary<string, string> args) {}
    public virtual void ParseArgs(object[] args) {}

    public void EnableStuff() {
        for (int i = 0; i < _rootObject.transform.childCount; i++) {
            _rootObject.transform.GetChild(i).gameObject.SetActive(true);
        }
    }
	
    public void DisableStuff() {
        if(_rootObject != null){
			for (int i = 0; i < _rootObject.transform.childCount; i++) {
				_rootObject.transform.GetChild(i).gameObject.SetActive(false);
			}
		}
    }
    
    protected void _configureButton(GameObject buttonOn, GameObject buttonOff, bool enabled) {
        buttonOn.SetActive(enabled);
        buttonOff.SetActive(!enabled);        
    }
}
