/*
 * Runs one side of a two-player real-time match over Google Play Games. It sets up the scene,
 * pools units, exchanges messages with the opponent and keeps both sides on a shared clock.
 * Startup goes InitMultiplaerCreateQuickGame, then ShowGame, HideMenu and SendStartGame, while the
 * opponent's start message arrives in EnemyReadyToStart. Once both ready flags are set, the next
 * FixedUpdate fixes the start time and play begins. FixedUpdate advances its own clock in fixed
 * steps, ends a turn every two seconds, pauses while the opponent is behind, and spawns queued
 * units of both sides at turn boundaries. Send methods serialize events through MessageHelper and
 * broadcast them reliably, and ProcessMessage dispatches incoming data to the private handlers; in
 * the editor most sends are also fed back to those handlers, so one instance plays both sides.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Repository;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Upgrade;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

namespace Assets.Scripts
{

    /// <summary>
    /// The game class
    /// </summary>
    public class GameScopeMultiplaer : GameScopeBase
    {
        private static int _levelInsScore = 150;

        public float LevelPointsInSec = 2f;

        public GameObject UnitRepository;

        /// <summary>
        /// Enemy prefabs copied from UnitRepository in Awake. Unit indexes in create messages point
        /// into this list, and AddToCreateQueue rejects any index outside it.
        /// </summary>
        private List<GameObject> _enemies;

        [HideInInspector]
        public Action<float> SuperAttackAction { get; set; }

        /// <summary>
        /// Создать игрока
        /// </summary>
        public GameObject PlayerStartPoint;
        /// <summary>
        /// Создать противника
        /// </summary>
        public GameObject EnemyStartPoint;

        /// <summary>
        /// Счет
        /// </summary>
        public Text ScoreText;

        public GameObject MultiplaerMenuPanel;

        public int Health;

        public int ScoreIncreaseMaxLevel;

        /// <summary>
        /// Открывание двери
        /// </summary>
        public GameObject DoorOpenPointGood;
        /// <summary>
        /// Открывание двери
        /// </summary>
        public GameObject DoorOpenPointBad;
        /// <summary>
        /// Флаг, за который нужно зацепиться
        /// </summary>
        public GameObject FlagPrefab;

        /// <summary>
        /// Кнопка, замораживающая раненных юнитов
        /// </summary>
        public Button ButtonHoldPosition;

        [HideInInspector]
        public GameObject Flag;


        /// <summary>
        /// Тестовый режим создения юнитов. Любой играет за противника с одним типом юнита
        /// </summary>
        public bool IsTestCreateOnlyByButton;

        #region GameMenu
        public GameObject GameMenuPanelPref;
        #endregion

        public int[] MaxMoneyByLevel;
        

        /// <summary>
        /// Length of one turn in seconds. Turn messages are sent, and both create queues are
        /// checked, on this period.
        /// </summary>
        private readonly float _fightStepTime = 2f;
        private float _fixedDeltaTime;
        /// <summary>
        /// Cached by GetInstance from the object tagged GameScope. The player create queue in
        /// FixedUpdate spawns through this instance.
        /// </summary>
        private static GameScopeBase _gameScope;
        /// <summary>
        /// Offset subtracted from the good door's x to get the player's retreat point. Init sets it
        /// to 1.
        /// </summary>
        private int _taTergetPointDelta;
        private bool _isFightStarted;
        /// <summary>
        /// Guards Init so its setup runs only once even if Init is called again after Awake.
        /// </summary>
        private bool _init;
        private int _createdTestUnitCount;
        private GameObject _startMask;
        private Camera _cameraMain;
        private bool _isVictory;
        private ScoreModel _resultScore;
        private bool _isFightFinished;
        private readonly object _lockObj = new object();
        private RealTimeMultiplayerListenerImpl _realTimeMultiplayerListener;
        private ScreenFader _screenFader;
        /// <summary>
        /// Units waiting to spawn, each with a create time relative to _startTime. Enemy entries
        /// come from messages and carry no GameObject, while player entries carry the unit's
        /// object.
        /// </summary>
        private List<CreateUnitParams> _enemyCeateQueue = new List<CreateUnitParams>();
        private List<CreateUnitParams> _playerCreateQueue = new List<CreateUnitParams>();
        /// <summary>
        /// Set by SendStartGame (player) and EnemyReadyToStart (enemy). Only when both are true
        /// does StartGameIfAllReady let the clock be fixed.
        /// </summary>
        private bool _playerReadyToStart;
        private bool _enemyReadyToStart;
        /// <summary>
        /// Absolute time on the _timeSinceLevelLoad scale of the next turn boundary, at which the
        /// create queues are drained.
        /// </summary>
        private float _nextCreateTime;
        /// <summary>
        /// Number of the next turn to announce. It starts at 1, so turn n is sent at _startTime + n
        /// × _fightStepTime.
        /// </summary>
        private int _playerTurnNumber = 1;
        private float _previousEnemyReceiptTime;
        private double _previousSendTime;
        /// <summary>
        /// Value of _timeSinceLevelLoad when play began. Every create time and GetTimeFromStart are
        /// measured from it.
        /// </summary>
        private float _startTime;
        /// <summary>
        /// Sum of fixed steps since this object began stepping. It is the match clock, kept apart
        /// from Unity's own level time, and it also advances before play starts.
        /// </summary>
        private float _timeSinceLevelLoad;
        /// <summary>
        /// Turn number last received from the opponent, 0 until the first turn message arrives.
        /// </summary>
        private int _enemyTurnNumber;
        /// <summary>
        /// Raised once both sides are ready. FixedUpdate then sets _isTimeFixed so the start time
        /// is taken only once.
        /// </summary>
        private bool _canFixTime;
        private bool _isTimeFixed;

        private float _unitsUpdateDeltaTime;
        private int _frameCount;
        /// <summary>
        /// Log buffer of elapsed times, appended on each playing step. PrintAndResetStr writes it
        /// out and clears it.
        /// </summary>
        private string _str;
        /// <summary>
        /// Countdown to the next passive score tick. Init sets it to 0 so the first tick lands on
        /// the first playing step.
        /// </summary>
        private float _scoreIncreaseTime = 1f;
        private double _winKoefPerfect = 1.1;
        private double _winKoefNotPerfect = 0.9;
        private bool _isPerfectStarVisible = true;

        void Awake()
        {
            // Fetches components and volume settings, finds the Canvas by tag, and copies the
            // enemy prefab list. _enemies must be filled here before EnemyReadyToStart hands it to
            // the pooler. Then it runs Init and disables the camera's Animator.
            GC.Collect();
            _createdUnitsCount = new Dictionary<int, int>();
            _audioSource = GetComponent<AudioSource>();
            _audioSource.volume = Repository.Repository.GetMusicVolume();
            _screenFader = GetComponent<ScreenFader>();
            Canvas = GameObject.FindGameObjectWithTag("Canvas").GetComponent<Canvas>();

            var repository = UnitRepository.GetComponent<UnitRepository>();

            _enemies = 
                new List<GameObject>(repository.Units);

            Init();

            _cameraMain = Camera.main;

            Animator cameraAnimator = _cameraMain.GetComponent<Animator>();
            cameraAnimator.enabled = false;
        }

        public void GameCanPlay()
        {
            // Called from FixedUpdate once the start time is fixed. It opens the playing branch of
            // FixedUpdate and restores game speed through FirstGameSpeed.
            IsGameCanPlay = true;
            FirstGameSpeed();
        }

        public void Init()
        {
            // Checked outside and again inside the lock. After the first call, later calls skip
            // the lock, and two overlapping calls still run the setup only once.
            if (!_init)
            {
                lock (_lockObj)
                {
                    if (!_init)
                    {
                        _init = true;
                        InitAudioSources();
                        InitFlag();

                        _playerAttackPoint = PlayerAttackPoint.transform.position;
                        // The enemy attack point is nudged 0.1 left in x, so a marker at (10, 2)
                        // gives (9.9, 2).
                        _enemyAttackPoint = 
                            new Vector2(EnemyAttackPoint.transform.position.x - 0.1f, EnemyAttackPoint.transform.position.y);
                        _taTergetPointDelta = 1;
                        // The retreat point lies one unit left of the good door, so a door at x =
                        // 5 gives 4.
                        _playerRetreatPoint = DoorOpenPointGood.transform.position.x - _taTergetPointDelta;

                        _scoreIncreaseTime = 0;
                        _isGameEnded = false;
                        // The two main targets go into PlayerUnits and EnemyUnits before any unit
                        // spawns.
                        PlayerUnits.Add(GetPlayerMainUnit());
                        EnemyUnits.Add(GetAttackPount(EnemyAttackPoint));

                        SetScore(0);

                        _enemyStartPoint = EnemyStartPoint.transform.position;
                        _playerStartPoint = PlayerStartPoint.transform.position;

                        // The pooler needs both start points, so it is created only after they are
                        // read.
                        _objectPooler = new ObjectPooler(this, _playerStartPoint, _enemyStartPoint);
                    }
                }
            }
        }

        private void InitCommonUpgrades() {
            // Runs from HideMenu, before the start message is sent. It resets the area-effect
            // lists and reads upgrade levels saved in Repository. The score-increase level must be
            // a valid index into PotatoBagCountByLevel.
            _deacelerationAreaEffect = new List<DeacelerationAreaEffectButton>();
            _discordAreaEffect = new List<DiscordAreaEffectButton>();
            _playerRageAreaEffect = new List<PlayerRageAreaEffectButton>();

            // Прирост монет
            var scoreIncreaseUpgradeStrategy =
                new UnitUpgradeStrategies.CommonUpgradeStrategies.ScoreIncreaseUpgradeStrategy();
            scoreIncreaseUpgradeStrategy.InitCurrentValue();
            // Passive income cap taken from MaxMoneyByLevel through the upgrade strategy.
            // FixedUpdate stops ticks at this value and clamps any score above it.
            _maxMoneyValue = scoreIncreaseUpgradeStrategy.GetMaxMoneyValue(MaxMoneyByLevel);
            //Сколько очков вы получаете за каждый тик
            ScoreByPotatoBag = 
                UI.Upgrade.BuyPotatnoButton.PotatoBagCountByLevel[Repository.Repository.GetScoreIncreaseLevel()];

            //Текущее здоровье деревни
            var villageHealthUpgradeStrategy = new VillageHealthUpgradeStrategy();
            villageHealthUpgradeStrategy.InitCurrentValue();
			
            //Money By Kill
            MoneyByKillKoef = StaticParams.MoneyByKillKoef;

            var moneyByKillUpgradeStrategy = new UnitUpgradeStrategies.CommonUpgradeStrategies.MoneyByKillUpgradeStrategy();
            moneyByKillUpgradeStrategy.InitCurrentValue();
        }

        private void InitAudioSources()
        {
            // Creates 30 new scene objects, each with an AudioSource at the saved effects volume,
            // and appends them to _audioSources.
            for (int i = 0; i < 30; i++)
            {
                GameObject go = new GameObject();
                go.AddComponent<AudioSource>();
                AudioSource snd = go.GetComponent<AudioSource>();
                snd.volume = Repository.Repository.GetFXVolume();
                _audioSources.Add(snd);
            }
        }

        private void InitFlag()
        {
            // The flag is created once and kept inactive. RemoveFlag hides it again instead of
            // destroying it.
            Flag =
                Instantiate(FlagPrefab, new Vector3(0, 0, 0), new Quaternion());
            Flag.SetActive(false);
        }

        void Update()
        {
            if (!IsGameCanPlay)
            {
                return;
            }
        }

        public void RemoveFlag()
        {
            Flag.SetActive(false);
        }


        private void FixedUpdate()
        {
            // All match timing sums Time.fixedDeltaTime instead of the frame-dependent deltaTime.
            float fixedTime = Time.fixedDeltaTime;
            _timeSinceLevelLoad += fixedTime;

            // Runs once after both sides are ready. The start time is set to now and the first
            // turn boundary to two seconds later. For example, now = 7.3 gives _startTime 7.3 and
            // _nextCreateTime 9.3.
            if (_canFixTime && !_isTimeFixed) {
                _isTimeFixed = true;
                _nextCreateTime = _timeSinceLevelLoad + _fightStepTime;
                _startTime = _timeSinceLevelLoad;
                GameCanPlay();

            }

            if (!IsGameCanPlay)
            {
                return;
            }

            _str += GetTimeFromStart() + ";";


            foreach (var unit in UpdatebleUnits) {
                unit.ExecuteUpdate(fixedTime);
            }

            // Turn n ends once n × 2 s have passed since start, so turn 1 is sent at 2 s and turn
            // 2 at 4 s. The counter advances after sending, so at most one turn is sent per step.
            if (_startTime + _playerTurnNumber * _fightStepTime <= _timeSinceLevelLoad) {
                Debug.Log("Send TurnNumber = " + _playerTurnNumber + "; " + (_timeSinceLevelLoad - _startTime));

                SendTerminateTurn();

                _playerTurnNumber++;
            }

            // The game pauses here while the opponent lags. EnemyTerminateTurn and CreateEnemyUnit
            // restore speed when the opponent's messages arrive.
            if (IsWaitForEnemy()) {
                PauseGame();
            }

            // Queues are drained only at turn boundaries, so a unit spawns at the first boundary
            // at or after its create time. With boundaries at 2, 4 and 6 s, a create time of 5.4
            // spawns at 6.
            if (_timeSinceLevelLoad >= _nextCreateTime) {
                var printCreate = false;

                var printCreateEn = "En: ";
                // The index moves on only when nothing was removed, because RemoveAt shifts the
                // next entry into slot i.
                for (int i = 0; i < _enemyCeateQueue.Count;) {
                    var createParams = _enemyCeateQueue[i];
                    if (createParams.CreateTime + _startTime <= _timeSinceLevelLoad) {
                        _enemyCeateQueue.RemoveAt(i);
                        // Both queue writers in this file pass an id, so Id holds a value here.
                        CreateEnemyUnitNow(createParams.UnitIndex, createParams.Z, createParams.Speed, createParams.Randomizer, createParams.Id.Value);

                        printCreateEn += createParams.UnitIndex + ", ";

                        printCreate = true;
                    } else {
                        i++;
                    }
                }

                printCreateEn += "\nPl: ";
                for (int i = 0; i < _playerCreateQueue.Count;) {
                    var createParams = _playerCreateQueue[i];
                    if (createParams.CreateTime + _startTime <= _timeSinceLevelLoad) {
                        _playerCreateQueue.RemoveAt(i);
                        // Player units are taken from the pool through the cached instance. Each
                        // one is then added to the player list and counted under its unit index.
                        var unit = _gameScope.ObjectPooler.DequeuePlayerUnit(createParams.UnitIndex, createParams.Unit, createParams.Z, createParams.Speed, createParams.Randomizer, createParams.Id.Value);
                        Debug.Log("CreateUnitNow IsPlayer = true; Time = " + (_timeSinceLevelLoad - _startTime) + "; id = " + unit.Id + "; speed = " + unit.Speed);

                        printCreateEn += createParams.UnitIndex + ", ";

                        _gameScope.GetPlayerUnits().Add(unit);
                        _gameScope.IncCreatedCount(createParams.UnitIndex);
                        printCreate = true;
                    } else {
                        i++;
                    }
                }

                if (printCreate) {
                    Debug.Log("Time = " + (_timeSinceLevelLoad - _startTime) + "\n" + printCreateEn);
                }
                    
                // Advances by one step rather than to now plus a step, so boundaries stay on
                // multiples of two seconds from start.
                _nextCreateTime += _fightStepTime;
            }

            _fixedDeltaTime = fixedTime;

            // Passive income adds one point every ScoreIncreaseTime seconds while the score is
            // below the cap. _needUpdateScore makes LateUpdate refresh the label.
            _scoreIncreaseTime -= _fixedDeltaTime;					
            float score = GetScore();
            if (_scoreIncreaseTime <= 0 &&			
                score < _maxMoneyValue)
            {
                _scoreIncreaseTime = ScoreIncreaseTime;
                IncScore(1);
                _needUpdateScore = true;
            }

            // A score raised above the cap elsewhere is clamped back down to it.
            if (score > _maxMoneyValue)
            {
                SetScore(_maxMoneyValue);
            }
        }

        /// <summary>
        /// Writes the accumulated time log and empties the buffer.
        /// </summary>
        public void PrintAndResetStr() {
            Debug.Log("for Id = " + _str);
            _str = string.Empty;
        }

        /// <summary>
        /// Update loop that counts waits for fixed update and sums Time.deltaTime over them. On
        /// every fifth wait it passes the summed time to each updatable unit, then resets both
        /// counters.
        /// </summary>
        IEnumerator ExecuteUpdateForUnits() {
            int frameCount = 0;
            float timeFromPreviousFrame = 0;

            while (true) {
                frameCount++;
                timeFromPreviousFrame += Time.deltaTime;
                if (frameCount == 5) {
                    foreach (var unit in UpdatebleUnits) {
                       
                        unit.ExecuteUpdate(timeFromPreviousFrame);

                    }
                    frameCount = 0;
                    timeFromPreviousFrame = 0;
                }

                yield return new WaitForFixedUpdate();
            }
            
        }

        /// <summary>
        /// True when the last turn sent is ahead of the last turn received. After sending turn 3,
        /// _playerTurnNumber is 4, so with only turn 2 received, 4 - 1 &gt; 2 holds.
        /// </summary>
        private bool IsWaitForEnemy() {
            return _playerTurnNumber - 1 > _enemyTurnNumber;
        }

        private void LateUpdate()
        {
            // Writes the score label at most once per frame, and only when a change was flagged.
            // The shown value is truncated to int.
            if (_needUpdateScore)
            {
                ScoreText.text = ((int)GetScore()).ToString();
                _needUpdateScore = false;
            }
        }

        /// <summary>
        /// Finds the component by the GameScope tag on first use and caches it in a static field,
        /// so later calls skip the search.
        /// </summary>
        public static GameScopeBase GetInstance()
        {
            if (_gameScope == null)
            {
                _gameScope = 
                    GameObject.FindGameObjectWithTag("GameScope")
                        .GetComponent<GameScopeBase>();
            }

            return _gameScope;
        }

        public override void EndGame(bool isVictory)
        {
            // Uses the same double check as Init but locks on this instance. Only the first call
            // records the result, reports scores, saves money and shows the end panel.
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
                _isGameEnded = true;

                if (_isVictory)
                {
                    // On victory, Unity's level time in milliseconds goes to two leaderboards, so
                    // 83.25 s reports 83250. The report callbacks ignore the result.
                    var time = Time.timeSinceLevelLoad;
                    Social.ReportScore((long)(time * 1000), Leaderboards.GetFastest(), (b => {}));
                    Social.ReportScore((long)(time * 1000), Leaderboards.GetLongest(), (b => {}));
                }

                _resultScore = 
                    isVictory? GetWinScore(false) : GetLoseScore();

                // The kill score is raised by 70% and truncated, so 25 becomes 42, before it is
                // saved and shown.
                _resultScore.KillScore = (int) (_resultScore.KillScore * 1.7);

                // The reward sum is added to the stored money total.
                Repository.Repository.SaveMoney(GetMoney() + _resultScore.GetSum());

                var endPanel = 
                    Instantiate(EndGamePanel);

                endPanel.transform.SetParent(Canvas.transform, false);
                endPanel.GetComponent<MultiplaerEndGamePanelController>()
                    .SetTexts(
                        isVictory, _resultScore.KillScore, _resultScore.PerfectVictoryScore, 
                        _resultScore.LevelBonusScore, StaticParams.SelectedSide, 
                        _resultScore.StarsCount, 0);

                PauseGame();
            }
            
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // When the app is paused during a fight that is still running, the game menu is shown.
            if (pauseStatus && !_isGameEnded && _isFightStarted)
            {
                ShowGameMenuIfNeed();
            }
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            // Losing focus during a running fight shows the menu and also pauses the game.
            if (!hasFocus && !_isGameEnded && _isFightStarted)
            {
                ShowGameMenuIfNeed();
                PauseGame();
            }
        }

        private void ShowGameMenuIfNeed()
        {
            // GameMenuPanel serves as the guard, so a second call while a menu exists creates
            // nothing.
            if (GameMenuPanel == null)
            {
                GameMenuPanel = Instantiate(GameMenuPanelPref);
                GameMenuPanel.transform.SetParent(Canvas.transform, false);
            }
        }

        private ScoreModel GetLoseScore()
        {
            // Both the loss result and the win result carry only the kill score, truncated to int.
            return new ScoreModel()
            {
                KillScore = (int)KillScore
            };
        }

        private ScoreModel GetWinScore(bool isPreviousTurnPerfect)
        {
            return new ScoreModel()
            {
                KillScore = (int)(KillScore)
            };
        }

        private bool IsPerfectVictory()
        {
            // A victory counts as perfect when the player's main unit is at full health.
            var unit = GetPlayerMainUnit();
            return unit.GetCurrentHealth() == unit.GetMaxHealth();
        }

        public override bool CanDrag()
        {
            return true;
        }

        public int GetMoney()
        {
            return Repository.Repository.GetMoney();
        }

        public override bool IsFightFinished()
        {
            return _isFightFinished;
        }

        public override ITarget GetMainApponent()
        {
            return GetAttackPount(EnemyAttackPoint);
        }

        public void InitMultiplaerCreateQuickGame()
        {
            // Requests a quick match with exactly one opponent, minimum and maximum both 1, using
            // the multiplayer level as the variant. Errors from the request are only logged. In
            // the editor, the listener is told the room connected at once.
            var miltiplaerLevel = (uint)StaticParams.MultiplaerLevel;
            _realTimeMultiplayerListener = new RealTimeMultiplayerListenerImpl(this);
            try
            {
                PlayGamesPlatform.Instance.RealTime.CreateQuickGame(1, 1, miltiplaerLevel, _realTimeMultiplayerListener);
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }

            if (Application.isEditor)
            {
                _realTimeMultiplayerListener.OnRoomConnected(true);
            }
        }

        public void CancelGame()
        {
            // Leaves the real-time room through the Play Games API.
            PlayGamesPlatform.Instance.RealTime.LeaveRoom();
        }

        public void ShowGame()
        {
            // Starts a fade-in with HideMenu set as the fader's action and no delay.
            _screenFader.fadeState = ScreenFader.FadeState.In;
            _screenFader.Action = HideMenu;
            _screenFader.fromInDelay = 0;
            _screenFader.enabled = true;
        }

        private void HideMenu()
        {
            // The player pool is built from the menu's units before SendStartGame, which reads
            // their ids from ObjectPooler.AllPlayerUnits. Upgrades are read next, the menu is
            // destroyed, and a second fade is set up with SendStartGame as its action.
            var menu = MultiplaerMenuPanel.GetComponent<MultiplaerMenuController>();
            for (var i = 0; i < menu.Units.Length; i++) {
                ObjectPooler.InitPlayerUnit(menu.Units[i].gameObject, i);
            }

            InitCommonUpgrades();

            menu.DestroyWaitPanel();
            Destroy(MultiplaerMenuPanel);

            _screenFader.fadeState = ScreenFader.FadeState.In;
            _screenFader.Action = SendStartGame;
			
            _screenFader.fromOutDelay = 0;
            _screenFader.enabled = true;
        }

        private void SendStartGame()
        {
            try
            {
                // Sends each pooled player unit's id and index so the opponent can build matching
                // enemy pools in its EnemyReadyToStart.
                var ids = new List<Pair<int, int>>();
                foreach (var unit in ObjectPooler.AllPlayerUnits) {
                    ids.Add(new Pair<int, int>(unit.Value.Id, unit.Value.Index));
                }

                var reliable = true;
                var messageData = MessageHelper.GetStartGameMessage(ids);
                
                if (Application.isEditor) {
                    MessageHelper.ParseMessage(messageData, CreateEnemyUnit, UseEnemyAreaEffect, EnemySurrender,
                        EnemyReadyToStart, MakeDamage, MakeDeaceleration, SelectTargets, ChangeHealth,
                        DieUnit, EnemyTerminateTurn);
                }


                PlayGamesPlatform.Instance.RealTime.SendMessageToAll(reliable, messageData);
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
            finally
            {
                // The finally block marks the player ready even if sending failed, so the start
                // check always runs.
                _playerReadyToStart = true;
                StartGameIfAllReady();
            }
            

        }

        public void SendUnitCreatedMessage(int index, float z, float speed, float randomizer, float createTime, int id) {
            try
            {
                // Records the send time and broadcasts the create event, whose create time is
                // relative to the match start. In the editor the event is looped back.
                _previousSendTime = _timeSinceLevelLoad;
                var reliable = true;
                var messageData = MessageHelper.GetCreateUnitMessage(index, z, speed, randomizer, createTime, id);

                if (Application.isEditor) {
                    MessageHelper.ParseMessage(messageData, CreateEnemyUnit, UseEnemyAreaEffect, EnemySurrender, 
                        EnemyReadyToStart, MakeDamage, MakeDeaceleration, SelectTargets, ChangeHealth,
                        DieUnit, EnemyTerminateTurn);
                }

                PlayGamesPlatform.Instance.RealTime.SendMessageToAll(reliable, messageData);
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }

        public void ProcessMessage(byte[] data)
        {
            // Parses received bytes and dispatches them to the handler for the message type. The
            // same handler list is used for the editor loopback in the senders.
            MessageHelper.ParseMessage(data, CreateEnemyUnit, UseEnemyAreaEffect, EnemySurrender, EnemyReadyToStart,
                MakeDamage, MakeDeaceleration, SelectTargets, ChangeHealth,DieUnit, EnemyTerminateTurn);
        }

        private void EnemyReadyToStart(
            Dictionary<string, SaveModel.UnitModel> enemyUnits, List<Pair<int,int>> unitIdsForInit, 
            int deacelerationAreaEffectLevel, int playerRageAreaEffectLevel, int discordAreaEffectLevel)
        {
            // Stores the opponent's area-effect levels and unit upgrades in Repository and builds
            // enemy pools under the opponent's unit ids. Then it marks the enemy ready.
            Repository.Repository.SetEnemyDeacelerationAreaEffectLevel(deacelerationAreaEffectLevel);
            Repository.Repository.SetEnemyPlayerRageAreaEffectLevel(playerRageAreaEffectLevel);
            Repository.Repository.SetEnemyDiscordAreaEffectLevel(discordAreaEffectLevel);

            Repository.Repository.SetEnemyUnitsUpgradesForMultiplaer(enemyUnits);
            ObjectPooler.InitEnemiesObjectPoolForMultiplaer(_enemies, unitIdsForInit);

            _enemyReadyToStart = true;
            StartGameIfAllReady();
        }

        private void StartGameIfAllReady()
        {
            // Both flags must be set. FixedUpdate picks up _canFixTime on its next step.
            if (_playerReadyToStart && _enemyReadyToStart)
            {
                _canFixTime = true;

                FirstGameSpeed();
            }
        }

        private void MakeDamage(int id, float damage)
        {
            // Handles damage the opponent reports against our side. Id 0 is the player's base,
            // other ids are looked up among pooled player units, and unknown ids are logged and
            // ignored. Any exception is logged with its inputs and rethrown.
            try {
            if (id == 0)
            {
                GetAttackPount(PlayerAttackPoint).DecreaseCurrentHealth(damage);
            }
            else
            {
                if (!ObjectPooler.AllPlayerUnits.ContainsKey(id))
                {
                    Debug.Log("Unknown unit id=" + id);
                    return;
                }
                ObjectPooler.AllPlayerUnits[id].DecreaseCurrentHealth(damage);
            }
            } catch (Exception e) {
                Debug.Log("id=" + id + " damage=" + damage);
                throw e;

            }
        }

        /// <summary>
        /// Unlike MakeDamage, an unknown id is dropped here without a log.
        /// </summary>
        private void MakeDeaceleration(int id, float deaceleration, float deacelerationDuration)
        {
            // Id 0 means the player's base; any other id is a known player unit.
            if (id == 0)
            {
                GetAttackPount(PlayerAttackPoint).DecreaseSpeed(deaceleration, deacelerationDuration);
            }
            else if (ObjectPooler.AllPlayerUnits.ContainsKey(id))
            {
                ObjectPooler.AllPlayerUnits[id].DecreaseSpeed(deaceleration, deacelerationDuration);
            }
        }

        private void UseEnemyAreaEffect(AreaEffectType areaEffectType, int level, float y)
        {
        }

        private void EnemySurrender()
        {
        }

        private void SelectTargets(int id, int[] targetsIds)
        {
            // Target, health and death messages refer to the opponent's own units, so these
            // handlers look in AllEnemyUnits. Unknown ids and a null target array are ignored.
            if (targetsIds == null || !ObjectPooler.AllEnemyUnits.ContainsKey(id))
            {
                return;
            }
            ObjectPooler.AllEnemyUnits[id].SetTargets(targetsIds);
        }

        private void ChangeHealth(int id, float damage)
        {
            if (!ObjectPooler.AllEnemyUnits.ContainsKey(id))
            {
                return;
            }
            ObjectPooler.AllEnemyUnits[id].DecreaseCurrentHealth(damage);
        }


        private void DieUnit(int id) {
            if (!ObjectPooler.AllEnemyUnits.ContainsKey(id))
            {
                return;
            }
            var unit = ObjectPooler.AllEnemyUnits[id];
            // Health is forced to 0 before DieMode, so the mirrored unit dies even if its local
            // health had not reached 0.
            unit.CurrentHealth = 0;
            unit.DieMode();
        }

        private void EnemyTerminateTurn(int turnNumber) {
            Debug.Log("Reseive TurnNumber = " + turnNumber + "; " + (_timeSinceLevelLoad - _startTime));
            // Stores the opponent's latest turn as received. If waiting had paused the game,
            // normal speed resumes.
            _enemyTurnNumber = turnNumber;
            if (IsGamePause) {
                FirstGameSpeed();
            }
        }

        private void CreateEnemyUnit(int unitIndex, float z, float speed, int randomizer, float createTime, int id)
        {
            // Any incoming create message also ends a pause before the unit is queued.
            if (IsGamePause) {
                FirstGameSpeed();
            }

            Debug.Log("CreateEnemyUnit createTime = " + createTime + "; Now = " + (_timeSinceLevelLoad - _startTime));
            _previousEnemyReceiptTime = _timeSinceLevelLoad;
            AddToCreateQueue(unitIndex, z, speed, randomizer, createTime, id);
        }

        private void AddToCreateQueue(int unitIndex, float z, float speed, int randomizer, float createTime, int id) {
            // Only indexes 0 through _enemies.Count - 1 are accepted; any other index is logged
            // and dropped.
            if (unitIndex < 0 || unitIndex >= _enemies.Count) {
                Debug.Log("Unknown unit index = " + unitIndex);
                return;
            }
            _enemyCeateQueue.Add(new CreateUnitParams(unitIndex, z, speed, randomizer, null, createTime, id));
        }

        private void CreateEnemyUnitNow(int unitIndex, float z, float speed, int randomizer, int id) {
            try {
                
                // Spawns from the enemy pool using the prefab at unitIndex. Any failure is logged
                // and that unit is skipped, since its entry was already removed from the queue.
                var unit = ObjectPooler.DequeueEnemyUnit(unitIndex, _enemies[unitIndex], z, speed, randomizer, id);
                Debug.Log("CreateUnitNow IsPlayer = false; Time = " + (_timeSinceLevelLoad - _startTime) + "; id = " + unit.GetId() + "; speed = " + unit.Speed);

                EnemyUnits.Add(unit.GetComponent<ITarget>());
            } catch (Exception e) {
                Debug.Log(e);
            }
        }
        
        private void SendTerminateTurn()
        {
            try
            {
                // Sends the current turn number. FixedUpdate increments the counter only after
                // this call.
                _previousSendTime = _timeSinceLevelLoad;
                var reliable = true;
                var messageData = MessageHelper.GetTerminateTurnMessage(_playerTurnNumber);

                if (Application.isEditor) {
                    MessageHelper.ParseMessage(messageData, CreateEnemyUnit, UseEnemyAreaEffect, EnemySurrender,
                        EnemyReadyToStart, MakeDamage, MakeDeaceleration, SelectTargets, ChangeHealth,
                        DieUnit, EnemyTerminateTurn);
                }

                PlayGamesPlatform.Instance.RealTime.SendMessageToAll(reliable, messageData);
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }

        public void SendDamageMessage(int id, float damage)
        {
            var reliable = true;
            var messageData = MessageHelper.GetDamageMessage(id, damage);

            if (Application.isEditor) {
                MessageHelper.ParseMessage(messageData, CreateEnemyUnit, UseEnemyAreaEffect, EnemySurrender,
                    EnemyReadyToStart, MakeDamage, MakeDeaceleration, SelectTargets, ChangeHealth,
                    DieUnit, EnemyTerminateTurn);
            }

            PlayGamesPlatform.Instance.RealTime.SendMessageToAll(reliable, messageData);
        }

        public void SendDecelerationMessage(int id, float deaceleration, float deacelerationDuration)
        {
            // Unlike the other senders, this one has no editor loopback.
            var reliable = true;
            var messageData = MessageHelper.GetDecelerationMessage(id, deaceleration, deacelerationDuration);

            PlayGamesPlatform.Instance.RealTime.SendMessageToAll(reliable, messageData);
        }

        public void SendHealthMessage(int id, float damage) {
            var reliable = true;
            var messageData = MessageHelper.GetUnitHealthMessage(id, damage);

            if (Application.isEditor) {
                MessageHelper.ParseMessage(messageData, CreateEnemyUnit, UseEnemyAreaEffect, EnemySurrender,
                    EnemyReadyToStart, MakeDamage, MakeDeaceleration, SelectTargets, ChangeHealth,
                    DieUnit, EnemyTerminateTurn);
            }

            PlayGamesPlatform.Instance.RealTime.SendMessageToAll(reliable, messageData);
        }

        public void SendTargetsMessage(int id, string[] ids)
        {
            var reliable = true;
            var messageData = MessageHelper.GetSelectTargetMessage(id, ids);

            if (Application.isEditor) {
                MessageHelper.ParseMessage(messageData, CreateEnemyUnit, UseEnemyAreaEffect, EnemySurrender,
                    EnemyReadyToStart, MakeDamage, MakeDeaceleration, SelectTargets, ChangeHealth,
                    DieUnit, EnemyTerminateTurn);
            }

            PlayGamesPlatform.Instance.RealTime.SendMessageToAll(reliable, messageData);
        }

        public void SendDieMessage(int id)
        {
            var reliable = true;
            var messageData = MessageHelper.GetDieMessage(id);

            if (Application.isEditor) {
                MessageHelper.ParseMessage(messageData, CreateEnemyUnit, UseEnemyAreaEffect, EnemySurrender,
                    EnemyReadyToStart, MakeDamage, MakeDeaceleration, SelectTargets, ChangeHealth,
                    DieUnit, EnemyTerminateTurn);
            }

            PlayGamesPlatform.Instance.RealTime.SendMessageToAll(reliable, messageData);
        }

        public void AddPlayerUnitToCreateQueue(int index, GameObject unit, float randomizeZ, float randomizeSpeed, int randizeValue, float createTime, int id) {
            // Queues a player unit under the given id. FixedUpdate spawns it at the first turn
            // boundary at or after createTime.
            _playerCreateQueue.Add(new CreateUnitParams(index, randomizeZ, randomizeSpeed, randizeValue, unit, createTime, id));
        }

        public float GetNextCreationTime() {
            // Returns a create time one step ahead of now, relative to start. At 3.4 s it returns
            // 5.4, and a unit given that time spawns at the 6 s boundary.
            return _timeSinceLevelLoad - _startTime + _fightStepTime;
        }

        public float GetStartTime() {
            return _startTime;
        }

        public float GetTimeFromStart() {
            // Elapsed match time since the start was fixed. Before that, _startTime is 0 and this
            // returns the raw clock.
            return _timeSinceLevelLoad - _startTime;
        }
    }

    /// <summary>
    /// Pending spawn for either queue, holding placement, speed and randomizer values, a create
    /// time relative to match start, and the id used by both sides. Unit is null for enemy entries.
    /// </summary>
    class CreateUnitParams {
        public int UnitIndex;
        public GameObject Unit;
        public float Z;
        public float Speed;
        public int Randomizer;
        public float CreateTime;
        public int? Id;

        public CreateUnitParams(int unitIndex, float z, float speed, int randomizer, GameObject unit, float createTime, int? id = null) {

            CreateTime = createTime;
            Id = id;

            Unit = unit;
            UnitIndex = unitIndex;
            Z = z;
            Speed = speed;
            Randomizer = randomizer;


        }
    }
}
