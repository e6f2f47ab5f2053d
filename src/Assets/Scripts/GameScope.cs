/*
 * Runs one fight scene. Awake reads the upgrade-based limits and the current level from the
 * Repository, builds the object pooler and picks an enemy-creation strategy. A screen-fader
 * callback then either starts the camera tour for the tutorials or creates the portal. Update
 * holds play behind two tutorials that close on a click, ticks the updatable units, returns
 * finished ones to the pooler, and spawns enemies until the boss is gone. FixedUpdate and
 * LateUpdate grow the score and redraw it. EndGame runs once to settle stars, rewards and saved
 * progress, then pauses the game.
 */
using Assets.Scripts.GameObjects;
using Assets.Scripts.Repository;
using Assets.Scripts.UI;
using Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

namespace Assets.Scripts
{
	/// <summary>
	/// Many members used here, such as the unit lists, score, pooler, audio pool and game flags,
	/// are inherited from GameScopeBase and filled in by Init.
	/// </summary>
	public class GameScope : GameScopeBase
    {
        public GameObject UnitRepository;
        /// <summary>
        /// This is a new list built from the repository's Units, and it is handed to whichever
        /// enemy-creation strategy Awake builds.
        /// </summary>
        private List<GameObject> _enemies;
        private List<UnitLevelsDistributionItem> _unitLevelsDistribution;
        public GameObject PlayerStartPoint;
        public GameObject EnemyStartPoint;
        public GameObject BossPrefab;
        public int CurrentWave;
        /// <summary>
        /// Init overwrites this inspector value with the stored level for the selected side, before
        /// the strategies are built.
        /// </summary>
        public int Level;
        public int Health;
        public int ScoreIncreaseMaxLevel;
        public float ScoreIncKoef;
        public float EnemyCreateInterval;
        public GameObject Levels;
        public GameObject FlagPrefab;
        public GameObject DoorOpenPoint;
        public Button ButtonHoldPosition;

        /// <summary>
        /// These two per-upgrade tables are handed to ScoreIncreaseUpgradeStrategy in Init to get
        /// the money cap and the potato count per unit.
        /// </summary>
        public int[] MaxMoneyByLevel;
        public int[] PotatoBufferUnitByLevel;

        [HideInInspector]
        public GameObject Flag;
        public GameObject Portal;
        public Text WaveNum;

        public GameObject BossTutorialPanel;
        public GameObject VillageTutorialPanel;

        private GameObject _bossTutorialPanelInstance;
        private GameObject _villageTutorialPanelInstance;

        public bool IsTestCreateOnlyByButton;

        public GameObject GameMenuPanelPref;

        [HideInInspector]
        public bool IsTutorialComplete;
        

        public float LevelPointsInSec = 2f;
        
        private bool _isBossGone;

        private IEnemyCreateStaregy _probabilityEnemyCreateStaregy;

        private LevelEnemyCreateStaregy _levelEnemyCreateStaregy;

        /// <summary>
        /// This countdown runs in fixed-step seconds. Init sets it to 0, so the first FixedUpdate
        /// of play adds a point at once.
        /// </summary>
        private float _scoreIncreaseTime = 1f;
        private float _fixedDeltaTime;

        /// <summary>
        /// This is a static cache that GetInstance fills on first use by looking up the tag;
        /// OnApplicationFocus also reads it directly.
        /// </summary>
        private static GameScopeBase _gameScope;
        /// <summary>
        /// This offset is subtracted from the door x to give the retreat point. For example, a door
        /// at x = 5 gives a retreat point at x = 4.
        /// </summary>
        private int _taTergetPointDelta;

        public List <UnitLevelsDistributionItem> GetUnitLevelsDistribution()
        {
            return _unitLevelsDistribution;
        }

        [HideInInspector]
        public Action<float> SuperAttackAction { get; set; }

        private bool _init;
        private int _createdTestUnitCount;

        /// <summary>
        /// These are the win factors for the level bonus. The perfect factor is 1.1 and the
        /// non-perfect factor is 0.9, both applied to 150 × (Level + 1); for Level 2 that gives 495
        /// and 405.
        /// </summary>
        private double _winKoefPerfect = 1.1;
        private double _winKoefNotPerfect = 0.9;

        private static int _levelInsScore = 150;

        private GameObject _startMask;
        public GameObject StoryPanel;

        private PortalController _portal;

