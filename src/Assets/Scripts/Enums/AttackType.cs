/*
 * Enumerates four attack kinds, from close-in fighting at zero to target effect at three.
 */
namespace Assets.Scripts.Enums
{
	public enum AttackType
	{
		CloseInFighting = 0,
		Wind = 1,
		Shot = 2,
		TargetEffect = 3
	}
}
