/*
 * Runs one battle unit whose position matters only along x: its stats, upgrade settings,
 * targeting, movement, damage, regeneration, health bar and death. A caller first runs InitUnit.
 * It applies upgrades through UnitCreator, reads the fight clip length, links the scope, opponent
 * lists and helper animators, and leaves the unit in Wait, where ExecuteUpdate does nothing.
 * InitRandom must also have run before any random target pick. Each tick the owner calls
 * ExecuteUpdate with its own delta time; under DieLockObject it chooses between dying, sinking
 * away, sleeping, staying, attacking or moving. Damage lands in MakeDamage against the Targets
 * list that CanAttack keeps.
 */
using Assets.Scripts;
using Assets.Scripts.SpriteReplacers;
using Assets.Scripts.UI;
using Assets.Scripts.UnitUpgradeStrategies.UnitUpgradeStrategies;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Assets.Scripts.GameObjects;
using Assets.Scripts.Enums;


/// <summary>
/// The ITarget members (GetCurrentPosition, GetCurrentHealth, GetId, IsOnAfightField and the rest)
/// let other units and damage code treat a Unit the same way as a Boss or a Village target.
/// </summary>
[Serializable]
public class Unit : MonoBehaviour, ITarget
{
    [Space(10)]
    #region Unit params

    public string Name;
    public string DisplayName;
    public int UnlockStarsPrice;
    [Space(10)]
    public int UnlockPrice;
    public int ScoreUnlockLevel;
    public int[] WeaponStarPrice;
    public int[] ArmorStarPrice;
    public int Price;
    public int ScoreByKilling;
    [Space(10)]
    public float Health;
    /// <summary>Изменяется в процессе боя, в отличии от Health</summary>
    public float CurrentHealth;
    [Space(10)]
    public AttackType AttackType;
    public float Power;
    public float Speed;
    public float AttackDistance;
    public float Mind;
    public float Armor;
    [Space(10)]
    public float ArmorDamageKoef = 1;
    public float Weapon;
    /// <summary>вычисляется из данных по анимациям</summary>
    private float _weaponStartValue;
    public float MeatDamageKoef = 1;
    /// <summary>Множитель скорости отрицательный эффект.</summary>
    [Space(10)]
    public float MovingSpeedKoef = 1;
    [Space(10)]
    public float Deceleration;
    public float DecelerationDuration;
    public float Regeneration;
    [Space(10)]
    public bool IsMultiTarget;
    /// <summary>
    /// RescanTargets trims Targets at random down to this count; 0 turns the trimming off.
    /// </summary>
    public int MaxTargetCount;
    public bool IsClosreDamageReduction;
    /// <summary>
    /// When set, _damageByHealthKoef follows GetDamageByHealthKoef, and AttackMode multiplies the
    /// fight animation speed by it.
    /// </summary>
    public bool IsIncreasedDamageByHealth;
    [Space(10)]
    public float CooldownTime;
    /// <summary>
    /// Copied from CooldownTime in Awake, so it keeps the inspector value even if CooldownTime
    /// changes later.
    /// </summary>
    [HideInInspector] public float CooldownMaxTime;
    public int ClipSize;

    #endregion

    #region visual params

    [Space(10)]
    public GameObject WindStartPoint;
    public UnityEngine.ParticleSystem ParticleEffect;

    #endregion

    #region upgrade params

    [Space(10)]
    public float HealthIncStep;
    public float PowerIncStep;
    public float DexterityIncStep;
    public float MindIncStep;
    public float RegenerationIncStep;
    public float WeaponIncStep;
    public float ArmorIncStep;
    public float CooldownIncStep;

    [Space(10)]
    public int PowerMaxLevel;
    public int DexterityMaxLevel;
    public int MindMaxLevel;
    public int RegenerationMaxLevel;
    public int WeaponMaxLevel;
    public int ArmorMaxLevel;
    public int CooldownMaxLevel;
    public int CreateUnitMaxLevel;

    [Space(10)]
    public int PowerStartPrice;
    public int DexterityStartPrice;
    public int MindStartPrice;
    public int RegenerationStartPrice;
    public int WeaponStartPrice;
    public int ArmorStartPrice;
    public int CooldownStartPrice;
    public int CreateUnitnStartPrice;

    [Space(10)]
    public float PowerPriceIncKoef;
    public float DexterityPriceIncKoef;
    public float MindPriceIncKoef;
    public float RegenerationPriceIncKoef;
    public float WeaponPriceIncKoef;
    public float ArmorPriceIncKoef;
    public float CooldownPriceIncKoef;
    public float CreateUnitPriceIncKoef;

    #endregion

    [Space(10)]
    public UnitUpgradeStrategyBase[] UpgradeStrategies;

    [Space(10)]
    public Race Race;

    public bool IsPlayer;
    public GameObject HealthBar;
    public GameObject HealthBarBack;
    public Sprite ButtonImage;

    #region animation
    /// <summary>Многопоточный lock</summary>
    public volatile ActionType ActionType;
    /// <summary>
    /// Read once at the end of InitInternal: StartFlip mirrors the unit through its scale instead
    /// of rotating it.
    /// </summary>
    public bool NeedFlip;
    /// <summary>
    /// A unit in StopMode only picks up its AudioSource in InitInternal, and ExecuteUpdate returns
    /// before touching anything.
    /// </summary>
    public bool StopMode;
    #endregion

    [Space(10)]
    public float EfficiencyKoef;

    /// <summary>
    /// InitInternal replaces 0 with 1, like EfficiencyKoef.
    /// </summary>
    [Space(10)]
    public float ProbabilityKoef;

    [Space(10)]
    public AudioClip[] DieAudios;
    [Space(10)]
    public AudioClip[] KickAudios;

    [HideInInspector]
    public UnityEngine.ParticleSystem ParticleEffectInstance;
    [HideInInspector] public Renderer ParticleEffectInstanceRenderer;

    /// <summary>
    /// Copied onto the regeneration particle renderer each time it plays, so the effect draws in
    /// the unit's layer order.
    /// </summary>
    [HideInInspector]
    public int SortingOrder;
    /// <summary>
    /// On a player unit's death this index goes to DescCreatedCount and GetCreatedCount on the
    /// scope.
    /// </summary>
    [HideInInspector] public int Index;
    /// <summary>
    /// Returned by GetId and written into the multiplayer target logs.
    /// </summary>
    [HideInInspector] public int Id;
    /// <summary>
    /// Read-only. Initialize only IsPlayer
    /// </summary>
    public Direction Direction;

    #region Money side buffer fields
    [Space(20)]
    public bool UseSpriteReplacerIndex;
    public int SpriteReplacerIndex;
    /// <summary>
    /// On a player unit's death this makes DieMode show the money buffer decrease and reset the
    /// buffer from the created count.
    /// </summary>
    public bool IncMoneyBuffer;
    /// <summary>
    /// When set, Awake creates this prefab as a child of the unit; StartAddinionalActions starts
    /// its money generation and DieMode stops it.
    /// </summary>
    public GameObject MoneyIncAnimationPref;
    private MoneyIncManager _moneyIncManager;
    #endregion

