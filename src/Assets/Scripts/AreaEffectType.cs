/*
 * Names three area effect kinds numbered from one, so the zero default matches none of them.
 */
namespace Assets.Scripts
{
	public enum AreaEffectType
	{
		DeacelerationAreaEffect = 1,
		PlayerRageAreaEffect = 2,
		DiscordAreaEffect = 3
	}
}
