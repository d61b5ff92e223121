/*
 * Holds the player's progress as a jagged array of 5 worlds by 25 levels of LevelStates, loaded
 * from SaveManager when the singleton is built. Static accessors all go through instance and read
 * the world and level index of currentLevel, which SetCurrentLevel sets. Completing a level writes
 * each field to memory and SaveManager only when it improves, and opens the next level of the same
 * world. The donate unlock flag counts every world as completed.
 */
using System.Collections.Generic;
using System.Linq;

public class PlayerProfile : NonScriptableSingleton<PlayerProfile> {
    public const int WORLDS_AMOUNT = 5;
    public const int LEVEL_PER_WORLD_AMOUNT = 25;
    public const int REQUIRED_STARS_PER_WORLD_AMOUNT = 70;

    /// <summary>
    /// In world 0, levels below this index load with their fly already harvested.
    /// </summary>
    private const int FLYLESS_LEVELS = 7;
    //===
    #region Variables
    private KeyValuePair<int, int> _currentLevel;
    private LevelStates[][] _levelProgress;
    #endregion
    private bool _unlockedForDonate;
    //===

    public PlayerProfile() {
        Load();
    }
    //====
    public LevelStates[] this[int index] {
        // Returns the live array for a world, so edits through it change the profile but are not
        // saved.
        get { return _levelProgress[index]; }
    }
    //===
    public static KeyValuePair<int, int> currentLevel {
        get { return instance._currentLevel; }
    }

    public static bool isFirstLaunch {
        // True until world 0, level 0 is completed.
        get { return !(instance._levelProgress[0][0].levelState == LevelState.COMPLETED); }
    }

    public static bool isGameDone {
        // && binds tighter than ||: the game is done when the last world is complete and at least
        // 350 stars (5 × 70) are collected, or when the donate unlock is set.
        get { return IsWorldComplited(WORLDS_AMOUNT - 1) && starsAmount >= WORLDS_AMOUNT * REQUIRED_STARS_PER_WORLD_AMOUNT || instance._unlockedForDonate; }
    }

    public static LevelStates currentLevelStatus {
        get { return instance._levelProgress[instance._currentLevel.Key][instance._currentLevel.Value]; }
    }
    //===
    public static int starsAmount {
        get {
            int res = 0;
            for (int i = 0; i < WORLDS_AMOUNT; ++i) {
                res += GetStarsForWorld(i);
            }
            return res;
        }
    }
    //===
    public static List<LevelStates> completedLevels {
        get {
            var res = new List<LevelStates>();
            for (int i = 0; i < WORLDS_AMOUNT; ++i) {
                if (IsWorldAvailable(i)) {
                    res.AddRange(instance._levelProgress[i].Where(level => level.levelState == LevelState.COMPLETED));
                }
            }
            return res;
        }
    }

    /// <summary>
    /// Counts consecutive completed worlds from world 0 and stops at the first gap. Example: worlds
    /// 0 and 1 done, 2 not, 3 done gives 2.
    /// </summary>
    public static int CompletedWorlds {
        get {
            int res = 0;
            for (int i = 0; i < WORLDS_AMOUNT; ++i) {
                if (IsWorldComplited(i)) {
                    ++res;
                } else {
                    break;
                }
            }
            return res;
        }
    }

    public static int requiredStarsForCurrentWorld {
        get { return GetRequiredStarsForWorld(instance._currentLevel.Key); }
    }

    public static int starsAmountForCurrentWorld {
        get { return GetStarsForWorld(instance._currentLevel.Key); }
    }

    public static bool starsEnoughForCurrentWorld {
        get { return StarsEnoughForWorld(instance._currentLevel.Key); }
    }

    public static LevelStates[] completedLevelsForCurrentWorld {
        get { return GetCompletedLevelsForWorld(instance._currentLevel.Key); }
    }

    public static bool isCurrentWorldCompleted {
        get { return IsWorldComplited(instance._currentLevel.Key); }
    }

    public static bool isCurrentWorldFull {
        get { return IsWorldFull(instance._currentLevel.Key); }
    }

    public static int lastAvailWorld {
        get {
            int res = 0;
            // Starts from world 1 because world 0 is the result when no later world qualifies;
            // with IsWorldAvailable returning true, this yields 4.
            for (int i = 1; i < WORLDS_AMOUNT; ++i) {
                if (IsWorldAvailable(i)) {
                    res = i;
                } else {
                    break;
                }
            }
            return res;
        }
    }

    //==
    public static int GetScoreForLevel(int world, int level) {
        LevelStates ls = instance._levelProgress[world][level];
        return ScoreManager.GetScoreForLevel(ls.gotStars, ls.time, new KeyValuePair<int, int>(world, level));
    }
    //==
    public static bool IsWorldAvailable(int index) {
        return true;
    }

    public static bool IsWorldComplited(int index) {
        // A world counts as completed when its last level (index 24) is completed, whatever its
        // earlier levels hold.
        return instance._levelProgress[index][LEVEL_PER_WORLD_AMOUNT - 1].levelState == LevelState.COMPLETED || instance._unlockedForDonate;
    }