    /// <summary>
    /// Stays null when GameScope.GetInstance returns nothing, and then ExecuteUpdate returns at
    /// once every tick.
    /// </summary>
    protected GameScopeBase _gameScope;
    [HideInInspector]
    public List<ITarget> Targets = new List<ITarget>();
    /// <summary>
    /// Starts far off the field at (-1000, 1000) until InitCurrentPosition runs; ExecuteUpdate then
    /// reloads it from the transform each tick.
    /// </summary>
    protected Vector2 _currentPosition = new Vector2(-1000, 1000);
    /// <summary>
    /// The opposing side's attack point, chosen in InitAttackPoint; GetMoveTarget heads there in
    /// most modes.
    /// </summary>
    protected Vector2 _attackPoint;
    /// <summary>
    /// Becomes true the first time CheckOnFightField finds x strictly between the two attack
    /// points; CanAttack refuses to attack before that.
    /// </summary>
    public bool OnFightField = false;
    /// <summary>
    /// Base fight animation speed, set through SetFightAnimationSpeed and used as the divisor in
    /// the kick-time formulas.
    /// </summary>
    private float _fightSpeed = 1;
    /// <summary>
    /// Base walk animation speed; Randomize sets it to (1 + speed offset) * MovingSpeedKoef.
    /// </summary>
    private float _walkSpeed = 1;
    /// <summary>
    /// Power * Weapon after InitDamage; _damageWithEffects restarts from this value every tick
    /// before rage areas scale it.
    /// </summary>
    protected float _damage;
    protected float _damageWithEffects;
    private float _reloadTime;
    private Animator _animator;
    private Animator _healthBarAnimator;
    private volatile bool _isDead;
    /// <summary>
    /// Countdown in tick time; regeneration fires when it reaches zero and then resets it to 1
    /// second.
    /// </summary>
    private float _regenerationTime = 1;
    /// <summary>Значение, когда юнита можно считать погибшим</summary>
    private double _deadHealth = 0.01;

    /// <summary>
    /// Raised by the argument-less Destroy. From then on each tick only lowers the unit out of
    /// view.
    /// </summary>
    private bool _readyToDestroy;
    /// <summary>
    /// Toggled by StartFlip for each child named HealthBar.
    /// </summary>
    private bool _facingRighat = true;

    /// <summary>
    /// The fight, walk and base speeds after player rage areas; CheckPlayerRageAreaEffect rebuilds
    /// them every tick from the base values.
    /// </summary>
    private float _fightSpeedWithEffects;
    private float _walkSpeedWithEffects;
    /// <summary>
    /// IncreasedSpeed
    /// </summary>
    private float _speedWithEffects;

    #region Animation

    /// <summary>
    /// Animator integer parameter that takes the ActionType value in SetAnimatorState.
    /// </summary>
    private const string AnimatorState = "State";
    /// <summary>
    /// Animator integer parameter for the animation variant: 1 or 2 in SingleSimple mode, otherwise
    /// 1.
    /// </summary>
    private const string AnimationVariant = "AnimationVariant";
    /// <summary>
    /// Filled in InitInternal with a WindAnimator and a TargetAnimator; other attack types have no
    /// extra animation.
    /// </summary>
    private Dictionary<AttackType, IAddinionalAnimator> _aditionalAnimators;
    private string _HealthBarIsShowAnimatorParamName = "IsShow";

    #endregion

    #region HealthBarParams
    private bool _isHealthBarHide;
    /// <summary>
    /// Seconds that the health bar stays shown after ShowHealthBar before HideHealthBarIfNeed turns
    /// it off.
    /// </summary>
    const float HealthBarShowTimeConst = 2f;
    private float _healthBarShowTime;
    #endregion

    /// <summary>
    /// The step passed to ExecuteUpdate. Every timer and the movement in this class count down with
    /// it, not with Unity's frame time.
    /// </summary>
    private float _deltaTime;
    private object _dieLockObj = new object();
    #region DeceleratioFields
    /// <summary>
    /// Seconds left on the current slowdown; CorrectDecelerationTime lowers it each tick and
    /// GetSpeed applies _speedDeceleration while it is above zero.
    /// </summary>
    private float _decelerationTime;
    private float _speedDeceleration;
    #endregion

    /// <summary>Враги</summary>
    private List<ITarget> _aponents;
    /// <summary>Свои</summary>
    private List<ITarget> _friends;
    /// <summary>
    /// Set when health changes outside a tick; the next tick clears it and shows the health bar.
    /// </summary>
    private bool _needReDrawHealth;

    /// <summary>
    /// Length of the first animator clip whose name contains "fight"; it is the numerator of every
    /// kick-time and per-second damage formula.
    /// </summary>
    private float _fightAnimationLength;
    /// <summary>
    /// Power times the pre-upgrade weapon value, used by GetDamagePerSecondWithoutWeapon.
    /// </summary>
    protected float _damageWithoutWeapon;
    /// <summary>
    /// True while the unit stands in a discord area. GetApponents then mixes friends and foes, and
    /// GetMoveTarget heads for the nearest of them.
    /// </summary>
    private bool _inDiscord;
    /// <summary>
    /// Set to 1 second on entering discord; while it is above zero the unit only stays.
    /// </summary>
    private float _sleepTime;
    /// <summary>
    /// Seconds spent hitting a valid Boss or Village target; past 5, CanAttack asks
    /// FindSingleTarget for another victim.
    /// </summary>
    private float _bossAttackTime;
    /// <summary>
    /// SetFightStart clears it and MoveMode then changes the animation state but does not move the
    /// unit; SetFightFinish and Init set it again.
    /// </summary>
    private bool _canFinishFightMode = true;
    private object _lockInitObj = new object();
    /// <summary>
    /// Marks that InitInternal has run; the lock object above guards its one-time body.
    /// </summary>
    private bool _init;
    /// <summary>
    /// One-shot flags, each paired with its own lock object below, so DieMode pays the kill score
    /// and lowers the created count at most once per life; Init clears them.
    /// </summary>
    private volatile bool _isScoreInc;
    private volatile bool _isDescCreatedCount;
    private AudioSource _audioSource;
    private bool _isDeadAudioStart;
    /// <summary>
    /// Set by MoveDownAndDestroy once the sinking unit reaches y = -8, for code outside to pick up.
    /// </summary>
    public bool ReadyToRemoveFromeAlive;
    /// <summary>
    /// Используется в сетевой игре
    /// </summary>
    internal object DieLockObject = new object();
    private object _incScorelockObj = new object();
    private object _descCreatedCountLockObj = new object();
    private object _deadAudioLockObj = new object();
    /// <summary>
    /// 1, 1.25 or 1.5 depending on how much health is left; it stays 1 unless
    /// IsIncreasedDamageByHealth is set.
    /// </summary>
    private float _damageByHealthKoef = 1;

    private object _dieLockObject = new object();

    /// <summary>
    /// With Power 2 and Weapon 5, _damage is 10. The weapon start value captured before upgrades,
    /// say 3, gives _damageWithoutWeapon 6.
    /// </summary>
    public virtual void InitDamage()
    {
        _damage = Power * Weapon;
        _damageWithoutWeapon = Power * _weaponStartValue;
    }

    /// <summary>
    /// Runs its body once per unit. The flag is set before any early return, so a StopMode unit or
    /// a run without a scope is also treated as initialized.
    /// </summary>
    private void InitInternal()
    {
        if (!_init)
        {
            lock (_lockInitObj)
            {
                // Двойная проверка для случайной синхронизации двух потоков
                // чтобы поточнобезопасно вызвать Init только один раз
                if (!_init)
                {
                    _init = true;
                    _audioSource = GetComponent<AudioSource>();

                    // StopMode units get their AudioSource and skip everything else, including
                    // animators and opponent lists.
                    if (StopMode) { return; }

                    if (EfficiencyKoef == 0) { EfficiencyKoef = 1; }

                    if (ProbabilityKoef == 0) { ProbabilityKoef = 1; }

                    _aditionalAnimators = new Dictionary<AttackType, IAddinionalAnimator>();
                    _aditionalAnimators.Add(AttackType.Wind, new WindAnimator(this));
                    _aditionalAnimators.Add(AttackType.TargetEffect, new TargetAnimator(this));

                    _gameScope = GameScope.GetInstance();

                    _animator = GetComponent<Animator>();
                    _healthBarAnimator = HealthBarBack.GetComponent<Animator>();

                    // Must come before StartFlip and Flip, which read Direction to decide which
                    // way to turn.
                    this.Direction = IsPlayer ? Direction.Right : Direction.Left;

                    InitCurrentPosition(transform.position);

                    // Init runs after the position is set and before InitAttackPoint and the scope
                    // lookups, which only need the scope.
                    Init();

                    InitAttackPoint();

                    // Without a scope no opponent lists are attached; ExecuteUpdate returns early
                    // in that case.
                    if (_gameScope == null) { return; }
                    // A player's opponents are the enemy list and its friends the player list;
                    // enemies get the reverse.
                    _aponents = IsPlayer ? _gameScope.GetEnemyUnits() : _gameScope.GetPlayerUnits();
                    _friends = !IsPlayer ? _gameScope.GetEnemyUnits() : _gameScope.GetPlayerUnits();

                    InitOnFightField();

                    // Sprite replacers run after the scope and lists are in place, and before the
                    // optional flip.
                    ReplaceSprites(transform);

                    if (NeedFlip) { StartFlip(); }
                }
            }
        }
    }

