/*
 * Tracks firefly energy as harvested minus wasted plus bought energy packs, loads both counters
 * from SaveManager on construction and saves them on harvest, pause, termination and scene loads.
 * Until profile entry [0][6] is completed, scene loads reset the counters. Once it is completed,
 * free energy is switched off and the firefly is made available. Changes are announced through
 * UpdateEnergy_Event, which also relays purchase updates.
 */
using System;

public class FireflyManager : NonScriptableSingleton<FireflyManager>
{
	public const string ACH_KEY = "AchAllEnergyWorld";

	public const int ENERGY1 = 30;
	public const int ENERGY2 = 70;
	public const int ENERGY3 = 120;
	public const int ENERGY4 = 300;

	const int FIRST_TIME_VALUE = 10;

	public const int HARV_ENERGY = 1;
	public const int ENERGY_PER_WORLD = 30;

	public static Action UpdateEnergy_Event;

	public static FireflyController firefly;
	public static FireflySpawner spawner;
	
	int _harvestedEnergy;
	int _wastedEnergy;
	float _fireflyTime;
	bool _isFireflyAvailable;
	bool _isFreeEnergyAvail;

	public static int wastedEnergy
	{
		get { return instance._wastedEnergy; }
	}

	public static float fireflyTime
	{
		get { return instance._fireflyTime; }
	}

	public static bool isFireflyAvailable
	{
		get { return instance._isFireflyAvailable; }
	}

	public static bool isFreeEnergyAvail
	{
		get { return instance._isFreeEnergyAvail; }
	}

	public int energy 
	{
		get 
		{
			// For example, harvested 50 and wasted 20, plus one pack 2 bought, gives 30 + 70 =
			// 100.
			int result = _harvestedEnergy - _wastedEnergy;

			result += PurchaseProcessor.GetBoughtAmount(PurchItem.FFEnergyPack1) * ENERGY1;
			result += PurchaseProcessor.GetBoughtAmount(PurchItem.FFEnergyPack2) * ENERGY2;
			result += PurchaseProcessor.GetBoughtAmount(PurchItem.FFEnergyPack3) * ENERGY3;
			result += PurchaseProcessor.GetBoughtAmount(PurchItem.FFEnergyPack4) * ENERGY4;

			return result; 
		}
	}

	public FireflyManager() :base()
	{
		_harvestedEnergy = SaveManager.GetHarvestedEnergy();
		_wastedEnergy = SaveManager.GetWastedEnergy();
		_isFireflyAvailable = SaveManager.IsFireflyAvailable();
		_isFreeEnergyAvail = SaveManager.FreeEnergyAvailable();

		// Free energy is dropped at construction if entry [0][6] is already completed.
		if (_isFreeEnergyAvail && PlayerProfile.instance[0][6].levelState == LevelState.COMPLETED)
		{
			SaveManager.FreeEnergyDisable();
			_isFreeEnergyAvail = false;
		}
	

		PurchaseProcessor.UpdateEnergy_Event += UpdateEnergyHandler;
		SceneLoader.StartScene_Event += SceneLoadHandler;
	}

	public static void Terminate()
	{
		SaveManager.SaveWastedEnergy(instance._wastedEnergy);
	}

	void UpdateEnergyHandler()
	{
		if (UpdateEnergy_Event != null)
			UpdateEnergy_Event(); 
	}

	void SceneLoadHandler(SceneType scene, SceneType prev)
	{
		if (scene == SceneType.LEVEL)
		{
			if (_isFreeEnergyAvail)
			{
				// Entering level index 6 seeds harvested energy with FIRST_TIME_VALUE; any other
				// level resets it to 0, unless [0][6] is completed.
				CheckTutorStatus(PlayerProfile.currentLevel.Value == 6 ? FIRST_TIME_VALUE : 0);
				SaveManager.SaveHarvestedEnergy(_harvestedEnergy);
			}
		
			_fireflyTime = 0;
		}
		else if (scene == SceneType.MENU)
		{
			if (_isFreeEnergyAvail)
			{
				CheckTutorStatus();
				SaveManager.SaveHarvestedEnergy(_harvestedEnergy);
			}
		}

		// Wasted energy is saved on every scene load, whatever the scene type.
		SaveManager.SaveWastedEnergy(_wastedEnergy);
	}

	void CheckTutorStatus(int val = 0)
	{
		if (PlayerProfile.instance[0][6].levelState == LevelState.COMPLETED)
		{
			SaveManager.FreeEnergyDisable();
			_isFreeEnergyAvail = false;

			SetFireflyAvailable();
		}
		else
		{	
			// While entry [0][6] is incomplete, both counters are reset, so energy spent before
			// this point does not carry over.
			_harvestedEnergy = val;
			_wastedEnergy = 0;
		}
	}

	public static void OnPause(bool pause)
	{
		// Saves only when pausing, not when resuming.
		if (pause)
			SaveManager.SaveWastedEnergy(instance._wastedEnergy);
	}

	public static void IncreaseWasted(int value = 1)
	{
		instance._IncreaseWasted(value);
	}

	void _IncreaseWasted(int value)
	{
		_wastedEnergy += value;

		if (UpdateEnergy_Event != null)
			UpdateEnergy_Event(); 
	}

	public static void IncreaseUseTime(float delta)
	{
		instance._fireflyTime += delta;
	}

	public static void Harvest(int energyAmount = 1)
	{
		instance._Harvest(energyAmount);
	}

	void _Harvest(int energyAmount)
	{
		_harvestedEnergy += energyAmount;
		SaveManager.SaveHarvestedEnergy(_harvestedEnergy);

		if (spawner != null)
			spawner.HarvestHandler(energyAmount);

		if (UpdateEnergy_Event != null)
			UpdateEnergy_Event(); 
	}

	/// <summary>
	/// Adds energy like Harvest, but without notifying the spawner.
	/// </summary>
	public static void SuckFliesForAd(int amount)
	{
		instance._harvestedEnergy += amount;
		SaveManager.SaveHarvestedEnergy(instance._harvestedEnergy);

		if (UpdateEnergy_Event != null)
			UpdateEnergy_Event(); 
	}

	public static void SetFireflyAvailable()
	{
		SaveManager.SaveFireflyAvailable();
		instance._isFireflyAvailable = true;
	}
}