        private Boss _bossInstance;

        private Camera _cameraMain;
        private Animator _cameraAnimator;

        private bool _isBossTutorialStarted;
        private bool _isBossTutorialComplete;
        private bool _isVillageTutorialStarted;
        private bool _isVillageTutorialComplete;
        private GameObject[] _levels;
        [HideInInspector]
        public int ScoreByAds;
        [HideInInspector]
        public bool IsShowAds;

        /// <summary>
        /// This lock guards Init so that its body runs only once.
        /// </summary>
        private object _lockObj = new object();

        private void Awake()
        {
            GC.Collect();
            _createdUnitsCount = new Dictionary<int, int>();
            _audioSource = GetComponent<AudioSource>();
            _audioSource.volume = Repository.Repository.GetMusicVolume();
            Canvas = GameObject.FindGameObjectWithTag("Canvas").GetComponent<Canvas>();
            _scoreText = GameObject.FindGameObjectWithTag("ScoreText").GetComponent<Text>();
            _levels = Levels.GetComponent<LevelRepository>().Levels;
            var unitRepository = UnitRepository.GetComponent<UnitRepository>();
            _enemies = new List<GameObject>(unitRepository.Units);
            _unitLevelsDistribution = unitRepository.UnitLevelsDistribution;
            // Init must run before the strategies are created, because they take Level and
            // EnemyUnits and, in test mode, _enemyStartPoint, which Init sets.
            Init();
            // Test mode uses the probability strategy, which needs the enemy start point. Normal
            // play uses the cooldown strategy, which also updates the WaveNum text.
            if (IsTestMode)
            {
                _probabilityEnemyCreateStaregy = new Probability1EnemyCreateStaregy(_enemies, _enemyStartPoint, this, EnemyUnits, SetBossCallState, Level);
            }
            else
            {
                _probabilityEnemyCreateStaregy = new CooldownEnemyCreateStaregy(_enemies, this, EnemyUnits, SetBossCallState, Level, WaveNum);
            }
            IsTutorialComplete = Repository.Repository.GetIsTutorialComplete();
            _cameraMain = Camera.main;
            _cameraAnimator = _cameraMain.GetComponent<Animator>();
            // If the tutorial is already done, the camera animation is skipped, the fade ends by
            // creating the portal, and time runs at ten times the base scale. Otherwise the fade
            // ends by moving the camera toward the boss.
            if (IsTutorialComplete)
            {
                _cameraAnimator.enabled = false;
                GetComponent<ScreenFader>().Action = CreatePortal;
                MegaGameSpeed();
            }
            else
            {
                GetComponent<ScreenFader>().Action = CameraMoveToBoss;
                FirstGameSpeed();
            }
        }

        private void CameraMoveToBoss()
        {
            // State 1 starts the move toward the boss. Update sets State 2 once the boss tutorial
            // is dismissed.
            _cameraAnimator.SetInteger("State", 1);
        }

        public void ShowBossTutorial()
        {
            _bossTutorialPanelInstance = Instantiate(BossTutorialPanel);
            _bossTutorialPanelInstance.transform.SetParent(Canvas.transform, false);
            _bossTutorialPanelInstance.GetComponent<BossTutorialPanelController>().ShowPanel();
            // Setting this flag makes Update return early every frame until the mouse button is
            // released.
            _isBossTutorialStarted = true;
        }

        private void HideBossTutorial()
        {
            _bossTutorialPanelInstance.GetComponent<BossTutorialPanelController>().HidePanel();
        }

        public void ShowVillageTutorial()
        {
            _villageTutorialPanelInstance = Instantiate(VillageTutorialPanel);
            _villageTutorialPanelInstance.transform.SetParent(Canvas.transform, false);
            // The village panel uses the same BossTutorialPanelController component as the boss
            // panel.
            _villageTutorialPanelInstance.GetComponent<BossTutorialPanelController>().ShowPanel();
            _isVillageTutorialStarted = true;
        }

        private void HideVillageTutorial()
        {
            _villageTutorialPanelInstance.GetComponent<BossTutorialPanelController>().HidePanel();
            IsTutorialComplete = true;
            // Saving this flag makes the next Awake take the fast path: no camera animation and
            // the portal created at once.
            Repository.Repository.SetIsTutorialComplete();
        }

        public void CreatePortal()
        {
            _portal = Instantiate(Portal).GetComponent<PortalController>();
        }

