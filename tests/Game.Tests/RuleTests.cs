/*
 * Calls game code directly in the test process: a round trip of every MessageHelper message
 * through ParseMessage, and the number of enemy types InitUnitCountInLevel opens. The Collection
 * attribute puts these tests into one xUnit collection, so they don't run alongside each other.
 */
using System.Collections.Generic;
using Assets.Scripts;
using Xunit;

namespace Game.Tests
{
    /// <summary>Rules of the game, checked through its own code in this process.</summary>
    [Collection("In this process")]
    public class RuleTests
    {
        /// <summary>
        /// Records each handler call ParseMessage makes as one text line, in the order the calls
        /// come. The start handler ignores its arguments.
        /// </summary>
        private sealed class Received
        {
            public readonly List<string> Calls = new List<string>();

            public void Parse(byte[] data)
            {
                MessageHelper.ParseMessage(data,
                    (index, z, speed, randomizer, createTime, id) => Calls.Add($"create {index} {z} {speed} {randomizer} {createTime} {id}"),
                    (type, level, y) => Calls.Add($"area {type} {level} {y}"),
                    () => Calls.Add("surrender"),
                    (units, ids, deceleration, rage, discord) => Calls.Add("start"),
                    (id, damage) => Calls.Add($"damage {id} {damage}"),
                    (id, deceleration, duration) => Calls.Add($"deceleration {id} {deceleration} {duration}"),
                    (id, targets) => Calls.Add($"targets {id} {string.Join(",", targets)}"),
                    (id, damage) => Calls.Add($"health {id} {damage}"),
                    id => Calls.Add($"die {id}"),
                    turn => Calls.Add($"turn {turn}"));
            }
        }

        [Fact]
        public void EachMessageReachesItsOwnHandlerWithItsValues()
        {
            var received = new Received();
            received.Parse(MessageHelper.GetCreateUnitMessage(2, 0.25f, -0.5f, 123456, 6.5f, 17));
            received.Parse(MessageHelper.GetDamageMessage(0, 12.5f));
            received.Parse(MessageHelper.GetUnitHealthMessage(17, 3f));
            received.Parse(MessageHelper.GetDecelerationMessage(4, 30f, 2f));
            received.Parse(MessageHelper.GetSelectTargetMessage(5, new[] { "7", "8" }));
            // An empty target list must still reach its handler, which records "targets 6 " with a
            // trailing space.
            received.Parse(MessageHelper.GetSelectTargetMessage(6, new string[0]));
            received.Parse(MessageHelper.GetDieMessage(9));
            received.Parse(MessageHelper.GetTerminateTurnMessage(3));
            received.Parse(MessageHelper.GetAreaEffectMessage(AreaEffectType.DiscordAreaEffect, 2, -1f));
            received.Parse(MessageHelper.GetSurrenderMessage());
            // Float values in the expected lines use interpolation, so they are formatted under
            // the same culture as the recorded calls.
            Assert.Equal(new[]
            {
                $"create 2 {0.25f} {-0.5f} 123456 {6.5f} 17", $"damage 0 {12.5f}", "health 17 3", "deceleration 4 30 2", "targets 5 7,8", "targets 6 ",
                "die 9", "turn 3", $"area DiscordAreaEffect 2 {-1f}", "surrender"
            }, received.Calls);
        }

        [Fact]
        public void EnemyTypesOpenOnePerStepOfEachBand()
        {
            // The Level component is made on a new GameObject through the Unity API in this
            // process.
            var level = new UnityEngine.GameObject("Level").AddComponent<Level>();
            var bands = new List<UnitLevelsDistributionItem>
            {
                new UnitLevelsDistributionItem { levelFrom = 0, Step = 3 },
                new UnitLevelsDistributionItem { levelFrom = 12, Step = 100 }
            };
            // From level 0 a new enemy type opens every 3 levels, and from level 12 every 100.
            // Level 11 has seen 0, 3, 6 and 9, giving 4 types. Level 12 opens the fifth, and the
            // next would come at 112, so level 98 gives 5.
            Assert.Equal(1, CooldownEnemyCreateStaregy.InitUnitCountInLevel(0, level, bands).UnitCountInLevel);
            Assert.Equal(2, CooldownEnemyCreateStaregy.InitUnitCountInLevel(3, level, bands).UnitCountInLevel);
            Assert.Equal(4, CooldownEnemyCreateStaregy.InitUnitCountInLevel(11, level, bands).UnitCountInLevel);
            Assert.Equal(5, CooldownEnemyCreateStaregy.InitUnitCountInLevel(98, level, bands).UnitCountInLevel);
            level.UseLocalUnits = true;
            level.Enemies = new UnityEngine.GameObject[7];
            // With UseLocalUnits set and seven enemy objects, the same level 98 must give 7
            // instead of 5.
            Assert.Equal(7, CooldownEnemyCreateStaregy.InitUnitCountInLevel(98, level, bands).UnitCountInLevel);
        }
    }
}
