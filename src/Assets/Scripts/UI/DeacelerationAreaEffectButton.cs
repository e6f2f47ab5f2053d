/*
 * Supplies AreaEffectButton with the deceleration effect's data. Field sizes, values and effect
 * times come straight from StaticParams, the attack count from
 * DecelerationAreaEffectUpgradeStrategy, and the level from the saved repository value.
 */
using Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Feeds the deceleration area effect's parameters to AreaEffectButton. The effect is unlocked
    /// once its saved level is above 0.
    /// </summary>
    public class DeacelerationAreaEffectButton : AreaEffectButton
    {
        protected override float[] GetFieldSizes()
        {
            return StaticParams.DeacelerationAreaEffectParams.FieldSizes;
        }

        protected override bool IsEffectUnlocked()
        {
            // A saved level of 0 means locked; any level of 1 or more unlocks it.
            return Repository.Repository.GetDecelerationAreaEffectLevel() > 0;
        }

        protected override void InitLevel()
        {
            // Read from the repository anew on each call.
            Level = Repository.Repository.GetDecelerationAreaEffectLevel();
        }

        protected override void InitAttackCount()
        {
            _attackCount = DecelerationAreaEffectUpgradeStrategy.GetAttackCount_Statick();
        }

        protected override float[] GetValues()
        {
            return StaticParams.DeacelerationAreaEffectParams.Values;
        }

        protected override int[] GetEffectTime()
        {
            return StaticParams.DeacelerationAreaEffectParams.EffectTime;
        }
    }
}