        public void CreateBoss()
        {
            // The boss spawns at the enemy start x with y fixed at -1. Its Boss component sits on
            // the first child, not on the root.
            GameObject boss = Instantiate(BossPrefab, new Vector2(EnemyStartPoint.transform.position.x, -1), new Quaternion());
            Transform bossTransform = boss.transform.GetChild(0);
            _bossInstance = bossTransform.GetComponent<Boss>();
            // The child is registered in EnemyUnits through GetAttackPount, the same way as other
            // enemies, so the exit check in Update also waits on it.
            EnemyUnits.Add(GetAttackPount(bossTransform.gameObject));
        }

        public void SetBossCallState()
        {
            // This is the callback given to both strategies. It needs CreateBoss to have run
            // first, or _bossInstance is still null.
            _bossInstance.SetBossCallState();
        }

        public override ITarget GetMainApponent()
        {
            // This returns null until CreateBoss has set _bossInstance.
            return _bossInstance;
        }

        public void GameCanPlay()
        {
            IsGameCanPlay = true;
            FirstGameSpeed();
        }


        /// <summary>
        /// The flag is checked before and after taking the lock, so repeated calls to this public
        /// method do nothing after the first.
        /// </summary>
        public void Init()
		{
            if (!_init)
            {
                lock (_lockObj)
                {
                    if (!_init)
                    {
                        _init = true;
                        InitAudioSources();
                        _deacelerationAreaEffect = new List<DeacelerationAreaEffectButton>();
                        _discordAreaEffect = new List<DiscordAreaEffectButton>();
                        _playerRageAreaEffect = new List<PlayerRageAreaEffectButton>();

                        var scoreUpgradeStrategy = new ScoreIncreaseUpgradeStrategy();
                        scoreUpgradeStrategy.InitCurrentValue();
                        _maxMoneyValue = scoreUpgradeStrategy.GetMaxMoneyValue(MaxMoneyByLevel);
                        _potatoCountByUnit = scoreUpgradeStrategy.GetMaxPotatoBufferValue(PotatoBufferUnitByLevel);
                        ScoreByAds = scoreUpgradeStrategy.GetScoreByAds();
                        // The stored score-increase level is used directly as an index into
                        // PotatoBagCountByLevel, so it must be within that table.
                        ScoreByPotatoBag = UI.Upgrade.BuyPotatnoButton.PotatoBagCountByLevel[Repository.Repository.GetScoreIncreaseLevel()];

                        var villageHealthUpgradeStrategy = new VillageHealthUpgradeStrategy();
                        villageHealthUpgradeStrategy.InitCurrentValue();

                        MoneyByKillKoef = StaticParams.MoneyByKillKoef;

                        var moneyByKillUpgrade = new MoneyByKillUpgradeStrategy();
                        moneyByKillUpgrade.InitCurrentValue();

                        InitFlag();

                        _playerAttackPoint = PlayerAttackPoint.transform.position;
                        // The enemy attack point is set 0.1 units left of its marker, while the
                        // player attack point is taken as is.
                        _enemyAttackPoint = new Vector2(EnemyAttackPoint.transform.position.x - 0.1f, EnemyAttackPoint.transform.position.y);

                        _taTergetPointDelta = 1;
                        _playerRetreatPoint = DoorOpenPoint.transform.position.x - _taTergetPointDelta;

                        _scoreIncreaseTime = 0;
                        _isGameEnded = false;
                        _isBossGone = false;
                        CurrentWave = 0;
                        // The player's main unit goes into PlayerUnits here, so IsPerfectVictory
                        // can later read its health.
                        PlayerUnits.Add(GetPlayerMainUnit());
                        SetScore(0);
                        // Level has to be set before InitLevelInfo, which reads it. Analytics
                        // reports it 1-based, so stored level 0 is sent as 1.
                        Level = Repository.Repository.GetLevel(StaticParams.SelectedSide);
                        InitLevelInfo();
                        var eventData = new Dictionary<string, object>();
                        eventData.Add("level_index", Level + 1);
                        Analytics.CustomEvent("level_start", eventData);
                        _enemyStartPoint = EnemyStartPoint.transform.position;
                        _playerStartPoint = PlayerStartPoint.transform.position;
                        // The pooler is created last because it needs both start points, which are
                        // read just above.
                        _objectPooler = new ObjectPooler(this , _playerStartPoint, _enemyStartPoint);
                    }
                }
            }
		}

