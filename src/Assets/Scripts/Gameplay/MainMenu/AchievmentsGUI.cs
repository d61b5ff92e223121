/*
 * Setup shows one achievement: its localized title under the key name + ".title", and its icon
 * texture from Resources "Textures/Ach/" + name on a new material.
 */
using UnityEngine;

public class AchievmentsGUI : CustomBehaviour
{
	public TextMesh achievmentTitle;
	public MeshRenderer iconRenderer;

	public void Setup(string achievementName)
	{
		achievmentTitle.text = LocaleManager.GetText(achievementName + ".title");
		iconRenderer.sharedMaterial = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
		iconRenderer.sharedMaterial.SetTexture("_MainTex", Resources.Load("Textures/Ach/" + achievementName) as Texture);
	}
}
