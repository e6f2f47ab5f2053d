using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// A button with charges: while cooling, the fill of its image runs from StartCooldownValue
    /// down to FinishCooldownValue over _cooldownTime seconds of game time, and each run adds one
    /// charge (Clip) until _clipSize charges are ready.
    /// </summary>
    public abstract class CooldownButton : MonoBehaviour
    {
        protected Image _image;
        protected float _cooldownTime;
        protected float _deltaTime;
        protected int _clipSize;
        protected bool _isEffectUnlocked;
        protected bool _isCooling;

        public int Clip;
        public float StartCooldownValue;
        public float FinishCooldownValue;

        protected void InitImage()
        {
            _image = GetComponent<Image>();
        }

        protected void StartCooldown()
        {
            _isCooling = true;
            _image.fillAmount = StartCooldownValue;
        }

        protected void SetCooldownComplete()
        {
            _isCooling = false;
            _image.fillAmount = FinishCooldownValue;
        }

        private void Update()
        {
            if (_isCooling)
            {
                _deltaTime = Time.deltaTime;
                MoveCooldown();
            }
        }

        protected virtual void MoveCooldown()
        {
            var value = _image.fillAmount - 1 / _cooldownTime * _deltaTime;
            if (value > 0)
            {
                _image.fillAmount = value;
                return;
            }
            Clip++;
            if (Clip >= _clipSize)
            {
                SetCooldownComplete();
            }
            else
            {
                StartCooldown();
            }
        }
    }
}
