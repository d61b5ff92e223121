// Purchases (J10) and fireflies' energy (J9) through the billing stand-in, which pays only when a test says so.
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
	/// <summary>
	/// Store is the billing manager through which tests schedule payments, cancellations, prices
	/// and restored purchases.
	/// </summary>
	static AndroidInAppPurchaseManager Store { get { return AndroidInAppPurchaseManager.instance; } }

	// the shop opened from the menu of an online game
	internal static FireflyPopup OpenShop()
	{
		// Fireflies are marked available before the online boot, and the shop is then opened from
		// the menu.
		SaveManager.SaveFireflyAvailable();
		BootToMenu(true);
		return TapShop();
	}

	static FireflyPopup TapShop()
	{
		Play.StepSeconds(0.5f);
		Assert.True(Play.TapButton("OnFirefly"));
		Play.StepSeconds(0.5f);
		return Object.FindObjectOfType<FireflyPopup>();
	}

	[Fact]
	public void StorePricesAreShownAndSavedForTheShopOffline()
	{
		SaveManager.SaveFireflyAvailable();
		BootToMenu(true);
		// Each pack key, FFEnergyPack1 to FFEnergyPack4, is looked up for its store id, and a
		// price is set on that id.
		string[] prices = { "$0.99", "$1.99", "$3.99", "$7.99" };
		for (int i = 0; i < 4; i++)
			Store.TestSetStorePrice(PurchaseManager.purchaseItems["FFEnergyPack" + (i + 1)].id, prices[i]);
		Assert.Equal(prices, TapShop().prices.Select(p => p.text));
		// After the restart the same labels must show, and the save holds them; for example, pack
		// 4 reads $7.99.
		RestartToMenu();
		Assert.Equal(prices, TapShop().prices.Select(p => p.text));
		Assert.Equal("$7.99", SaveManager.GetPrice("FFEnergyPack4"));
	}

	[Fact]
	public void CancelledPurchaseClosesTheWheelWithoutAFailPopup()
	{
		FireflyPopup shop = OpenShop();
		// A cancelled purchase leaves the shop as the current popup and counts no pack.
		Store.TestCancelNextPurchase();
		Assert.True(Play.TapButton("OnProduct1"));
		Play.StepSeconds(1f);
		Assert.Same(shop, PopupManager.instance.currentPopup);
		Assert.Equal(0, SaveManager.GetBoughtFlies("FFEnergyPack1"));
	}

	[Fact]
	public void PaidPackIsCountedInEnergyAndSaved()
	{
		OpenShop();
		int energy = FireflyManager.instance.energy;
		Store.TestPayNextPurchase();
		Assert.True(Play.TapButton("OnProduct3"));
		Play.StepSeconds(1f);
		Assert.IsType<FireflyPopup>(PopupManager.instance.currentPopup);
		// A paid pack 3 adds ENERGY3 and counts one purchase. The inventory's purchase list is
		// empty afterwards.
		Assert.Equal(energy + FireflyManager.ENERGY3, FireflyManager.instance.energy);
		Assert.Equal(1, SaveManager.GetBoughtFlies("FFEnergyPack3"));
		Assert.Empty(Store.inventory.purchases);
		RestartToMenu();
		// The added energy is still there after a restart.
		Assert.Equal(energy + FireflyManager.ENERGY3, FireflyManager.instance.energy);
	}

	[Fact]
	public void WithoutInternetAPurchaseFailsAtOnce()
	{
		OpenShop();
		// The network is cut after the shop is open, and the fail popup must be current right
		// after the tap, with no step in between.
		Host.Reachability = NetworkReachability.NotReachable;
		Assert.True(Play.TapButton("OnProduct2"));
		Assert.IsType<FailPopup>(PopupManager.instance.currentPopup);
	}

	[Fact]
	public void RestoredUnlockUnlocksEverything()
	{
		BootToMenu(true);
		Play.StepSeconds(0.5f);
		// Restoring works from the inventory: an Unlock purchase is added and the RESTORE popup is
		// shown.
		Store.inventory.purchases.Add(new AndroidPurchase { SKU = PurchaseManager.purchaseItems["Unlock"].id });
		PopupManager.instance.ShowPopup(PopupTypes.RESTORE);
		Play.StepSeconds(0.5f);
		Assert.True(Play.TapButton("OnOK"));
		// Restoring Unlock must complete every world, including index 4, set the unlock flag and
		// the game-completed achievement, and reload the menu with 5-25 completed.
		Until(() => PlayerProfile.isGameDone, "everything unlocked");
		Assert.True(PlayerProfile.IsWorldComplited(4));
		Assert.True(SaveManager.GetUnlockStatus());
		Assert.True(AchManager.instance.IsAchievementDone("AchGameCompleted"));
		Until(() => Application.loadedLevelName == "MenuScene" && MainMenuManager.instance != null && !CameraController.instance.loadingForbidden, "menu reloaded");
		Assert.Equal(LevelState.COMPLETED, MainMenuManager.instance[4][24].levelState);
	}

	[Fact]
	public void EnergyIsHarvestedLessWastedPlusBoughtPacks()
	{
		CompleteLevels(7);
		SaveManager.SaveHarvestedEnergy(12);
		SaveManager.SaveWastedEnergy(5);
		SaveManager.SaveBoughtFlies("FFEnergyPack1", 2);
		SaveManager.SaveBoughtFlies("FFEnergyPack4", 1);
		Restart();
		PurchaseManager.SetUp();
		// Energy is harvested less wasted plus each bought pack's energy: 12 − 5 + 2·ENERGY1 +
		// ENERGY4.
		Assert.Equal(12 - 5 + 2 * FireflyManager.ENERGY1 + FireflyManager.ENERGY4, FireflyManager.instance.energy);
		FireflyManager.Harvest(2);
		FireflyManager.IncreaseWasted(3);
		// After harvesting 2 and wasting 3, the totals are 14 harvested and 8 wasted.
		Assert.Equal(14 - 8 + 2 * FireflyManager.ENERGY1 + FireflyManager.ENERGY4, FireflyManager.instance.energy);
		FireflyManager.Terminate();
		Restart();
		// After Terminate and a restart, the save holds those totals, 14 and 8.
		Assert.Equal(14, SaveManager.GetHarvestedEnergy());
		Assert.Equal(8, SaveManager.GetWastedEnergy());
	}

	[Fact]
	public void WithoutEnergyTheFireflyButtonOpensTheShop()
	{
		SaveManager.SaveFireflyAvailable();
		StartLevel(online: true);
		Assert.Equal(0, FireflyManager.instance.energy);
		// With 0 energy the button summons no firefly and opens the shop instead.
		Play.Tap(GameGUI.instance.fireflyButtonCollider.gameObject);
		Assert.Null(FireflyManager.firefly);
		Assert.IsType<FireflyPopup>(PopupManager.instance.currentPopup);
	}

	[Fact]
	public void FreeEnergyLastsUntilLevel1_7IsCompleted()
	{
		CompleteLevels(6);
		SaveManager.SaveHarvestedEnergy(3);
		BootToMenu();
		Assert.True(FireflyManager.isFreeEnergyAvail);
		// The scene name "1-7" matches world index 0, level index 6, the level set as current
		// below.
		Host.RegisterScene("1-7", () => Scenes.BuildLevel_1_1());
		PlayerProfile.instance.SetCurrentLevel(0, 6);
		SceneLoader.LoadScene(SceneType.LEVEL);
		Until(() => !LevelDummyHolder.isNull, "level 1-7");
		// While free energy is on, the level shows 10, though 3 was saved as harvested.
		Assert.Equal(10, FireflyManager.instance.energy);
		PlayerProfile.CompleteCurLevel(1, 20f);
		SceneLoader.LoadScene(SceneType.MENU);
		Until(() => Application.loadedLevelName == "MenuScene", "menu");
		// Completing 1-7 ends free energy, in the flag and in the save. The firefly stays
		// available and energy still reads 10.
		Assert.False(FireflyManager.isFreeEnergyAvail);
		Assert.True(FireflyManager.isFireflyAvailable);
		Assert.False(SaveManager.FreeEnergyAvailable());
		Assert.Equal(10, FireflyManager.instance.energy);
	}
}
