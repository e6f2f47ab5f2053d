/*
 * Holds the text keys that code looks up, each equal to its own name, so a key without a text in
 * LocalizationProvider still shows as that readable word. Armor and Regeneration are also the
 * names of the matching unit upgrade strategies and share their entries.
 */
namespace Assets.Scripts.UI
{
    /// <summary>
    /// Keys of the words that the code itself shows; LocalizationProvider holds their texts.
    /// </summary>
    public static class LocalizationConstants
    {
        public const string Armor = "Armor";
        public const string BagOfPotatoesDescription = "BagOfPotatoesDescription";
        public const string CountBagOfPotatoes = "CountBagOfPotatoes";
        public const string DamageArmor = "DamageArmor";
        public const string DamageMeat = "DamageMeat";
        public const string Defeat = "Defeat";
        public const string Dps = "Dps";
        public const string Healing = "Healing";
        public const string HealingInSecOneLine = "HealingInSecOneLine";
        public const string Health = "Health";
        /// <summary>
        /// The key keeps its underscore, so a missing text would show as Hit_min.
        /// </summary>
        public const string Hit_min = "Hit_min";
        public const string LevelOf = "LevelOf";
        public const string MoveSpeed = "MoveSpeed";
        public const string Price = "Price";
        public const string Queue = "Queue";
        public const string Regeneration = "Regeneration";
        public const string Victory = "Victory";
    }
}