    public static bool IsWorldFull(int index) {
        return true;
    }
    //===
    public static LevelStates[] GetCompletedLevelsForWorld(int world) {
        return instance._levelProgress[world].Where(level => level.levelState == LevelState.COMPLETED).ToArray();
    }

    public static LevelStates[] GetAllLevelsForWorld(int world) {
        return instance._levelProgress[world];
    }
    //===
    public static int GetStarsForWorld(int world) {
        var list = GetCompletedLevelsForWorld(world);
        var res = 0;
        for (int i = 0; i < list.Length; ++i) {
            res += list[i].gotStars;
        }
        return res;
    }

    public static bool StarsEnoughForWorld(int world) {
        return true;
    }

    public static int GetRequiredStarsForWorld(int world) {
        // Example: world index 2 requires 70 × 3 = 210 stars.
        return REQUIRED_STARS_PER_WORLD_AMOUNT * (world + 1);
    }
    //===
    public void Load() {
        _unlockedForDonate = SaveManager.GetUnlockStatus();
        _levelProgress = new LevelStates[WORLDS_AMOUNT][];
        for (int i = 0; i < WORLDS_AMOUNT; ++i) {
            _levelProgress[i] = new LevelStates[LEVEL_PER_WORLD_AMOUNT];
            for (int q = 0; q < LEVEL_PER_WORLD_AMOUNT; ++q) {
                var level = SaveManager.GetLevelCompleteness(i, q);
                var stars = SaveManager.GetStarsForLevel(i, q);
                var time = SaveManager.GetTimeForLevel(i, q);
                var energy = SaveManager.GetEnergyState(i, q);
                // Each world's first level is raised to at least OPENED. A stored time of zero or
                // less means no record, and float.MaxValue lets any real time replace it.
                _levelProgress[i][q] = new LevelStates {
                    levelState = q == 0 && level != LevelState.COMPLETED ? LevelState.OPENED : level,
                    gotStars = stars,
                    time = time <= 0 ? float.MaxValue : time,
                    flyHarvested = i == 0 && q < FLYLESS_LEVELS ? true : energy
                };
            }
        }
    }

    public static void CompleteCurLevel(int stars, float time) {
        instance.fCompleteLevel(currentLevel.Key, currentLevel.Value, stars, time);
    }

    public static void CompleteLevel(KeyValuePair<int, int> level, int stars, float time) {
        instance.fCompleteLevel(level.Key, level.Value, stars, time);
    }

    public static void CompleteLevel(int world, int levelNum, int stars, float time) {
        instance.fCompleteLevel(world, levelNum, stars, time);
    }

    /// <summary>
    /// Example: with a stored record of 2 stars and 45 s, a finish with 3 stars in 50 s saves 3
    /// stars and keeps 45 s. The last level of a world opens nothing, because only the next index
    /// in the same world is checked.
    /// </summary>
    private void fCompleteLevel(int world, int levelNum, int stars, float time) {
        if (_levelProgress[world][levelNum].levelState != LevelState.COMPLETED) {
            _levelProgress[world][levelNum].levelState = LevelState.COMPLETED;
            SaveManager.SaveLevelCompleteness(world, levelNum, LevelState.COMPLETED);
        }

        if (stars > _levelProgress[world][levelNum].gotStars) {
            _levelProgress[world][levelNum].gotStars = stars;
            SaveManager.SaveStarsForLevel(world, levelNum, stars);
        }

        if (time < _levelProgress[world][levelNum].time) {
            _levelProgress[world][levelNum].time = time;
            SaveManager.SaveTimeForLevel(world, levelNum, time);
        }

        // Only a CLOSED next level is opened, so one already OPENED or COMPLETED keeps its state.
        if (levelNum < LEVEL_PER_WORLD_AMOUNT - 1 && _levelProgress[world][levelNum + 1].levelState == LevelState.CLOSED) {
            _levelProgress[world][levelNum + 1].levelState = LevelState.OPENED;
            SaveManager.SaveLevelCompleteness(world, levelNum + 1, LevelState.OPENED);
        }
    }

    public static void HarvestFly() {
        HarvestFly(currentLevel);
    }

    public static void HarvestFly(KeyValuePair<int, int> level) {
        HarvestFly(level.Key, level.Value);
    }

    public static void HarvestFly(int world, int levelNum) {
        instance._levelProgress[world][levelNum].flyHarvested = true;
        SaveManager.SaveEnergyState(world, levelNum);
    }

    public void SetCurrentLevel(int world, int level) {
        _currentLevel = new KeyValuePair<int, int>(world, level);
    }

    public void UnlockEverything() {
        for (int i = 0; i < WORLDS_AMOUNT; ++i) {
            for (int q = 0; q < LEVEL_PER_WORLD_AMOUNT; ++q) {
                // Zero stars never replace a stored count and 1000 s replaces only a slower or
                // missing time, so existing records survive the unlock.
                fCompleteLevel(i, q, 0, 1000f);
            }
        }
        _unlockedForDonate = true;
        SaveManager.SaveUnlockStatus();
        AchManager.instance.BlockShowing();
        AchManager.instance.AchievementDone("AchGameCompleted");
    }
}
