/*
 * Keeps a per-product count of purchases and reacts to purchase and restore events. SetUp must run
 * before any query or event, since it subscribes the handlers and fills both tables, and Terminate
 * undoes the subscriptions.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public static class PurchaseProcessor
{
	#region vars
	private static Dictionary<string, int> _items = new Dictionary<string, int>();
	public static Action UpdateEnergy_Event;

	//huge optimization for GC Alloc
	private static Dictionary<PurchItem, string> _names;
	//huge optimization for GC Alloc
	#endregion

    public static bool isAnyPurch
    {
        // True once any product has a count above zero.
        get { return _items.Values.Any(el => el > 0); }
    }
	
	//initial - called in instance
	public static void SetUp()
	{
		PurchaseManager.PurchchaseDone_Event += PurchchaseDoneHandler;
		PurchaseManager.RestorUnlock_Event += PurchchaseRestoreHandler;

		foreach (string key in PurchaseManager.purchaseItems.Keys)
		{
			// Energy packs start from their saved count; every other product starts at 0.
			int amount = 0;

			if (key.Contains("FFEnergyPack"))
			{
				amount = SaveManager.GetBoughtFlies(key);
			}
			else if(key.Contains("Unlock"))
			{
				amount = 0;
			}
			
			_items.Add(key, amount);
		}

		//huge optimization for GC Alloc
		var itemsList = Enum.GetValues(typeof (PurchItem));
		_names = new Dictionary<PurchItem, string>(itemsList.Length);
		foreach (PurchItem key in itemsList)
		{
			_names.Add(key, key.ToString());
		}
		//huge optimization for GC Alloc
	}

	//initial - called in instance
	public static void Terminate()
	{
		PurchaseManager.PurchchaseDone_Event -= PurchchaseDoneHandler;
		PurchaseManager.RestorUnlock_Event -= PurchchaseRestoreHandler;
	}

	public static int GetBoughtAmount(PurchItem name)
	{
		// The enum name must match a purchase key exactly, otherwise the lookup throws.
		return _items[_names[name]];//huge optimization for GC Alloc
	}

	private static void PurchchaseRestoreHandler(List<string> list)
	{
		foreach (string name in list)
		{
			// Each restored name must already be a key; restores are counted but not saved here.
			_items[name]++;
		}
	}

	private static void PurchchaseDoneHandler(string itemName)
	{
		_items[itemName]++;

		//if purch - fireflies
		if (itemName.Contains("FFEnergyPack"))
		{
			SaveManager.SaveBoughtFlies(itemName, _items[itemName]);
			FireflyManager.SetFireflyAvailable();
			SoundManager.PlaySound("FFBuy");

			if (UpdateEnergy_Event != null)
			{
				UpdateEnergy_Event();
			}
		}
		else if (itemName == "Unlock")
		{
			SaveManager.SaveUnlockStatus();
		}
	}
}
