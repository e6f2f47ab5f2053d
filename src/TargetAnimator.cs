using UnityEngine;

/// <summary>
/// The effect of a TargetEffect attack, such as a healer's: the unit's particle effect plays on
/// its first target.
/// </summary>
public class TargetAnimator : IAddinionalAnimator
{
	private readonly Unit _unit;

	public TargetAnimator(Unit unit)
	{
		_unit = unit;
	}

	public void Animate()
	{
		if (_unit.ParticleEffectInstance == null)
		{
			_unit.ParticleEffectInstance = Object.Instantiate(_unit.ParticleEffect);
		}
		_unit.ParticleEffectInstance.transform.position = _unit.Targets[0].GetCurrentPosition();
		_unit.ParticleEffectInstance.Play();
	}
}
