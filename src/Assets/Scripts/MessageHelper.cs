/*
 * Builds and reads the semicolon-separated ASCII messages that two players exchange in a
 * multiplayer match. Every message starts with the integer value of a MessagType, followed by that
 * type's fields in a fixed order. The Get…Message methods encode one message each, and
 * ParseMessage splits a received buffer and hands the parsed fields to the callback for that type.
 * The StartGame layout depends on the unlocked units and their strategies. The parser reads
 * strategy levels by position while walking its own repository's unit list, so both sides must
 * list the same units and strategies in the same order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Assets.Scripts.Repository;
using static SaveModel;

namespace Assets.Scripts
{
    public class MessageHelper
    {
        /// <summary>
        /// The pairs go on the wire as First then Second, and the parser rebuilds them in that
        /// order. Example: one unit with strategy S at level 2, area levels 1, 0 and 3, and one
        /// pair (5, 0) give the fields type;0;S;2;1;0;3;5;0.
        /// </summary>
        public static byte[] GetStartGameMessage(List<Pair<int, int>> unitIndexByUnitId)
        {
            var message = ((int) MessagType.StartGame).ToString();

            // The iteration order here fixes every field position in the message, because the
            // receiver advances its read position by walking its own unlocked units.
            var unlockedUnits = Repository.Repository.GetAllUnlockedUnits();
            var unitIndex = 0;
            foreach (var unit in unlockedUnits)
            {
                var strategiesNamesWithLevel = new List<string> { (unitIndex++).ToString() };
                foreach (var updateStrategyModel in unit.Value.UpdateStrategies)
                {
                    strategiesNamesWithLevel.Add(updateStrategyModel.Name + ";" + updateStrategyModel.Level);
                }

                // The index leads the unit's fields, so the field count per unit is 1 + 2 per
                // strategy. Example: two strategies give 5 fields, and none gives 1.
                message += ";" + string.Join(";", strategiesNamesWithLevel.ToArray());
            }
            // The three area-effect levels follow the last unit block in this order, and
            // ParseMessage reads them back in the same order.
            message +=
                ";" + Repository.Repository.GetDecelerationAreaEffectLevel() +
                ";" + Repository.Repository.GetPlayerRageAreaEffectLevel() +
                ";" + Repository.Repository.GetDiscordAreaEffectLevel();

            foreach (var unitIdByIndex in unitIndexByUnitId)
            {
                message +=
                ";" + unitIdByIndex.First +
                ";" + unitIdByIndex.Second ;
            }

            // ASCII encoding turns any non-ASCII character, for example in a strategy name, into
            // '?'.
            return UTF8Encoding.ASCII.GetBytes(message);
        }

        public static byte[] GetSurrenderMessage()
        {
            // Surrender carries only its type code.
            string message = ((int)MessagType.Surrender).ToString();
            return UTF8Encoding.ASCII.GetBytes(message);
        }

        public static byte[] GetCreateUnitMessage(int index, float z, float speed, float randomizer, float createTime, int id)
        {
            // Floats travel in the invariant culture, so both sides read them alike whatever their
            // decimal separator.
            string message = ((int)MessagType.CreateUnit) + ";" + index + ";" + z.ToString(CultureInfo.InvariantCulture) + ";" + speed.ToString(CultureInfo.InvariantCulture) + ";" + randomizer.ToString(CultureInfo.InvariantCulture) + ";" + createTime.ToString(CultureInfo.InvariantCulture) + ";" + id;
            return UTF8Encoding.ASCII.GetBytes(message);
        }

        public static byte[] GetUnitHealthMessage(int id, float damage)
        {
            // DecreaseHealth has the same layout as MakeDamage but its own type code, so the
            // parser routes it to changeHealthAction instead of makeDamageAction.
            string message = ((int)MessagType.DecreaseHealth) + ";" + id + ";" + damage.ToString(CultureInfo.InvariantCulture);
            return UTF8Encoding.ASCII.GetBytes(message);
        }

        public static byte[] GetSelectTargetMessage(int id, string[] ids)
        {
            // With an empty ids array no separator follows the id, so no empty field is parsed.
            string message = ((int)MessagType.SelectTargets) + ";" + id + (ids.Length > 0 ? ";" : "") + string.Join(";", ids);
            return UTF8Encoding.ASCII.GetBytes(message);
        }

        public static byte[] GetAreaEffectMessage(AreaEffectType areaEffectType, int level, float y)
        {
            string message = ((int)MessagType.AreaEffect).ToString() + ";" + (int)areaEffectType + ";" + level + ";" + y.ToString(CultureInfo.InvariantCulture);
            return UTF8Encoding.ASCII.GetBytes(message);
        }

        /// <summary>
        /// The callbacks are dispatched by type, and only the one that matches the message is
        /// invoked. A message with fewer fields than its type expects makes the array index throw,
        /// and a non-numeric field makes Parse throw. Neither is caught here.
        /// </summary>
        public static void ParseMessage(byte[] data,
            Action<int, float, float, int, float, int> createUnitAction,
            Action<AreaEffectType, int, float> areaEffectAction,
            Action surrenderAction,
            Action<Dictionary<string, UnitModel>, List<Pair<int, int>>, int, int, int> startGameAction,
            Action<int, float> makeDamageAction,
            Action<int, float, float> makeDeacelerationAction,
            Action<int, int[]> selectTargetsAction,
            Action<int, float> changeHealthAction,
            Action<int> dieUnit,
            Action<int> OpponentTerminateTurn)
        {
            string message = UTF8Encoding.ASCII.GetString(data);
            var messageArray = message.Split(';');

            // A type value that matches no case falls to default and is ignored.
            switch ((MessagType)Int32.Parse(messageArray[0]))
            {
                case MessagType.CreateUnit:
                    int index = Int32.Parse(messageArray[1]);
                    float z = Single.Parse(messageArray[2], CultureInfo.InvariantCulture);
                    float speed = Single.Parse(messageArray[3], CultureInfo.InvariantCulture);
                    int randomizer = Int32.Parse(messageArray[4]);
                    float createTime = Single.Parse(messageArray[5], CultureInfo.InvariantCulture);
                    int id = Int32.Parse(messageArray[6]);

                    createUnitAction(index, z, speed, randomizer,createTime, id);
                    break;
                case MessagType.AreaEffect:
                    AreaEffectType areaEffectType = (AreaEffectType)Int32.Parse(messageArray[1]);
                    int level = Int32.Parse(messageArray[2]);
                    float y = Single.Parse(messageArray[3], CultureInfo.InvariantCulture);

                    areaEffectAction(areaEffectType, level, y);
                    break;
                case MessagType.MakeDamage:
                    int damageUnitId = Int32.Parse(messageArray[1]);
                    float damagePoints = Single.Parse(messageArray[2], CultureInfo.InvariantCulture);

                    makeDamageAction(damageUnitId, damagePoints);
                    break;
                case MessagType.MakeDeaDeceleration:
                    int deacelerationUnitId = Int32.Parse(messageArray[1]);
                    float deaceleration = Single.Parse(messageArray[2], CultureInfo.InvariantCulture);
                    float deacelerationDuration = Single.Parse(messageArray[3], CultureInfo.InvariantCulture);

                    makeDeacelerationAction(deacelerationUnitId, deaceleration, deacelerationDuration);
                    break;
                case MessagType.Surrender:
                    surrenderAction();
                    break;
                case MessagType.DecreaseHealth:
                    changeHealthAction(Int32.Parse(messageArray[1]), Single.Parse(messageArray[2], CultureInfo.InvariantCulture));
                    break;
                case MessagType.UnitDie:
                    dieUnit(Int32.Parse(messageArray[1]));
                    break;
                case MessagType.SelectTargets:
                    // Fields from position 2 onward are target ids. A message with no targets has
                    // only two fields and yields an empty array.
                    var unitIds = new int[messageArray.Length - 2];
                    for (int i = 2; i < messageArray.Length; i++)
                    {
                        unitIds[i - 2] = Int32.Parse(messageArray[i]);
                    }

                    selectTargetsAction(Int32.Parse(messageArray[1]), unitIds);
                    break;
                case MessagType.TerminateTurn:
                    OpponentTerminateTurn(Int32.Parse(messageArray[1]));
                    break;
                case MessagType.StartGame:
                    // The position counter starts at 0, on the type field. Each unit adds 1 to
                    // skip its index field, and each strategy adds 2, landing on the level,
                    // because the name sits just before it. Trace for type;0;A;3;B;2: the unit
                    // moves the counter to 1, strategy A moves it to 3 and reads 3, and strategy B
                    // moves it to 5 and reads 2.
                    var unlockedUnits = Repository.Repository.GetAllUnlockedUnits();
                    int limit = 0;
                    var unlockedDictionary = new Dictionary<string, UnitModel>();
                    var unitIdByIndex = new List<Pair<int, int>>();
                    foreach (var unit in unlockedUnits)
                    {
                        limit += 1;
                        var updateStrategies = new List<UpdateStrategyModel>();
                        foreach (var updateStrategyModel in unit.Value.UpdateStrategies)
                        {
                            limit += 2;
                            updateStrategies.Add(new UpdateStrategyModel()
                            {
                                Name = updateStrategyModel.Name,
                                Level = Convert.ToInt32(messageArray[limit])
                            });
                        }
                        // Unit names and strategy names come from the local repository. Only the
                        // levels are taken from the message.
                        unlockedDictionary.Add(unit.Key, new UnitModel()
                        {
                            Name = unit.Key,
                            UpdateStrategies = updateStrategies.ToArray()
                        });
                    }
                    // The area levels sit right after the last unit block. In the trace above they
                    // are read at positions 6, 7 and 8.
                    int decelerationAreaEffectLevel = Int32.Parse(messageArray[++limit]);
                    int playerRageAreaEffectLevel = Int32.Parse(messageArray[++limit]);
                    int discordAreaEffectLevel = Int32.Parse(messageArray[++limit]);

                    // Each pass consumes two fields as one pair. If the area levels end at
                    // position 8 and there are 13 fields, the pairs come from 9 and 10, then 11
                    // and 12. After that the counter equals the last index and the loop stops.
                    while (limit < messageArray.Length - 1)
                    {
                        unitIdByIndex.Add(new Pair<int, int>(Int32.Parse(messageArray[++limit]), Int32.Parse(messageArray[++limit])));
                    }

                    startGameAction(unlockedDictionary, unitIdByIndex, decelerationAreaEffectLevel, playerRageAreaEffectLevel, discordAreaEffectLevel);
                    break;
                default:
                    break;
            }

        }

   

        public static byte[] GetDamageMessage(int id, float damage)
        {
            string message = ((int)MessagType.MakeDamage) + ";" + id + ";" + damage.ToString(CultureInfo.InvariantCulture);
            return UTF8Encoding.ASCII.GetBytes(message);
        }

        /// <summary>
        /// The layout is id, slowdown amount, then duration. The parser reads them back in that
        /// order for makeDeacelerationAction.
        /// </summary>
        public static byte[] GetDecelerationMessage(int id, float deaceleration, float deacelerationDuration)
        {
            string message = ((int)MessagType.MakeDeaDeceleration) + ";" + id + ";" + deaceleration.ToString(CultureInfo.InvariantCulture) + ";" + deacelerationDuration.ToString(CultureInfo.InvariantCulture);
            return UTF8Encoding.ASCII.GetBytes(message);
        }

        public static byte[] GetDieMessage(int id)
        {
            string message = ((int)MessagType.UnitDie) + ";" + id;
            return UTF8Encoding.ASCII.GetBytes(message);
        }

        public static byte[] GetTerminateTurnMessage(int playerTerminateTurn)
        {
            // The player value is passed unchanged to OpponentTerminateTurn on the receiving side.
            string message = ((int)MessagType.TerminateTurn) + ";" + playerTerminateTurn;
            return UTF8Encoding.ASCII.GetBytes(message);
        }

        /// <summary>
        /// Inside this class, the five- and six-argument callbacks of ParseMessage bind to these
        /// nested delegates.
        /// </summary>
        public delegate void Action<T1, T2, T3, T4, T5>(T1 p1, T2 p2, T3 p3, T4 p4, T5 p5);

        public delegate void Action<T1, T2, T3, T4, T5, T6>(T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6);


    }
}
