/*
 * Runs the main menu scene. On start it signs in to Google Play Games, settles which level is
 * selected, and shows that level's difficulty stars and parameters. On the very first start it
 * launches a battle at once; otherwise a background thread checks for a daily reward. That thread
 * only sets a volatile flag, and Update on the main thread turns the flag into a panel, because
 * Unity objects must be created on the main thread. Starting a battle chains ScreenFader
 * callbacks: fade, loading panel, fade, background scene load, continue button, then
 * StatFadeInAfterLoadLevel lets the loaded scene activate. MenuHelper holds the pending load and
 * the scene and rich-text helpers.
 */
using System;
using Assets.Scripts.Repository;
using UnityEngine;
using UnityEngine.UI;
using System.Threading;
using Assets.Scripts.UnitUpgradeStrategies;
using Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies;
using Assets.Scripts.UI.Upgrade;
using System.Collections;
using UnityEngine.SceneManagement;
using GooglePlayGames;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Side panels other than More Games and In-App open only while UpgradePanelOpened is false.
    /// The settings panel and MoreGamesController set it back to false when they close.
    /// </summary>
    public class Menu : MonoBehaviour, IMenu
    {

        public GameObject IsLevelPerfect;
        public GameObject IsLevelNotPerfect;
        public Image[] Stars;
        public Sprite GoldStar;
        public Sprite SilverStar;
        public InputField LevelPointBySecInput;
        public InputField LevelFuncShiftInput;
        public InputField LevelFuncLengthtInput;
        public GameObject LevelUpButton;
        public GameObject LevelDownButton;
        public GameObject SettingsPanel;
        public GameObject HistoryPanel;
        public GameObject EnemyInfoPanel;
        public GameObject MoreGamesPanel;
        public GameObject InApp;
        public Canvas Canvas;
        public bool UpgradePanelOpened { get; set; }
        public GameObject LoadingPanel;
        public GameObject ContinueButton;
        public GameObject DailyRewardPanel;
        public UpgradeCommonButton ScoreIncUpgradePanel;
        public GameObject LeaderboardsButton;

        private AudioSource _audioSource;
        private ScreenFader _screenFader;
        private MenuSwithcer _menuSwithcer;
        /// <summary>
        /// Written by the daily-reward thread and read by Update, which is why it is volatile.
        /// </summary>
        private volatile bool _needShowDailyReward;
        private DateTime _previosVisitDate;
        /// <summary>
        /// Set by StartBattle so that a reward answer arriving late cannot put a panel over the
        /// fade and loading sequence.
        /// </summary>
        private volatile bool _battleStarted = false;
        /// <summary>
        /// True while a reward panel is on screen, which blocks StartBattle until
        /// SetDailyRewardHidden clears it.
        /// </summary>
        private bool _showDailyReward = false;

        private void Awake()
        {
            // Every menu load resets the fight mode to single simple, whatever the previous scene
            // left in StaticParams.
            StaticParams.FightMode = FightMode.SingleSimple;
            _audioSource = GetComponent<AudioSource>();
            // UpdateMusicVolume uses _audioSource, so it has to run after the GetComponent call
            // above.
            UpdateMusicVolume();
            _screenFader = GetComponent<ScreenFader>();
            _menuSwithcer = MenuSwithcer.GetInstance();
        }

        public void UpdateMusicVolume()
        {
            _audioSource.volume = Repository.Repository.GetMusicVolume();
        }

        public void Start()
        {
            PlayGamesPlatform.Activate();
            // Authentication answers later through the callback. Only a failure changes the UI, by
            // hiding the leaderboard button; on success the button stays as the scene set it.
            Social.localUser.Authenticate((bool success) =>
            {
                if (!success)
                {
                    LeaderboardsButton.SetActive(false);
                }
            });

            // With no selection, or with a selection one below the side's max level, the selection
            // moves to the max level. Example: max level 5 and selected level 4 gives 5; selected
            // level 3 stays 3.
            if (StaticParams.SelectedLevel == null || StaticParams.SelectedLevel == Repository.Repository.GetMaxLevel(StaticParams.SelectedSide) - 1)
            {
                StaticParams.SelectedLevel = Repository.Repository.GetMaxLevel(StaticParams.SelectedSide);
            }

            // SelectedLevel has a value here because the branch above fills it when null, so the
            // int casts in SetDifficult and on the next line have a value to convert.
            SetDifficult();
            LevelSaveModel.LevelInfo levelInfo = Repository.Repository.GetLevelInfo((int)StaticParams.SelectedLevel);
            SetLevelParams(levelInfo);

            if (StaticParams.SelectedLevel == 0)
            {
                LevelDownButton.SetActive(false);
            }

            if (StaticParams.SelectedLevel >= StaticParams.MaxLevel)
            {
                LevelUpButton.SetActive(false);
            }

            // The first-start flag is cleared before the battle launches, so the next start takes
            // the normal path. The return skips the daily-reward check entirely.
            if (Repository.Repository.GetIsFirstStart())
            {
                Repository.Repository.FirstStartComplete();
                StartBattle();
                return;
            }
            // The date is read on the main thread and passed to the worker through a field; the
            // worker only computes a bool from it.
            _previosVisitDate = Repository.Repository.GetPreviosVisitDate();
            new Thread(CheckDailyReward).Start();
        }

        /// <summary>
        /// Gold stars are the first (int)difficult entries of Stars and silver stars are the rest.
        /// Example: a difficulty value of 2 with three stars gives gold, gold, silver. On the
        /// side's max level, StaticParams.Difficult becomes Boss and every star is hidden, though
        /// the sprites are still set. The difficulty value must not exceed Stars.Length, or the
        /// first loop indexes past the array.
        /// </summary>
        private void SetDifficult()
        {
            var difficult = Repository.Repository.GetLevelInfo((int)StaticParams.SelectedLevel).GetDifficult();
            var isFinal = Repository.Repository.GetMaxLevel(StaticParams.SelectedSide) == (int)StaticParams.SelectedLevel;
            StaticParams.Difficult = isFinal ? Difficult.Boss : difficult;

            for (var i = 0; i < (int)difficult; i++)
            {
                var star = Stars[i];
                star.transform.gameObject.SetActive(!isFinal);
                star.sprite = GoldStar;
            }

            for (var i = (int)difficult; i < Stars.Length; i++)
            {
                var star = Stars[i];
                star.transform.gameObject.SetActive(!isFinal);
                star.sprite = SilverStar;
            }
        }

        void Update()
        {
            // The flag is cleared in the same frame the panel is created, so each positive check
            // shows exactly one panel.
            if (_needShowDailyReward && !_battleStarted)
            {
                _needShowDailyReward = false;
                _showDailyReward = true;
                var dailyRewardObject = Instantiate(DailyRewardPanel);
                dailyRewardObject.transform.SetParent(Canvas.transform, false);
            }
        }

        private void CheckDailyReward()
        {
            _needShowDailyReward = DailyRewardController.NeedShowDailyRewardPanel(_previosVisitDate);
        }

        public void SelectGood()
        {
            StaticParams.SelectedSide = Race.People;
            SubMenu();
        }
        public void SelectBad()
        {
            StaticParams.SelectedSide = Race.Undead;
            SubMenu();
        }

        public void SubMenu()
        {
            MenuHelper.MainMenu();
        }

        public void MainMenu()
        {
            MenuHelper.MainMenu();
        }

        public void OpenSettings()
        {
            // Settings, history and enemy info all share the UpgradePanelOpened guard, so at most
            // one of the three is open at a time.
            if (_menuSwithcer.CanOpenSettings() && !UpgradePanelOpened)
            {
                UpgradePanelOpened = true;
                _menuSwithcer.OpenSettings();
                var settingsPanelObject = Instantiate(SettingsPanel);
                settingsPanelObject.transform.SetParent(Canvas.transform, false);
            }
        }

        public void OpenHistory()
        {
            if (_menuSwithcer.CanOpenHistory() && !UpgradePanelOpened)
            {
                UpgradePanelOpened = true;
                _menuSwithcer.OpenHistory();
                var historyPanelObject = Instantiate(HistoryPanel);
                historyPanelObject.transform.SetParent(Canvas.transform, false);
            }
        }

        public void OpenEnemyInfo()
        {
            if (_menuSwithcer.CanOpenHistory() && !UpgradePanelOpened)
            {
                UpgradePanelOpened = true;
                _menuSwithcer.OpenHistory();
                var enemyInfoPanelObject = Instantiate(EnemyInfoPanel);
                enemyInfoPanelObject.transform.SetParent(Canvas.transform, false);
            }
        }

        public void OpenMoreGames()
        {
            // More Games and In-App check only MenuSwithcer and never touch UpgradePanelOpened.
            if (_menuSwithcer.CanOpenHistory())
            {
                _menuSwithcer.OpenMoreGames();
                var moreGamesPanelObject = Instantiate(MoreGamesPanel);
                moreGamesPanelObject.transform.SetParent(Canvas.transform, false);
            }
        }

        public void OpenInApp()
        {
            if (_menuSwithcer.CanOpenInApp())
            {
                _menuSwithcer.OpenInApp();
                var inAppObject = Instantiate(InApp);
                inAppObject.transform.SetParent(Canvas.transform, false);
            }
        }

        public void StartBattle()
        {
            // Refused while a daily reward panel is showing. Once accepted, _battleStarted stops
            // Update from opening a reward panel during the fades.
            if (_menuSwithcer.CanStartBattle() && !_showDailyReward)
            {
                StaticParams.FightMode = FightMode.SingleSimple;
                _battleStarted = true;
                _screenFader.fadeState = ScreenFader.FadeState.In;
                // When the first fade finishes, the fader calls ShowLoadingPanel, the second step
                // of the chain.
                _screenFader.Action = () => { ShowLoadingPanel(); };
                _screenFader.fromInDelay = 0;
                _screenFader.enabled = true;
            }
        }

        public void MultiplaerBattle()
        {
            MenuHelper.StartMultiplaer();
        }

        private void ShowLoadingPanel()
        {
            LoadingPanel.SetActive(true);
            LoadingPanel.GetComponent<LoadPanelController>().UpdateDifficultButtons();
            _screenFader.fadeState = ScreenFader.FadeState.In;
            // The second fade hands off to StartLoadingLevel, which starts the actual scene load.
            _screenFader.Action = () => { StartLoadingLevel(); };
            _screenFader.fromOutDelay = 0;
            _screenFader.enabled = true;
        }

        private void StartLoadingLevel()
        {
            // The load runs as a coroutine on this component. When the scene is ready to activate,
            // the continue button animates in, and the player goes on from there.
            StartCoroutine(MenuHelper.StartBattleAsync(() => ShowContinueButtonLoadLevel()));
        }

        private void ShowContinueButtonLoadLevel()
        {
            var animator = ContinueButton.GetComponent<Animator>();
            animator.SetInteger("State", 1);
        }

        public void HideLoading()
        {
            var animator = LoadingPanel.GetComponent<Animator>();
            animator.SetInteger("State", 1);
        }

        /// <summary>
        /// Last step of the chain. It relies on StartBattleAsync having already created the pending
        /// load in MenuHelper, because AllowSceneActivation uses that operation.
        /// </summary>
        public void StatFadeInAfterLoadLevel()
        {
            _screenFader.fadeState = ScreenFader.FadeState.In;
            _screenFader.Action = (() => {
                try
                {
                    MenuHelper.AllowSceneActivation();
                    SceneManager.SetActiveScene(SceneManager.GetSceneByName("GameGood"));
                }
                catch (Exception ex)
                {
                }
            });
            _screenFader.fromOutDelay = 0;
            _screenFader.enableAfterFinish = true;
            _screenFader.enabled = true;
        }

        public void ExecuteUpgrade()
        {

        }


        /// <summary>
        /// Steps one level down only while above 0. It refreshes the stars, re-enables the up
        /// button, hides the down button once level 0 is reached, and then reloads the level
        /// parameters.
        /// </summary>
        public void DecreaseLevel()
        {
            if (StaticParams.SelectedLevel > 0)
            {
                StaticParams.SelectedLevel -= 1;
                SetDifficult();
                LevelUpButton.SetActive(true);
            }

            if (StaticParams.SelectedLevel <= 0)
            {
                LevelDownButton.SetActive(false);
            }

            LevelSaveModel.LevelInfo levelInfo = Repository.Repository.GetLevelInfo((int)StaticParams.SelectedLevel);
            SetLevelParams(levelInfo);
        }

        public void IncreaseLevel()
        {
            // Steps up only while below the side's max level, so players cannot browse past it.
            // The up button itself is hidden against StaticParams.MaxLevel, a separate limit.
            if (StaticParams.SelectedLevel < Repository.Repository.GetMaxLevel(StaticParams.SelectedSide))
            {
                StaticParams.SelectedLevel += 1;
                SetDifficult();
                LevelDownButton.SetActive(true);
            }

            if (StaticParams.SelectedLevel >= StaticParams.MaxLevel)
            {
                LevelUpButton.SetActive(false);
            }

            if (StaticParams.SelectedLevel >= Repository.Repository.GetMaxLevel(StaticParams.SelectedSide) && !Repository.Repository.GetGameFinished())
            {
                SetDifficult();
            }

            LevelSaveModel.LevelInfo levelInfo = Repository.Repository.GetLevelInfo((int)StaticParams.SelectedLevel);

            SetLevelParams(levelInfo);
        }

        private void SetIsLevelPerfect()
        {
            LevelSaveModel.LevelInfo levelInfo = Repository.Repository.GetLevelInfo((int)StaticParams.SelectedLevel);
            IsLevelPerfect.SetActive(levelInfo.IsPerfect);
            IsLevelNotPerfect.SetActive(!levelInfo.IsPerfect);
        }

        /// <summary>
        /// Shows the level's points per second, function shift and function length as text in the
        /// three input fields.
        /// </summary>
        private void SetLevelParams(LevelSaveModel.LevelInfo levelInfo)
        {
            LevelPointBySecInput.text = levelInfo.LevelPointInSec.ToString();
            LevelFuncShiftInput.text = levelInfo.GetFuncShift().ToString();
            LevelFuncLengthtInput.text = levelInfo.GetFuncLength().ToString();
        }

        public void CloseApplication()
        {
            Application.Quit();
        }

        public void ShowScoreIncUpgradePanel()
        {
            ScoreIncUpgradePanel.ShowUpgradePanel();
        }

        /// <summary>
        /// Called when the reward panel goes away, which makes StartBattle possible again.
        /// </summary>
        public void SetDailyRewardHidden()
        {
            _showDailyReward = false;
        }

        public void ShowLeaderboard()
        {
            Social.ShowLeaderboardUI();
        }
    }

    public static class MenuHelper
    {
        /// <summary>
        /// Shared between StartBattleAsync, which creates it, and AllowSceneActivation, which
        /// releases it.
        /// </summary>
        private static AsyncOperation _async;
        public static IEnumerator StartBattleAsync(Action action)
        {
            // Only the People side loads a scene here. For any other side the coroutine ends at
            // once and the callback never runs.
            if (StaticParams.SelectedSide == Race.People)
            {
                _async = SceneManager.LoadSceneAsync("GameGood");
                // With activation held back, Unity stops the load at progress 0.9 and isDone stays
                // false. The loop therefore ends on the 0.9 test, and the scene waits loaded but
                // inactive.
                _async.allowSceneActivation = false;
                while (!_async.isDone && _async.progress < 0.9f)
                {
                    yield return null;
                }
                action();
            }
        }

        public static void StartMultiplaer()
        {
            SceneManager.LoadScene("Multiplaer");
        }

        public static void AllowSceneActivation()
        {
            _async.allowSceneActivation = true;
        }

        /// <summary>
        /// Rounds to two decimals and wraps the text in a Unity rich-text color tag. Example:
        /// 3.14159f with prefix "+" gives "&lt;color=green&gt;+3.14&lt;/color&gt;".
        /// </summary>
        public static string GetGreenText(this float value, string prefix = "", string postfix = "")
        {
            return "<color=green>" + prefix + Math.Round(value, 2) + postfix + "</color>";
        }

        /// <summary>
        /// The color string goes into the tag unchanged, so it can be a name or a hex value such as
        /// "#ff0000".
        /// </summary>
        public static string GetColorText(this float value, string prefix = "", string postfix = "", string color = "green")
        {
            return $"<color={color}>" + prefix + Math.Round(value, 2) + postfix + "</color>";
        }

        public static string GetGreenText(this int value, string prefix = "", string postfix = "")
        {
            return "<color=green>" + prefix + value + postfix + "</color>";
        }

        public static string GetColorText(this int value, string prefix = "", string postfix = "", string color = "green")
        {
            return $"<color={color}>" + prefix + value + postfix + "</color>";
        }

        public static void StartBattle()
        {
            if (StaticParams.SelectedSide == Race.People)
            {
                SceneManager.LoadScene("GameGood");
            }
        }

        public static void SubMenu()
        {
            SceneManager.LoadScene("SubMenu");
        }

        public static void MainMenu()
        {
            // Time.timeScale carries across scene loads, so it is reset to 1 before the main menu
            // loads after a paused or sped-up fight.
            Time.timeScale = 1;
            SceneManager.LoadScene("MainMenu");
        }
    }
}
