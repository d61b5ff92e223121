/*
 * Persists progress in PlayerPrefs: per-level values under a key built from prefix, world and
 * level; global energy, purchase, rate and sound flags; and achievement data packed into strings.
 * Every write in this class is followed by PlayerPrefs.Save. Flags are stored as 1 or 0, each with
 * its own default. ClearProgress removes the per-level keys and the achievement strings, but keeps
 * energy, purchases, rate and sound settings.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class SaveManager {
    private const string ACH_PROGRESS = "AchProgress";
    private const string ACH_OBJECTS = "AchObjects";

    #region Levels
    private static string LevelKey(string prefix, int world, int level) {
        // For example, ("Stars", 0, 2) gives "Stars0_2"; the underscore keeps world 1 level 12
        // ("1_12") apart from world 11 level 2 ("11_2").
        return prefix + world + "_" + level;
    }

    public static LevelState GetLevelCompleteness(int world, int level) {
        // A level that was never saved reads as CLOSED.
        return (LevelState)PlayerPrefs.GetInt(LevelKey("Level", world, level), (int)LevelState.CLOSED);
    }

    public static void SaveLevelCompleteness(int world, int level, LevelState state) {
        SetInt(LevelKey("Level", world, level), (int)state);
    }

    public static int GetStarsForLevel(int world, int level) {
        return PlayerPrefs.GetInt(LevelKey("Stars", world, level), 0);
    }

    public static void SaveStarsForLevel(int world, int level, int stars) {
        SetInt(LevelKey("Stars", world, level), stars);
    }

    public static float GetTimeForLevel(int world, int level) {
        // 0 stands for "no time saved"; Program prints a time only when this value is above 0.
        return PlayerPrefs.GetFloat(LevelKey("Time", world, level), 0f);
    }

    public static void SaveTimeForLevel(int world, int level, float time) {
        PlayerPrefs.SetFloat(LevelKey("Time", world, level), time);
        PlayerPrefs.Save();
    }

    public static bool GetEnergyState(int world, int level) {
        return PlayerPrefs.GetInt(LevelKey("Fly", world, level), 0) == 1;
    }

    public static void SaveEnergyState(int world, int level) {
        SetInt(LevelKey("Fly", world, level), 1);
    }

    /// <summary>
    /// The level is passed as a (world, level) pair.
    /// </summary>
    public static int GetLevelLaunchAmount(KeyValuePair<int, int> level) {
        return PlayerPrefs.GetInt(LevelKey("Launch", level.Key, level.Value), 0);
    }

    public static void SaveLevelLaunchAmount(KeyValuePair<int, int> level, int amount) {
        SetInt(LevelKey("Launch", level.Key, level.Value), amount);
    }

    public static bool GetFireflyUsed(int world, int level) {
        return PlayerPrefs.GetInt(LevelKey("FireflyUsed", world, level), 0) == 1;
    }

    public static void SaveFireflyUsed(int world, int level) {
        SetInt(LevelKey("FireflyUsed", world, level), 1);
    }
    #endregion

    #region Energy
    public static int GetHarvestedEnergy() {
        return PlayerPrefs.GetInt("HarvestedEnergy", 0);
    }

    public static void SaveHarvestedEnergy(int value) {
        SetInt("HarvestedEnergy", value);
    }

    public static int GetWastedEnergy() {
        return PlayerPrefs.GetInt("WastedEnergy", 0);
    }

    public static void SaveWastedEnergy(int value) {
        SetInt("WastedEnergy", value);
    }

    public static bool FreeEnergyAvailable() {
        // The default is 1, so free energy counts as available until FreeEnergyDisable is called.
        return PlayerPrefs.GetInt("FreeEnergy", 1) == 1;
    }

    public static void FreeEnergyDisable() {
        SetInt("FreeEnergy", 0);
    }

    public static bool IsFireflyAvailable() {
        return PlayerPrefs.GetInt("FireflyAvailable", 0) == 1;
    }

    public static void SaveFireflyAvailable() {
        SetInt("FireflyAvailable", 1);
    }
    #endregion

    #region Achievements
    private static Dictionary<string, int> LoadAchProgress() {
        var res = new Dictionary<string, int>();
        // The stored form is "name=value;name=value": "a=3;b=5" gives {a:3, b:5}. Entries without
        // exactly one '=', including the single empty entry of an empty string, are skipped. A
        // value that is not an integer makes int.Parse throw.
        foreach (string pair in PlayerPrefs.GetString(ACH_PROGRESS, string.Empty).Split(';')) {
            string[] kv = pair.Split('=');
            if (kv.Length == 2)
                res[kv[0]] = int.Parse(kv[1]);
        }
        return res;
    }

    public static int GetAchProgress(string name) {
        int progress;
        return LoadAchProgress().TryGetValue(name, out progress) ? progress : 0;
    }

    public static void SaveAchProgress(int progress, string name) {
        var all = LoadAchProgress();
        all[name] = progress;
        // The whole string is rebuilt from the dictionary on each save.
        SetString(ACH_PROGRESS, string.Join(";", all.Select(kv => kv.Key + "=" + kv.Value).ToArray()));
    }

    public static bool GetAchObjectState(string guid) {
        // The stored form is guids each followed by ';', and a guid must match one entry exactly.
        return PlayerPrefs.GetString(ACH_OBJECTS, string.Empty).Split(';').Contains(guid);
    }

    public static void SaveAchObjectState(string guid) {
        // A guid is appended only when absent, so the list never holds duplicates.
        if (!GetAchObjectState(guid))
            SetString(ACH_OBJECTS, PlayerPrefs.GetString(ACH_OBJECTS, string.Empty) + guid + ";");
    }
    #endregion

    #region Purchases
    public static bool GetAndroidPurchItm(string id) {
        return PlayerPrefs.GetInt("Purch_" + id, 0) == 1;
    }

    public static void SaveAndroidPurchItm(string id, bool isCashed) {
        SetInt("Purch_" + id, isCashed ? 1 : 0);
    }

    public static int GetBoughtFlies(string name) {
        return PlayerPrefs.GetInt("Bought_" + name, 0);
    }

    public static void SaveBoughtFlies(string name, int amount) {
        SetInt("Bought_" + name, amount);
    }

    public static string GetPrice(string name) {
        return PlayerPrefs.GetString("Price_" + name, string.Empty);
    }

    public static void SavePrice(string name, string price) {
        SetString("Price_" + name, price);
    }

    public static bool GetUnlockStatus() {
        return PlayerPrefs.GetInt("Unlocked", 0) == 1;
    }

    public static void SaveUnlockStatus() {
        SetInt("Unlocked", 1);
    }
    #endregion

    #region Rate
    public static bool GetRateState() {
        return PlayerPrefs.GetInt("RateDone", 0) == 1;
    }

    public static void SaveRateState() {
        SetInt("RateDone", 1);
    }

    public static bool IsAlreadyLaterPressed() {
        return PlayerPrefs.GetInt("RateLater", 0) == 1;
    }

    public static void SaveAlreadyLaterPressed() {
        SetInt("RateLater", 1);
    }

    public static int GetTransitionCount() {
        return PlayerPrefs.GetInt("MenuTransitions", 0);
    }

    public static void SaveTransitionCount(int count) {
        SetInt("MenuTransitions", count);
    }
    #endregion

    #region Sound
    public static bool GetSoundSettings(SoundType type) {
        // The key uses the enum value's name, and sound defaults to on.
        return PlayerPrefs.GetInt("Sound_" + type, 1) == 1;
    }

    public static void SaveSoundSettings(bool enabled, SoundType type) {
        SetInt("Sound_" + type, enabled ? 1 : 0);
    }
    #endregion

    public static void ClearProgress() {
        // Only worlds below WORLDS_AMOUNT and levels below LEVEL_PER_WORLD_AMOUNT are cleared;
        // keys outside those bounds remain.
        for (int i = 0; i < PlayerProfile.WORLDS_AMOUNT; i++) {
            for (int q = 0; q < PlayerProfile.LEVEL_PER_WORLD_AMOUNT; q++) {
                foreach (string prefix in new[] { "Level", "Stars", "Time", "Fly", "Launch", "FireflyUsed" })
                    PlayerPrefs.DeleteKey(LevelKey(prefix, i, q));
            }
        }

        foreach (string key in new[] { ACH_PROGRESS, ACH_OBJECTS }) // energy stays: FireflyManager keeps it in memory and saves it back
            PlayerPrefs.DeleteKey(key);

        PlayerPrefs.Save();
    }

    private static void SetInt(string key, int value) {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    private static void SetString(string key, string value) {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }
}