    /// <summary>
    /// Вызывается перед созданием иприменеием улучшений.
    /// </summary>
    public void InitWeaponStartValue()
    {
        // InitFightParams calls this before the strategies and upgrades run, so the value is the
        // pre-upgrade Weapon that InitDamage uses for the weapon-free damage.
        _weaponStartValue = Weapon;
    }

    /// <summary>
    /// Starts a new life: full health, a fresh health factor, cleared death, score, audio, discord
    /// and removal flags, and a full health bar.
    /// </summary>
    public void Init()
    {
        CurrentHealth = Health;
        UpdateDamageByHealthKoef();
        _readyToDestroy = false;
        _isDead = false;

        _isScoreInc = false;
        _isDescCreatedCount = false;
        _isDeadAudioStart = false;
        _canFinishFightMode = true;
        _inDiscord = false;
        ReadyToRemoveFromeAlive = false;

        UpdateHealthBar();
    }

    /// <summary>
    /// Leaves the factor unchanged when the flag is off, so it stays at its starting 1.
    /// </summary>
    private void UpdateDamageByHealthKoef()
    {
        if (IsIncreasedDamageByHealth)
        {
            _damageByHealthKoef = GetDamageByHealthKoef();
        }
    }

    public void InitCurrentPosition(Vector2 position)
    {
        _currentPosition = position;
    }

    /// <summary>
    /// Не учитывает бафы
    /// </summary>
    /// <returns></returns>
    public float GetDamagePerSecondWithoutWeapon()
    {
        // Seconds per kick are clip length over fight speed. With 6 damage, a 1.2 s clip and speed
        // 1.5 a kick takes 0.8 s, which gives 7.5.
        return _damageWithoutWeapon / (_fightAnimationLength / _fightSpeed);
    }

    /// <summary>
    /// для показа в описании.
    /// </summary>
    /// <returns></returns>
    public float GetDamageInfo()
    {
        // A Healer reports its damage as negative, for display only.
        return this is Healer ? -1 * _damage : _damage;
    }

    /// <summary>
    /// Учитывает бафы
    /// Кол-во очков урона будоваемого юнитом за секунду.
    /// В расчёте учитывается скорость проигрывания анимации удара.
    /// </summary>
    /// <returns></returns>
    public float GetDamagePerSecond()
    {
        // Divides by the real-time kick length. With 10 damage, a 1 s clip, speed 1 and
        // FightTimeScale 2, a kick takes 0.5 s, which gives 20.
        return _damage / (GetKickRealTime());
    }

    /// <summary>
    /// Kick length in game time: clip length divided by the fight animation speed.
    /// </summary>
    public float GetKickGameTime()
    {
        return _fightAnimationLength / (_fightSpeed);
    }

    /// <summary>
    /// Same as the game-time kick length, further divided by StaticParams.FightTimeScale.
    /// </summary>
    public float GetKickRealTime()
    {
        return _fightAnimationLength / (_fightSpeed) / StaticParams.FightTimeScale;
    }

    /// <summary>
    /// Lets callers price a different fight speed without changing _fightSpeed.
    /// </summary>
    public float GetDamagePerRealSecond(float fightSpeed)
    {
        return _damage / GetKickRealTime(fightSpeed);
    }

    public float GetKickRealTime(float fightSpeed)
    {
        return _fightAnimationLength / (fightSpeed) / StaticParams.FightTimeScale;
    }

    public float GetAttackSpeed()
    {
        return GetAttackSpeed(_fightSpeed);
    }

    /// <summary>
    /// Kicks per real minute: a 0.5 s kick gives 60 / 0.5 = 120.
    /// </summary>
    public float GetAttackSpeed(float fightSpeed)
    {
        return 60 / GetKickRealTime(fightSpeed);
    }

    public float GetUnitEfficiency()
    {
        return EfficiencyKoef;
    }
    /// <summary>
    /// Учитывает бафы
    /// Кол-во очков урона будоваемого юнитом за секунду с учётом массового урона.
    /// В расчёте учитывается скорость проигрывания анимации удара.
    /// </summary>
    /// <returns></returns>
    public float GetDamagePerSecondPlas()
    {
        // Uses game-time kick length, not real time, and scales by EfficiencyKoef.
        return _damage / GetKickGameTime() * EfficiencyKoef;
    }

    /// <summary>
    /// Учитывает только броню.
    /// </summary>
    /// <returns></returns>
    public float GetHealthPlas()
    {
        // With 100 current health and Armor 25 this gives 100 * 1.25 = 125.
        return GetCurrentHealth() * (1 + Armor / 100.0f);
    }

    public void Awake()
    {
        if (MoneyIncAnimationPref != null)
        {
            // Placed at the unit's x and the health bar's y, and parented to the unit so it
            // travels with it.
            _moneyIncManager = Instantiate(MoneyIncAnimationPref,
              new Vector3(transform.position.x, HealthBar.transform.position.y), new Quaternion(), transform).GetComponent<MoneyIncManager>();
        }

        CooldownMaxTime = CooldownTime;
    }

    protected void Start()
    {
    }

    /// <summary>
    /// Scans the clips in order and keeps the first whose lower-cased name contains "fight"; with
    /// no match the length keeps its previous value, 0 at first.
    /// </summary>
    public void InitFightAnimationLength()
    {
        Animator animator = transform.GetComponent<Animator>();
        RuntimeAnimatorController ac = animator.runtimeAnimatorController;
        for (int i = 0; i < ac.animationClips.Length; i++)
        {
            if (ac.animationClips[i].name.ToLower().Contains("fight"))
            {
                _fightAnimationLength = ac.animationClips[i].length;
                break;
            }
        }
    }

    /// <summary>
    /// Walks the hierarchy depth-first: each node's SpriteReplacerBase runs before its children,
    /// and its AnimationSpriteReplacerBase components are initialized after them.
    /// </summary>
    private void ReplaceSprites(Transform transform)
    {
        SpriteReplacerBase spriteReplacerBase = transform.GetComponent<SpriteReplacerBase>();

        if (spriteReplacerBase != null)
        {
            spriteReplacerBase.ChangeSpriteIfNeed(this);
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            ReplaceSprites(transform.GetChild(i));
        }

        var animationSpriteReplacers = transform.GetComponents<AnimationSpriteReplacerBase>();
        foreach (var animationSpriteReplacer in animationSpriteReplacers)
        {
            animationSpriteReplacer.Init();
        }
    }

    /// <summary>
    /// игра что юнит не на ноле боя 
    /// </summary>
    public virtual void InitOnFightField()
    {
        OnFightField = false;
    }

