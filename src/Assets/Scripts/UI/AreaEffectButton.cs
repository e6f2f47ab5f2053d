/*
 * Base for buttons that apply a timed effect over a horizontal strip of the battlefield. Start
 * reads the level and charges from subclass hooks, and hides the button at level 0. Clicking hands
 * callbacks to the camera's ViewDrag so the player can pick an x position. Action then plays the
 * VFX, registers the effect with the game scope for the level's duration, and starts the cooldown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
	public abstract class AreaEffectButton : CooldownButton
	{
		public Image BackgroundImage;
		public float CooldownTime;
		public UnityEngine.ParticleSystem[] VFXs;
		UnityEngine.ParticleSystem vfxInstance;
		public int Level;
		public GameObject AreaSelector;
		public Image BlockImage;
		protected int _attackCount;
		public Text AttackCountText;
		GameScopeBase _gameScope;
		Transform _vfxTransform;
		protected float _targetPoint;
		protected float _fieldHalf;
        int _index;
        GameObject _areaSelectorInstance;
		bool _dragging;
		float _distance;
		/// <summary>
		/// These tables are indexed directly by level, which is at least 1 once Start passes the
		/// level-0 check, while VFXs is indexed by level minus one.
		/// </summary>
		protected abstract float[] GetFieldSizes();
		protected abstract bool IsEffectUnlocked();
		protected abstract void InitLevel();
		protected abstract void InitAttackCount();
		protected abstract float[] GetValues();
		protected abstract int[] GetEffectTime();

		void Start()
		{
			InitImage();
			StartCooldownValue = 1;
			FinishCooldownValue = 0;
			_gameScope = GameScope.GetInstance();
			_isEffectUnlocked = IsEffectUnlocked();
			// In test mode the cooldown starts even when the effect is locked.
			if (_isEffectUnlocked || _gameScope.GetIsTestMode())
			{
				_cooldownTime = CooldownTime;
				_clipSize = 1;
				StartCooldown();
			}
			InitLevel();
			if (_gameScope.GetIsTestMode() && Level == 0)
			{
				Level = 1;
			}
			// Level 0 hides the button and its background and returns before any VFX instance or
			// charge count is set up.
			if (Level == 0)
			{
				transform.gameObject.SetActive(false);
				BackgroundImage.transform.gameObject.SetActive(false);
				return;
			}
			_index = Level;
			vfxInstance = Instantiate(VFXs[_index - 1]);
			// For example, a field size of 4 gives a half of 2, so targeting x=10 covers 8 to 12
			// inclusive in IsUnitInArea.
			_fieldHalf = GetFieldSizes()[_index] / 2;
			vfxInstance.Stop();
			_vfxTransform = vfxInstance.transform;
			InitAttackCount();
			AttackCountText.text = _attackCount.ToString();
		}

		protected override void MoveCooldown()
		{
			// With no charges left, the fill stays frozen.
			if (_attackCount == 0)
			{
				return;
			}
			// The fill falls from 1 toward 0 at 1/_cooldownTime per second; a 10 s cooldown loses
			// 0.1 each second.
			var value = _image.fillAmount - 1 / _cooldownTime * _deltaTime;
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

		public bool IsUnitInArea(Unit unit)
		{
			return unit.GetCurrentPosition().x >= _targetPoint - _fieldHalf && unit.GetCurrentPosition().x <= _targetPoint + _fieldHalf;
		}

		public void OnClick()
		{
			// Outside test mode, a button with no charges left disables itself instead of starting
			// a selection.
			if (_attackCount == 0 && !_gameScope.GetIsTestMode())
			{
				transform.GetComponent<Button>().interactable = false;
				return;
			}
			if (Clip == 0 && !_gameScope.GetIsTestMode())
			{
				return;
			}
            // WaiteFlag marks a selection in progress. A second click while it is set cancels the
            // pending selection by hiding the block image and destroying the selector.
            if (!_gameScope.WaiteFlag)
            {
				var viewDrag = Camera.main.GetComponent<ViewDrag>();
				viewDrag.AreaEffectAction = Action;
				viewDrag.HideBlockAction = HideBlockAction;
				viewDrag.AreaSelector = AreaSelector;
				viewDrag.FieldSize = _fieldHalf * 2;
				BlockImage.transform.gameObject.SetActive(true);
				_gameScope.WaiteFlag = true;
			}
            else
            {
                var viewDrag = Camera.main.GetComponent<ViewDrag>();
				viewDrag.HideBlockAction?.Invoke();
				viewDrag.DestroyAreaSelector();
			}
		}

		void HideBlockAction() => BlockImage.transform.gameObject.SetActive(false);

		public void Action(float x)
		{
			_attackCount--;
			if (_attackCount == 0)
			{
				transform.GetComponent<Button>().interactable = false;
			}
			AttackCountText.text = _attackCount.ToString();
			BlockImage.transform.gameObject.SetActive(false);
			// Resetting Clip to 0 restarts the cooldown from full, so outside test mode OnClick
			// refuses until MoveCooldown refills it.
			Clip = 0;
			StartCooldown();
			_targetPoint = x;
			_vfxTransform.position = new Vector3(x, _vfxTransform.position.y, _vfxTransform.position.z);
			vfxInstance.Play();
			_gameScope.AddAreaEffect(this);
			StartCoroutine(StopAction());
		}

		public float GetValue()
		{
			return GetValues()[_index];
		}

		IEnumerator StopAction()
		{
            // After the level's effect time in seconds, the effect is removed from the game scope
            // and its particles stop.
            yield return new WaitForSeconds(GetEffectTime()[_index]);
            _gameScope.RemoveAreaEffect(this);
			vfxInstance.Stop();
            // This also stops any other coroutine running on this component.
            StopAllCoroutines();
		}
	}
}
