/*
 * Models a village as a stationary target with health, armor and a health bar. Awake copies max
 * health into CurrentHealth and caches components, Start fetches the game scope and draws the bar,
 * and damage calls redraw it. Update ends the game once health falls to zero. The movement and
 * identity parts of the target contract are answered with fixed values.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.GameObjects
{
    public class Village : MonoBehaviour, ITarget
    {
        public float Health;
        public float CurrentHealth;
        public float Armor;
        public bool IsPlayer;
        public ActionType ActionType;
        public int Level;

        public GameObject HealthBar;

        private GameScopeBase _gameScope;
        private Animator _animator;
        private HealthBarDrawer _healthBarDrawer;
        private Vector2 _currentPosition;
        private Image _healthBar;

        void Awake()
        {
            ActionType = ActionType.Attack;
            CurrentHealth = Health;
            _animator = (Animator)GetComponent(typeof(Animator));
            _healthBarDrawer = new HealthBarDrawer();
            // Position is read once here and never refreshed, so GetCurrentPosition returns where
            // the village stood when it woke.
            _currentPosition = transform.position;
            _healthBar = HealthBar.GetComponent<Image>();
        }

        void Start()
        {
            _gameScope = GameScope.GetInstance();
            UpdateHealthBar();
        }

        void Update()
        {
            // Checked every frame, and the match ends once health is zero or below: a defeat when
            // this is the player's village, a victory when it is the opponent's.
            if (CurrentHealth <= 0)
            {
                _gameScope.EndGame(!IsPlayer);
            }
        }

        private void UpdateHealthBar()
        {
            _healthBarDrawer.Draw(_healthBar, CurrentHealth, Health);
        }

        /// <summary>
        /// Health may go below zero; any health damage also removes the perfect-star mark through
        /// the game scope.
        /// </summary>
        public void DecreaseCurrentHealth(float damage)
        {
            CurrentHealth -= damage;
            UpdateHealthBar();
            _gameScope.HidePerfectStar();
        }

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
        /// Does nothing: slowing has no effect on a village.
        /// </summary>
        public void DecreaseSpeed(float deceleration, float decelerationDuration)
        {
        }

        /// <summary>
        /// Sets both max and current health, so calling it mid-fight fully heals the village; the
        /// bar is not redrawn here.
        /// </summary>
        public void SetMaxHealth(float maxHealth)
        {
            Health = CurrentHealth = maxHealth;
        }

        /// <summary>
        /// Fixed answers follow: no restored health, always on the field, and id 0.
        /// </summary>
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
            return IsPlayer;
        }
    }
}
