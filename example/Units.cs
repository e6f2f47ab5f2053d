/*
 * Builds the unit prefabs once, inside a single Engine.Prefab factory, and leaves them in the
 * static Player, Enemies, Boss and Particle fields that other code reads. Inside Build, Particle
 * and the shared upgrade strategies come first, because Make reads Particle's particle system and
 * looks every strategy name up in Strategies. Make gives each unit its common components, sounds,
 * health bars and animator. A per-unit callback then sets its stats through Stats, Unlock or
 * Enemy, which derive prices, steps and levels from a few numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Enums;
using Assets.Scripts.UnitUpgradeStrategies.UnitUpgradeStrategies;
using UnityEngine;
using UnityEngine.Rendering;

namespace Example
{
    /// <summary>
    /// The unit prefabs that every scene uses: the player's units (in the order of the two-player
    /// menu), the enemies of the single-player fight, the boss, and their upgrade strategies.
    /// Values are plain; sprites and sounds are blank placeholders.
    /// </summary>
    internal static class Units
    {
        /// <summary>
        /// Filled by Build in a fixed order; Panels makes its upgrade buttons in this same order.
        /// </summary>
        public static readonly List<GameObject> Player = new List<GameObject>();
        public static readonly List<GameObject> Enemies = new List<GameObject>();
        public static GameObject Boss;
        public static GameObject Particle;

        /// <summary>
        /// One strategy object per name, shared by every unit that lists it: all units with Power
        /// point at the same PowerUpgradeStrategy. A repeated name would replace the earlier entry.
        /// </summary>
        private static readonly Dictionary<string, UnitUpgradeStrategyBase> Strategies = new Dictionary<string, UnitUpgradeStrategyBase>();

        public static void Build()
        {
            Engine.Prefab(() =>
            {
                Particle = Kit.Obj("Particle");
                Particle.Add<UnityEngine.ParticleSystem>();
                Particle.Add<SpriteRenderer>();
                Strategy<PowerUpgradeStrategy>("Power");
                Strategy<WeaponUpgradeStrategy>("Weapon");
                Strategy<ArmorUpgradeStrategy>("Armor");
                Strategy<DexterityUpgradeStrategy>("Dexterity");
                Strategy<MindUpgradeStrategy>("Mind");
                Strategy<RegenerationUpgradeStrategy>("Regeneration");
                Strategy<CooldownUpgradeStrategy>("Cooldown");
                Strategy<CreateQueueUpgradeStrategy>("CreateQueue");
                BuildPlayerUnits();
                BuildEnemies();
                BuildBoss();
                // Particle is what the factory returns; the units, enemies and boss stay reachable
                // through the static fields.
                return Particle;
            });
        }

        private static void Strategy<T>(string name) where T : UnitUpgradeStrategyBase
        {
            var strategy = Kit.Obj(name + "Strategy").Add<T>();
            strategy.Name = name;
            strategy.Description = name + "Description";
            Strategies[name] = strategy;
        }

        private static void BuildPlayerUnits()
        {
            var all = new[] { "Power", "Weapon", "Armor", "Dexterity", "Cooldown", "CreateQueue" };
            // Peasant and Spearman skip Unlock, so their unlock price, stars and score level keep
            // the values Unit starts with. The others set them, e.g. the Knight needs 800 money, 2
            // stars and score level 1.
            Player.Add(Make<Unit>("Peasant", true, u => Stats(u, 30, 3, 1, 2f, 1.5f, price: 10, cooldown: 4, clip: 2), all));
            Player.Add(Make<Unit>("Spearman", true, u => Stats(u, 35, 3, 1.3f, 1.8f, 2.5f, price: 15, cooldown: 5, clip: 2), all));
            // The Monk is a Healer with Mind and Regeneration values and only four upgrades. The
            // Miller further down gets only Power and Cooldown.
            Player.Add(Make<Healer>("Monk", true, u =>
            {
                Stats(u, 25, 1, 1, 1.8f, 3f, price: 20, cooldown: 8, clip: 1);
                u.Mind = 4;
                u.MindIncStep = 1;
                u.Regeneration = 2;
                u.AttackType = AttackType.TargetEffect;
                Unlock(u, 300, 1, 0);
            }, "Mind", "Power", "Regeneration", "Cooldown"));
            Player.Add(Make<Unit>("Knight", true, u =>
            {
                Stats(u, 80, 5, 1.2f, 1.5f, 1.5f, price: 35, cooldown: 10, clip: 1);
                u.Armor = 30;
                Unlock(u, 800, 2, 1);
            }, all));
            Player.Add(Make<Unit>("Wizard", true, u =>
            {
                Stats(u, 25, 4, 1, 1.6f, 4f, price: 40, cooldown: 12, clip: 1);
                u.AttackType = AttackType.Wind;
                u.IsMultiTarget = true;
                u.MaxTargetCount = 3;
                u.WindStartPoint = Kit.Obj("WindStartPoint", u.transform, 0.5f, 0.5f);
                u.WindStartPoint.Add<UnityEngine.ParticleSystem>();
                Unlock(u, 1500, 3, 2);
            }, all));
            Player.Add(Make<Unit>("Miller", true, u =>
            {
                Stats(u, 20, 1, 1, 1.5f, 1.5f, price: 25, cooldown: 15, clip: 1);
                u.IncMoneyBuffer = true;
                // Each Miller gets its own MoneyIncAnimation object, built when its callback runs.
                u.MoneyIncAnimationPref = MoneyIncAnimation();
                Unlock(u, 600, 1, 1);
            }, "Power", "Cooldown"));
            Player.Add(Make<Unit>("Berserker", true, u =>
            {
                Stats(u, 60, 6, 1, 2.2f, 1.5f, price: 45, cooldown: 12, clip: 1);
                u.IsIncreasedDamageByHealth = true;
                Unlock(u, 2500, 4, 3);
            }, all));
            Player.Add(Make<Unit>("Paladin", true, u =>
            {
                Stats(u, 90, 5, 1.2f, 1.5f, 1.5f, price: 60, cooldown: 15, clip: 1);
                u.Armor = 20;
                u.Regeneration = 2;
                Unlock(u, 4000, 5, 4);
            }, "Power", "Weapon", "Armor", "Regeneration", "Cooldown"));
        }

        private static void BuildEnemies()
        {
            Enemies.Add(Make<Unit>("Skeleton", false, u => Enemy(u, 20, 2, 1.5f, efficiency: 2, kill: 4)));
            Enemies.Add(Make<Unit>("Zombie", false, u => Enemy(u, 45, 3, 0.8f, efficiency: 3, kill: 6)));
            Enemies.Add(Make<Unit>("Ghoul", false, u => Enemy(u, 35, 4, 2.2f, efficiency: 5, kill: 8)));
            Enemies.Add(Make<Unit>("Wraith", false, u =>
            {
                Enemy(u, 40, 5, 1.6f, efficiency: 8, kill: 12);
                u.ArmorDamageKoef = 2;
            }));
            Enemies.Add(Make<Unit>("BoneGiant", false, u =>
            {
                Enemy(u, 120, 8, 0.7f, efficiency: 12, kill: 25);
                u.Armor = 30;
                u.gameObject.Add<UnitLevel>().NotInFirstWave = true;
            }));
        }

        private static void BuildBoss()
        {
            Boss = Kit.Obj("BossRoot");
            var go = Kit.Obj("Boss", Boss.transform).Tagged(StaticParams.Tags.Boss);
            var boss = go.Add<Boss>();
            boss.Health = 600;
            boss.CurrentHealth = 600;
            boss.Speed = 2;
            boss.Damage = 10;
            Kit.Animate(go, false,
                Kit.State("BossCall", Kit.Clip("call", 1), ("State", 0)),
                Kit.State("Stay", Kit.Clip("stay", 1, true), ("State", 1)),
                Kit.State("Move", Kit.Clip("move", 1, true), ("State", 2)));
        }

        /// <summary>
        /// Sets base stats and derives the rest. For the Knight (health 80, power 5, price 35) this
        /// gives HealthIncStep 8, PowerIncStep 0.5, EfficiencyKoef 7, Power start price 175, Weapon
        /// start price 210 and CreateUnit start price 350.
        /// </summary>
        private static void Stats(Unit u, float health, float power, float weapon, float speed, float attackDistance, int price, float cooldown, int clip)
        {
            u.Health = health;
            u.CurrentHealth = health;
            u.Power = power;
            u.Weapon = weapon;
            u.Speed = speed;
            u.AttackDistance = attackDistance;
            u.Price = price;
            u.CooldownTime = cooldown;
            u.ClipSize = clip;
            u.EfficiencyKoef = price / 5f;
            // What an opponent earns for killing it in the two-player fight.
            u.ScoreByKilling = price / 2;
            u.HealthIncStep = health / 10;
            u.PowerIncStep = power / 10;
            u.DexterityIncStep = 0.1f;
            u.RegenerationIncStep = 0.5f;
            u.WeaponIncStep = 0.2f;
            u.ArmorIncStep = 5;
            u.CooldownIncStep = 0.05f;
            u.PowerMaxLevel = u.DexterityMaxLevel = u.MindMaxLevel = u.RegenerationMaxLevel = 10;
            u.WeaponMaxLevel = u.ArmorMaxLevel = 5;
            u.CooldownMaxLevel = 8;
            u.CreateUnitMaxLevel = 3;
            // Five entries each, as many as WeaponMaxLevel and ArmorMaxLevel, which are set to 5
            // above.
            u.WeaponStarPrice = new[] { 0, 1, 1, 2, 2 };
            u.ArmorStarPrice = new[] { 0, 1, 1, 2, 2 };
            u.PowerStartPrice = u.DexterityStartPrice = u.MindStartPrice = u.RegenerationStartPrice = price * 5;
            u.WeaponStartPrice = u.ArmorStartPrice = u.CooldownStartPrice = price * 6;
            u.CreateUnitnStartPrice = price * 10;
            u.PowerPriceIncKoef = u.DexterityPriceIncKoef = u.MindPriceIncKoef = u.RegenerationPriceIncKoef = 1;
            u.WeaponPriceIncKoef = u.ArmorPriceIncKoef = u.CooldownPriceIncKoef = 1.2f;
            u.CreateUnitPriceIncKoef = 0.5f;
        }

        private static void Unlock(Unit u, int money, int stars, int scoreLevel)
        {
            u.UnlockPrice = money;
            u.UnlockStarsPrice = stars;
            u.ScoreUnlockLevel = scoreLevel;
        }

        private static void Enemy(Unit u, float health, float power, float speed, float efficiency, int kill)
        {
            // Price, cooldown and clip are all 0, so every derived start price and ScoreByKilling
            // come out 0. Efficiency and the kill reward are then set directly. Race Undead
            // replaces the People that Make set before calling this callback.
            Stats(u, health, power, 1, speed, 1.5f, price: 0, cooldown: 0, clip: 0);
            u.EfficiencyKoef = efficiency;
            u.ScoreByKilling = kill;
            u.Race = Race.Undead;
        }

        /// <summary>
        /// Order matters. Defaults such as Race People and the koefs of 1 are set before configure,
        /// so a unit's callback can override them, and UpgradeStrategies is filled before it too.
        /// Enemies pass no names and get an empty array. A name missing from Strategies throws when
        /// the array is built.
        /// </summary>
        private static GameObject Make<T>(string name, bool isPlayer, Action<T> configure, params string[] strategies) where T : Unit
        {
            var go = Kit.Obj(name).Tagged(StaticParams.Tags.Unit);
            go.Add<SortingGroup>();
            go.Add<AudioSource>();
            var unit = go.Add<T>();
            unit.Name = name;
            unit.DisplayName = name;
            unit.IsPlayer = isPlayer;
            unit.Race = Race.People;
            unit.ArmorDamageKoef = 1;
            unit.MeatDamageKoef = 1;
            unit.MovingSpeedKoef = 1;
            // Reads Particle, so Build must have created it before any unit is made.
            unit.ParticleEffect = Particle.GetComponent<UnityEngine.ParticleSystem>();
            unit.DieAudios = new[] { Kit.Sound(name + "Die") };
            unit.KickAudios = new[] { Kit.Sound(name + "Kick", 0.2f) };
            unit.HealthBarBack = Kit.Obj("HealthBarBack", go.transform, 0, 1.2f);
            // IsShow 0 selects Hidden and 1 selects Shown; neither state has a clip.
            Kit.Animate(unit.HealthBarBack, false,
                Kit.State("Hidden", null, ("IsShow", 0)),
                Kit.State("Shown", null, ("IsShow", 1)));
            unit.HealthBar = Kit.Obj("HealthBar", go.transform, 0, 1.2f);
            unit.UpgradeStrategies = strategies.Select(s => Strategies[s]).ToArray();
            configure(unit);
            // States follow ActionType; the strike clip calls MakeDamage and ShowAttackEffect, the
            // death clip ends with Destroy.
            Kit.Animate(go, false,
                Kit.State("Unit_stay", Kit.Clip("Unit_stay", 1, true), ("State", (int)ActionType.Stay)),
                Kit.State("Unit_move", Kit.Clip("Unit_move", 0.8f, true), ("State", (int)ActionType.Move)),
                Kit.State("Unit_fight", Kit.Clip("Unit_fight", 0.9f, true, (0.5f, "ShowAttackEffect"), (0.5f, "MakeDamage")), ("State", (int)ActionType.Fight)),
                Kit.State("Unit_die", Kit.Clip("Unit_die", 1, false, (1f, "Destroy")), ("State", (int)ActionType.Die)),
                Kit.State("Unit_wait", Kit.Clip("Unit_wait", 1, true), ("State", (int)ActionType.Wait)));
            return go;
        }

        /// <summary>The potatoes a Miller brings: one each second while it generates.</summary>
        private static GameObject MoneyIncAnimation()
        {
            // State 1 plays the looping generate clip with AddMoney at 1 second. State 0 holds
            // Idle, which has no clip, so nothing is added while in it.
            var go = Kit.Obj("MoneyIncAnimation");
            go.Add<MoneyIncManager>();
            Kit.Animate(go, false,
                Kit.State("Idle", null, ("State", 0)),
                Kit.State("Generate", Kit.Clip("generate", 1, true, (1f, "AddMoney")), ("State", 1)));
            return go;
        }
    }
}
