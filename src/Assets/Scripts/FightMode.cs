/*
 * Separates a single simple fight, the zero default, from village-versus-village multiplayer.
 */
namespace Assets.Scripts
{
	public enum FightMode
	{
		SingleSimple = 0,
		MultipalerVillageVsVillage = 1
	}
}
