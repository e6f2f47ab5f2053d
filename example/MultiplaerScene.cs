/*
 * Builds the two-player scene. A GameScopeMultiplaer gets a village on each side, symmetric start
 * and door points, a unit repository holding the player units, a flag and an end panel prefab. It
 * reuses GameGoodScene's unit buttons and adds a menu panel where a tier is chosen, then a quick
 * game or a return to tiers, with the upgrade buttons initially locked. Village is also used by
 * the single-player scene for its village.
 */
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.GameObjects;
using Assets.Scripts.UI.Upgrade;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The two-player scene, Multiplaer, as its Unity scene would hold it: this player's village
    /// on the left at x = -10, the opponent's on the right at x = 10, the tier menu over the field.
    /// </summary>
    internal static class MultiplaerScene
    {
        public static void Build()
        {
            var canvas = Kit.Canvas();
            var scoreText = Kit.Label("ScoreText", canvas.transform);
            var perfectStar = Kit.Ui("PerfectStar", canvas.transform);
            perfectStar.Add<Assets.Scripts.UI.PerfectStarController>();
            // The star has two states with no clips: state 0 shown and state 1 hidden.
            Kit.Animate(perfectStar, false, Kit.State("Shown", null, ("state", 0)), Kit.State("Hidden", null, ("state", 1)));
            // The counters panel is created without keeping its result.
            Panels.Counters(canvas);

            var gameScopeObject = Kit.Obj("GameScope").Tagged("GameScope");
            Kit.Music(gameScopeObject, "BattleMusic");
            gameScopeObject.Add<ScreenFader>();
            var gameScope = gameScopeObject.Add<GameScopeMultiplaer>();
            gameScope.ScoreText = scoreText;
            gameScope.PerfectStar = perfectStar;
            gameScope.VictoryAudio = Kit.Sound("Victory", 3);
            gameScope.ScoreIncreaseTime = StaticParams.ScoreIncreaseTime;
            gameScope.MaxMoneyByLevel = MainMenuScene.MaxMoneyByLevel;
            // Each village's health bar is put on this canvas: the player's at x = -10 and the
            // opponent's at x = 10.
            gameScope.PlayerAttackPoint = Village("Village", -10, true, canvas);
            gameScope.EnemyAttackPoint = Village("EnemyVillage", 10, false, canvas);
            // The points mirror each other around x = 0: the starts are at ±9 and the doors at ±7.
            gameScope.PlayerStartPoint = Kit.Obj("PlayerStartPoint", null, -9, -1);
            gameScope.EnemyStartPoint = Kit.Obj("EnemyStartPoint", null, 9, -1);
            gameScope.DoorOpenPointGood = Kit.Obj("DoorOpenPointGood", null, -7, -1);
            gameScope.DoorOpenPointBad = Kit.Obj("DoorOpenPointBad", null, 7, -1);
            var repository = Kit.Obj("UnitRepository").Add<UnitRepository>();
            // Both sides draw from the player's unit list.
            repository.Units = Units.Player.ToArray();
            gameScope.UnitRepository = repository.gameObject;
            gameScope.FlagPrefab = Engine.Prefab(() => Kit.Obj("Flag"));
            gameScope.EndGamePanel = Engine.Prefab(EndPanel);

            var buttons = Kit.Ui("ButtonsPanel", canvas.transform, 0, -440, Screen.width, 200);
            for (var i = 0; i < Units.Player.Count; i++)
            {
                // The buttons are the same ones the single-player fight builds, one per entry of
                // Units.Player.
                GameGoodScene.UnitButton(buttons.transform, i);
            }

            var menuPanel = Kit.Ui("MultiplaerMenuPanel", canvas.transform);
            var menu = menuPanel.Add<MultiplaerMenuController>();
            // The menu gets each player unit's Unit component, in the same order as Units.Player.
            menu.Units = Units.Player.Select(u => u.GetComponent<Unit>()).ToArray();
            menu.MultiplaerWaitPanelPref = Engine.Prefab(WaitPanel);
            gameScope.MultiplaerMenuPanel = menuPanel;
            var tiers = Kit.Ui("Tiers", menuPanel.transform);
            // Five buttons, Tier 0 to Tier 4. Each passes its own number as a persistent int
            // argument to SelectLevel.
            for (var tier = 0; tier <= 4; tier++)
            {
                Kit.Button("Tier" + tier, tiers.transform, "Tier " + tier).onClick.AddPersistentListener((UnityAction<int>)menu.SelectLevel, tier);
            }
            // Hidden at first; the menu animator's state 1 shows Ready and hides Tiers, and state
            // 0 does the reverse.
            var ready = Kit.Ui("Ready", menuPanel.transform).Inactive();
            Kit.Button("QuickGame", ready.transform, "Quick game", menu.CreateQuickGame);
            Kit.Button("BackToTiers", ready.transform, "Back", menu.BackToLevelSelect);
            Kit.Animate(menuPanel, true,
                Kit.State("Tiers", Kit.Clip("Tiers", 0.1f).Showing("Tiers", true).Showing("Ready", false), ("State", 0)),
                Kit.State("Ready", Kit.Clip("Ready", 0.1f).Showing("Tiers", false).Showing("Ready", true), ("State", 1)));
            // Locked until a tier unlocks its units (MultiplaerMenuController.SelectLevel).
            var upgrades = Kit.Ui("Upgrades", menuPanel.transform);
            Panels.UpgradeButtons(upgrades.transform, MainMenuScene.MaxMoneyByLevel);
            // Enumerating a Transform visits only its direct children, and only those that carry
            // an UpgradeUnitButton are disabled.
            foreach (Transform button in upgrades.transform)
            {
                if (button.GetComponent<UpgradeUnitButton>() != null)
                {
                    button.GetComponent<Button>().interactable = false;
                }
            }

            var camera = Kit.Obj("Main Camera").Tagged("MainCamera");
            camera.Add<Camera>();
            // The camera's animator has only an Idle state.
            Kit.Animate(camera, false, Kit.State("Idle", null));
        }

        /// <summary>A village (tag Village) with its health bar on the canvas.</summary>
        public static GameObject Village(string name, float x, bool isPlayer, Canvas canvas)
        {
            // Placed at height -1 like the other field points, and tagged with
            // StaticParams.Tags.Village.
            var go = Kit.Obj(name, null, x, -1).Tagged(StaticParams.Tags.Village);
            var village = go.Add<Village>();
            village.Health = StaticParams.VillageStartHealth;
            village.IsPlayer = isPlayer;
            // The bar is parented to the canvas, not to the village, and is named after it, for
            // example "EnemyVillageHealthBar".
            village.HealthBar = Kit.Picture(name + "HealthBar", canvas.transform).gameObject;
            return go;
        }

        /// <summary>
        /// Same labels as GameGood's end panel but only a Menu button, with no restart.
        /// AfterShowAction fires once after 0.3 s.
        /// </summary>
        private static GameObject EndPanel()
        {
            var go = Kit.Ui("EndGamePanel", null, 0, 0, 800, 600);
            var panel = go.Add<MultiplaerEndGamePanelController>();
            panel.Text = Kit.Label("Text", go.transform);
            panel.KillBonusText = Kit.Label("KillBonus", go.transform);
            panel.PerfectVictoryText = Kit.Label("PerfectVictory", go.transform);
            panel.LevelBonusText = Kit.Label("LevelBonus", go.transform);
            panel.ScoreText = Kit.Label("Score", go.transform);
            Kit.Button("MenuButton", go.transform, "Menu", panel.Close);
            Kit.OneShot(go, true, (0.3f, "AfterShowAction"));
            return go;
        }

        private static GameObject WaitPanel()
        {
            // A 600 × 300 panel. Cancel calls CancelGame, and state 1 plays a 0.2 s hide that ends
            // in DestroyThis.
            var go = Kit.Ui("MultiplaerWaitPanel", null, 0, 0, 600, 300);
            var panel = go.Add<MultiplaerWaitPanelController>();
            Kit.Label("Text", go.transform, "Waiting for an opponent");
            Kit.Button("CancelButton", go.transform, "Cancel", panel.CancelGame);
            Kit.Animate(go, true,
                Kit.State("Shown", null, ("State", 0)),
                Kit.State("Hide", Kit.Clip("Hide", 0.2f, false, (0.2f, "DestroyThis")), ("State", 1)));
            return go;
        }
    }
}