        /// <summary>
        /// This fills the shared pool with 30 fresh GameObjects. Each one has an AudioSource set to
        /// the stored effects volume when it is created.
        /// </summary>
        private void InitAudioSources()
        {
            for (var i = 0; i < 30; i++)
            {
                GameObject audioObject = new GameObject();
                audioObject.AddComponent<AudioSource>();
                AudioSource audioSource = audioObject.GetComponent<AudioSource>();
                audioSource.volume = Repository.Repository.GetFXVolume();
                _audioSources.Add(audioSource);
            }
        }

        /// <summary>
        /// A stored LevelPointInSec of 0 counts as "not configured". In that case the level-point
        /// settings and function parameters are copied from the Level prefab at _levels[Level],
        /// keeping the stored perfect flag and difficulty.
        /// </summary>
        private void InitLevelInfo()
        {
            var levelInfo = Repository.Repository.GetLevelInfo(Level);
            if (levelInfo.LevelPointInSec == 0)
            {
                var level = _levels[Level].GetComponent<Level>();
                Repository.Repository.SaveLevel(levelInfo.Level, levelInfo.IsPerfect, level.LevelPointsInSec, level.FuncShift, level.FuncLength, levelInfo.GetDifficult());
            }
        }

        private void InitFlag()
        {
            Flag = Instantiate(FlagPrefab, new Vector3(0, 0, 0), new Quaternion());
            Flag.SetActive(false);
        }

