/*
 * Language picker: BuildGUI labels the buttons with native language names, caches their
 * CheckButton components and the current locale, then CheckBox marks the active one. Each language
 * handler sets the locale and re-marks, and closing logs an analytics event only when the locale
 * differs from the one at open.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguagePopup : PopupBase
{
	public GameObject[] LanguageButtons;

	string _cashedLang;
	CheckButton[] _buttons;

    /// <summary>
    /// Maps a locale code to its index in LanguageButtons. Index 8 has no entry and its button is
    /// destroyed in BuildGUI, and each handler's suffix is one above its index, so OnLanguage10
    /// sets "pt" at index 9.
    /// </summary>
    private static Dictionary<string, int> languageButtonsDictionary = new Dictionary<string, int>()
    {
        {"en", 0},
        {"fr", 1},
        {"de", 2},
        {"ru", 3},
        {"it", 4},
        {"es", 5},
        {"ko", 6},
        {"jp", 7},
        {"pt", 9},
        {"pt-BR", 10}
    };

    #region INHERITED_METHODS

	public override void BuildGUI()
	{
		// LanguageButtons needs at least 11 entries, since indexes up to 10 are read directly.
		Destroy(LanguageButtons[8]);

		LanguageButtons[0].GetComponentInChildren<TextMesh>().text = "English";
		LanguageButtons[1].GetComponentInChildren<TextMesh>().text = "Français";
		LanguageButtons[2].GetComponentInChildren<TextMesh>().text = "Deutsch";
		LanguageButtons[3].GetComponentInChildren<TextMesh>().text = "Русский";	
		LanguageButtons[4].GetComponentInChildren<TextMesh>().text = "Italiano";		
		LanguageButtons[5].GetComponentInChildren<TextMesh>().text = "Español";	
		LanguageButtons[6].GetComponentInChildren<TextMesh>().text = "한국어";	
		LanguageButtons[7].GetComponentInChildren<TextMesh>().text = "日本語";	
		LanguageButtons[9].GetComponentInChildren<TextMesh>().text = "Português";	
		LanguageButtons[10].GetComponentInChildren<TextMesh>().text = "Português\nbrasileiro";

		_buttons = new CheckButton[LanguageButtons.Length];
		for (int i = 0; i < _buttons.Length; i++)
		{
			// Missing entries stay null in _buttons, and CheckBox skips them.
			if (LanguageButtons[i])
				_buttons[i] = LanguageButtons[i].GetComponent<CheckButton>();
		}

		_cashedLang = LocaleManager.CurLang;
		CheckBox();
	}
	
	protected override void CloseGUI()
	{
		if (_cashedLang != LocaleManager.CurLang)
			AnalyticsManager.LogEventWithArgs("Change language", new Dictionary<string, string>() { { "SET_TO:", LocaleManager.CurLang } });
	}
	#endregion

	void CheckBox()
	{
		for (int i = 0; i < _buttons.Length; i++)
		{
			if (_buttons[i])
				_buttons[i].Deactivate();
		}

        // An unknown or null locale falls back to index 0, while "pt-BR" selects index 10.
        var selectedIndex = LocaleManager.CurLang != null && languageButtonsDictionary.ContainsKey(LocaleManager.CurLang) ? languageButtonsDictionary[LocaleManager.CurLang] : 0;

        // Every button is cleared first, so only the selected one stays marked.
        _buttons[selectedIndex].Activate();
		
	}
	
	private void OnBack()
	{
		PopupManager.instance.HidePopup(this);
	}
	
	private void OnLanguage1()
	{
		LocaleManager.SetLocale("en");
		CheckBox();
	}
	
	private void OnLanguage2()
	{
		LocaleManager.SetLocale("fr");
		CheckBox();
	}
	
	private void OnLanguage3()
	{
		LocaleManager.SetLocale("de");
		CheckBox();
	}

	private void OnLanguage4()
	{
		LocaleManager.SetLocale("ru");
		CheckBox();
	}
	
	private void OnLanguage5()
	{
		LocaleManager.SetLocale("it");
		CheckBox();
	}
	
	private void OnLanguage6()
	{
		LocaleManager.SetLocale("es");
		CheckBox();
	}
	
	private void OnLanguage7()
	{
		LocaleManager.SetLocale("ko");
		CheckBox();
	}
	
	private void OnLanguage8()
	{
		LocaleManager.SetLocale("jp");
		CheckBox();
	}
	
	private void OnLanguage10()
	{
		LocaleManager.SetLocale("pt");
		CheckBox();
	}
	
	private void OnLanguage11()
	{
		LocaleManager.SetLocale("pt-BR");
		CheckBox();
	}
}
