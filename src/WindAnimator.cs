/// <summary>
/// The wind of a Wind attack: the particle system at the unit's WindStartPoint plays once per
/// strike.
/// </summary>
public class WindAnimator : IAddinionalAnimator
{
	private readonly Unit _unit;

	public WindAnimator(Unit unit)
	{
		_unit = unit;
	}

	public void Animate()
	{
		_unit.WindStartPoint.GetComponent<UnityEngine.ParticleSystem>().Play();
	}
}