        private void Update()
        {
            // While the boss tutorial is showing, nothing else in Update runs. On mouse release
            // the panel hides and the camera moves to State 2, and the village check below runs in
            // the same frame.
            if (_isBossTutorialStarted && !_isBossTutorialComplete)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    _isBossTutorialComplete = true;
                    HideBossTutorial();
                    _cameraAnimator.SetInteger("State", 2);
                }
                else
                {
                    return;
                }
            }
            // Releasing the mouse on the village tutorial ends the tutorial phase. It saves
            // completion, stops the camera animation and calls GameCanPlay, which turns on play at
            // the first game speed.
            if (_isVillageTutorialStarted && !_isVillageTutorialComplete)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    _isVillageTutorialComplete = true;
                    HideVillageTutorial();
                    _cameraAnimator.enabled = false;
                    GameCanPlay();
                }
                else
                {
                    return;
                }
            }
            if (!IsGameCanPlay)
            {
                return;
            }
            var deltatime = Time.deltaTime;
            // The index only moves forward when the unit stays in the list. Null entries are
            // removed here, and finished units are expected to leave UpdatebleUnits inside
            // EnqueuePlayer or EnqueueEnemy; otherwise the same slot would be visited again.
            for (var i = 0; i < UpdatebleUnits.Count;)
            {
                var unit = UpdatebleUnits[i];
                if (unit == null)
                {
                    UpdatebleUnits.RemoveAt(i);
                    continue;
                }
                unit.ExecuteUpdate(deltatime);
                if (unit.ReadyToRemoveFromeAlive)
                {
                    if (unit.IsPlayer)
                    {
                        ObjectPooler.EnqueuePlayer(unit);
                    }
                    else
                    {
                        ObjectPooler.EnqueueEnemy(unit);
                    }
                    continue;
                }

                i++;
            }

            // Enemy spawning stops for good once BossGone has been called.
            if (!_isBossGone)
            {
                _probabilityEnemyCreateStaregy.CreateIfNeed(deltatime);
            }

            // After the boss has left, the portal is destroyed only when no enemy is left of the
            // enemy start x. The _portalDestroyStarted flag keeps DestroyPortal from being called
            // more than once.
            if (_isBossLeft && !_portalDestroyStarted)
            {
                foreach (ITarget unit in EnemyUnits)
                {
                    if (unit.GetCurrentPosition().x < _enemyStartPoint.x)
                    {
                        return;
                    }
                }
                _portalDestroyStarted = true;
                _portal.DestroyPortal();
            }
        }

        public void RemoveFlag()
        {
            Flag.SetActive(false);
        }

        private void FixedUpdate()
        {
            if (!IsGameCanPlay || IsFightFinished())
            {
                return;
            }
            _fixedDeltaTime = Time.fixedDeltaTime;
            // The countdown drains each physics step. When it reaches zero and the score is below
            // the cap, one point is added and the countdown resets to ScoreIncreaseTime; with 0.5
            // s that is two points per second of game time.
            _scoreIncreaseTime -= _fixedDeltaTime;
            var score = GetScore();
            var maxScore = GetMaxMoneyValue();
            // A change in the money cap (the max money value) also sets the redraw flag, even on a
            // step where no point is added.
            if (_previousMaxMoneyValue != maxScore)
            {
                _needUpdateScore = true;
            }
            if (_scoreIncreaseTime <= 0 && score < maxScore)
            {
                _scoreIncreaseTime = ScoreIncreaseTime;
                IncScore(1);
                _needUpdateScore = true;
            }
        }

        public override bool IsFightFinished()
        {
            return _isBossGone;
        }

        private void LateUpdate()
        {
            

            
            // The score text is rebuilt at most once per frame, only when flagged. Saving the cap
            // here is what lets FixedUpdate notice the next cap change; a score of 37.6 with a cap
            // of 100 shows as "37 / 100".
            if (_needUpdateScore)
            {
                _previousMaxMoneyValue = GetMaxMoneyValue();
                _scoreText.text = (int)GetScore() + " / " + _previousMaxMoneyValue;
                _needUpdateScore = false;
            }
        }

        public static GameScopeBase GetInstance()
        {
            if (_gameScope == null)
            {
                _gameScope = GameObject.FindGameObjectWithTag("GameScope").GetComponent<GameScopeBase>();
            }
            return _gameScope;
        }

        public void MegaGameSpeed()
        {
            IsGamePause = false;
            // This sets time to ten times the shared base scale. It is the pace used when the
            // tutorial is skipped.
            Time.timeScale = GameScopeBase.TimeScale * 10;
        }

        private int _previousMaxMoneyValue;
        private bool _isLevelIncreased;
        private bool _isBossLeft;
        private bool _portalDestroyStarted;
        private bool _isVictory;
        private ScoreModel _resultScore;

        public override void EndGame(bool isVictory)
		{
            // The game-ended flag is checked again inside the lock so that concurrent or repeated
            // calls settle the fight only once.
            if (_isGameEnded)
            {
                return;
            }
            lock (this)
            {
                if (_isGameEnded)
                {
                    return;
                }
                _isVictory = isVictory;
                
                // maxLevel is read before anything is saved, so every frontier comparison below
                // uses the level that was the frontier before this fight.
                var maxLevel = Repository.Repository.GetMaxLevel(StaticParams.SelectedSide);
                _isGameEnded = true;
                var levelInfo = Repository.Repository.GetLevelInfo(Level);
                Leaderboards.ReportTimeInFights();
                if (_isVictory)
                {
                    var timeSinceLevelLoad = Time.timeSinceLevelLoad;
                    // The same elapsed time is sent in milliseconds to both the fastest and the
                    // longest leaderboard; 83.4 s is sent as 83400.
                    Social.ReportScore((long)(timeSinceLevelLoad * 1000), Leaderboards.GetFastest(), (bool valueSend) => { });
                    Social.ReportScore((long)(timeSinceLevelLoad * 1000), Leaderboards.GetLongest(), (bool valueSend) => { });
                }
                var newDifficult = Difficult.Undefined;
                var prevDifficult = levelInfo.GetDifficult();
                int previousStarsCount = 0;
                // Replaying the frontier level (maxLevel == Level) passes 0 previous stars to the end
                // panel; replaying an earlier level passes the stars it already had, so the panel
                // can show only what changed.
                if (maxLevel == Level)
                {
                    previousStarsCount = 0;
                }
                else
                {
                    previousStarsCount = (int)prevDifficult;
                }
                // After a frontier win the selected difficulty is stored. After a replay win the
                // higher of the selected and stored difficulty is kept, so a stored 3 stays 3
                // after a win at 1. A frontier loss gives Undefined, and a replay loss keeps the
                // stored value.
                if (isVictory)
                {
                    newDifficult = maxLevel == Level ? StaticParams.Difficult : StaticParams.Difficult >
                        prevDifficult ? StaticParams.Difficult : prevDifficult;
                }
                else
                {
                    newDifficult = maxLevel == Level ? Difficult.Undefined : prevDifficult;
                }
                if (Level == maxLevel)
                {
                    // Winning the frontier level saves the result, then moves the side to the next
                    // level, or marks the game finished at StaticParams.MaxLevel.
                    _resultScore = isVictory ? GetWinScore(false) : GetLoseScore();
                    if (isVictory)
                    {
                        _isLevelIncreased = true;
                        Repository.Repository.SaveLevel(Level, IsPerfectVictory(), levelInfo.LevelPointInSec, levelInfo.FuncShift, levelInfo.FuncLength, newDifficult);
                        if (Level < StaticParams.MaxLevel)
                        {
                            Repository.Repository.SaveCurrentLevel(StaticParams.SelectedSide, Level + 1);
                        }
                        else
                        {
                            Repository.Repository.SetGameFinished();
                        }
                        var eventData = new Dictionary<string, object>();
                        eventData.Add("level_index", Level + 1);
                        Analytics.CustomEvent("level_complete", eventData);
                    }
                }
                else
                {
                    // A replay saves only when the difficulty improved, and then it writes the
                    // perfect flag as true.
                    _resultScore = isVictory ? GetWinScore(levelInfo.IsPerfect) : GetLoseScore();
                    if (isVictory && newDifficult > prevDifficult)
                    {
                        Repository.Repository.SaveLevel(Level, true, levelInfo.LevelPointInSec, levelInfo.FuncShift, levelInfo.FuncLength, newDifficult);
                    }
                }

                // Kill score is multiplied by 1.7 and truncated after the model is built, so the
                // saved sum and the panel both use the raised value; 100 becomes 170.
                _resultScore.KillScore = (int)(_resultScore.KillScore * 1.7);

                _resultScore.StarsCount = _isVictory ? (int)newDifficult : (int)Difficult.Undefined;
                Repository.Repository.SaveMoney(GetMoney() + _resultScore.GetSum());
                if (isVictory && newDifficult > prevDifficult)
                {
                    // Only the gain in stars is added to the stored total, so going from 1 to 3
                    // adds 2.
                    Repository.Repository.SaveStars(Repository.Repository.GetStars() + (int)newDifficult - (int)prevDifficult);
                }
                var endPanel = Instantiate(EndGamePanel);
                endPanel.transform.SetParent(Canvas.transform, false);
                endPanel.GetComponent<MultiplaerEndGamePanelController>().SetTexts(isVictory, _resultScore.KillScore, _resultScore.PerfectVictoryScore, 
                        _resultScore.LevelBonusScore, StaticParams.SelectedSide, _resultScore.StarsCount, previousStarsCount);
                Social.ReportScore(_resultScore.KillScore, Leaderboards.GetHighScore(), (bool valueSend) => { });

                // Pausing comes last, after the rewards are saved and the end panel is shown.
                PauseGame();
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // Backgrounding the app opens the game menu unless the fight has ended or an ad is
            // showing.
            if (pauseStatus && !_isGameEnded && !IsShowAds)
            {
                ShowGameMenuIfNeed();
            }
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus && !_isGameEnded && !IsShowAds)
            {
                ShowGameMenuIfNeed();
                // Losing focus also pauses through the static _gameScope reference, not through
                // this instance.
                _gameScope.PauseGame();
            }
        }

        private void ShowGameMenuIfNeed()
        {
            // The menu is created only while GameMenuPanel is null, so repeated pause and focus
            // events do not stack copies of it.
            if (GameMenuPanel == null)
            {
                GameMenuPanel = Instantiate(GameMenuPanelPref);
                GameMenuPanel.transform.SetParent(Canvas.transform, false);
            }
        }

        /// <summary>
        /// A loss pays only the kill score.
        /// </summary>
        private ScoreModel GetLoseScore()
        {
            return new ScoreModel
            {
                KillScore = (int)KillScore,
            };
        }

        public void BossGone()
        {
            _isBossGone = true;
        }

        

        /// <summary>
        /// A frontier win pays the level bonus, 150 × (Level + 1) × 0.9. A perfect win adds the gap
        /// up to the 1.1 factor; for Level 0 that is a bonus of 135 plus 30.
        /// </summary>
        private ScoreModel GetWinScore(bool isPreviousTurnPerfect)
        {
            var nextLevel = Level + 1;
            // This is called before EndGame saves the next level, so the stored max level still
            // matches the level just played.
            if (Repository.Repository.GetMaxLevel(StaticParams.SelectedSide) == Level)
            {
                if (IsPerfectVictory())
                {
                    return new ScoreModel
                    {
                        KillScore = (int)KillScore,
                        PerfectVictoryScore = (int)(GetLevelBonusWithoutKoef(Level) * _winKoefPerfect - _levelInsScore * nextLevel * _winKoefNotPerfect),
                        LevelBonusScore = (int)(_levelInsScore * nextLevel * _winKoefNotPerfect)
                    };
                }
                else
                {
                    return new ScoreModel
                    {
                        KillScore = (int)KillScore,
                        LevelBonusScore = (int)(_levelInsScore * nextLevel * _winKoefNotPerfect),
                    };
                }
            }
            else
            {
                // A replay of an older level never gets the level bonus again; only a perfect win
                // on a level not yet stored as perfect pays the difference between the 1.1 and
                // 0.9 factors.
                if (IsPerfectVictory() && !isPreviousTurnPerfect)
                {
                    return new ScoreModel
                    {
                        KillScore = (int)KillScore,
                        PerfectVictoryScore = (int)(_levelInsScore * nextLevel * _winKoefPerfect - _levelInsScore * nextLevel * _winKoefNotPerfect)
                    };
                }
                else
                {
                    return new ScoreModel
                    {
                        KillScore = (int)KillScore,
                    };
                }
            }
        }

        /// <summary>
        /// This is the base level bonus before any factor; level 0 gives 150 and level 4 gives 750.
        /// </summary>
        public static int GetLevelBonusWithoutKoef(int level)
        {
            var nextLevel = level + 1;
            return _levelInsScore * nextLevel;
        }

        /// <summary>
        /// This gives the same value as the LevelBonusScore of a frontier win, the base bonus times
        /// 0.9.
        /// </summary>
        private int GetLevelBonusWithLoseKoef()
        {
            var nextLevel = Level + 1;
            return (int)(_levelInsScore * nextLevel * _winKoefNotPerfect);
        }

        private bool IsPerfectVictory()
        {
            ITarget mainUnit = GetPlayerMainUnit();
            // A victory counts as perfect only when the player's main unit ends the fight at full
            // health.
            return mainUnit.GetCurrentHealth() == mainUnit.GetMaxHealth();
        }

        public override bool CanDrag()
        {
            // Dragging is allowed only once the tutorial is complete.
            return IsTutorialComplete;
        }

        public int GetMoney()
        {
            // This reads the saved money, not the score gathered during the fight; EndGame adds
            // the reward to it.
            return Repository.Repository.GetMoney();
        }

        public void CreateTestUnit()
        {
            _probabilityEnemyCreateStaregy.CreateTextUnit();
            // The counter is increased inside the log call, so the first test unit logs 1.
            Debug.Log("CreateTestUnit " + (_createdTestUnitCount += 1));
        }

        public bool NeedShowStory()
        {
            // A story is shown only after a frontier win in this scene whose level has story text.
            // Level is not increased here, so the text belongs to the level just won.
            return _isLevelIncreased && !string.IsNullOrEmpty(_levels[Level].GetComponent<Level>().StoryText);
        }

        public string GetStoryText()
        {
            return LocalizationProvider.GetLocalization(_levels[Level].GetComponent<Level>().StoryText);
        }

        public void BossLeft()
        {
            _isBossLeft = true;
        }

        public GameObject[] GetLevels()
        {
            return _levels;
        }

        public bool NeedShowAds()
        {
            // Ads are shown only after a victory, once the stored max level is above 9, and only
            // if StaticParams also allows them.
            return Repository.Repository.GetMaxLevel(StaticParams.SelectedSide) > 9 && StaticParams.NeedShowAds()
                && _isVictory;
        }
    }

    /// <summary>
    /// This holds the reward parts for one fight. StarsCount is kept with them for the end panel
    /// but is not part of GetSum.
    /// </summary>
    class ScoreModel
    {
        public ScoreModel()
        {
        }

        public int KillScore { get; set; }

        public int PerfectVictoryScore { get; set; }

        public int LevelBonusScore { get; set; }

        public int StarsCount { get; set; }

        public int GetSum()
        {
            return KillScore + PerfectVictoryScore + LevelBonusScore;
        }
    }

    /// <summary>
    /// These items come from UnitRepository and are returned unchanged by
    /// GetUnitLevelsDistribution.
    /// </summary>
    [Serializable]
    public class UnitLevelsDistributionItem
    {
        public int levelFrom;
        public int Step;
    }
}
