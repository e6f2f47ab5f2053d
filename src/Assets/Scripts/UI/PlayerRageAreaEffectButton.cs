/*
 * Feeds the player-rage area effect's data into the shared AreaEffectButton logic. Field sizes,
 * values and effect times come from StaticParams.PlayerRageAreaEffectParams. The level comes from
 * the repository, and the attack count from the upgrade strategy's static getter. A stored level
 * of 0 means the effect is locked; any level above 0 unlocks it.
 */
using UnityEngine;
using Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies;
using Assets.Scripts.Repository;

namespace Assets.Scripts.UI
{
    public class PlayerRageAreaEffectButton : AreaEffectButton
    {
        protected override float[] GetFieldSizes()
        {
            return StaticParams.PlayerRageAreaEffectParams.FieldSizes;
        }

        protected override bool IsEffectUnlocked()
        {
            return Repository.Repository.GetPlayerRageAreaEffectLevel() > 0;
        }

        protected override void InitLevel()
        {
            Level = Repository.Repository.GetPlayerRageAreaEffectLevel();
        }

        protected override void InitAttackCount()
        {
            _attackCount = PlayerRageAreaEffectUpgradeStrategy.GetAttackCount_Statick();
        }

        protected override float[] GetValues()
        {
            return StaticParams.PlayerRageAreaEffectParams.Values;
        }

        protected override int[] GetEffectTime()
        {
            return StaticParams.PlayerRageAreaEffectParams.EffectTime;
        }

    }
}
