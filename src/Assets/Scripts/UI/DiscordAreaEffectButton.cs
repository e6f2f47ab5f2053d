using Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Feeds the discord area effect's parameters to AreaEffectButton. The effect is unlocked once
    /// its saved level is above 0. Discord has no values table, so GetValue must not be called.
    /// </summary>
    public class DiscordAreaEffectButton : AreaEffectButton
    {
        protected override float[] GetFieldSizes()
        {
            return StaticParams.DiscordAreaEffectParams.FieldSizes;
        }

        protected override bool IsEffectUnlocked()
        {
            return Repository.Repository.GetDiscordAreaEffectLevel() > 0;
        }

        protected override void InitLevel()
        {
            Level = Repository.Repository.GetDiscordAreaEffectLevel();
        }

        protected override void InitAttackCount()
        {
            _attackCount = DiscordAreaEffectUpgradeStrategy.GetAttackCount_Statick();
        }

        protected override float[] GetValues()
        {
            return StaticParams.DiscordAreaEffectParams.Values;
        }

        protected override int[] GetEffectTime()
        {
            return StaticParams.DiscordAreaEffectParams.EffectTime;
        }
    }
}
