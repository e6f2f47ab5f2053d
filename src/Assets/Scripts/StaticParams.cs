/*
 * Holds game-wide settings as constants and static state, plus lookup tables for area effects and
 * multiplayer resources that the static constructor fills once. Besides the constants,
 * SelectedLevel, Difficult, FightMode, MultiplaerLevel and IsInAppInit hold settable state.
 * GetMultiplaerResourcesByLevel depends on MultiplaerLevel being a key the table holds.
 */
using System.Collections.Generic;
using Assets.Scripts.Repository;
using Assets.Scripts.UI;

namespace Assets.Scripts
{
    public class StaticParams
    {
        public const string PublicKey = "<RSAKeyValue><Modulus>zPhoPM+7N54uy2Dd0D1KMSCS6UVz2IBhZAHnJ7vDA95Xqr4J4SwG5OUO06Ioh2TRYGgjhuTxSPOKAxPRwdca8P54zPm5O0B4Mq/Dr5C+a9SzVBG31sM59coGR5hJM1Bw96RWaNwTd27nsqOXOk8UUTNyc8QWBW6Oz1Pm3qmgeto/eSxb+dK/IH0W957Qs4z2Wdes4dnE/IObMZdLWir6x5VTiiM1pNipUK/Y9oSxWjtKfybonoj0ReEtcNregCY9Ktpg0mYzM9X40yTG4POzcLV659Z7qfwcXTiE/ticbijLBc8TdhoOaC+WqegtQJux9TSjIBRgtPTkI+Gk6p1mzQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// Reads always return Race.People and the setter discards its value, so assignments have
        /// no effect.
        /// </summary>
        public static Race SelectedSide
        {
            get
            {
                return Race.People;
            }
            set { }
        }

        public static int? SelectedLevel
        {
            get; set;
        }

        public const int VillageStartHealth = 300;
        public const float ScoreIncreaseTime = 0.66f;
        public static int StartScore { get { return 0; } }
        public const float MoneyByKillKoef = 1;

        public static AreaEffectParams DeacelerationAreaEffectParams;
        public static AreaEffectParams DiscordAreaEffectParams;
        public static AreaEffectParams PlayerRageAreaEffectParams;

        public static int MaxLevel { get { return 98; } }
        public static Difficult Difficult { get; set; }

        public static Dictionary<string, string> MomeyTexts;

        /// <summary>
        /// Entry 0 of each array is neutral: field size 0, time 0 and, where Values is set, value
        /// 1.
        /// </summary>
        static StaticParams()
        {
            DeacelerationAreaEffectParams = new AreaEffectParams();

            DeacelerationAreaEffectParams.FieldSizes = new[]
            {
                0f, 4.5f, 5.5f, 6.5f, 7.5f, 8.5f, 9.5f, 10.5f, 11.5f
            };

            DeacelerationAreaEffectParams.EffectTime = new[]
            {
                0, 10, 11, 12, 13, 14, 15, 16, 17
            };

            // Deceleration values fall by 0.08 per entry, from 0.7 down to 0.14.
            DeacelerationAreaEffectParams.Values = new[]
            {
                1f, 0.7f, 0.62f, 0.54f, 0.46f, 0.38f, 0.3f, 0.22f, 0.14f
            };

            // Discord gets no Values array, so its Values stays null.
            DiscordAreaEffectParams = new AreaEffectParams();

            DiscordAreaEffectParams.FieldSizes = new[]
            {
                0f, 4.5f, 5.5f, 6.5f, 7.5f, 8.5f, 9.5f, 10.5f, 11.5f, 12.5f, 13.5f
            };
            DiscordAreaEffectParams.EffectTime = new[]
            {
                0, 10, 13, 16, 19, 22, 25, 28, 31, 34, 38
            };

            PlayerRageAreaEffectParams = new AreaEffectParams();

            PlayerRageAreaEffectParams.FieldSizes = new[]
            {
                0f, 3f, 4f, 5f, 6f, 7f, 8f, 9f, 10f, 11f, 12f
            };

            PlayerRageAreaEffectParams.EffectTime = new[]
            {
                0, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20
            };

            // Rage values rise by 0.07 per entry, from 1.2 up to 1.83.
            PlayerRageAreaEffectParams.Values = new[]
            {
                1f, 1.2f, 1.27f, 1.34f, 1.41f, 1.48f, 1.55f, 1.62f, 1.69f, 1.76f, 1.83f
            };

            // Keys run from 0 to 4, and both integers of each Pair grow with the key; for example,
            // key 2 holds 100 and 500000.
            _multiplaerResourcesByLevel = new Dictionary<int, Pair<int, int>>();
            _multiplaerResourcesByLevel.Add(0, new Pair<int, int>(20, 50000));
            _multiplaerResourcesByLevel.Add(1, new Pair<int, int>(50, 100000));
            _multiplaerResourcesByLevel.Add(2, new Pair<int, int>(100, 500000));
            _multiplaerResourcesByLevel.Add(3, new Pair<int, int>(180, 1000000));
            _multiplaerResourcesByLevel.Add(4, new Pair<int, int>(250, 10000000));
        }


        public class Tags
        {
            public const string Unit = "Unit";
            public const string Boss = "Boss";
            public const string Village = "Village";
        }

        /// <summary>
        /// Asks the repository on every call, with no caching here.
        /// </summary>
        public static bool NeedShowAds()
        {
            return Repository.Repository.GetNeedShowAds();
        }

        public static bool IsInAppInit;

        public static FightMode FightMode;
        public const float FightTimeScale = 1.8f;
        public static int MultiplaerLevel { get; set; }

        private static Dictionary<int, Pair<int, int>> _multiplaerResourcesByLevel;

        /// <summary>
        /// Looks up the current MultiplaerLevel, and a value outside 0 to 4 throws
        /// KeyNotFoundException. The default of 0 yields 20 and 50000.
        /// </summary>
        public static Pair<int, int> GetMultiplaerResourcesByLevel()
        {
            return _multiplaerResourcesByLevel[MultiplaerLevel];
        }
    }

    /// <summary>
    /// Parallel arrays read by the same entry index. Values may be left null, as it is for discord.
    /// </summary>
    public class AreaEffectParams
    {
        public float[] FieldSizes;
        public int[] EffectTime;
        public float[] Values; 
    }
}
