/*
 * Sets up one achievement tile in the achievements grid. Configure shows either the earned icon,
 * textured from "Textures/Ach/" plus the achievement name, or the unknown icon. It fills an
 * argument dictionary and directs the button's up event to OnSelect, which opens the
 * single-achievement popup with those arguments.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievmentButton : GolButton
{
    #region Public Methods
    public void Configure(AchievementDescription desc)
    {
        if (desc.isDone)
        {
            GameObject icon = transform.Find("achievement_icon").gameObject;
            icon.SetActive(true);
            icon.renderer.sharedMaterial = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
            icon.renderer.sharedMaterial.SetTexture("_MainTex",Resources.Load("Textures/Ach/" + desc.name) as Texture);
            // These keys are the ones AchievmentPopup.ParseArgs reads. Dictionary.Add throws on a
            // repeated key, so Configure must run once per button.
            _args.Add("Earned", "Earned");
        }
        else
        {
            transform.Find("achievement_icon_?").gameObject.SetActive(true);
            _args.Add("Required", desc.required.ToString());
            _args.Add("Progress", desc.progress.ToString());
        }

        _args.Add("Name", desc.name);

        target = this.gameObject;
        invokeOnUp = "OnSelect";
    }
    #endregion

    #region Private Methods

    void OnSelect()
    {
        // A press after the GUI was scrolled does not open the popup.
        if (!InputManager.instance.guiMoved)
        {
            PopupManager.instance.ShowPopup(PopupTypes.ACHIEVMENT, _args);
        }
    }
    #endregion

    #region Private Members

    Dictionary<string, string> _args = new Dictionary<string, string>();
    #endregion
}
