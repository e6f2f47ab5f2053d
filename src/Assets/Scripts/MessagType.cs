/*
 * Ten message kinds numbered from one, so the zero default matches none of them.
 */
namespace Assets.Scripts
{
	public enum MessagType
	{
		StartGame = 1,
		Surrender = 2,
		CreateUnit = 3,
		AreaEffect = 4,
		MakeDamage = 5,
		MakeDeaDeceleration = 6,
		DecreaseHealth = 7,
		SelectTargets = 8,
		UnitDie = 9,
		TerminateTurn = 10
	}
}
