// Colour masks through a raycast and the language texts: rules the beams (J6) and every text rest on.
using UnityEngine;
using Xunit;

public class MaskAndLocaleTests : GameTest
{
	static GameObject Wall(string layer, float z)
	{
		var go = new GameObject(layer);
		go.AddComponent<BoxCollider>().size = new Vector3(10f, 10f, 10f);
		go.transform.position = new Vector3(0f, 0f, z);
		go.layer = LayerMask.NameToLayer(layer);
		return go;
	}

	static GameObject Hit(int mask)
	{
		RaycastHit hit;
		return Physics.Raycast(Vector3.zero, Vector3.forward, out hit, float.PositiveInfinity, mask) ? hit.collider.gameObject : null;
	}

	[Fact]
	public void BeamPassesItsOwnShieldAndStopsAtOthers()
	{
		var lens = Wall("FuckingPrismCollider", 20f);
		var shield1 = Wall("BeamCollider1", 40f);
		var shield2 = Wall("BeamCollider2", 60f);
		var wall = Wall("Default", 80f);
		Assert.Equal(shield1, Hit(Layers.BEAM_NORMAL_MASK));
		Assert.Equal(shield2, Hit(Layers.BEAM_COLOR1_MASK));
		Assert.Equal(shield1, Hit(Layers.BEAM_COLOR2_MASK));
		Assert.Equal(lens, Hit(Layers.GetFuckingPrismMask(Layers.BEAM_COLOR1_MASK)));
		shield2.SetActive(false);
		Assert.Equal(wall, Hit(Layers.BEAM_COLOR1_MASK));
		Assert.Null(Hit(Layers.GUI_MASK | Layers.TOUCH_COLLIDER_MASK));
	}

	[Fact]
	public void LanguageFallsBackToEnglishAndIsRemembered()
	{
		string level = LocaleManager.GetText("LevelName");
		Assert.Equal("en", LocaleManager.CurLang);
		Assert.False(string.IsNullOrEmpty(level));
		LocaleManager.SetLocale("ko");
		Assert.Equal(level, LocaleManager.GetText("LevelName"));
		Assert.Equal("NoSuchKey", LocaleManager.GetText("NoSuchKey"));
		Restart();
		Assert.Equal("ko", LocaleManager.CurLang);
	}
}
