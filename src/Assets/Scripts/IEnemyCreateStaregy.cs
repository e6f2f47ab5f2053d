/*
 * Contract for enemy creation, with a per-call elapsed-time entry point and a separate text-unit
 * creation call.
 */
namespace Assets.Scripts
{
	public interface IEnemyCreateStaregy
	{
		void CreateIfNeed(float deltaTime);
		void CreateTextUnit();
	}
}
