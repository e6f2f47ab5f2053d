/*
 * Stores the game's progress and settings in Unity's PlayerPrefs through one static class, and
 * every read and write goes through GetString and SetString. Those two helpers add a suffix to the
 * key when the fight mode is the multiplayer village-versus-village mode, then Base64-encode both
 * key and value, so each mode keeps its own copy of every stored entry. Unit upgrades and level
 * results are also cached in dictionaries loaded from JSON, and each public method that touches
 * them first calls FollowFightMode so the cache matches the current mode. Scalar values such as
 * money, stars, volumes and flags are read straight from PlayerPrefs on every call, and
 * multiplayer enemy data lives only in static fields.
 */
using Assets.Scripts.UI;
using Assets.Scripts.UnitUpgradeStrategies.UnitUpgradeStrategies;
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Repository
{
    /// <summary>
    /// All members are static, so the caches below are shared by every caller for the life of the
    /// process.
    /// </summary>
    public class Repository
    {
        /// <summary>
        /// Base names of PlayerPrefs keys. GetString and SetString may add the multiplayer suffix
        /// to them and always Base64-encode them before use.
        /// </summary>
        private const string unitsPrefName = "units";
        private const string levelsPrefName = "levels";
        /// <summary>
        /// Money and stars are kept apart per side: the Good keys are for Race.People and the Bad
        /// keys are for any other race.
        /// </summary>
        private const string moneyGoodPrefName = "moneyGood";
        private const string starsGoodPrefName = "starsGood";
        private const string moneyBadPrefName = "moneyBad";
        private const string starsBadPrefName = "starsBad";
        private const string startScorePrefName = "startScore";
        /// <summary>
        /// Keys for each side's highest saved level. Unlike the consts, these are static fields
        /// assigned in the static constructor.
        /// </summary>
        private static string peopleLevelPrefName;
        private static string undeadLevelPrefName;

        /// <summary>
        /// The first access to Repository runs this once, and it loads units and levels through
        /// GetString for the mode (single or multiplayer) that StaticParams.FightMode has then.
        /// FollowFightMode loads them again whenever the mode has changed since.
        /// </summary>
        static Repository()
        {
            peopleLevelPrefName = "peopleLevel";
            undeadLevelPrefName = "undeadLevel";
            // Cached before the loads below so that FollowFightMode compares later modes against
            // the one these loads used.
            _cachedFightMode = StaticParams.FightMode;
            InitSaveModel();
            InitLevelSaveModel();
            // Maps each supported system language to the stored language index. GetDefaultLanguage
            // and GetSystemLanguage both rely on exactly these two entries.
            _langMap = new Dictionary<SystemLanguage, int>();
            _langMap.Add(SystemLanguage.Russian, 0);
            _langMap.Add(SystemLanguage.English, 1);
        }

        /// <summary>
        /// Cache of the player's unit upgrades keyed by unit name, loaded from the units key and
        /// rewritten in full by SaveUpgrade. A unit counts as unlocked exactly when it has an entry
        /// here.
        /// </summary>
        private static Dictionary<string, SaveModel.UnitModel> _units;
        /// <summary>
        /// Opponent's unit upgrades for multiplayer, set only through
        /// SetEnemyUnitsUpgradesForMultiplaer and never saved or reloaded.
        /// </summary>
        private static Dictionary<string, SaveModel.UnitModel> _enemyUnits;
        /// <summary>
        /// Level results keyed by level number, mirrored to the levels key by SaveLevel.
        /// </summary>
        private static Dictionary<int, LevelSaveModel.LevelInfo> _levels;
        private static Dictionary<SystemLanguage, int> _langMap;
        /// <summary>
        /// Enemy area-effect levels for multiplayer, held only in memory. They start at 0 each run,
        /// and neither Clear nor FollowFightMode touches them.
        /// </summary>
        private static int _deacelerationAreaEffectLevel;
        private static int _playerRageAreaEffectLevel;
        private static int _discordAreaEffectLevel;
        /// <summary>
        /// Mode the two caches were last loaded for.
        /// </summary>
        private static FightMode _cachedFightMode;

        /// <summary>
        /// Reloads both caches when StaticParams.FightMode has changed since the last load, for
        /// example from single player to multiplayer, so the next read sees the entries saved under
        /// the other mode's keys. Without it the caches would keep serving the previous mode's
        /// data.
        /// </summary>
        private static void FollowFightMode()
        {
            if (_cachedFightMode != StaticParams.FightMode)
            {
                _cachedFightMode = StaticParams.FightMode;
                InitSaveModel();
                InitLevelSaveModel();
            }
        }

        /// <summary>
        /// Creates the unit's entry if it is missing, then overwrites its strategy list with the
        /// unit's current strategy names and levels, and writes the whole _units cache back as one
        /// JSON document. Each call therefore serializes all units, not just this one.
        /// </summary>
        public static void SaveUpgrade(Unit unit)
        {
            FollowFightMode();
            var i = 0;

            if (!_units.ContainsKey(unit.Name))
            {
                AddUnit(unit);
            }

            // For a newly added unit, the strategies AddUnit just wrote are rebuilt here with the
            // same values.
            var unitModel = _units[unit.Name];
            unitModel.UpdateStrategies = new SaveModel.UpdateStrategyModel[unit.UpgradeStrategies.Length];
            for (var j = 0; j < unit.UpgradeStrategies.Length; j++)
            {
                var strategie = unit.UpgradeStrategies[j];
                unitModel.UpdateStrategies[i].Level = strategie.Level;
                unitModel.UpdateStrategies[i++].Name = strategie.Name;
            }
            // Stores the updated model under the unit's name before the cache is serialized.
            _units[unit.Name] = unitModel;
            var saveModel = new SaveModel();
            // The units key holds a single SaveModel, so every cached unit is saved together.
            saveModel.Units = _units.Values.ToArray();
            SetString(unitsPrefName, JsonUtility.ToJson(saveModel));
        }

        /// <summary>
        /// Stores the result for a level and replaces any earlier entry as a whole rather than
        /// merging fields, so an earlier IsPerfect true is overwritten by a later false. All cached
        /// levels are then serialized to the levels key.
        /// </summary>
        public static void SaveLevel(int level, bool isPerfect, float levelPointInSec, float funcShift, float funcLength, Difficult difficult)
        {
            FollowFightMode();
            if (!_levels.ContainsKey(level))
            {
                _levels.Add(level, new LevelSaveModel.LevelInfo
                {
                    Level = level,
                    IsPerfect = isPerfect,
                    LevelPointInSec = levelPointInSec,
                    FuncShift = funcShift,
                    FuncLength = funcLength,
                    DifficultValue = difficult
                });
            }
            else
            {
                _levels[level] = new LevelSaveModel.LevelInfo
                {
                    Level = level,
                    IsPerfect = isPerfect,
                    LevelPointInSec = levelPointInSec,
                    FuncShift = funcShift,
                    FuncLength = funcLength,
                    DifficultValue = difficult
                };
            }
            var saveModel = new LevelSaveModel();
            saveModel.Levels = _levels.Values.ToArray();
            SetString(levelsPrefName, JsonUtility.ToJson(saveModel));
        }

        /// <summary>
        /// Builds a new cache entry from the unit's name and strategies. It is called only when the
        /// name is absent, because Dictionary.Add throws on a duplicate key.
        /// </summary>
        private static void AddUnit(Unit unit)
        {
            var unitModel = new SaveModel.UnitModel();
            unitModel.Name = unit.Name;
            unitModel.UpdateStrategies = new SaveModel.UpdateStrategyModel[unit.UpgradeStrategies.Length];
            var i = 0;
            for (var j = 0; j < unit.UpgradeStrategies.Length; j++)
            {
                var strategie = unit.UpgradeStrategies[j];
                unitModel.UpdateStrategies[i].Name = strategie.Name;
                unitModel.UpdateStrategies[i++].Level = strategie.Level;
            }

            _units.Add(unit.Name, unitModel);
        }

        /// <summary>
        /// Looks up a strategy level by unit and strategy name in the player's cache, or in the
        /// enemy cache when isMultiplaerEnemy is true. It returns 0 when the unit has no entry or
        /// none of its strategies has that name. For example, a unit saved with A at 2 and B at 1
        /// gives 1 for B and 0 for C. The first matching name wins.
        /// </summary>
        public static int GetUpgradeUnitLevel(string unitName, string strategyName, bool isMultiplaerEnemy = false)
        {
            try
            {
                FollowFightMode();
                var units = isMultiplaerEnemy ? _enemyUnits : _units;
                if (units.ContainsKey(unitName))
                {
                    for (int i = 0; i < units[unitName].UpdateStrategies.Length; i++)
                    {
                        var strategy = units[unitName].UpdateStrategies[i];
                        if (strategy.Name == strategyName)
                        {
                            return strategy.Level;
                        }
                    }
                }

                return 0;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// An entry exists in _units once SaveUpgrade has run for the unit in the current mode.
        /// </summary>
        public static bool IsUnitUnlocked(string unitName)
        {
            FollowFightMode();
            return _units.ContainsKey(unitName);
        }

        /// <summary>
        /// Returns the cache dictionary itself, so changes a caller makes to it alter what later
        /// calls see. Nothing reaches PlayerPrefs until the next SaveUpgrade.
        /// </summary>
        public static Dictionary<string, SaveModel.UnitModel> GetAllUnlockedUnits()
        {
            FollowFightMode();
            return _units;
        }


        private static int GetMoneyGood()
        {
            return GetInt(moneyGoodPrefName, 0);
        }

        private static int GetStarsGood()
        {
            return GetInt(starsGoodPrefName, 0);
        }

        /// <summary>
        /// Unlike the Good getters, these pass no default, so they parse whatever GetString returns
        /// for the key.
        /// </summary>
        private static int GetStarsBad()
        {
            return GetInt(starsBadPrefName);
        }

        private static int GetMoneyBad()
        {
            return GetInt(moneyBadPrefName);
        }

        /// <summary>
        /// Rebuilds _units from the JSON under the units key for the current mode. An empty or
        /// missing value leaves the cache empty, and two saved units with the same name would make
        /// Add throw.
        /// </summary>
        private static void InitSaveModel()
        {
            _units = new Dictionary<string, SaveModel.UnitModel>();


            var modelJson = GetString(unitsPrefName);
            if (string.IsNullOrEmpty(modelJson))
            {
                return;
            }


            var saveModel = JsonUtility.FromJson<SaveModel>(modelJson);
            for (var i = 0; i < saveModel.Units.Length; i++)
            {
                var unitModel = saveModel.Units[i];
                _units.Add(unitModel.Name, unitModel);
            }
        }

        /// <summary>
        /// Rebuilds _levels the same way from the levels key, with the level number as the
        /// dictionary key.
        /// </summary>
        private static void InitLevelSaveModel()
        {
            _levels = new Dictionary<int, LevelSaveModel.LevelInfo>();

            var modelJson = GetString(levelsPrefName);
            if (string.IsNullOrEmpty(modelJson))
            {
                return;
            }
            var saveModel = JsonUtility.FromJson<LevelSaveModel>(modelJson);
            for (var i = 0; i < saveModel.Levels.Length; i++)
            {
                var levelModel = saveModel.Levels[i];
                _levels.Add(levelModel.Level, levelModel);
            }
        }

        private static void SaveMoneyGood(int money)
        {
            SetInt(moneyGoodPrefName, money);
        }

        private static void SaveMoneyBad(int money)
        {
            SetInt(moneyBadPrefName, money);
        }

        private static void SaveStarsGood(int stars)
        {
            SetInt(starsGoodPrefName, stars);
        }

        private static void SaveStarsBad(int stars)
        {
            SetInt(starsBadPrefName, stars);
        }

        /// <summary>
        /// Picks the Good or Bad key from StaticParams.SelectedSide at the moment of the call.
        /// GetMoney without arguments reads with the same rule.
        /// </summary>
        public static void SaveMoney(int money)
        {
            if (StaticParams.SelectedSide == Race.People)
            {
                SaveMoneyGood(money);
            }
            else
            {
                SaveMoneyBad(money);
            }
        }

        public static void SaveStars(int stars)
        {
            if (StaticParams.SelectedSide == Race.People)
            {
                SaveStarsGood(stars);
            }
            else
            {
                SaveStarsBad(stars);
            }
        }

        private static int GetMoney(Race race)
        {
            if (race == Race.People)
            {
                return GetMoneyGood();
            }

            return GetMoneyBad();
        }

        private static int GetStars(Race race)
        {
            if (race == Race.People)
            {
                return GetStarsGood();
            }

            return GetStarsBad();
        }

        /// <summary>
        /// A stored 0 is treated as unset, so the method writes StaticParams.StartScore and returns
        /// it. With StartScore 100, the first call stores and returns 100 and later calls read 100
        /// back. Any nonzero stored value is returned as is.
        /// </summary>
        public static int GetStartScore()
        {
            var score = GetInt(startScorePrefName, 0);
            if (score == 0)
            {
                SetInt(startScorePrefName, StaticParams.StartScore);
                return StaticParams.StartScore;
            }

            return score;
        }

        /// <summary>
        /// A level chosen in StaticParams.SelectedLevel takes precedence. When it is null, the
        /// side's saved highest level is used, which is 0 if none was saved.
        /// </summary>
        public static int GetLevel(Race selectedSide)
        {
            return StaticParams.SelectedLevel ?? GetMaxLevel(selectedSide);
        }

        public static int GetMaxLevel(Race selectedSide)
        {
            return GetInt(selectedSide == Race.People ? peopleLevelPrefName : undeadLevelPrefName, 0);
        }

        /// <summary>
        /// Writes the side's level key unconditionally, so saving a lower level replaces a higher
        /// one.
        /// </summary>
        public static void SaveCurrentLevel(Race selectedSide, int level)
        {
            if (selectedSide == Race.People)
            {
                SetInt(peopleLevelPrefName, level);
            }
            else
            {
                SetInt(undeadLevelPrefName, level);
            }
        }

        /// <summary>
        /// Deletes every PlayerPrefs entry for both modes, and empties the in-memory _units and
        /// _levels caches with them.
        /// </summary>
        public static void Clear()
        {
            // DeleteAll removes keys of every mode, and the two Init calls then reload from the
            // now empty prefs for the current mode. Enemy data and the in-memory area-effect
            // levels are left as they are.
            PlayerPrefs.DeleteAll();
            InitSaveModel();
            InitLevelSaveModel();
        }

        /// <summary>
        /// Keys for flags, upgrade levels, settings and counters. Each goes through the same suffix
        /// and Base64 handling, so multiplayer keeps separate values.
        /// </summary>
        private const string IsFirstStart = "IsFirstStart";
        private const string IsTutorialComplete = "IsTutorialComplete";
        private const string NeedShowAds = "NeedShowAds";
        private const string IsgameInitialized = "IsGameInitialized";
        private const string IsStarInitialized = "IsStarInitialized";
        private const string ScoreIncreaseLevel = "ScoreIncreaseLevel";
        private const string VillageHealthLevel = "VillageHealthLevel";
        private const string MoneyByKillLevel = "MoneyByKillLevel";
        private const string DecelerationAreaEffectLevel = "DecelerationAreaEffectLevel";
        private const string PlayerRageAreaEffectLevel = "PlayerRageAreaEffectLevel";
        private const string DiscordAreaEffectLevel = "DiscordAreaEffectLevel";
        private const string FXVolume = "FXVolume";
        private const string MusicVolume = "MusicVolume";
        private const string Language = "Language";
        private const string CountBagOfPotatoes = "CountBagOfPotatoes";
        private const string PrevoiusAdTime = "PrevoiusAdTime";
        private const string PreviosVisitDate = "PreviosVisitDate";
        private const string DailyComeInCount = "DailyComeInCount";
        private const string GameFinished = "GameFinished";
        private const string TimeInFights = "TimeInFights";

        /// <summary>
        /// Flags are stored as ints: 1 means set, and a missing key reads as the default 0.
        /// </summary>
        public static bool IsGameInitialized()
        {
            return GetInt(IsgameInitialized, 0) == 1;
        }

        public static void InitGame()
        {
            SetInt(IsgameInitialized, 1);
        }

        public static bool IsStarsInitialized()
        {
            return GetInt(IsStarInitialized, 0) == 1;
        }

        public static void InitStars()
        {
            SetInt(IsStarInitialized, 1);
        }

        /// <summary>
        /// Upgrade levels here and below read as 0 when never saved in the current mode.
        /// </summary>
        public static int GetScoreIncreaseLevel()
        {
            return GetInt(ScoreIncreaseLevel, 0);
        }

        public static void SaveScoreIncreaseLevel(int value)
        {
            SetInt(ScoreIncreaseLevel, value);
        }
        public static int GetVillageHealthLevel()
        {
            return GetInt(VillageHealthLevel, 0);
        }

        public static void SaveVillageHealthLevel(int value)
        {
            SetInt(VillageHealthLevel, value);
        }

        public static int GetMoneyByKillLevel()
        {
            return GetInt(MoneyByKillLevel, 0);
        }

        public static void SaveMoneyByKillLevel(int value)
        {
            SetInt(MoneyByKillLevel, value);
        }
        public static int GetMoney()
        {
            return GetMoney(StaticParams.SelectedSide);
        }

        public static int GetStars()
        {
            return GetStars(StaticParams.SelectedSide);
        }

        public static int GetDecelerationAreaEffectLevel()
        {
            return GetInt(DecelerationAreaEffectLevel, 0);
        }

        public static void SaveDecelerationAreaEffectLevel(int value)
        {
            SetInt(DecelerationAreaEffectLevel, value);
        }

        public static int GetPlayerRageAreaEffectLevel()
        {
            return GetInt(PlayerRageAreaEffectLevel, 0);
        }

        public static void SavePlayerRageAreaEffectLevel(int value)
        {
            SetInt(PlayerRageAreaEffectLevel, value);
        }

        public static int GetDiscordAreaEffectLevel()
        {
            return GetInt(DiscordAreaEffectLevel, 0);
        }

        public static void SaveDiscordAreaEffectLevel(int value)
        {
            SetInt(DiscordAreaEffectLevel, value);
        }

        /// <summary>
        /// Defaults to 0.6 when no volume has been saved.
        /// </summary>
        public static float GetFXVolume()
        {
            return GetFloat(FXVolume, 0.6f);
        }

        public static void SaveFXVolume(float value)
        {
            SetFloat(FXVolume, value);
        }

        /// <summary>
        /// Defaults to 0.4 when no volume has been saved.
        /// </summary>
        public static float GetMusicVolume()
        {
            return GetFloat(MusicVolume, 0.4f);
        }

        public static void SaveMusicVolume(float value)
        {
            SetFloat(MusicVolume, value);
        }

        /// <summary>
        /// Falls back to the index for the device's system language when nothing is saved.
        /// </summary>
        public static int GetLanguage()
        {
            return GetInt(Language, GetDefaultLanguage());
        }

        /// <summary>
        /// Russian gives 0, English gives 1, and any other system language, such as German, falls
        /// back to English's 1.
        /// </summary>
        private static int GetDefaultLanguage()
        {
            if (_langMap.ContainsKey(Application.systemLanguage))
            {
                return _langMap[Application.systemLanguage];
            }

            return _langMap[SystemLanguage.English];
        }

        public static void SaveLanguage(int value)
        {
            SetInt(Language, value);
        }

        /// <summary>
        /// Reverse lookup in _langMap. First throws InvalidOperationException when no entry has the
        /// value, for example a stored index of 2.
        /// </summary>
        private static SystemLanguage GetSystemLanguage(int value)
        {
            return _langMap.First(l => l.Value == value).Key;
        }

        public static SystemLanguage GetSystemLanguage()
        {
            return GetSystemLanguage(GetLanguage());
        }

        /// <summary>
        /// Returns the cached result, or for an unplayed level a fresh LevelInfo with that level
        /// number, IsPerfect false and 0 points, with other fields at their defaults. The default
        /// is not added to the cache.
        /// </summary>
        public static LevelSaveModel.LevelInfo GetLevelInfo(int level)
        {
            FollowFightMode();
            if (_levels.ContainsKey(level))
            {
                return _levels[level];
            }

            return new LevelSaveModel.LevelInfo() {Level = level, IsPerfect = false, LevelPointInSec = 0f};
        }

        /// <summary>
        /// Inverted flag: the default 0 means ads are shown, and TurnOffShowAds stores 1 to stop
        /// them.
        /// </summary>
        public static bool GetNeedShowAds()
        {
            return GetInt(NeedShowAds, 0) == 0;
        }

        public static void TurnOffShowAds()
        {
            SetInt(NeedShowAds, 1);
        }

        public static bool GetIsTutorialComplete()
        {
            return GetInt(IsTutorialComplete, 0) == 1;
        }

        public static void SetIsTutorialComplete()
        {
            SetInt(IsTutorialComplete, 1);
        }

        /// <summary>
        /// Key and value are both Base64-encoded UTF-8, so entries are not stored as plain text.
        /// The suffix check reads StaticParams.FightMode on every call, and that is what splits all
        /// settings between the modes.
        /// </summary>
        private static void SetString(string key, string value)
        {
            if (StaticParams.FightMode == FightMode.MultipalerVillageVsVillage)
            {
                key += "multiplaer";
            }

            PlayerPrefs.SetString(Encoder.Base64Encode(key), Encoder.Base64Encode(value));
        }

        /// <summary>
        /// PlayerPrefs.GetString returns an empty string for a missing key, and decoding that gives
        /// an empty string again. InitSaveModel and InitLevelSaveModel treat the empty string as no
        /// data.
        /// </summary>
        private static string GetString(string key)
        {
            if (StaticParams.FightMode == FightMode.MultipalerVillageVsVillage)
            {
                key += "multiplaer";
            }


            return Encoder.Base64Decode(PlayerPrefs.GetString(Encoder.Base64Encode(key)));
        }

        /// <summary>
        /// The default is encoded before it goes to PlayerPrefs, so the decode step works on it
        /// just as it does on a stored value.
        /// </summary>
        private static string GetString(string key, string defaultValue)
        {
            if (StaticParams.FightMode == FightMode.MultipalerVillageVsVillage)
            {
                key += "multiplaer";
            }

            return Encoder.Base64Decode(PlayerPrefs.GetString(Encoder.Base64Encode(key), Encoder.Base64Encode(defaultValue)));
        }

        /// <summary>
        /// Numbers are stored as their ToString text and parsed back, so the int and float
        /// accessors share the string storage and its split by mode.
        /// </summary>
        private static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        private static int GetInt(string key)
        {
            return int.Parse(GetString(key));
        }

        private static int GetInt(string key, int defaultValue)
        {
            return int.Parse(GetString(key, defaultValue.ToString()));
        }

        /// <summary>
        /// float.ToString and float.Parse both use the current culture, so the text round-trips
        /// when it is read back under the same culture.
        /// </summary>
        private static void SetFloat(string key, float value)
        {
            SetString(key, value.ToString());
        }

        private static float GetFloat(string key)
        {
            return float.Parse(GetString(key));
        }

        private static float GetFloat(string key, float defaultValue)
        {
            return float.Parse(GetString(key, defaultValue.ToString()));
        }

        /// <summary>
        /// Reversed default: a missing key reads as 1, meaning this is the first start, until
        /// FirstStartComplete stores 0.
        /// </summary>
        public static bool GetIsFirstStart()
        {
            return GetInt(IsFirstStart, 1) == 1;
        }

        public static void FirstStartComplete()
        {
            SetInt(IsFirstStart, 0);
        }

        public static int GetCountBagOfPotatoes()
        {
            return GetInt(CountBagOfPotatoes, 0);
        }

        public static void SetCountBagOfPotatoes(int count)
        {
            SetInt(CountBagOfPotatoes, count);
        }

        /// <summary>
        /// Stored with DateTime.ToString and read back with DateTime.Parse, both under the current
        /// culture.
        /// </summary>
        public static void SetPrevoiusAdTime(DateTime dateTime)
        {
            SetString(PrevoiusAdTime, dateTime.ToString());
        }

        /// <summary>
        /// An unset value comes back as DateTime.MinValue instead of being parsed.
        /// </summary>
        public static DateTime GetPrevoiusAdTime()
        {
            var dateTime = GetString(PrevoiusAdTime, string.Empty);
            if (string.IsNullOrEmpty(dateTime))
            {
                return DateTime.MinValue;
            }

            return DateTime.Parse(dateTime);
        }

        /// <summary>
        /// Same handling as the ad time: an empty stored value gives DateTime.MinValue.
        /// </summary>
        public static DateTime GetPreviosVisitDate()
        {
            var dateTime = GetString(PreviosVisitDate, string.Empty);
            if (string.IsNullOrEmpty(dateTime))
            {
                return DateTime.MinValue;
            }

            return DateTime.Parse(dateTime);
        }

        public static void SetVisitDate(DateTime dateTime)
        {
            SetString(PreviosVisitDate, dateTime.ToString());
        }

        public static int GetDailyComeInCount()
        {
            return GetInt(DailyComeInCount, 0);
        }

        public static void SetDailyComeInCount(int value)
        {
            SetInt(DailyComeInCount, value);
        }

        public static void SetGameFinished()
        {
            SetInt(GameFinished, 1);
        }

        public static bool GetGameFinished()
        {
            return GetInt(GameFinished, 0) == 1;
        }

        public static float GetTimeInFights()
        {
            return GetFloat(TimeInFights, 0f);
        }

        public static void SetTimeInFights(float value)
        {
            SetFloat(TimeInFights, value);
        }

        #region Multiplaer

        /// <summary>
        /// Empties the player unit cache and saves each given unit again. Afterwards the cache and
        /// the units key for the current mode list only these units, and the JSON is rewritten once
        /// per unit.
        /// </summary>
        public static void MultiplaerSetUnlockedUnits(List<Unit> units)
        {
            FollowFightMode();
            _units.Clear();
            foreach (var unit in units)
            {
                SaveUpgrade(unit);
            }
        }

        /// <summary>
        /// Keeps the caller's dictionary reference as the enemy cache that GetUpgradeUnitLevel
        /// reads. Nothing is persisted.
        /// </summary>
        public static void SetEnemyUnitsUpgradesForMultiplaer(Dictionary<string, SaveModel.UnitModel> enemyUnits)
        {
            _enemyUnits = enemyUnits;
        }

        public static void SetEnemyDeacelerationAreaEffectLevel(int deacelerationAreaEffectLevel)
        {
            _deacelerationAreaEffectLevel = deacelerationAreaEffectLevel;
        }

        public static void SetEnemyPlayerRageAreaEffectLevel(int playerRageAreaEffectLevel)
        {
            _playerRageAreaEffectLevel = playerRageAreaEffectLevel;
        }

        public static void SetEnemyDiscordAreaEffectLevel(int discordAreaEffectLevel)
        {
            _discordAreaEffectLevel = discordAreaEffectLevel;
        }

        public static int GetEnemyDeacelerationAreaEffectLevel()
        {
            return _deacelerationAreaEffectLevel;
        }

        public static int GetEnemyPlayerRageAreaEffectLevel(int playerRageAreaEffectLevel)
        {
            return _playerRageAreaEffectLevel;
        }

        public static int GetEnemyDiscordAreaEffectLevel(int discordAreaEffectLevel)
        {
            return _discordAreaEffectLevel;
        }
        #endregion
    }

    /// <summary>
    /// Converts text to and from Base64 over its UTF-8 bytes. Repository applies it to every key
    /// and value it stores.
    /// </summary>
    public class Encoder
    {
        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// FromBase64String throws FormatException on text that is not valid Base64.
        /// </summary>
        public static string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }
    }
}
