/*
 * Lists three modes, and Attack is zero, so it is the default value.
 */
namespace Assets.Scripts
{
	public enum GameMode
	{
		Attack = 0,
		HoldPosition = 1,
		Retreat = 2
	}
}
