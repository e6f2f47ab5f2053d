namespace Assets.Scripts
{
    /// <summary>
    /// How many unit types a level opens, and how far into its band the level lies.
    /// </summary>
    public class UnitCountInLevelModel
    {
        public UnitCountInLevelModel(int unitCountInLevel, int unitCountDistributed)
        {
            UnitCountInLevel = unitCountInLevel;
            UnitCountDistributed = unitCountDistributed;
        }

        public int UnitCountInLevel { get; }

        public int UnitCountDistributed { get; }
    }
}
