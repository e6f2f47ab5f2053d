/*
 * Maps text keys to a Russian and an English string and picks one by the language saved in the
 * repository, reading it anew on every lookup. Keys come from several places: the
 * LocalizationConstants values, unit names, the name-plus-Description strings that Units and
 * Panels build, and story entries. Some texts are format strings whose placeholders callers fill
 * in. A key with no entry passes through unchanged, so the screen still shows something.
 */
using System.Collections.Generic;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// The game's words by key, in Russian (language 0) and English (language 1). The language is
    /// the saved one (Repository.GetLanguage); a key without an entry comes back as itself.
    /// </summary>
    public static class LocalizationProvider
    {
        /// <summary>
        /// Each array holds the Russian text at index 0 and the English text at index 1. The
        /// initializer adds entries one by one, so a key written twice throws while the class
        /// initializes, and then no lookup works. That is why Armor and Regeneration appear once,
        /// shared by the stat labels and the strategy names. A caller formatting an entry needs at
        /// least as many arguments as its highest placeholder plus one, e.g. twelve for
        /// PlayerRageAreaEffectDescription.
        /// </summary>
        private static readonly Dictionary<string, string[]> Words = new Dictionary<string, string[]>
        {
            { LocalizationConstants.Armor, new[] { "Броня", "Armor" } },
            { LocalizationConstants.BagOfPotatoesDescription, new[] { "Мешок даёт в бою {0} картошки", "A bag gives {0} potatoes in a fight" } },
            { LocalizationConstants.CountBagOfPotatoes, new[] { "Мешков: {0} из {1}", "Bags: {0} of {1}" } },
            { LocalizationConstants.DamageArmor, new[] { "Урон по броне", "Damage to armor" } },
            { LocalizationConstants.DamageMeat, new[] { "Урон", "Damage" } },
            { LocalizationConstants.Defeat, new[] { "Поражение", "Defeat" } },
            { LocalizationConstants.Dps, new[] { "Урон в секунду", "Damage per second" } },
            { LocalizationConstants.Healing, new[] { "Лечение", "Healing" } },
            { LocalizationConstants.HealingInSecOneLine, new[] { "Лечение в секунду", "Healing per second" } },
            { LocalizationConstants.Health, new[] { "Здоровье", "Health" } },
            { LocalizationConstants.Hit_min, new[] { "Ударов в минуту", "Hits per minute" } },
            { LocalizationConstants.LevelOf, new[] { "Уровень {0} из {1}", "Level {0} of {1}" } },
            { LocalizationConstants.MoveSpeed, new[] { "Скорость", "Speed" } },
            { LocalizationConstants.Price, new[] { "Цена", "Price" } },
            { LocalizationConstants.Queue, new[] { "Очередь", "Queue" } },
            { LocalizationConstants.Regeneration, new[] { "Регенерация", "Regeneration" } },
            { LocalizationConstants.Victory, new[] { "Победа", "Victory" } },

            { "Peasant", new[] { "Крестьянин", "Peasant" } },
            { "PeasantDescription", new[] { "Дешёвый и быстрый боец с вилами.", "A cheap, quick fighter with a pitchfork." } },
            { "Spearman", new[] { "Копейщик", "Spearman" } },
            { "SpearmanDescription", new[] { "Бьёт издалека длинным копьём.", "Strikes from afar with a long spear." } },
            { "Knight", new[] { "Рыцарь", "Knight" } },
            { "KnightDescription", new[] { "Тяжёлая броня и крепкий удар.", "Heavy armor and a hard blow." } },
            { "Monk", new[] { "Монах", "Monk" } },
            { "MonkDescription", new[] { "Лечит раненых товарищей.", "Heals wounded friends." } },
            { "Wizard", new[] { "Чародей", "Wizard" } },
            { "WizardDescription", new[] { "Ветер бьёт сразу нескольких врагов.", "His wind hits several enemies at once." } },
            { "Miller", new[] { "Мельник", "Miller" } },
            { "MillerDescription", new[] { "Пока жив, приносит картошку.", "Brings potatoes while he lives." } },
            { "Berserker", new[] { "Берсерк", "Berserker" } },
            { "BerserkerDescription", new[] { "Чем больше ран, тем сильнее удар.", "The more wounds, the harder he hits." } },
            { "Paladin", new[] { "Паладин", "Paladin" } },
            { "PaladinDescription", new[] { "Сильный воин, сам лечит свои раны.", "A strong warrior who heals his own wounds." } },
            { "Skeleton", new[] { "Скелет", "Skeleton" } },
            { "SkeletonDescription", new[] { "Слабый, но их много.", "Weak, but there are many." } },
            { "Zombie", new[] { "Зомби", "Zombie" } },
            { "ZombieDescription", new[] { "Медленный и живучий.", "Slow and hard to kill." } },
            { "Ghoul", new[] { "Упырь", "Ghoul" } },
            { "GhoulDescription", new[] { "Быстрый и злой.", "Fast and fierce." } },
            { "Wraith", new[] { "Призрак", "Wraith" } },
            { "WraithDescription", new[] { "Бьёт сквозь броню.", "Strikes through armor." } },
            { "BoneGiant", new[] { "Костяной великан", "Bone giant" } },
            { "BoneGiantDescription", new[] { "Огромный, в броне из костей.", "Huge, in armor of bone." } },

            { "Power", new[] { "Сила", "Power" } },
            { "PowerDescription", new[] { "Больше здоровья и урона.", "More health and damage." } },
            { "Weapon", new[] { "Оружие", "Weapon" } },
            { "WeaponDescription", new[] { "Оружие получше.", "A better weapon." } },
            { "ArmorDescription", new[] { "Броня снижает урон.", "Armor lowers the damage taken." } },
            { "Dexterity", new[] { "Ловкость", "Dexterity" } },
            { "DexterityDescription", new[] { "Бьёт чаще.", "Strikes more often." } },
            { "Mind", new[] { "Разум", "Mind" } },
            { "MindDescription", new[] { "Лечит сильнее.", "Heals more." } },
            { "RegenerationDescription", new[] { "Раны затягиваются быстрее.", "Wounds close faster." } },
            { "Cooldown", new[] { "Перезарядка", "Cooldown" } },
            { "CooldownDescription", new[] { "Новый боец готов быстрее.", "A new fighter is ready sooner." } },
            { "CreateQueue", new[] { "Очередь", "Queue" } },
            { "CreateQueueDescription", new[] { "Больше бойцов в запасе.", "More fighters in reserve." } },

            { "ScoreIncrease", new[] { "Картошка", "Potatoes" } },
            { "ScoreIncreaseDescription", new[] { "Картошки в минуту: {0} ({1}). Запас: {2} ({3}).", "Potatoes a minute: {0} ({1}). Store: {2} ({3})." } },
            { "ScoreIncreaseMaxLevelDescription", new[] { "Картошки в минуту: {0}. Запас: {1}.", "Potatoes a minute: {0}. Store: {1}." } },
            { "VillageHealth", new[] { "Стены деревни", "Village walls" } },
            { "VillageHealthDescription", new[] { "Здоровье деревни: {0} ({1}).", "Village health: {0} ({1})." } },
            { "VillageHealthMaxLevelDescription", new[] { "Здоровье деревни: {0}.", "Village health: {0}." } },
            { "MoneyByKill", new[] { "Трофеи", "Trophies" } },
            { "MoneyByKillDescription", new[] { "Награда за врага: {0} ({1}).", "Reward for a kill: {0} ({1})." } },
            { "MoneyByKillMaxLevelDescription", new[] { "Награда за врага: {0}.", "Reward for a kill: {0}." } },
            { "DecelerationAreaEffect", new[] { "Паутина", "Web" } },
            { "DecelerationAreaEffectDescription", new[] { "Враги медленнее на {0} ({1}). Ширина {2} ({3}), время {4} ({5}), раз за бой {6} ({7}).", "Enemies slower by {0} ({1}). Width {2} ({3}), time {4} ({5}), uses a fight {6} ({7})." } },
            { "DecelerationAreaEffectMaxLevelDescription", new[] { "Враги медленнее на {0}. Ширина {1}, время {2}, раз за бой {3}.", "Enemies slower by {0}. Width {1}, time {2}, uses a fight {3}." } },
            { "PlayerRageAreaEffect", new[] { "Ярость", "Rage" } },
            { "PlayerRageAreaEffectDescription", new[] { "Урон {0} ({1}), удары {2} ({3}), скорость {4} ({5}). Ширина {6} ({7}), время {8} ({9}), раз за бой {10} ({11}).", "Damage {0} ({1}), strikes {2} ({3}), speed {4} ({5}). Width {6} ({7}), time {8} ({9}), uses a fight {10} ({11})." } },
            { "PlayerRageAreaEffectMaxLevelDescription", new[] { "Урон {0}, удары {1}, скорость {2}. Ширина {3}, время {4}, раз за бой {5}.", "Damage {0}, strikes {1}, speed {2}. Width {3}, time {4}, uses a fight {5}." } },
            { "DiscordAreaEffect", new[] { "Раздор", "Discord" } },
            { "DiscordAreaEffectDescription", new[] { "Все в зоне дерутся со всеми. Ширина {0} ({1}), время {2} ({3}), раз за бой {4} ({5}).", "All in the zone fight each other. Width {0} ({1}), time {2} ({3}), uses a fight {4} ({5})." } },
            { "DiscordAreaEffectMaxLevelDescription", new[] { "Все в зоне дерутся со всеми. Ширина {0}, время {1}, раз за бой {2}.", "All in the zone fight each other. Width {0}, time {1}, uses a fight {2}." } },

            { "Story0", new[] { "Враг отступил, но из леса идут новые полчища.", "The enemy fell back, but new hordes come out of the forest." } },
            { "Story2", new[] { "Староста зовёт на помощь соседние сёла.", "The headman calls the nearby villages to help." } },
            { "Story5", new[] { "За рекой видны огни некромантов.", "Beyond the river the necromancers' fires burn." } }
        };

        /// <summary>
        /// Returns the text for the saved language; any language other than 0, such as 1 or 2,
        /// gives English. An unknown key comes back unchanged, e.g. Story1 returns Story1, since
        /// only Story0, Story2 and Story5 exist.
        /// </summary>
        public static string GetLocalization(string key)
        {
            // The null check comes first because Dictionary.TryGetValue throws on a null key; this
            // way a null key gets null back.
            if (key == null || !Words.TryGetValue(key, out var texts))
            {
                return key;
            }
            // Texts are read by index, so every entry must keep two strings; an entry with only
            // one would throw on any non-Russian lookup.
            return texts[Repository.Repository.GetLanguage() == 0 ? 0 : 1];
        }

        /// <summary>
        /// Only saves the choice and holds no copy, so the next GetLocalization call already uses
        /// the new language. Strings handed out earlier are not changed by this call.
        /// </summary>
        public static void SetLanguage(int language)
        {
            Repository.Repository.SaveLanguage(language);
        }
    }
}