    /// <summary>
    /// Player units aim at the enemy attack point and enemies at the player's; without a scope the
    /// point keeps its current value.
    /// </summary>
    public virtual void InitAttackPoint()
    {
        if (_gameScope == null) { return; }

        _attackPoint = IsPlayer
            ? _gameScope.GetEnemyAttackPointPosition()
            : _gameScope.GetPlayerAttackPointPosition();
    }

    /// <summary>
    /// Per-tick entry point; the owner supplies the step, and every timer and movement in the tick
    /// uses it.
    /// </summary>
    public void ExecuteUpdate(float unitsUpdateDeltaTime)
    {
        if (_gameScope == null || !_gameScope.IsGameCanPlay)
        {
            return;
        }

        _deltaTime = unitsUpdateDeltaTime;

        // Wait, set by InitUnit, holds the unit still until its state is changed from outside.
        if (StopMode || ActionType == ActionType.Wait) { return; }

        _currentPosition = transform.position;

        // Shares DieLockObject with InitUnit, so Wait cannot be applied in the middle of a tick.
        lock (DieLockObject)
        {
            // Area effects come first, so this tick's speeds, damage and discord status are fixed
            // before any decision.
            CheckDiscordAreaEffect();
            CheckPlayerRageAreaEffect();
            HideHealthBarIfNeed();

            // Reaching this point with _isDead set, health above zero and no destroy request
            // means the unit was brought back while marked dead, so it is revived into moving. A
            // unit still at zero health stays dead until its death animation asks to destroy it.
            if (_isDead && !_readyToDestroy && CurrentHealth > 0)
            {
                _isDead = false;
                ActionType = ActionType.Move;
            }

            // A unit marked for destruction only sinks and skips every other step.
            if (_readyToDestroy)
            {
                MoveDownAndDestroy();
                return;
            }

            // First tick at zero health: DieMode runs once and the tick ends.
            if (CurrentHealth <= 0 && !_isDead)
            {
                DieMode();
                return;
            }

            if (ActionType == ActionType.Die || CurrentHealth <= 0) { return; }

            // Regeneration and the slowdown timer run only for living, non-dying units.
            MakeRegeneration();

            if (_needReDrawHealth)
            {
                _needReDrawHealth = false;
                ShowHealthBar();
            }

            CorrectDecelerationTime();

            // Discord sleep: the unit stands for the remaining second without attacking or moving.
            if (_sleepTime > 0)
            {
                _sleepTime -= _deltaTime;
                Stay();
                return;
            }

            // After the fight, players stand and enemies walk back to their start point, where
            // MoveMode destroys them.
            if (_gameScope.IsFightFinished())
            {
                if (IsPlayer)
                {
                    Stay();
                }
                else
                {
                    MoveMode(_gameScope.GetEnemyStartPointPosition().x);
                }

                return;
            }

            // With no attack possible, the unit walks to its move target, stands once it is within
            // 0.01 of it, or stands when there is no target.
            if (CanAttack())
            {
                AttackMode();
            }
            else
            {
                var moveTarget = GetMoveTarget();

                if (InTargetPosition(moveTarget))
                {
                    if (ActionType != ActionType.Stay) { Stay(); }
                }
                else
                {
                    if (moveTarget != null)
                    {
                        MoveMode(moveTarget.Value);
                    }
                    else
                    {
                        Stay();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resets the effect copies from the base values every tick, so rage multipliers do not pile up
    /// across ticks; only player units can be boosted.
    /// </summary>
    private void CheckPlayerRageAreaEffect()
    {
        _damageWithEffects = _damage;
        _fightSpeedWithEffects = _fightSpeed;
        _walkSpeedWithEffects = _walkSpeed;
        _speedWithEffects = Speed;

        if (IsPlayer)
        {
            ApplyIfNeedPlayerRageAreaEffectsForUnit();
        }
    }

    /// <summary>
    /// Splits max health into thirds. With max 90 (step 30): health 60 or more gives 1, between 30
    /// and 60 gives 1.25, and 30 or less gives 1.5.
    /// </summary>
    public float GetDamageByHealthKoef()
    {
        if (IsIncreasedDamageByHealth)
        {
            float healthMax = GetMaxHealth();
            float healthStep = healthMax / 3;

            if (CurrentHealth >= healthMax - healthStep)
            {
                return 1;
            }
            else if (healthStep < CurrentHealth
                && CurrentHealth < healthMax - healthStep)
            {
                return 1.25f;
            }
            else if (CurrentHealth <= healthStep)
            {
                return 1.5f;
            }
        }

        return 1;
    }

    private void ApplyIfNeedPlayerRageAreaEffectsForUnit()
    {
        List<PlayerRageAreaEffectButton> playerRageAreaEffectButtons = _gameScope.GetPlayerRageAreaEffects();

        for (int i = 0; i < playerRageAreaEffectButtons.Count; i++)
        {
            if (playerRageAreaEffectButtons[i].IsUnitInArea(this))
            {
                // Each rage area containing the unit multiplies again, so two areas of 1.5 give
                // 2.25.
                _damageWithEffects *= playerRageAreaEffectButtons[i].GetValue();
                _fightSpeedWithEffects *= playerRageAreaEffectButtons[i].GetValue();
                _walkSpeedWithEffects *= playerRageAreaEffectButtons[i].GetValue();
                _speedWithEffects *= playerRageAreaEffectButtons[i].GetValue();
            }
        }
    }

    /// <summary>
    /// Only units already on the field react, and only the first area containing the unit counts.
    /// </summary>
    private void CheckDiscordAreaEffect()
    {
        if (!OnFightField) { return; }

        List<DiscordAreaEffectButton> discordAreaEffectButtons = _gameScope.GetDiscordAreaEffects();

        DiscordAreaEffectButton activatedDiscordAreaEffectButton = null;

        for (int i = 0; i < discordAreaEffectButtons.Count; i++)
        {
            if (discordAreaEffectButtons[i].IsUnitInArea(this))
            {
                activatedDiscordAreaEffectButton = discordAreaEffectButtons[i];
                break;
            }
        }

        if (activatedDiscordAreaEffectButton != null)
        {
            // On entering discord the unit sleeps 1 second and drops its targets, so it picks new
            // ones from the mixed list; on leaving it drops them again.
            if (!_inDiscord)
            {
                _inDiscord = true;
                _sleepTime = 1;
                ResetTargets();
            }
        }
        else if (_inDiscord)
        {
            _inDiscord = false;
            ResetTargets();
        }

    }

    private void ResetTargets()
    {
        Targets.Clear();
    }

    /// <summary>
    /// Stays at the base fight speed and turns a unit that faces left back to face right.
    /// </summary>
    public virtual void Stay()
    {
        SetAnimatorState(ActionType.Stay, _fightSpeed);

        if (Direction == Direction.Left) { Flip(); }
    }

    /// <summary>
    /// Turns the unit 180 degrees around y, and turns HealthBarBack by the same angle, while
    /// toggling Direction.
    /// </summary>
    protected void Flip()
    {
        if (Direction == Direction.Left)
        {
            Direction = Direction.Right;
            transform.Rotate(0, -180, 0);

            HealthBarBack.transform.Rotate(0, -180, 0);
        }
        else
        {
            Direction = Direction.Left;
            transform.Rotate(0, 180, 0);

            HealthBarBack.transform.Rotate(0, 180, 0);
        }

    }

    /// <summary>
    /// Mirrors through a negative x scale instead of rotation and leaves Direction unchanged.
    /// </summary>
    protected void StartFlip()
    {
        var scale = (Vector2)transform.localScale;

        scale.x *= -1;

        transform.localScale = scale;

        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);

            // В связи с тем, что используется разворот отображения вместо разворота юнита
            // фикс для того чтобы после разфорота юнита полоска здоровья отображалась не зеркалённой
            if (child.name == "HealthBar")
            {
                _facingRighat = !_facingRighat;
                scale = child.localScale;
                scale.x *= -1;
                child.localScale = scale;
            }
        }
    }

    /// <summary>
    /// Skips units with regeneration below 0.001 or already at full health.
    /// </summary>
    private void MakeRegeneration()
    {
        if (Regeneration < 0.001 || CurrentHealth >= Health) { return; }

        // Fires once per second of tick time: shows the bar, plays the particle effect at the
        // unit, and adds Regeneration capped at Health, so 97 of 100 with 5 regeneration ends at
        // 100.
        if (_regenerationTime <= 0)
        {
            ShowHealthBar();

            if (ParticleEffectInstance == null)
            {
                ParticleEffectInstance = Instantiate(ParticleEffect);
            }

            ParticleEffectInstance.transform.position = new Vector2(_currentPosition.x, _currentPosition.y);

            if (ParticleEffectInstanceRenderer == null)
            {
                ParticleEffectInstanceRenderer = ParticleEffectInstance.GetComponent<Renderer>();
            }

            ParticleEffectInstanceRenderer.sortingOrder = SortingOrder;

            ParticleEffectInstance.Play();

            if (CurrentHealth + Regeneration > Health)
            {
                CurrentHealth = Health;
            }
            else
            {
                CurrentHealth += Regeneration;
                _needReDrawHealth = true;
            }

            // The health factor and bar are refreshed after each heal because both depend on
            // CurrentHealth.
            UpdateDamageByHealthKoef();

            UpdateHealthBar();

            _regenerationTime = 1;
        }
        else
        {
            _regenerationTime -= _deltaTime;
        }
    }

    private void UpdateHealthBar()
    {
        // The bar's x scale is the health fraction: 40 of 100 gives 0.4.
        HealthBar.transform.localScale = new Vector2(CurrentHealth / Health, 1);
    }

    private void CorrectDecelerationTime()
    {
        if (_decelerationTime > 0)
        {
            _decelerationTime -= _deltaTime;
        }
    }

    /// <summary>
    /// Lowers the unit at 0.3 units per second of tick time until y reaches -8, then raises
    /// ReadyToRemoveFromeAlive.
    /// </summary>
    private void MoveDownAndDestroy()
    {
        int yBorder = -8;
        if (_currentPosition.y > yBorder)
        {
            transform.position = Vector2.MoveTowards(_currentPosition, new Vector2(_currentPosition.x, yBorder), 0.3f * _deltaTime);
        }
        else
        {
            ReadyToRemoveFromeAlive = true;
        }
    }

    /// <summary>
    /// Есть ли враги в зоне аттаки
    /// </summary>
    /// <returns></returns>
    private bool CanAttack()
    {
        // Nothing can be attacked until the unit has entered the field.
        if (!CheckOnFightField()) { return false; }

        // Removes dead, null and out-of-range entries before the list is checked.
        if (Targets.Count != 0) { ExcludeBadTargets(); }

        if (!IsMultiTarget)
        {
            //удалить мертвых, проверить валидность текущего жертвы.
            for (int i = 0; i < Targets.Count; i++)
            {
                var target = Targets[i];

                if (target.IsOnAfightField() && InAttackDistance(target) && AdditionalAttackCondition(target))
                {
                    // While a valid target is a Boss or Village, time adds up; past 5 seconds
                    // FindSingleTarget looks for anyone else in range, excluding that target, and
                    // the unit keeps attacking either way.
                    if (target is Boss || target is Village)
                    {
                        if (_bossAttackTime > 5)
                        {
                            FindSingleTarget(target);
                            return true;
                        }

                        _bossAttackTime += _deltaTime;
                    }

                    return true;
                }
            }

            // No current target is valid, so a new one is picked and the result decides whether to
            // attack.
            return FindSingleTarget(null);
        }
        else
        {
            // Multi-target units rebuild their list every tick and attack when it is not empty.
            RescanTargets();
            return Targets.Count > 0;
        }
    }

    /// <summary>
    /// Проверяет находится ли юнит на поле боя
    /// </summary>
    private bool CheckOnFightField()
    {
        // Once on the field the unit stays there; before that, it counts as on the field only when
        // strictly between the two attack points.
        if (!OnFightField)
        {
            if (IsBetween(_currentPosition.x, _gameScope.GetPlayerAttackPointPosition().x, _gameScope.GetEnemyAttackPointPosition().x))
            {
                OnFightField = true;
            }
            else
            {
                return false;
            }
        }

        return true;
    }
    /// <summary>
    /// Order of the borders does not matter: 5 and -3 both mean -3 &lt; point &lt; 5, ends
    /// excluded.
    /// </summary>
    private bool IsBetween(float point, float border1, float border2)
    {
        float border1Calc = Math.Min(border1, border2);
        float border2Calc = Math.Max(border1, border2);
        return border1Calc < point && point < border2Calc;
    }

    /// <summary>
    /// The first opponent, in list order, that qualifies fixes the span end at AttackDistance from
    /// this unit on that opponent's side. At x 0 with AttackDistance 3 and that opponent at 2, the
    /// span is 0 to 3, so one at -1 is skipped. Entries already in Targets stay.
    /// </summary>
    private void RescanTargets()
    {
        var apponents = GetApponents();

        float? attackAreaEnd = null;
        foreach (var target in apponents)
        {
            if (target == null)
            {
                continue;
            }

            if (attackAreaEnd == null)
            {
                if (InAttackDistance(target) && !Targets.Contains(target)
                    && IsAlive(target) && AdditionalAttackCondition(target))
                {
                    Targets.Add(target);
                    Vector2 position = target.GetCurrentPosition();
                    attackAreaEnd = position.x > _currentPosition.x ? _currentPosition.x + AttackDistance : _currentPosition.x - AttackDistance;
                }
            }
            else
            {
                if (InAttackArea(target, attackAreaEnd.Value) && !Targets.Contains(target) && IsAlive(target)
                    && AdditionalAttackCondition(target))
                {
                    Targets.Add(target);
                }
            }
        }

        // Random removals continue until the count fits MaxTargetCount; 0 means no limit.
        while (MaxTargetCount != 0 && Targets.Count > MaxTargetCount)
        {
            Targets.RemoveAt(CalcRandom(Targets));
        }
    }

    /// <summary>
    /// Inclusive at both ends and works for a span on either side of the unit.
    /// </summary>
    private bool InAttackArea(ITarget unit, float endAttackArea)
    {
        var position = unit.GetCurrentPosition().x;
        return (position >= _currentPosition.x && position <= endAttackArea)
               || (position >= endAttackArea && position <= _currentPosition.x);
    }

    /// <summary>
    /// The index moves on only when the entry is kept, so a removal does not skip the next entry.
    /// </summary>
    private void ExcludeBadTargets()
    {
        int i = 0;
        ITarget target = null;
        while (i < Targets.Count)
        {
            target = Targets[i];
            if (target == null)
            {
                Targets.RemoveAt(i);
            }
            else if (!IsAlive(target) || !InAttackDistance(target))
            {
                Targets.Remove(target);
            }
            else
            {
                i++;
            }
        }
    }
    public Vector2 GetCurrentPosition()
    {
        return _currentPosition;
    }

    /// <summary>
    /// A target counts as alive only with health strictly above zero.
    /// </summary>
    public static bool IsAlive(ITarget target)
    {
        return target.GetCurrentHealth() > 0;
    }

    /// <summary>
    /// Resets the boss timer, then sorts live opponents in range into followers and a Boss or
    /// Village. When a target is passed in, that one is left out.
    /// </summary>
    private bool FindSingleTarget(ITarget target)
    {
        _bossAttackTime = 0;

        List<ITarget> folowers = new List<ITarget>();
        ITarget boss = null;

        var apponents = GetApponents();
        foreach (var unit in apponents)
        {
            if (unit == null || unit.GetCurrentHealth() <= 0) { continue; }

            bool inAttackDistance = InAttackDistance(unit);
            if ((inAttackDistance && target == null) || (target != null && target != unit && inAttackDistance))
            {
                if (AdditionalAttackCondition(unit))
                {
                    if (unit is Boss || unit is Village)
                    {
                        boss = unit;
                    }
                    else
                    {
                        folowers.Add(unit);
                    }
                }
            }
        }

        // With nobody found, Targets is left as it was and false is returned.
        if (folowers.Count == 0 && boss == null)
        {
            return false;
        }

        ResetTargets();

        if (folowers.Count > 0)
        {
            // A random follower wins over any Boss or Village; the boss is chosen only when no
            // follower is in range, and it is the last one found.
            Targets.Add(folowers[CalcRandom(folowers)]);

            if (StaticParams.FightMode == FightMode.MultipalerVillageVsVillage)
            {
                GameScopeMultiplaer multiScope = (GameScopeMultiplaer)_gameScope;

                Debug.Log("Time = " + multiScope.GetTimeFromStart() + "; Target " + string.Join(", ",
                    Targets.Select(t => t.GetId().ToString()).ToArray()) +
                          " for Id = " + Id + " IsPlayer = " + IsPlayer + "; X = " + _currentPosition.x + "\nEnemies " +
                    string.Join(", ", apponents.Select(a => a.GetId().ToString()).ToArray()) + "\nTime = " +
                    DateTime.Now);

                multiScope.PrintAndResetStr();
            }

            return true;
        }
        else
        {
            Targets.Add(boss);
            return true;
        }
    }

    /// <summary>
    /// Returns an index from 0 to Count - 1 through _random, which InitRandom must have set; a seed
    /// gives a repeatable sequence of picks. In multiplayer mode each pick is logged.
    /// </summary>
    private int CalcRandom(List<ITarget> targets)
    {
        int maxIndex = targets.Count - 1;
        int nextValue = _random.Next(maxIndex + 1);

        if (StaticParams.FightMode == FightMode.MultipalerVillageVsVillage)
        {
            Debug.Log("Unit Id = " + Id + "; IsPlayer = " + IsPlayer
                                   + "; next random = " + nextValue + "; target count = " + (maxIndex + 1) + ";\n Time = " + ((GameScopeMultiplaer)_gameScope).GetTimeFromStart()
                                   + "; un_p = " + _currentPosition.x + "; tgs_p = "
                                   + string.Join(", ",
                                       targets.Select(t =>
                                       {
                                           return t.GetCurrentPosition().x.ToString();
                                       }).ToArray()));
        }

        return nextValue;
    }

    /// <summary>
    /// Null seeds from the system clock; a value gives the same picks for the same seed.
    /// </summary>
    public void InitRandom(int? randomizeValue)
    {
        if (randomizeValue == null)
        {
            _random = new System.Random();
        }
        else
        {
            _random = new System.Random(randomizeValue.Value);
        }
    }

    /// <summary>
    /// Hook for subclasses; the base unit accepts every target.
    /// </summary>
    protected virtual bool AdditionalAttackCondition(ITarget unit)
    {
        return true;
    }

    /// <summary>
    /// Only the x distance counts. Against a Unit facing the same way while this unit moves or
    /// stands, reach shrinks by 1, so AttackDistance 3 becomes 2.
    /// </summary>
    private bool InAttackDistance(ITarget unit)
    {
        float correctAttackDistance = 0;

        Unit targetUnit = unit as Unit;
        if (!GameObjectHelper.IsNull(targetUnit))
        {
            if (Direction == targetUnit.Direction
                && (ActionType == ActionType.Move || ActionType == ActionType.Stay))
            {
                correctAttackDistance = 1;
            }
        }

        return Math.Abs(_currentPosition.x - unit.GetCurrentPosition().x) <= AttackDistance - correctAttackDistance;
    }
    /// <summary>
    /// Null means no target and is never reached; otherwise within 0.01 counts as arrived.
    /// </summary>
    private bool InTargetPosition(NullableFloat x)
    {
        if (x == null)
        {
            return false;
        }

        return Math.Abs(x.Value - _currentPosition.x) < 0.01;
    }

    /// <summary>
    /// In discord every friend and foe is a candidate except this unit, the scope's main opponent
    /// and the player attack point's object.
    /// </summary>
    protected virtual IEnumerable<ITarget> GetApponents()
    {
        if (_inDiscord)
        {
            var targets = new List<ITarget>();
            targets.AddRange(_friends);
            targets.AddRange(_aponents);
            targets.Remove(this);
            targets.Remove(_gameScope.GetMainApponent());

            targets.Remove(_gameScope.GetAttackPount(_gameScope.GetPlayerAttackPoint()));

            return targets;
        }

        return _aponents;
    }

    /// <summary>
    /// Each one-time part sits behind a double-checked flag with its own lock, so parallel calls
    /// cannot play the death sound twice, pay the kill score twice or lower the created count
    /// twice.
    /// </summary>
    public void DieMode()
    {
        if (!_isDeadAudioStart)
        {
            lock (_deadAudioLockObj)
            {
                if (!_isDeadAudioStart)
                {
                    _isDeadAudioStart = true;
                    Targets.Clear();
                    _gameScope.PlayAudio(GetRandomAudio(DieAudios));
                }
            }
        }        

        _isDead = true;

        if (_moneyIncManager != null)
        {
            _moneyIncManager.StopGenegateMoney();
        }

        _healthBarAnimator.SetBool(_HealthBarIsShowAnimatorParamName, false);

        if (!IsPlayer)
        {
            if (!_isScoreInc)
            {
                lock (_incScorelockObj)
                {
                    if (!_isScoreInc)
                    {
                        _isScoreInc = true;
                        // Kill money is ScoreByKilling times the scope factor: 10 with a factor of
                        // 1.5 pays 15, which goes both to the score and to the kill score.
                        float moneyByKill = ScoreByKilling * _gameScope.GetMoneyByKillKoef();
                        _gameScope.IncScore(moneyByKill);
                        _gameScope.SetNeedUpdateScoreTrue();
                        _gameScope.IncKillScore(moneyByKill);
                    }
                }
            }

            // Enemies leave the enemy list on each call; player units leave the player list inside
            // the one-time block.
            _gameScope.GetEnemyUnits().Remove(this);
        }
        else
        {
            if (!_isDescCreatedCount)
            {
                lock (_descCreatedCountLockObj)
                {
                    if (!_isDescCreatedCount)
                    {
                        _isDescCreatedCount = true;
                        _gameScope.GetPlayerUnits().Remove(this);
                        _gameScope.DescCreatedCount(Index);

                        if (IncMoneyBuffer)
                        {
                            _gameScope.ShowDecMoneyBuffer();
                            _gameScope.SetMoneyBuffer(_gameScope.GetCreatedCount(Index));
                        }
                    }
                }
            }
        }

        // The die animation plays at speed 1; after this, SetAnimatorState refuses other states
        // unless ignoreDie is passed.
        SetAnimatorState(ActionType.Die, 1);
    }

    /// <summary>
    /// Counts the show timer down every tick; once it is used up the bar's IsShow stays set to
    /// false.
    /// </summary>
    private void HideHealthBarIfNeed()
    {
        _healthBarShowTime -= _deltaTime;
        if (!_isHealthBarHide && _healthBarShowTime <= 0)
        {
            _healthBarAnimator.SetBool(_HealthBarIsShowAnimatorParamName, false);
        }
    }

    /// <summary>
    /// Restarts the show timer even for a dead unit but only shows the bar while alive.
    /// </summary>
    private void ShowHealthBar()
    {
        _healthBarShowTime = HealthBarShowTimeConst;

        if (!_isDead)
        {
            _healthBarAnimator.SetBool(_HealthBarIsShowAnimatorParamName, true);
        }
    }

    /// <summary>
    /// Обеспечивает переключение на конкренетную анимацию и измениение её скорости.
    /// </summary>
    /// <param name="actionType"></param>
    /// <param name="speed"></param>
    /// <param name="ignoreDie"></param>
    private bool SetAnimatorState(ActionType actionType, float speed, bool ignoreDie = false)
    {
        if (ActionType != ActionType.Die || ignoreDie)
        {
            ActionType = actionType;
            int animationVariant = StaticParams.FightMode == FightMode.SingleSimple
                ? Random.Range(1, 3)
                : 1;

            _animator.SetInteger(AnimationVariant, animationVariant);
            _animator.SetInteger(AnimatorState, (int)actionType);
            _animator.speed = speed;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Only raises the flag for sinking; the one-argument Destroy call in MoveMode resolves to
    /// Unity's Object.Destroy instead.
    /// </summary>
    public void Destroy()
    {
        _readyToDestroy = true;
    }

    public Animator GetAnimator()
    {
        return _animator;
    }

    /// <summary>
    /// Enters the fight state once. Its speed is rescaled each tick by the health factor, so at 1.5
    /// the fight animation plays half again as fast.
    /// </summary>
    private void AttackMode()
    {
        if (ActionType != ActionType.Fight && CurrentHealth >= _deadHealth)
        {
            SetAnimatorState(ActionType.Fight, _fightSpeedWithEffects);
        }

        //корректировка скорости анимации относительно коэффициена скорости
        ActualizeAnimationSpeed(_fightSpeedWithEffects * _damageByHealthKoef);

        // CanAttack returning true leaves at least one entry, so the unit turns toward the first
        // target.
        FlipIfNeed(Targets[0].GetCurrentPosition().x);
    }

    /// <summary>
    /// Нанесение урона, вызывается через анимацию атаки
    /// </summary>
    private void MakeDamage()
    {
        // The kick sound plays on every call, even with no targets.
        _gameScope.PlayAudio(GetRandomAudio(KickAudios));

        if (Targets != null && Targets.Count > 0)
        {
            int i = 0;
            while (i < Targets.Count)
            {
                var target = Targets[i];
                // Null or out-of-range targets are dropped without a hit.
                if (target == null || !InAttackDistance(target))
                {
                    Targets.RemoveAt(i);
                }
                else
                {
                    // Shot attacks skip the direct hit here and also skip the dead-target cleanup
                    // below.
                    if (AttackType != AttackType.Shot)
                    {
                        if (target != null)
                        {
                            if (AdditionalAttackCondition(target))
                            {
                                AdditionaAttackAction();

                                DamageHelper.MakeDamage(target, this, _damageWithEffects,
                                             MeatDamageKoef, ArmorDamageKoef, Deceleration, DecelerationDuration);
                            }

                            // A target whose health lands within 0.01 of zero is dropped and the
                            // index stays put, so the next entry takes its place.
                            if (Math.Abs(target.GetCurrentHealth()) < _deadHealth)
                            {
                                //убрать дохлого
                                Targets.RemoveAt(i);
                                continue;
                            }
                        }
                        
                    }

                    i++;
                }
            }
        }
    }

    protected virtual void AdditionaAttackAction()
    {
    }

    private AudioClip GetRandomAudio(AudioClip[] audioClips)
    {
        // The integer Random.Range excludes the upper bound, so any index from 0 to Length - 1 can
        // be picked; the array must not be empty.
        return audioClips[Random.Range(0, audioClips.Length)];
    }

    /// <summary>
    /// Хилер или ярость и т.п.
    /// </summary>
    public void ShowAttackEffect()
    {
        // Only the first target is checked against the extra condition.
        if (Targets.Count > 0 && AdditionalAttackCondition(Targets[0]))
        {
            StartAdditionalAnimation();
        }
    }

    /// <summary>
    /// Перклюбчает Вспомогательную анимацию
    /// </summary>
    private void StartAdditionalAnimation()
    {
        // Attack types without a registered helper animator show nothing.
        if (_aditionalAnimators.ContainsKey(AttackType))
        {
            _aditionalAnimators[AttackType].Animate();
        }
    }

    public void MoveMode(float finishPountX, bool ignoreDie = false)
    {
        // The area slowing factor scales both the walk animation speed and the distance covered.
        float deacelerationKoef = GetDeacelerationAreaEffectsKoefForUnit();
        float moveSpeed = _walkSpeedWithEffects * deacelerationKoef;

        // Switches to Move only from another state and only while alive; ignoreDie lets a dying
        // unit be forced back into motion.
        if (ActionType != ActionType.Move && CurrentHealth > _deadHealth)
        {
            SetAnimatorState(ActionType.Move, moveSpeed, ignoreDie);
        }

        // Between SetFightStart and SetFightFinish the unit changes state but does not move or
        // turn.
        if (!_canFinishFightMode) { return; }

        //корректировка скорости анимации относительно коэффициена скорости
        ActualizeAnimationSpeed(moveSpeed);

        FlipIfNeed(finishPountX);

        float speed = GetSpeed() * deacelerationKoef;

        var startPoint = new Vector2(_currentPosition.x, _currentPosition.y);
        var finishPoint = new Vector2(finishPountX, startPoint.y);

        if (Math.Abs(finishPountX - _currentPosition.x) > 0)
        {
            // MoveTowards stops at the finish point, so a step of speed * delta never overshoots
            // it.
            Vector2 newPosition = Vector2.MoveTowards(startPoint, finishPoint, speed * _deltaTime);

            transform.position = newPosition;
        }
        else
        {
            // Reaching the point after the fight destroys an enemy's GameObject, which ends the
            // walk back to the enemy start.
            if (_gameScope.IsFightFinished() && !IsPlayer)
            {
                Destroy(transform.gameObject);
            }

            return;
        }
    }

    private void ActualizeAnimationSpeed(float animationSpeed)
    {
        if (_animator.speed != animationSpeed)
        {
            _animator.speed = animationSpeed;
        }
    }

    /// <summary>
    /// +1 for players and -1 for enemies, for offsets that depend on the side.
    /// </summary>
    protected int GetOperationSignByPlayer()
    {
        return IsPlayer ? 1 : -1;
    }

    /// <summary>
    /// Turns only when the point lies behind the current facing; a point at the same x keeps the
    /// facing.
    /// </summary>
    private void FlipIfNeed(float finishPountX)
    {
        if ((finishPountX > _currentPosition.x && Direction == Direction.Left)
            || (finishPountX < _currentPosition.x && Direction == Direction.Right))
        {
            Flip();
        }
    }

    /// <summary>
    /// A null result makes ExecuteUpdate stand the unit; the base version returns a value in every
    /// branch.
    /// </summary>
    public virtual NullableFloat GetMoveTarget()
    {
        var apponents = GetApponents();
        if (_inDiscord && apponents.Any())
        {
            // The search starts from the first entry; a unit with no one to fight keeps its usual target.
            ITarget nearestApponnet = apponents.FirstOrDefault();
            float nearestApponentDistance = Math.Abs(_currentPosition.x - nearestApponnet.GetCurrentPosition().x);
            foreach (var apponent in apponents)
            {
                float distance = Math.Abs(_currentPosition.x - apponent.GetCurrentPosition().x);
                if (distance < nearestApponentDistance)
                {
                    nearestApponentDistance = distance;
                    nearestApponnet = apponent;
                }
            }

            return new NullableFloat(nearestApponnet.GetCurrentPosition().x);
        }
        else if (!IsPlayer)
        {
            // Enemies head for their attack point whatever the game mode.
            return new NullableFloat(GetAttackPoint().x);
        }
        else
        {
            switch (_gameScope.GameMode)
            {
                case GameMode.Attack:
                    {
                        return new NullableFloat(GetAttackPoint().x);
                    }
                case GameMode.HoldPosition:
                    {
                        // Players stand AttackDistance short of the hold point: hold 10 and
                        // distance 2 give 8.
                        return new NullableFloat(_gameScope.GetHoldPositionPoint().Value - AttackDistance * GetOperationSignByPlayer());
                    }
                case GameMode.Retreat:
                    {
                        return new NullableFloat(_gameScope.GetPlayerRetreatPoint());
                    }
                default:
                    {
                        return new NullableFloat(GetAttackPoint().x);
                    }
            }
        }
    }

    protected Vector2 GetAttackPoint()
    {
        return _attackPoint;
    }

    protected Vector2 GetApponentAttackPoint()
    {
        return _attackPoint;
    }

    #region Характеристики юнита.

    private System.Random _random;

    /// <summary>
    /// Speed after rage areas times MovingSpeedKoef, reduced by the slowdown percentage while it
    /// lasts: 4 with 30 gives 2.8.
    /// </summary>
    public float GetSpeed()
    {
        float speed = _speedWithEffects * MovingSpeedKoef;

        if (_decelerationTime > 0)
        {
            return speed * (1 - _speedDeceleration / 100.0f);
        }

        return speed;
    }

    /// <summary>
    /// Adds the offset to Speed and sets the walk animation speed to (1 + offset) *
    /// MovingSpeedKoef, so an offset of 0.2 with factor 1 gives 1.2.
    /// </summary>
    public void Randomize(float? speed = null)
    {
        float speedToSet = speed == null ? RandomizeSpeed() : speed.Value;

        Speed += speedToSet;
        _walkSpeed = (1 + 1 * speedToSet) * MovingSpeedKoef;
    }

    public float RandomizeSpeed()
    {
        // Deviation is an eighth of Speed: with Speed 4 the offset falls between -0.5 and 0.5.
        float deviation = Speed * 0.25f / 2;

        return Random.Range(-deviation, deviation);
    }

    public void DecreaseCurrentHealth(float damage)
    {
        // Negative damage heals; its size is added to _restoredHealth, so -5 adds 5 there and 5 to
        // health, with no cap at Health here.
        if (damage < 0) // Хилинг
        {
            _restoredHealth -= damage;
        }

        ShowHealthBar();

        CurrentHealth -= damage;

        // Refreshes the health factor, queues a bar redraw for the next tick and rescales the bar
        // at once.
        UpdateDamageByHealthKoef();

        _needReDrawHealth = true;

        UpdateHealthBar();
    }

    public void DecreaseArmor(float damage)
    {
        ShowHealthBar();

        // Armor at or below zero is left as it is; otherwise it drops and stops at 0.
        if (Armor > 0)
        {
            Armor -= damage;

            if (Armor < 0) { Armor = 0; }
        }
    }

    public float GetCurrentHealth()
    {
        return CurrentHealth;
    }

    public float GetMaxHealth()
    {
        return Health;
    }

    public float GetArmor()
    {
        return Armor;
    }

    /// <summary>
    /// Замедление скорости
    /// </summary>
    /// <param name="deceleration"></param>
    /// <param name="decelerationDuration"></param>
    public void DecreaseSpeed(float deceleration, float decelerationDuration)
    {
        if (_decelerationTime <= 0 || (_decelerationTime > 0 && Math.Abs(_speedDeceleration - (deceleration - Power)) > 0.001f))
        {
            _decelerationTime = decelerationDuration;
            _speedDeceleration = deceleration - Power;
        }
    }

    public void SetMaxHealth(float maxHealth)
    {
        // Sets both values, so the unit is fully healed at the new maximum.
        Health = CurrentHealth = maxHealth;

        UpdateDamageByHealthKoef();

        UpdateHealthBar();
    }

    private float _restoredHealth;

    public float GetRestoredHealth()
    {
        return _restoredHealth;
    }

    public bool IsOnAfightField()
    {
        return OnFightField;
    }

    public int GetId()
    {
        return Id;
    }

    #endregion

    public void SetFightAnimationSpeed(float speed)
    {
        _fightSpeed = speed;
    }

    public bool IsDead()
    {
        return _isDead;
    }

    /// <summary>
    /// Returns 1 with no areas or none containing the unit; otherwise it returns the value of the
    /// first area that contains it.
    /// </summary>
    private float GetDeacelerationAreaEffectsKoefForUnit()
    {
        float deacelerationKoef = 1f;

        List<DeacelerationAreaEffectButton> deacelerationAreaEffectButtons = _gameScope.GetDeacelerationAreaEffects();
        int deaceletationCount = deacelerationAreaEffectButtons.Count;
        if (deaceletationCount == 0)
        {
            return deacelerationKoef;
        }

        int deacelerationsCalcCount = 0;

        for (int i = 0; i < deacelerationAreaEffectButtons.Count; i++)
        {
            if (deacelerationAreaEffectButtons[i].IsUnitInArea(this))
            {
                if (deacelerationsCalcCount == 0)
                {
                    deacelerationKoef = deacelerationAreaEffectButtons[i].GetValue();
                }

                deacelerationsCalcCount++;
            }
        }

        // When the unit stands in two or more slowing areas, the first matching area's value is
        // divided by the count of the areas that contain the unit. With three areas, two of them
        // covering the unit and the first value 0.6, the factor is 0.3.
        if (deacelerationsCalcCount > 1)
        {
            deacelerationKoef = deacelerationKoef / deacelerationsCalcCount;
        }

        return deacelerationKoef;
    }

    public void Wait()
    {
        // Passes ignoreDie, so even a dying unit can be put into Wait.
        SetAnimatorState(ActionType.Wait, _fightSpeed, true);
    }

    /// <summary>
    /// Upgrades and animation length come first because InitInternal and the later ticks depend on
    /// them; Wait is taken under DieLockObject so it cannot cross a running tick.
    /// </summary>
    public void InitUnit()
    {
        InitFightParams();
        InitInternal();
        lock (DieLockObject)
        {
            Wait();
        }
    }

    public void InitFightParams()
    {
        // The weapon start value must be captured before strategies and upgrades change Weapon;
        // the fight clip is read last.
        InitWeaponStartValue();
        UnitCreator.CreateStrategies(this);
        UnitCreator.ApplyUpgrades(this);
        InitFightAnimationLength();
    }

    /// <summary>
    /// Holds the unit in place in MoveMode until SetFightFinish.
    /// </summary>
    public void SetFightStart()
    {
        _canFinishFightMode = false;
    }

    public void SetFightFinish()
    {
        _canFinishFightMode = true;
    }

    /// <summary>
    /// Replaces the list. Negative ids are looked up in the enemy pool and the rest in the player
    /// pool.
    /// </summary>
    public void SetTargets(int[] targetsIds)
    {
        Targets.Clear();
        foreach (int targetId in targetsIds)
        {
            if (targetId < 0)
            {
                Targets.Add(_gameScope.ObjectPooler.AllEnemyUnits[targetId]);
            }
            else
            {
                Targets.Add(_gameScope.ObjectPooler.AllPlayerUnits[targetId]);
            }            
        }
    }

    public bool GetIsPlayer()
    {
        return IsPlayer;
    }

    /// <summary>
    /// Деньги и тд
    /// </summary>
    public void StartAddinionalActions()
    {
        // Starts money generation when a manager exists; DieMode stops it.
        if (_moneyIncManager != null)
        {
            _moneyIncManager.StartGenegateMoney();
        }
    }
}
