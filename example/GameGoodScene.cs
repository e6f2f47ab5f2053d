/*
 * Builds the single-player fight scene in one pass. It lays out the canvas (score, wave number,
 * boss bar, perfect star and a bottom button panel), then creates a GameScope object and hands it
 * every reference the fight needs: the village and marker points, the unit and level repositories,
 * and a set of prefabs. It then fills the button panel and sets up the dragged, animated camera.
 * IsTestMode must be set before Build runs, because Build copies it into the scope and uses it to
 * decide whether the test button exists. Levels() and the prefab set are built once through
 * Engine.Prefab and reused by later builds.
 */
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.GameObjects;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The single-player fight, GameGood, as its Unity scene would hold it: the village on the
    /// left at x = -10, the boss's point on the right at x = 10, and the canvas with the fight's
    /// buttons along the bottom of the screen.
    /// </summary>
    internal static class GameGoodScene
    {
        /// <summary>
        /// Read only while Build runs: it is copied into GameScope and decides whether the test
        /// button is created, so it has to be set before the scene loads (Host.Start does this).
        /// </summary>
        public static bool IsTestMode;
        /// <summary>
        /// Cache for Levels(), kept for the life of the program so every rebuild of the scene
        /// reuses the same Level objects.
        /// </summary>
        private static GameObject[] _levels;

        /// <summary>
        /// Indexed by level, with eleven entries for levels 0 to 10; Build hands the array itself
        /// to GameScope.
        /// </summary>
        public static readonly int[] PotatoBufferUnitByLevel = { 5, 6, 7, 8, 9, 10, 12, 14, 16, 18, 20 };

        /// <summary>A Level for each level up to StaticParams.MaxLevel; a few carry a story.</summary>
        private static GameObject[] Levels()
        {
            // The ??= pattern builds the array only on the first call. Range(0, MaxLevel + 1)
            // yields MaxLevel + 1 entries, so level 0 and MaxLevel itself both get a Level.
            return _levels ?? (_levels = Engine.Prefab(() => Enumerable.Range(0, StaticParams.MaxLevel + 1).Select(i =>
            {
                var level = Kit.Obj("Level" + i).Add<Level>();
                // Points per second grow by 0.8 per level: level 0 gets 6, level 5 gets 6 + 4 =
                // 10, and level 10 gets 14.
                level.LevelPointsInSec = 6 + i * 0.8f;
                level.FuncShift = 1.5f;
                level.FuncLength = 2.2f;
                level.WavesKoefs = new[] { 1f, 1.3f };
                // Only levels 0, 2 and 5 get a story text ("Story0", "Story2", "Story5"); every
                // other level gets the empty string.
                level.StoryText = i == 0 || i == 2 || i == 5 ? "Story" + i : string.Empty;
                return level.gameObject;
            }).ToArray()));
        }

        public static void Build()
        {
            // Everything below hangs off this canvas or is handed to GameScope, so it is created
            // first.
            var canvas = Kit.Canvas();
            // Not kept in a local; the tag is how it is reached afterwards, by tag lookup.
            Kit.Label("ScoreText", canvas.transform).gameObject.Tagged("ScoreText");
            var waveNum = Kit.Label("WaveNum", canvas.transform);
            Kit.Picture("BossHealthBar", canvas.transform).gameObject.Tagged("BossHealthBar");
            var perfectStar = Kit.Ui("PerfectStar", canvas.transform);
            perfectStar.Add<PerfectStarController>();
            Kit.Label("Text", perfectStar.transform, "Perfect");
            // The animator's "state" parameter selects the clip: 0 keeps the star shown, and 1
            // plays a 0.3 s clip that hides its Text child.
            Kit.Animate(perfectStar, false,
                Kit.State("Shown", null, ("state", 0)),
                Kit.State("Hide", Kit.Clip("Hide", 0.3f).Showing("Text", false), ("state", 1)));
            // Sits at y = -440 across the full screen width and 200 high. All unit, bag and effect
            // buttons are parented here, and ViewDrag gets it below.
            var buttons = Kit.Ui("ButtonsPanel", canvas.transform, 0, -440, Screen.width, 200);

            var gameScopeObject = Kit.Obj("GameScope").Tagged("GameScope");
            Kit.Music(gameScopeObject, "BattleMusic");
            gameScopeObject.Add<ScreenFader>();
            var gameScope = gameScopeObject.Add<GameScope>();
            // The value is copied at build time, so changing GameGoodScene.IsTestMode later does
            // not affect a scope that already exists.
            gameScope.IsTestMode = IsTestMode;
            gameScope.WaveNum = waveNum;
            gameScope.PerfectStar = perfectStar;
            gameScope.VictoryAudio = Kit.Sound("Victory", 3);
            gameScope.ScoreIncreaseTime = StaticParams.ScoreIncreaseTime;
            gameScope.MaxMoneyByLevel = MainMenuScene.MaxMoneyByLevel;
            gameScope.PotatoBufferUnitByLevel = PotatoBufferUnitByLevel;

            // Uses the village builder shared with the two-player scene: the player's village at x
            // = -10, with its health bar on this canvas.
            gameScope.PlayerAttackPoint = MultiplaerScene.Village("Village", -10, true, canvas);
            // There is no enemy village here, only a point at x = 10. The enemy starts at 14
            // (where the portal opens), the player at -9, and the door opens at -7.
            gameScope.EnemyAttackPoint = Kit.Obj("EnemyAttackPoint", null, 10, -1);
            gameScope.PlayerStartPoint = Kit.Obj("PlayerStartPoint", null, -9, -1);
            gameScope.EnemyStartPoint = Kit.Obj("EnemyStartPoint", null, 14, -1);
            gameScope.DoorOpenPoint = Kit.Obj("DoorOpenPoint", null, -7, -1);

            var repository = Kit.Obj("UnitRepository").Add<UnitRepository>();
            repository.Units = Units.Enemies.ToArray();
            // Two bands are given, starting at level 0 and at level 12, with steps 3 and 100;
            // UnitRepository reads them.
            repository.UnitLevelsDistribution = new[]
            {
                new UnitLevelsDistributionItem { levelFrom = 0, Step = 3 },
                new UnitLevelsDistributionItem { levelFrom = 12, Step = 100 }
            }.ToList();
            gameScope.UnitRepository = repository.gameObject;
            // LevelRepository holds the cached Level objects from Levels(), so rebuilding the
            // scene does not create new ones.
            var levels = Kit.Obj("Levels").Add<LevelRepository>();
            levels.Levels = Levels();
            gameScope.Levels = levels.gameObject;

            // All fight prefabs come from one Engine.Prefab call, so they are made together and
            // reused on later builds. ScoreIncTextEffect and AreaSelector are each shared by
            // several buttons below.
            var prefabs = Engine.Prefab(() => new
            {
                Flag = Kit.Obj("Flag"),
                Portal = Portal(),
                EndGamePanel = FightPanel("EndGamePanel", true),
                GameMenu = FightPanel("GameMenuPanel", false),
                Story = StoryPanel(),
                BossTutorial = TutorialPanel("BossTutorialPanel", "The boss leads the enemy. Beat him down and he leaves."),
                VillageTutorial = TutorialPanel("VillageTutorialPanel", "Keep the village standing: send out your units."),
                BufferInc = PotatoBuffer("MoneyBufferIncAnimation"),
                BufferDec = PotatoBuffer("MoneyBufferDecAnimation"),
                ScoreIncTextEffect = Panels.ScoreIncTextEffect(),
                AreaSelector = Kit.Obj("AreaSelector", null, 0, -1)
            });
            gameScope.FlagPrefab = prefabs.Flag;
            gameScope.Portal = prefabs.Portal;
            // The boss prefab comes from Units rather than from the prefab set above.
            gameScope.BossPrefab = Units.Boss;
            gameScope.EndGamePanel = prefabs.EndGamePanel;
            gameScope.GameMenuPanelPref = prefabs.GameMenu;
            gameScope.StoryPanel = prefabs.Story;
            gameScope.BossTutorialPanel = prefabs.BossTutorial;
            gameScope.VillageTutorialPanel = prefabs.VillageTutorial;
            gameScope.MoneyBufferIncAnimationPref = prefabs.BufferInc;
            gameScope.MoneyBufferDecAnimationPref = prefabs.BufferDec;

            // One button per player unit, in Units.Player order; the index is stored on the
            // button's CreateUnitButton.
            for (var i = 0; i < Units.Player.Count; i++)
            {
                UnitButton(buttons.transform, i);
            }
            // The bag and the three area effects are appended after the unit buttons, so they
            // follow them in the panel's child order.
            PotatoBag(buttons.transform, prefabs.ScoreIncTextEffect);
            // Each cooldown is the longest effect time of StaticParams' table, so a use ends before the next.
            AreaEffect<DeacelerationAreaEffectButton>(buttons.transform, "Deceleration", prefabs.AreaSelector, 17);
            AreaEffect<PlayerRageAreaEffectButton>(buttons.transform, "PlayerRage", prefabs.AreaSelector, 20);
            AreaEffect<DiscordAreaEffectButton>(buttons.transform, "Discord", prefabs.AreaSelector, 38);
            // The ad offer is parented to the canvas, not to the button panel.
            Ads(canvas.transform, prefabs.ScoreIncTextEffect);
            if (IsTestMode)
            {
                // Wired straight to the scope's CreateTestUnit, so it exists only when the scope
                // was built in test mode.
                Kit.Button("TestButton", canvas.transform, "Test unit", gameScope.CreateTestUnit);
            }

            // An empty object at the origin that ViewDrag receives as Middel.
            var middle = Kit.Obj("Middel", null, 0, 0);
            var camera = Kit.Obj("Main Camera", null, 0, 0).Tagged("MainCamera");
            camera.Add<Camera>();
            camera.Add<TutorialController>();
            var drag = camera.Add<ViewDrag>();
            // The camera may be dragged from x = -20 to 20, which covers the village at -10 and
            // the enemy start at 14.
            drag.XMin = -20;
            drag.XMax = 20;
            drag.ButtonsPanel = buttons;
            drag.Middel = middle;
            drag.Canvas = canvas;
            // The first fight's camera: to the boss (the portal opens on the way), then back to
            // the village once the boss tutorial is closed.
            Kit.Animate(camera, false,
                Kit.State("Idle", null, ("State", 0)),
                Kit.State("ToBoss", Kit.Clip("ToBoss", 2, false, (1f, "CreatePortal")), ("State", 1)),
                Kit.State("ToVillage", Kit.Clip("ToVillage", 2, false, (2f, "ShowVillageTutorial")), ("State", 2)));
        }

        /// <summary>
        /// The portal sits at x = 14, the enemy start point. State 0 plays a 1 s open clip that
        /// fires GameCanPlay at its end; state 1 plays a 1 s close clip that ends in
        /// DestroyGameObject.
        /// </summary>
        private static GameObject Portal()
        {
            var go = Kit.Obj("Portal", null, 14, -1);
            go.Add<PortalController>();
            Kit.Animate(go, false,
                Kit.State("Open", Kit.Clip("Open", 1, false, (1f, "GameCanPlay")), ("State", 0)),
                Kit.State("Close", Kit.Clip("Close", 1, false, (1f, "DestroyGameObject")), ("State", 1)));
            return go;
        }

        /// <summary>
        /// The end panel shows the scores; the game menu, on the same controller, goes on with the
        /// fight (DestroyThis) or leaves for the menu (SubMenu).
        /// </summary>
        private static GameObject FightPanel(string name, bool isEndPanel)
        {
            // An 800 × 600 panel with no parent, kept as a prefab; both the end panel and the
            // pause menu use MultiplaerEndGamePanelController.
            var go = Kit.Ui(name, null, 0, 0, 800, 600);
            var panel = go.Add<MultiplaerEndGamePanelController>();
            // The end panel's text starts empty; the pause menu's reads "Pause".
            panel.Text = Kit.Label("Text", go.transform, isEndPanel ? string.Empty : "Pause");
            if (isEndPanel)
            {
                panel.KillBonusText = Kit.Label("KillBonus", go.transform);
                panel.PerfectVictoryText = Kit.Label("PerfectVictory", go.transform);
                panel.LevelBonusText = Kit.Label("LevelBonus", go.transform);
                panel.ScoreText = Kit.Label("Score", go.transform);
                Kit.Button("MenuButton", go.transform, "Menu", panel.Close);
                Kit.Button("RestartButton", go.transform, "Restart", panel.RestartBattle);
                // When the panel appears, AfterShowAction fires once after 0.3 s.
                Kit.OneShot(go, true, (0.3f, "AfterShowAction"));
            }
            else
            {
                Kit.Button("ContinueButton", go.transform, "Continue", panel.DestroyThis);
                Kit.Button("MenuButton", go.transform, "Menu", panel.SubMenu);
            }
            return go;
        }

        /// <summary>
        /// Continue calls HideGameMenu. State 0 shows the panel and calls GamePause when its 0.3 s
        /// clip ends; state 1 hides it and calls DestroyThis after 0.3 s.
        /// </summary>
        private static GameObject StoryPanel()
        {
            var go = Kit.Ui("StoryPanel", null, 0, 0, 800, 600);
            var story = go.Add<StoryPanelController>();
            Kit.Label("Text", go.transform);
            Kit.Button("ContinueButton", go.transform, "Continue", story.HideGameMenu);
            Kit.Animate(go, true,
                Kit.State("Shown", Kit.Clip("Show", 0.3f, false, (0.3f, "GamePause")), ("State", 0)),
                Kit.State("Hide", Kit.Clip("Hide", 0.3f, false, (0.3f, "DestroyThis")), ("State", 1)));
            return go;
        }

        /// <summary>
        /// Both tutorials share BossTutorialPanelController and differ only in name and text. State
        /// 0 is hidden, 1 is shown, and 2 plays a 0.3 s hide that ends in DestroyThis.
        /// </summary>
        private static GameObject TutorialPanel(string name, string text)
        {
            var go = Kit.Ui(name, null, 0, 0, 800, 400);
            go.Add<BossTutorialPanelController>();
            Kit.Label("Text", go.transform, text);
            Kit.Animate(go, true,
                Kit.State("Hidden", null, ("State", 0)),
                Kit.State("Shown", null, ("State", 1)),
                Kit.State("Hide", Kit.Clip("Hide", 0.3f, false, (0.3f, "DestroyThis")), ("State", 2)));
            return go;
        }

        /// <summary>
        /// Used for both the increase and the decrease animation. The Text sits on the same object
        /// as the controller, and the one-shot calls DestroyThis after 1 s, so each instance lasts
        /// one second.
        /// </summary>
        private static GameObject PotatoBuffer(string name)
        {
            var go = Kit.Ui(name, null);
            go.Add<PotatoBufferController>().Text = go.Add<Text>();
            Kit.OneShot(go, false, (1f, "DestroyThis"));
            return go;
        }

        /// <summary>One per player unit; it hides itself for a locked one.</summary>
        public static void UnitButton(Transform panel, int index)
        {
            // Units.Player[index] must exist; Build and the two-player scene loop index from 0 to
            // Count - 1.
            var unit = Units.Player[index];
            var go = Kit.Ui("Unit" + unit.name, panel);
            go.Add<Image>();
            var button = go.Add<Button>();
            var create = go.Add<CreateUnitButton>();
            create.Unit = unit;
            create.Index = index;
            create.Icon = Kit.Picture("Icon", go.transform);
            create.PriceText = Kit.Label("Price", go.transform);
            // A persistent listener is used, the same way as for every fight button in this scene.
            button.onClick.AddPersistentListener((UnityEngine.Events.UnityAction)create.OnClick);
        }

        private static void PotatoBag(Transform panel, GameObject scoreIncTextEffect)
        {
            var go = Kit.Ui("PotatoBag", panel);
            go.Add<Image>();
            var button = go.Add<Button>();
            var bag = go.Add<PotatoBagButton>();
            // The bag's cooldown is a fixed 5, unlike the area effects, which get theirs from
            // Build.
            bag.CooldownTime = 5;
            bag.BlockImage = Kit.Picture("Block", go.transform);
            bag.AttackCountText = Kit.Label("Count", go.transform);
            bag.ScoreIncTextEffect = scoreIncTextEffect;
            button.onClick.AddPersistentListener((UnityEngine.Events.UnityAction)bag.OnClick);
        }

        /// <summary>
        /// The background is added to the panel before the button, so it comes first among the
        /// panel's children and sits behind it. The generic type picks which effect the button
        /// fires.
        /// </summary>
        private static void AreaEffect<T>(Transform panel, string name, GameObject areaSelector, float cooldown) where T : AreaEffectButton
        {
            var background = Kit.Picture(name + "Background", panel);
            var go = Kit.Ui(name, panel);
            go.Add<Image>();
            var button = go.Add<Button>();
            var effect = go.Add<T>();
            effect.BackgroundImage = background;
            effect.CooldownTime = cooldown;
            effect.AreaSelector = areaSelector;
            effect.BlockImage = Kit.Picture("Block", go.transform);
            // The block image starts hidden.
            effect.BlockImage.gameObject.SetActive(false);
            effect.AttackCountText = Kit.Label("Count", go.transform);
            var vfx = Units.Particle.GetComponent<UnityEngine.ParticleSystem>();
            // Ten entries that all point to the same ParticleSystem from Units.Particle.
            effect.VFXs = Enumerable.Repeat(vfx, 10).ToArray();
            button.onClick.AddPersistentListener((UnityEngine.Events.UnityAction)effect.OnClick);
        }

        private static void Ads(Transform canvas, GameObject scoreIncTextEffect)
        {
            var go = Kit.Ui("Ads", canvas);
            var ads = go.Add<AdsInFightManager>();
            ads.ScoreIncTextEffect = scoreIncTextEffect;
            // The ad button starts inactive. The animator's state 1 shows it and state 0 hides it,
            // each through a 0.1 s clip.
            Kit.Button("AdButton", go.transform, "Potatoes for an ad", ads.ShowAd).gameObject.Inactive();
            Kit.Animate(go, true,
                Kit.State("Hidden", Kit.Clip("Hidden", 0.1f).Showing("AdButton", false), ("State", 0)),
                Kit.State("Shown", Kit.Clip("Shown", 0.1f).Showing("AdButton", true), ("State", 1)));
        }
    }
}
