/*
 * Holds the shared state of one fight scene as a Unity component that concrete game modes extend.
 * Subclasses supply the end-of-game handling, drag permission, the fight-finished check and the
 * main opponent. The spendable score is stored as Base64 text, and every read decodes and parses
 * it, so reads and writes have to pass through Encoder. The score's ceiling is a base maximum plus
 * a buffer that SetMoneyBuffer derives from a unit count. Per-index unit creation counts and the
 * choice of audio source run under locks, while the unit lists and area effect lists are handed to
 * callers by reference.
 */
using Assets.Scripts.GameObjects;
using Assets.Scripts.Repository;
using Assets.Scripts.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    public abstract class GameScopeBase : MonoBehaviour
    {
        public float ScoreIncreaseTime;
        public GameObject EndGamePanel;
        public GameObject EnemyAttackPoint;
        public AudioClip VictoryAudio;
        public GameObject PerfectStar;
        public GameObject PlayerAttackPoint;
        [Space(20)]
        public bool IsTestMode;
        [HideInInspector]
        public Canvas Canvas;
        [HideInInspector]
        public int ScoreByPotatoBag;
        [HideInInspector]
        public GameObject GameMenuPanel;
        public bool IsGameCanPlay;
        public GameObject MoneyBufferIncAnimationPref;
        public GameObject MoneyBufferDecAnimationPref;
        /// <summary>
        /// Base64 of the score's decimal text; GetScore, IncScore and SetScore are the only members
        /// here that read or write it.
        /// </summary>
        protected volatile String Score;
        protected Text _scoreText;
        protected Vector3 _playerStartPoint;
        protected ObjectPooler _objectPooler;
        /// <summary>
        /// Maps a unit index to how many of that unit exist; it has no initialiser here, so it
        /// stays null and the count methods throw NullReferenceException until it is assigned.
        /// </summary>
        protected Dictionary<Int32, Int32> _createdUnitsCount;
        protected Int32 _maxMoneyValue;
        protected Vector2 _enemyAttackPoint;
        protected AudioSource _audioSource;
        protected Vector2 _playerAttackPoint;
        /// <summary>
        /// These three lists also have no initialiser, so the add, remove and get methods for area
        /// effects need them assigned first.
        /// </summary>
        protected List<DeacelerationAreaEffectButton> _deacelerationAreaEffect;
        protected List<PlayerRageAreaEffectButton> _playerRageAreaEffect;
        protected List<DiscordAreaEffectButton> _discordAreaEffect;
        /// <summary>
        /// Starts true, so the first HidePerfectStar call hides the star and later calls do
        /// nothing.
        /// </summary>
        private Boolean _isPerfectStarVisible = true;
        public List<ITarget> PlayerUnits = new List<ITarget>();
        public List<ITarget> EnemyUnits = new List<ITarget>();
        protected Vector3 _enemyStartPoint;
        /// <summary>
        /// Static, so it is read once from StaticParams.FightTimeScale when the class is first
        /// used; FirstGameSpeed restores Time.timeScale to this value.
        /// </summary>
        protected static Single TimeScale = StaticParams.FightTimeScale;
        protected Single MoneyByKillKoef;
        protected Boolean _needUpdateScore;
        protected Single KillScore;
        protected object _createdUnitsCountLock = new object();
        protected object _audioLock = new object();
        public GameMode GameMode;
        protected NullableFloat HoldPositionPoint;
        protected List<AudioSource> _audioSources = new List<AudioSource>();
        protected List<Unit> UpdatebleUnits = new List<Unit>();
        protected Single _playerRetreatPoint;
        protected Boolean _isGameEnded;
        /// <summary>
        /// Added to _maxMoneyValue to form the score cap; SetMoneyBuffer sets it.
        /// </summary>
        protected Int32 _moneyBuffer;
        protected Int32 _potatoCountByUnit;
        /// <summary>
        /// Starts at 0, so the first GetNextId call returns 1.
        /// </summary>
        private volatile Int32 _currentId;

        public Boolean SelectArea { get; set; }
        protected Boolean IsGamePause { get; set; }

        public Single GetScoreIncreaseTime()
        {
            return ScoreIncreaseTime;
        }
        public Vector3 GetPlayerStartPoint()
        {
            return _playerStartPoint;
        }
        public ObjectPooler ObjectPooler => _objectPooler;
        public Boolean GetIsTestMode()
        {
            return IsTestMode;
        }
        public List<ITarget> GetPlayerUnits()
        {
            return PlayerUnits;
        }
        public Single GetScore()
        {
            // Decodes the stored text and parses it with Single.Parse under the current culture,
            // the same culture that ToString used when the value was written.
            return Single.Parse(Encoder.Base64Decode(Score));
        }
        /// <summary>
        /// An unknown index is inserted with 0 before returning, so later increments and decrements
        /// find an entry.
        /// </summary>
        public Int32 GetCreatedCount(Int32 unitIndex)
        {
            lock (_createdUnitsCountLock)
            {
                if (!_createdUnitsCount.ContainsKey(unitIndex))
                {
                    _createdUnitsCount.Add(unitIndex, 0);
                    return 0;
                }
                return _createdUnitsCount[unitIndex];
            }
        }
        public Boolean GetIsGamePause()
        {
            return IsGamePause;
        }
        /// <summary>
        /// Clamps to the cap. Example: max 100 and buffer 20 give a cap of 120; current 110 + 15 =
        /// 125 &gt; 120, so SetScore(120) stores the integer 120. A negative value lowers the score
        /// with no lower bound.
        /// </summary>
        public void IncScore(Single value)
        {
            var currentScore = GetScore();
            if (currentScore + value > GetMaxMoneyValue())
                SetScore(GetMaxMoneyValue());
            else
                Score = Encoder.Base64Encode((currentScore + value).ToString());
        }
        /// <summary>
        /// The cap that IncScore enforces, e.g. 100 + 20 = 120.
        /// </summary>
        public Int32 GetMaxMoneyValue()
        {
            return this._maxMoneyValue + this._moneyBuffer;
        }

        /// <summary>
        /// Takes an Int32, so the stored text never has a fractional part, unlike the values
        /// IncScore writes.
        /// </summary>
        public void SetScore(Int32 value)
        {
            Score = Encoder.Base64Encode(value.ToString());
        }
        /// <summary>
        /// The first call for an index creates the entry at 1.
        /// </summary>
        public void IncCreatedCount(Int32 unitIndex)
        {
            lock (_createdUnitsCountLock)
            {
                if (!_createdUnitsCount.ContainsKey(unitIndex))
                    _createdUnitsCount.Add(unitIndex, 1);
                else
                    _createdUnitsCount[unitIndex]++;
            }
        }
        /// <summary>
        /// Setting Time.timeScale to 0 stops scaled time for every script. FirstGameSpeed undoes
        /// this.
        /// </summary>
        public void PauseGame()
        {
            IsGamePause = true;
            Time.timeScale = 0;
        }
        public Vector2 GetEnemyAttackPointPosition()
        {
            return this._enemyAttackPoint;
        }
        public GameObject GetEnemyAttackPoint()
        {
            return this.EnemyAttackPoint;
        }
        /// <summary>
        /// Stops whatever the main source was playing and reads the FX volume at call time. The
        /// victory clip plays once, with no loop.
        /// </summary>
        public void PlayVictoryAudio()
        {
            _audioSource.Stop();
            _audioSource.volume = Repository.Repository.GetFXVolume();
            _audioSource.clip = VictoryAudio;
            _audioSource.loop = false;
            _audioSource.Play();
        }
        /// <summary>
        /// Picks the first source in _audioSources that is not playing. If every source is busy or
        /// the list is empty, the clip is dropped silently.
        /// </summary>
        public void PlayAudio(AudioClip clip)
        {
            lock (_audioLock)
            {
                foreach (AudioSource audioSource in _audioSources)
                {
                    if (!audioSource.isPlaying)
                    {
                        audioSource.clip = clip;
                        audioSource.Play();
                        return;
                    }
                }
            }
        }
        public void HidePerfectStar()
        {
            if (_isPerfectStarVisible)
            {
                _isPerfectStarVisible = false;
                PerfectStar.GetComponent<PerfectStarController>().Hide();
            }
        }
        public Canvas GetCanvas()
        {
            return this.Canvas;
        }
        public Int32 GetScoreByPotatoBag()
        {
            return this.ScoreByPotatoBag;
        }
        public Vector2 GetPlayerAttackPointPosition()
        {
            return this._playerAttackPoint;
        }
        public Boolean GetSelectArea()
        {
            return this.SelectArea;
        }
        public void SetSelectArea(Boolean value)
        {
            this.SelectArea = value;
        }
        public Boolean WaiteFlag { get; set; }
        /// <summary>
        /// Sorts the effect by concrete type into its list. A type that is neither deceleration nor
        /// rage is cast to DiscordAreaEffectButton, which throws InvalidCastException for any other
        /// subtype.
        /// </summary>
        public void AddAreaEffect(AreaEffectButton areaEffect)
        {
            var deacelerationAreaEffect = areaEffect as DeacelerationAreaEffectButton;
            if (deacelerationAreaEffect != null)
            {
                this._deacelerationAreaEffect.Add(deacelerationAreaEffect);
                return;
            }
            var ragePlayerAreaEffect = areaEffect as PlayerRageAreaEffectButton;
            if (ragePlayerAreaEffect != null)
            {
                this._playerRageAreaEffect.Add(ragePlayerAreaEffect);
                return;
            }
            this._discordAreaEffect.Add((DiscordAreaEffectButton)areaEffect);
        }
        /// <summary>
        /// Uses the same type dispatch as AddAreaEffect. Removing an effect that is not in its list
        /// leaves the list unchanged.
        /// </summary>
        public void RemoveAreaEffect(AreaEffectButton areaEffect)
        {
            var deacelerationAreaEffect = areaEffect as DeacelerationAreaEffectButton;
            if (deacelerationAreaEffect != null)
            {
                this._deacelerationAreaEffect.Remove(deacelerationAreaEffect);
                return;
            }
            var ragePlayerAreaEffect = areaEffect as PlayerRageAreaEffectButton;
            if (ragePlayerAreaEffect != null)
            {
                this._playerRageAreaEffect.Remove(ragePlayerAreaEffect);
                return;
            }
            this._discordAreaEffect.Remove((DiscordAreaEffectButton)areaEffect);
        }
        public List<ITarget> GetEnemyUnits()
        {
            return EnemyUnits;
        }
        public Vector2 GetEnemyStartPointPosition()
        {
            return this._enemyStartPoint;
        }
        public List<DeacelerationAreaEffectButton> GetDeacelerationAreaEffects()
        {
            return this._deacelerationAreaEffect;
        }
        public List<PlayerRageAreaEffectButton> GetPlayerRageAreaEffects()
        {
            return this._playerRageAreaEffect;
        }
        public List<DiscordAreaEffectButton> GetDiscordAreaEffects()
        {
            return this._discordAreaEffect;
        }
        /// <summary>
        /// An object tagged "Village" resolves to its Village component, and any other tag resolves
        /// to its Boss component. GetComponent returns null when that component is absent.
        /// </summary>
        public ITarget GetAttackPount(GameObject attackPoint)
        {
            if (attackPoint.tag == "Village")
            {
                return attackPoint.GetComponent<Village>();
            }
            else
            {
                return attackPoint.GetComponent<Boss>();
            }
        }

        public GameObject GetPlayerAttackPoint()
        {
            return this.PlayerAttackPoint;
        }
        public Single GetMoneyByKillKoef()
        {
            return this.MoneyByKillKoef;
        }
        public void SetNeedUpdateScoreTrue()
        {
            this._needUpdateScore = true;
        }
        public void IncKillScore(Single score)
        {
            this.KillScore += score;
        }
        public Single GetKillScore()
        {
            return this.KillScore;
        }
        /// <summary>
        /// A missing index is created at 0 rather than -1. An existing count is decremented with no
        /// floor, so it can go negative.
        /// </summary>
        public void DescCreatedCount(Int32 unitIndex)
        {
            lock (_createdUnitsCountLock)
            {
                if (!_createdUnitsCount.ContainsKey(unitIndex))
                    _createdUnitsCount.Add(unitIndex, 0);
                else
                    _createdUnitsCount[unitIndex]--;
            }
        }
        public abstract void EndGame(Boolean isVictory);
        public NullableFloat GetHoldPositionPoint()
        {
            return this.HoldPositionPoint;
        }
        public Single GetPlayerRetreatPoint()
        {
            return this._playerRetreatPoint;
        }
        /// <summary>
        /// Applies the tag rule of GetAttackPount to PlayerAttackPoint.
        /// </summary>
        public ITarget GetPlayerMainUnit()
        {
            return this.GetAttackPount(PlayerAttackPoint);
        }
        public void SetMoneyByKillKoef(Single value)
        {
            this.MoneyByKillKoef = value;
        }
        public void SetScoreIncreaseTime(Single value)
        {
            this.ScoreIncreaseTime = value;
        }
        public abstract Boolean CanDrag();
        /// <summary>
        /// Clears the pause flag and resumes scaled time at the fight speed instead of 1, which
        /// ends a PauseGame pause.
        /// </summary>
        public void FirstGameSpeed()
        {
            this.IsGamePause = false;
            Time.timeScale = GameScopeBase.TimeScale;
        }
        public Boolean IsGameEnded()
        {
            return _isGameEnded;
        }
        public abstract Boolean IsFightFinished();
        public abstract ITarget GetMainApponent();
        /// <summary>
        /// Increments and returns the new value, giving 1, 2, 3 and so on within this instance.
        /// </summary>
        public Int32 GetNextId()
        {
            return _currentId = _currentId + 1;
        }
        /// <summary>
        /// UpdatebleUnits is a plain list with no lock, unlike the creation counts.
        /// </summary>
        public void AddToUpdatebleUnits(Unit unit)
        {
            UpdatebleUnits.Add(unit);
        }
        public void RemoveFromUpdatebleUnits(Unit unit)
        {
            UpdatebleUnits.Remove(unit);
        }

        /// <summary>
        /// Replaces the buffer instead of adding to it. Example: _potatoCountByUnit 5 and unitCount
        /// 3 give 15, so the cap becomes _maxMoneyValue + 15.
        /// </summary>
        public void SetMoneyBuffer(Int32 unitCount)
        {
            this._moneyBuffer = this._potatoCountByUnit * unitCount;
        }
        /// <summary>
        /// Spawns the animation prefab under the score text's parent so it appears next to the
        /// score. It shows the per-unit amount, not the whole buffer, and leaves _moneyBuffer
        /// unchanged.
        /// </summary>
        public void ShowIncMoneyBuffer()
        {
            var text = GameObject.Instantiate(this.MoneyBufferIncAnimationPref, this._scoreText.transform.parent);
            text.GetComponent<PotatoBufferController>().SetText(this._potatoCountByUnit.ToString());
        }
        /// <summary>
        /// Mirrors ShowIncMoneyBuffer with the decrease prefab. The displayed text is again the
        /// per-unit amount.
        /// </summary>
        public void ShowDecMoneyBuffer()
        {
            var text = GameObject.Instantiate(this.MoneyBufferDecAnimationPref, this._scoreText.transform.parent);
            text.GetComponent<PotatoBufferController>().SetText(this._potatoCountByUnit.ToString());
        }
    }
}
