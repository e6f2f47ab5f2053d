/*
 * Builds the menu panels and upgrade buttons in code. Each public method returns a new object tree
 * whose child names, components and event wiring are what the attached controllers use. Most
 * panels follow one pattern: a root from Kit.Ui, a controller added to it, an animator whose hide
 * state ends in a closing event, labels, and a close button bound to the controller.
 * UpgradeButtons ties the rest together: it turns the unit and common panels into shared prefabs
 * and makes one button per entry of Units.Player. Units must therefore be built before it or
 * EnemyInfo runs.
 */
using Assets.Scripts;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Upgrade;
using Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The panel prefabs that the menus open, and the upgrade buttons that the main menu and the
    /// two-player scene both hold.
    /// </summary>
    internal static class Panels
    {
        /// <summary>
        /// A ScoreIncTextEffectController and its Text sit on one object, and a one-shot run fires
        /// IncMoney at 0.5 and DestroyThis at 1. In that order, the money is raised before the
        /// object removes itself. The names are plain strings, so renaming a method of that name is
        /// not caught by the compiler.
        /// </summary>
        public static GameObject ScoreIncTextEffect()
        {
            var go = Kit.Ui("ScoreIncTextEffect", null);
            var controller = go.Add<ScoreIncTextEffectController>();
            controller.Text = go.Add<Text>();
            Kit.OneShot(go, false, (0.5f, "IncMoney"), (1f, "DestroyThis"));
            return go;
        }

        public static GameObject Settings()
        {
            var go = Kit.Ui("SettingsPanel", null, 0, 0, 800, 600);
            var controller = go.Add<SettingsPanelController>();
            Kit.PanelAnimator(go, "CommonUpgradePanelAnimState", "ClosePanel");
            Kit.Label("Title", go.transform, "Settings");
            controller.FxSlider = Kit.Ui("FxSlider", go.transform).Add<Slider>();
            // The (UnityAction) cast picks the listener form with no arguments, so the event does
            // not hand the slider's new value to the handler. The same holds for the music slider
            // and the dropdown below.
            controller.FxSlider.onValueChanged.AddPersistentListener((UnityAction)controller.SaveFX);
            controller.MusicSlider = Kit.Ui("MusicSlider", go.transform).Add<Slider>();
            controller.MusicSlider.onValueChanged.AddPersistentListener((UnityAction)controller.SaveMusic);
            controller.LanguageDropdown = Kit.Ui("LanguageDropdown", go.transform).Add<Dropdown>();
            // Options are added Russian first, then English, which is the order of the two texts
            // in each LocalizationProvider entry: index 0, then index 1.
            controller.LanguageDropdown.options.Add(new Dropdown.OptionData("Русский"));
            controller.LanguageDropdown.options.Add(new Dropdown.OptionData("English"));
            controller.LanguageDropdown.onValueChanged.AddPersistentListener((UnityAction)controller.SaveLanguage);
            Kit.Button("CloseButton", go.transform, "Close", controller.HidePanel);
            return go;
        }

        /// <summary>History, enemy info and more games share the same controller.</summary>
        public static GameObject InfoPanel(string name, string text)
        {
            // Unlike Settings and the shop, these panels use the UpgradePanelState parameter with
            // a DestroyPanel closing event, the same pair as the unit upgrade panel.
            var go = Kit.Ui(name, null, 0, 0, 800, 600);
            var controller = go.Add<MoreGamesController>();
            Kit.PanelAnimator(go, "UpgradePanelState", "DestroyPanel");
            Kit.Label("Text", go.transform, text);
            Kit.Button("CloseButton", go.transform, "Close", controller.HidePanel);
            return go;
        }

        /// <summary>
        /// Adds one card per entry of Units.Enemies, in list order. Each card is named after its
        /// enemy prefab and holds that prefab in Unit. If the list is still empty, the panel has
        /// only its text and close button.
        /// </summary>
        public static GameObject EnemyInfo()
        {
            var go = InfoPanel("EnemyInfoPanel", "Enemies");
            foreach (var enemy in Units.Enemies)
            {
                var card = Kit.Ui(enemy.name, go.transform).Add<UnitInfoModel>();
                card.Unit = enemy;
                card.Icon = Kit.Picture("Icon", card.transform);
                card.Name = Kit.Label("Name", card.transform);
                card.Description = Kit.Label("Description", card.transform);
                card.Params = Kit.Label("Params", card.transform);
            }
            return go;
        }

        public static GameObject InApp()
        {
            var go = Kit.Ui("InApp", null, 0, 0, 800, 600);
            var shop = go.Add<InAppManager>();
            Kit.PanelAnimator(go, "CommonUpgradePanelAnimState", "ClosePanel");
            // Each row returns its Price label, which the shop keeps in the matching field. The
            // row is named Product plus the shown name, e.g. Product15000, while the id passed to
            // the buy call comes from InAppManager's constants.
            shop.TextMoney15000 = Product(go, "15000", InAppManager.pMoney15000, shop);
            shop.TextMoney50000 = Product(go, "50000", InAppManager.pMoney50000, shop);
            shop.TextMoney180000 = Product(go, "180000", InAppManager.pMoney180000, shop);
            shop.TextMoney900000 = Product(go, "900000", InAppManager.pMoney900000, shop);
            shop.TextMoneyNoAds = Product(go, "NoAds", InAppManager.pNoAds, shop);
            Kit.Button("CloseButton", go.transform, "Close", shop.CloseInAppPanel);
            return go;
        }

        private static Text Product(GameObject shopPanel, string name, string productId, InAppManager shop)
        {
            var row = Kit.Ui("Product" + name, shopPanel.transform);
            // The string listener is bound together with productId, so a click on each row calls
            // BuyProductID with that row's own id.
            Kit.Button("Buy", row.transform, name).onClick.AddPersistentListener((UnityAction<string>)shop.BuyProductID, productId);
            return Kit.Label("Price", row.transform);
        }

        public static GameObject DailyReward(GameObject scoreIncTextEffect)
        {
            // The effect object is stored as given, so the caller must build ScoreIncTextEffect
            // first. This panel has no animator or close button, and TakeReward is its only
            // action.
            var go = Kit.Ui("DailyRewardPanel", null, 0, 0, 600, 400);
            var controller = go.Add<DailyRewardController>();
            controller.ScoreIncTextEffect = scoreIncTextEffect;
            Kit.Label("Text", go.transform, "Daily reward");
            Kit.Button("TakeReward", go.transform, "Take", controller.TakeReward);
            return go;
        }

        /// <summary>The panel of one unit: children by the names that UpgradePanel looks up.</summary>
        public static GameObject UnitUpgradePanel()
        {
            var go = Kit.Ui("UpgradePanel", null, 0, 0, 1200, 800);
            var panel = go.Add<UpgradePanel>();
            // Shown has no clip. Hide runs a 0.2 second clip whose DestroyPanel event sits at its
            // very end, so the panel goes away only after that clip. UpgradePanelState 0 and 1
            // select the two states.
            Kit.Animate(go, true,
                Kit.State("Shown", null, ("UpgradePanelState", 0)),
                Kit.State("Hide", Kit.Clip("Hide", 0.2f, false, (0.2f, "DestroyPanel")), ("UpgradePanelState", 1)));
            Kit.Picture("Image", go.transform);
            Kit.Label("Text", go.transform);
            // CloseButton and BackCloseButton get no click handler here, and BackCloseButton gets
            // no label text.
            Kit.Button("CloseButton", go.transform, "Close");
            Kit.Button("BackCloseButton", go.transform, null);
            var inner = Kit.Ui("Panel", go.transform);
            Kit.Label("UnitNameText", inner.transform);
            var unlock = Kit.Ui("UnlockPanel", inner.transform);
            Requirement(unlock, "UnlockPrice", "UnlockPriceText");
            Requirement(unlock, "UnlockLevel", "UnlockStarsText");
            Requirement(unlock, "UnlockMoneyLevel", "UnlockMoneyLevelText");
            Kit.Button("UnlockButton", unlock.transform, "Unlock");
            Kit.Button("OpenScoreIncButton", Kit.Ui("MoneyIncSpeedImage", unlock.transform).transform, "Potatoes");
            Kit.Ui("Content", Kit.Ui("Viewport", inner.transform).transform, 0, 0, 600, 0);
            // The row template is built with no parent and is only referenced by the panel, so it
            // is not one of the panel's children.
            panel.UpgradeParamPanelPref = UpgradeRow();
            return go;
        }

        /// <summary>A requirement blinks its warning when it is not met.</summary>
        private static void Requirement(GameObject unlockPanel, string name, string textName)
        {
            var go = Kit.Ui(name, unlockPanel.transform);
            go.Add<UnlockRequirenmentController>();
            Kit.Label(textName, go.transform);
            // The warning starts inactive, so nothing shows until the animator enters Blink, whose
            // clip turns it on.
            Kit.Label("Warning", go.transform, "!").gameObject.Inactive();
            // State 0 is Stay, a 0.1 second clip that keeps Warning hidden. State 1 is Blink, a
            // 0.5 second clip that shows Warning and raises UnlockRequirenmentStay at its end.
            Kit.Animate(go, true,
                Kit.State("Stay", Kit.Clip("Stay", 0.1f).Showing("Warning", false), ("State", 0)),
                Kit.State("Blink", Kit.Clip("Blink", 0.5f, false, (0.5f, "UnlockRequirenmentStay")).Showing("Warning", true), ("State", 1)));
        }

        private static GameObject UpgradeRow()
        {
            // Every label, picture and the upgrade button are handed to UpgradePanelItemModel
            // through its fields rather than only named.
            var go = Kit.Ui("UpgradeParamPanel", null, 0, 0, 600, 100);
            var row = go.Add<UpgradePanelItemModel>();
            row.Image = Kit.Picture("Image", go.transform);
            row.Name = Kit.Label("Name", go.transform);
            row.Description = Kit.Label("Description", go.transform);
            row.Params = Kit.Label("Params", go.transform);
            row.Price = Kit.Label("Price", go.transform);
            row.UpgradeButton = Kit.Button("UpgradeButton", go.transform, "Upgrade");
            // The UpgradeStrategyButton goes on the upgrade button's own object, not on the row
            // root.
            row.UpgradeButton.gameObject.Add<UpgradeStrategyButton>();
            row.MoneyIcon = Kit.Picture("MoneyIcon", go.transform);
            row.StarIcon = Kit.Picture("StarIcon", go.transform);
            row.Stars = Kit.Label("Stars", go.transform);
            return go;
        }

        /// <summary>The panel of a common upgrade or of the potato bags.</summary>
        public static GameObject CommonUpgradePanel(string upgradeName)
        {
            // Nothing is assigned to UpgradeCommonPanelScript here. The panel only carries named
            // children, and the one text filled in is the caller's upgrade name, which may be
            // empty.
            var go = Kit.Ui("CommonUpgradePanel", null, 0, 0, 800, 600);
            go.Add<UpgradeCommonPanelScript>();
            Kit.PanelAnimator(go, "CommonUpgradePanelAnimState", "ClosePanel");
            Kit.Label("UpgradeName", go.transform, upgradeName);
            Kit.Picture("UpgradeIcon", go.transform);
            Kit.Label("UpgradeDescription", go.transform);
            Kit.Label("ParamsValue", go.transform);
            Kit.Label("Price", go.transform);
            Kit.Picture("PriceImage", go.transform);
            Kit.Button("UpgradeButton", go.transform, "Buy");
            Kit.Button("CloseButton", go.transform, "Close");
            Kit.Button("BackCloseButton", go.transform, null);
            return go;
        }

        /// <summary>The money and stars counters (tags Money and Stars) and the UpgradeSceneController that refreshes them.</summary>
        public static MoneyController Counters(Canvas canvas)
        {
            // Money and stars each get their own MoneyController, but only one text field of each
            // is set: MoneyText on the money one, StarsText on the stars one.
            var money = Kit.Label("Money", canvas.transform).gameObject.Tagged("Money").Add<MoneyController>();
            money.MoneyText = money.GetComponent<Text>();
            var stars = Kit.Label("Stars", canvas.transform).gameObject.Tagged("Stars").Add<MoneyController>();
            stars.StarsText = stars.GetComponent<Text>();
            // The scene controller gets the same two Text objects and the canvas, not copies. The
            // money controller is what the caller gets back.
            var sceneController = Kit.Obj("UpgradeSceneController").Tagged("SceneController").Add<UpgradeSceneController>();
            sceneController.MoneyText = money.MoneyText;
            sceneController.StarsText = stars.StarsText;
            sceneController.Canvas = canvas;
            return money;
        }

        /// <summary>One button per player unit (tag UpgradeButton), the common upgrades and the potato bags.</summary>
        public static UpgradeCommonButton UpgradeButtons(Transform page, int[] maxMoneyByLevel)
        {
            // Each panel becomes a prefab once, and that one reference goes to every button. All
            // unit buttons share unitPanel, and the six common upgrades share commonPanel, which
            // is built with an empty upgrade name.
            var unitPanel = Engine.Prefab(UnitUpgradePanel);
            var commonPanel = Engine.Prefab(() => CommonUpgradePanel(""));
            // Buttons follow the order of Units.Player. Each click is a persistent call to
            // ShowUpgradePanel on the UpgradeUnitButton of the same object.
            foreach (var unit in Units.Player)
            {
                var go = Kit.Ui("Upgrade" + unit.name, page).Tagged("UpgradeButton");
                go.Add<Image>();
                var button = go.Add<Button>();
                var upgradeButton = go.Add<UpgradeUnitButton>();
                upgradeButton.Unit = unit;
                upgradeButton.UpgradePanel = unitPanel;
                button.onClick.AddPersistentListener((UnityAction)upgradeButton.ShowUpgradePanel);
                Kit.Label("Text", go.transform, unit.name);
            }
            // The numbers are start price and max level, e.g. 600 and 8 for the deceleration
            // effect. Only the score increase strategy gets the per-level money caps, and its
            // button is the method's return value.
            var scoreIncrease = Common<ScoreIncreaseUpgradeStrategy>(page, "ScoreIncrease", 300, 10, commonPanel);
            scoreIncrease.GetComponent<ScoreIncreaseUpgradeStrategy>().MaxMoneyByLevel = maxMoneyByLevel;
            Common<VillageHealthUpgradeStrategy>(page, "VillageHealth", 300, 10, commonPanel);
            Common<MoneyByKillUpgradeStrategy>(page, "MoneyByKill", 450, 10, commonPanel);
            Common<DecelerationAreaEffectUpgradeStrategy>(page, "DecelerationAreaEffect", 600, 8, commonPanel);
            Common<PlayerRageAreaEffectUpgradeStrategy>(page, "PlayerRageAreaEffect", 600, 10, commonPanel);
            Common<DiscordAreaEffectUpgradeStrategy>(page, "DiscordAreaEffect", 900, 10, commonPanel);
            // The bags get their own prefab named Potato bags rather than sharing commonPanel.
            var bags = Kit.Ui("BuyPotatoes", page);
            bags.Add<Image>();
            bags.Add<Button>();
            // BuyPotatnoButton sets no UpgradeName: the bags' panel carries its name.
            bags.Add<BuyPotatnoButton>().UpgradePanel = Engine.Prefab(() => CommonUpgradePanel("Potato bags"));
            Kit.Label("Text", bags.transform, "Potato bags");
            return scoreIncrease;
        }

        /// <summary>
        /// Puts Image, Button, the strategy T and UpgradeCommonButton on one object. The
        /// description keys are built from the name: ScoreIncrease gives ScoreIncreaseDescription
        /// and ScoreIncreaseMaxLevelDescription, and both keys exist in LocalizationProvider.
        /// </summary>
        private static UpgradeCommonButton Common<T>(Transform page, string name, int startPrice, int maxLevel, GameObject panel) where T : CommonUpgradeStrategyBase
        {
            var go = Kit.Ui(name, page);
            go.Add<Image>();
            go.Add<Button>();
            var strategy = go.Add<T>();
            strategy.Name = name;
            strategy.Description = name + "Description";
            strategy.MaxLevelDescription = name + "MaxLevelDescription";
            strategy.StartPrice = startPrice;
            strategy.MaxLevel = maxLevel;
            var button = go.Add<UpgradeCommonButton>();
            button.UpgradePanel = panel;
            Kit.Label("Text", go.transform, name);
            return button;
        }
    }
}
