/*
 * Spends potato bags, a count kept in the repository, for a one-off score bonus shown as floating
 * text. Start reads the count. If bags exist or test mode is on, it starts a cooldown with a clip
 * of one; with no bags the button is hidden. Each click decrements both count and clip, saves the
 * count and restarts the cooldown. MoveCooldown drains the fill and refills the clip when the fill
 * reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class PotatoBagButton : CooldownButton
    {

        public float CooldownTime;
        public Image BlockImage;
        public Text AttackCountText;
        public GameObject ScoreIncTextEffect;

        private int _attackCount;
        private GameScopeBase _gameScope;

        // Use this for initialization
        private void Start()
        {
            InitImage();
            StartCooldownValue = 1;
            FinishCooldownValue = 0;
            InitAttackCount();
            _gameScope = GameScope.GetInstance();
            // The effect counts as unlocked only when at least one bag is stored. Test mode still
            // starts the cooldown, but with zero bags the button is hidden below.
            _isEffectUnlocked = _attackCount > 0;
            if (_isEffectUnlocked || _gameScope.GetIsTestMode())
            {
                _cooldownTime = CooldownTime;
                _clipSize = 1;
                StartCooldown();
            }

            AttackCountText.text = _attackCount.ToString();
            if (!_isEffectUnlocked)
            {
                transform.gameObject.SetActive(false);
            }
        }

        protected void InitAttackCount()
        {
            _attackCount = Repository.Repository.GetCountBagOfPotatoes();
        }

        protected override void MoveCooldown()
        {
            // With no bags left, the fill stops moving and the clip is never refilled.
            if (_attackCount == 0)
            {
                return;
            }
            // Each step lowers the fill by _deltaTime / _cooldownTime. Example: _cooldownTime 10
            // and _deltaTime 0.5 lower it by 0.05 a step, so it goes from 1 to 0 in 20 steps.
            var value = _image.fillAmount - 1f / _cooldownTime * _deltaTime;
            if (value <= 0)
            {
                Clip++;
                if (Clip == _clipSize)
                {
                    SetCooldownComplete();
                }
                else
                {
                    StartCooldown();
                }
            }
            else
            {
                _image.fillAmount = Clip == _clipSize || value < 0 ? StartCooldownValue : value;
            }
        }

        public void OnClick()
        {
            // A click does nothing when the clip is empty, unless test mode is on, or once the
            // fight has finished.
            if (Clip == 0 && !_gameScope.GetIsTestMode() ||
                _gameScope.IsFightFinished())
            {
                return;
            }

            var textEffect = Instantiate(ScoreIncTextEffect, _gameScope.GetCanvas().transform);
            textEffect.GetComponent<ScoreIncTextEffectController>().SetScore(_gameScope.GetScoreByPotatoBag());
            textEffect.transform.position = transform.position;

            _attackCount--;
            Clip--;
            // The new count is saved at once, so a spent bag stays spent even if the fight is left
            // early.
            Repository.Repository.SetCountBagOfPotatoes(_attackCount);
            AttackCountText.text = _attackCount.ToString();
            StartCooldown();

            // Outside test mode the button locks when the last bag is used. In test mode it stays
            // clickable.
            if (_attackCount == 0 && !_gameScope.GetIsTestMode())
            {
                transform.GetComponent<Button>().interactable = false;
            }
        }
    }
}
