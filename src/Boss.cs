/*
 * Drives the boss: it walks in, waits at the attack point, and retreats once badly hurt. Awake
 * scales maximum health by the player's level and finds the health bar image by tag. Update moves
 * the parent object along x until it reaches the boss point; there the boss stays and either lets
 * play begin or shows the boss tutorial. Once health falls to 10% of maximum, the boss turns
 * around once, plays the victory sound and walks back toward the enemy start point, calling
 * BossGone while it walks; on arrival it calls BossLeft and destroys itself. Most ITarget members
 * return fixed values.
 */
using Assets.Scripts;
using Assets.Scripts.GameObjects;
using Assets.Scripts.Repository;
using Assets.Scripts.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class Boss : MonoBehaviour, ITarget
{

    public float Speed;
    public float Health;
    public float CurrentHealth;
    public float Armor;
    public float Damage;
    public ActionType ActionType;
    public int Level;
    public int ScoreByKilling;
    private GameScope _gameScope;
    private Animator _animator;
    private readonly string StateAnimatorVariable = "State";
    private HealthBarDrawer _healthBarDrawer;
    protected Vector2 _currentPosition;
    private Image _healthBar;
    private bool _isInTheBossPoint;
    private float _bossPointX;
    private bool _isFlipped;

    public void Awake()
    {
        ActionType = ActionType.Attack;
        InitHealth();
        _gameScope = (GameScope)GameScope.GetInstance();
        // Awake runs before Start, so the animator and health bar are ready when Start draws the
        // bar and reads the boss point.
        _animator = GetComponent(typeof(Animator)) as Animator;
        _healthBarDrawer = new HealthBarDrawer();
        _currentPosition = transform.position;
        _healthBar = GameObject.FindGameObjectWithTag("BossHealthBar").GetComponent<Image>();
    }

    public void Start()
    {
        UpdateHealthBar();
        _bossPointX = _gameScope.GetEnemyAttackPoint().transform.position.x;
    }

    /// <summary>
    /// Builds a bonus from level brackets: each bracket fully passed adds 200 × multiplier ×
    /// bracket width, and the bracket that holds the player level adds 200 × its multiplier × the
    /// levels inside it. Level 30 gives 200·2·20 + 200·5·10 = 18000, so Health grows by 17800.
    /// Level 0 lowers Health by 200. From level 80 on, the total stays at 148000.
    /// </summary>
    private void InitHealth()
    {
        int playerLevel = Repository.GetLevel(StaticParams.SelectedSide);
        var levelUpBossHpDistribution = new List<KeyValuePair<int, int>>
        {
            //до уровня --- множитель
            new KeyValuePair<int, int>(0, 1),
            new KeyValuePair<int, int>(20, 2),
            new KeyValuePair<int, int>(40, 5),
            new KeyValuePair<int, int>(60, 10),
            new KeyValuePair<int, int>(80, 20)
        };
        var levelUpBossKoef = 200;
        int sum = 0;
        int bossHpCoef = 0;
        for (int i = 0; i < levelUpBossHpDistribution.Count; i++)
        {
            var item = levelUpBossHpDistribution[i];
            var levelTo = item.Key;
            var koef = item.Value;
            var oldLevelTo = i == 0 ? 0 : levelUpBossHpDistribution[i - 1].Key;
            if (playerLevel >= levelTo)
            {
                var diff = i == 0 ? 0 : levelTo - oldLevelTo;
                bossHpCoef += levelUpBossKoef * koef * diff;
            }
            else
            {
                var diff = i == 0 ? playerLevel : playerLevel - oldLevelTo;
                var oldKoef = i == 0 ? 1 : koef;
                bossHpCoef += levelUpBossKoef * oldKoef * diff;
            }

            // Stops after the bracket that holds the player level, so higher brackets add nothing.
            if (playerLevel <= levelTo)
            {
                break;
            }
        }
        // Both maximum and current health end up at the raised value.
        CurrentHealth = Health += bossHpCoef - levelUpBossKoef;
    }

    // Update is called once per frame
    void Update()
    {
        _currentPosition = transform.position;
        // The walk-in runs before the pause check, so the boss reaches its point even while play
        // is stopped.
        if (!_isInTheBossPoint)
        {
            Move();
        }

        //check if game in pause
        if (!_gameScope.IsGameCanPlay)
        {
            return;
        }

        // Retreat begins at 10% of maximum health. The parent is rotated only once, but Move then
        // runs every unpaused frame.
        if (CurrentHealth <= Health * 0.1)
        {
            if (_isFlipped == false)
            {
                _isFlipped = true;
                transform.parent.Rotate(0, -180, 0);
                _gameScope.PlayVictoryAudio();
            }
            Move();
        }
    }

    private void Move()
    {
        // Once the boss has arrived, every later call to Move is a retreat step, so BossGone is
        // called each frame of the walk back.
        if (_isInTheBossPoint)
        {
            _gameScope.BossGone();
        }

        if (ActionType != ActionType.Move)
        {
            ActionType = ActionType.Move;
            _animator.SetInteger(StateAnimatorVariable, (int)ActionType.Move);
        }

        float finishPointX = GetFinishPointX();
        Vector2 finishUnitPoint = new Vector2(finishPointX, transform.position.y);
        Vector3 parentPosition = transform.parent.position;
        var parentPosition2d = new Vector2(parentPosition.x, parentPosition.y);
        // MoveTowards lands exactly on the target, so an exact zero distance reliably marks
        // arrival. Only x changes; the parent keeps its y.
        if (Vector2.Distance(parentPosition2d, new Vector2(finishUnitPoint.x, parentPosition.y)) > 0.0f)
        {
            transform.parent.position = Vector2.MoveTowards(parentPosition2d, new Vector2(finishUnitPoint.x, parentPosition.y), Speed * Time.deltaTime);
        }
        else if (_isInTheBossPoint)
        {
            _gameScope.BossLeft();
            Destroy(transform.gameObject);
        }
        else
        {
            _isInTheBossPoint = true;
            ActionType = ActionType.Stay;
            _animator.SetInteger(StateAnimatorVariable, (int)ActionType.Stay);
            if (Repository.GetIsTutorialComplete())
            {
                _gameScope.GameCanPlay();
            }
            else
            {
                _gameScope.ShowBossTutorial();
            }
        }
    }

    /// <summary>
    /// Before arrival the target is the attack point's x, read in Start; after arrival it is the
    /// enemy start point.
    /// </summary>
    private float GetFinishPointX()
    {
        if (_isInTheBossPoint)
        {
            return _gameScope.GetEnemyStartPointPosition().x;
        }
        else
        {
            return _bossPointX;
        }
    }

    public void SetBossCallState()
    {
        _animator.SetInteger(StateAnimatorVariable, (int)ActionType.BossCall);
    }

    public void SetStayState()
    {
        _animator.SetInteger(StateAnimatorVariable, (int)ActionType.Stay);
    }

    public void DecreaseCurrentHealth(float damage)
    {
        CurrentHealth -= damage;
        UpdateHealthBar();
    }

    private void UpdateHealthBar()
    {
        _healthBarDrawer.Draw(_healthBar, CurrentHealth, Health);
    }

    /// <summary>
    /// Armor is lowered without a lower limit, and the bar is redrawn from health only.
    /// </summary>
    public void DecreaseArmor(float damage)
    {
        Armor -= damage;
        UpdateHealthBar();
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

    public Vector2 GetCurrentPosition()
    {
        return _currentPosition;
    }

    /// <summary>
    /// Slowing effects are ignored for the boss.
    /// </summary>
    public void DecreaseSpeed(float deceleration, float decelerationDuration)
    {
        //do nothis
    }

    public void SetMaxHealth(float maxHealth)
    {
        Health = CurrentHealth = maxHealth;
    }

    public float GetRestoredHealth()
    {
        return 0;
    }

    public bool IsOnAfightField()
    {
        return true;
    }

    public int GetId()
    {
        return 0;
    }

    public bool GetIsPlayer()
    {
        return false;
    }
}
