/*
 * Drives the per-unit upgrade panel. UpgradeUnitButton instantiates it, sets Unit and UnitPrefab,
 * and then calls InitPannels. InitPannels fills the header and the stats text, then either shows
 * the unlock requirements or builds one row per upgrade strategy of the unit. Each row's
 * UpgradeStrategyButton gets delegates back into this panel, and the row's own SetUnit and
 * UpdateUi delegates are kept in two lists, so UpdateUi can refresh every row from the current
 * Unit. Closing switches the menu state and sets the animator state to 1, and DestroyPanel clears
 * the menu's UpgradePanelOpened flag.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.GameObjects;
using Assets.Scripts.UnitUpgradeStrategies.UnitUpgradeStrategies;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Repository;

namespace Assets.Scripts.UI.Upgrade
{
    public class UpgradePanel : MonoBehaviour
    {
        /// <summary>
        /// Name of the animator integer parameter; Awake sets it to 0 and CloseUpgradePanel sets it
        /// to 1.
        /// </summary>
        private static readonly string UpgradePanelState = "UpgradePanelState";

        private Animator _animator;
        private Transform _panel;
        private Transform _countainer;
        private IMenuSwithcer _menuSwithcer;
        private Text _unitParams;
        private IMenu _menu;
        private Transform _unlockPanel;

        /// <summary>
        /// One instantiated row per upgrade strategy, added by FillUnitUpgrades.
        /// </summary>
        private List<GameObject> _upgradePanels;

        /// <summary>
        /// Each row's UpdateUi, registered by InitUpgradePanelItem; UpdateUi calls these after the
        /// per-row SetUnit delegates in _updateUnitActions, so rows redraw with the new Unit.
        /// </summary>
        private List<Action> _upgradeActions;
        private List<Action<Unit>> _updateUnitActions;
        private UpgradeSceneController _upgradeSceneController;
        /// <summary>
        /// Set by CloseUpgradePanelAndOpenScoreIncPanel; DestroyPanel reads it to decide whether to
        /// open the score-increase panel.
        /// </summary>
        private bool _openScoreIncPanelOnDestroy;

        /// <summary>
        /// UpgradeUnitButton assigns its ShowUpgradePanel here.
        /// </summary>
        public Action OpenPanelAction;
        /// <summary>
        /// Replaced through SetUnit, both by UpgradeUnitButton before InitPannels and by each row's
        /// button after an upgrade click.
        /// </summary>
        public Unit Unit;
        public GameObject UnitPrefab;
        public GameObject UpgradeParamPanelPref;

        /// <summary>
        /// The action lists are created here rather than in InitPannels because UpdateUi, called
        /// inside InitPannels, iterates them before any row exists.
        /// </summary>
        private void Awake()
        {
            _animator = GetComponent<Animator>();
            _animator.SetInteger(UpgradePanelState, 0);

            // Falls back to MultipalerMenuSwithcerStub when GetInstance returns null, so
            // CloseUpgradePanel always has a switcher to call.
            _menuSwithcer = MenuSwithcer.GetInstance();

            if (_menuSwithcer == null)
            {
                _menuSwithcer = new MultipalerMenuSwithcerStub();
            }

            // Uses the Menu component of the object tagged "Menu", else the MultiplaerMenuStub
            // instance; DestroyPanel calls into whichever was chosen.
            var menu = GameObject.FindGameObjectWithTag("Menu");
            if (menu != null)
            {
                _menu = menu.GetComponent<global::Assets.Scripts.UI.Menu>();
            }
            else
            {
                _menu = MultiplaerMenuStub.GetInstance();
            }

            _upgradeActions = new List<Action>();
            _updateUnitActions = new List<Action<Unit>>();
        }

        /// <summary>
        /// Escape closes the panel the same way as either close button.
        /// </summary>
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                CloseUpgradePanel();
            }
        }

        /// <summary>
        /// Must run after Unit is set, because it reads Unit.ButtonImage, DisplayName and Name.
        /// Children are found by name, so renaming them in the prefab breaks these lookups.
        /// </summary>
        public void InitPannels()
        {
            var img = GameObjectHelper.GetChildByName(transform, "Image").GetComponent<Image>();
            _unitParams = GameObjectHelper.GetChildByName(transform, "Text").GetComponent<Text>();
            img.sprite = Unit.ButtonImage;

            var closeButton = GameObjectHelper.GetChildByName(transform, "CloseButton");
            closeButton.GetComponent<Button>().onClick.AddListener(CloseUpgradePanel);

            var closeBackButton = GameObjectHelper.GetChildByName(transform, "BackCloseButton");
            closeBackButton.GetComponent<Button>().onClick.AddListener(CloseUpgradePanel);

            // Runs before any rows exist, so here it only fills the stats text; _unitParams has to
            // be found first.
            UpdateUi();

            // Must exist before FillUnitUpgrades adds rows to it.
            _upgradePanels = new List<GameObject>();

            _upgradeSceneController = UpgradeSceneController.GetInstance();

            _panel = GameObjectHelper.GetChildByName(transform, "Panel");
            _unlockPanel = GameObjectHelper.GetChildByName(_panel, "UnlockPanel");

            _countainer = GameObjectHelper.GetChildByName(GameObjectHelper.GetChildByName(_panel, "Viewport"),
                "Content");

            GameObjectHelper.GetChildByName(_panel, "UnitNameText").GetComponent<Text>().text =
                LocalizationProvider.GetLocalization(Unit.DisplayName);

            // A locked unit gets the unlock panel with three requirements instead of upgrade rows;
            // UnlockUnitClick builds the rows later, once every requirement is met.
            if (Repository.Repository.IsUnitUnlocked(Unit.Name))
            {
                HideUnlockPanel();
                FillUnitUpgrades();
            }
            else
            {
                int maxLevel = Repository.Repository.GetMaxLevel(StaticParams.SelectedSide);
                int scoreIncreaseLevel = Repository.Repository.GetScoreIncreaseLevel();
                int money = _upgradeSceneController.GetMoney();
                int stars = _upgradeSceneController.GetStars();
                var unlockPriceText = GameObjectHelper.GetChildByName(
                    GameObjectHelper.GetChildByName(_unlockPanel, "UnlockPrice"), "UnlockPriceText").GetComponent<Text>();
                var unlockStarsText = GameObjectHelper.GetChildByName(
                    GameObjectHelper.GetChildByName(_unlockPanel, "UnlockLevel"), "UnlockStarsText").GetComponent<Text>();
                var unlockLevelText = GameObjectHelper.GetChildByName(
                    GameObjectHelper.GetChildByName(_unlockPanel, "UnlockMoneyLevel"), "UnlockMoneyLevelText").GetComponent<Text>();

                unlockPriceText.supportRichText = true;
                unlockStarsText.supportRichText = true;
                unlockLevelText.supportRichText = true;

                // Each line shows the requirement in maroon, followed by the player's current
                // amount in green; for example, price 500 with 320 money reads "500 (320)".
                unlockPriceText.text = string.Format("<color=maroon>{0}</color> <color=green>({1})</color>", Unit.UnlockPrice, money);
                unlockStarsText.text = string.Format("<color=maroon>{0}</color> <color=green>({1})</color>", Unit.UnlockStarsPrice, stars);
                unlockLevelText.text = string.Format("<color=maroon>{0}</color> <color=green>({1})</color>", Unit.ScoreUnlockLevel, scoreIncreaseLevel);
                
                var unlockButton = GameObjectHelper.GetChildByName(_unlockPanel, "UnlockButton").GetComponent<Button>();

                unlockButton.onClick.AddListener(UnlockUnitClick);

                var scoreIncButton = GameObjectHelper.GetChildByName(
                    GameObjectHelper.GetChildByName(_unlockPanel, "MoneyIncSpeedImage"), "OpenScoreIncButton");

                scoreIncButton.GetComponent<Button>().onClick.AddListener(CloseUpgradePanelAndOpenScoreIncPanel);
            }
        }

        /// <summary>
        /// Handler of the unlock panel's OpenScoreIncButton.
        /// </summary>
        private void CloseUpgradePanelAndOpenScoreIncPanel()
        {
            CloseUpgradePanel();
            // The ScoreIncrease panel opens in DestroyPanel, once this one has freed the menu.
            _openScoreIncPanelOnDestroy = true;
        }

        /// <summary>
        /// Lays rows out top-down in the scroll Content and initialises each strategy with the
        /// saved level for this unit before building its row.
        /// </summary>
        private void FillUnitUpgrades()
        {
            var strategies = Unit.UpgradeStrategies;
            var panelHeight = UpgradeParamPanelPref.GetComponent<RectTransform>().rect.height;
            float margin = 0.05f;
            var heightWithMargin = panelHeight * (1 + margin);
            float firstPosY = -panelHeight * margin;
            Vector2 pos = new Vector2(0, firstPosY);
            var countainerRectTransform = _countainer.GetComponent<RectTransform>();

            // Height covers every row plus a 5% gap above each and one more gap below the last;
            // with a 100-unit row and 3 strategies this is 105*3 + 5 = 320.
            countainerRectTransform.sizeDelta =
                new Vector2(countainerRectTransform.sizeDelta.x, heightWithMargin * strategies.Length + panelHeight * margin);

            foreach (var st in strategies)
            {
                st.Init(Repository.Repository.GetUpgradeUnitLevel(Unit.Name, st.Name), Unit);
                var unitPanel = Instantiate(UpgradeParamPanelPref, pos, new Quaternion());
                // Y is forced to firstPosY; because SetParent passes false, these values then
                // become the local position inside the container.
                unitPanel.transform.position = new Vector3(unitPanel.transform.position.x, firstPosY, unitPanel.transform.position.z);
                unitPanel.transform.SetParent(_countainer, false);
                _upgradePanels.Add(unitPanel);
                InitUpgradePanelItem(unitPanel, GetUpgradePanelItemModel(unitPanel), st, Unit);
                // The next row starts one row plus one gap lower; with height 100 the rows sit at
                // -5, -110 and -215.
                firstPosY -= heightWithMargin;
            }

            // Refreshes the money and stars texts.
            _upgradeSceneController.UpdateMoney();
        }

        /// <summary>
        /// Rebuilds the stats text, then pushes the current Unit to every row before any row
        /// redraws, so each row draws from the new Unit. Runs from InitPannels and, through
        /// UpdateMainPanelUiAction, after each upgrade click.
        /// </summary>
        private void UpdateUi()
        {
            _unitParams.supportRichText = true;
            _unitParams.text = GetUnitParamsDescription();

            foreach (var updateUnitAction in _updateUnitActions)
            {
                updateUnitAction(Unit);
            }

            foreach (var upgradeAction in _upgradeActions)
            {
                upgradeAction();
            }
        }

        /// <summary>
        /// Health and armour come first. A Healer then shows healing per kick time, while any other
        /// unit shows meat and armour damage per kick time, each scaled by its coefficient.
        /// Regeneration is shown only when it is non-zero, followed by cooldown divided by
        /// StaticParams.FightTimeScale and the price. Values are rounded to two decimals; for
        /// example, damage 10, MeatDamageKoef 1.5 and kick time 2 show 7.5.
        /// </summary>
        private string GetUnitParamsDescription()
        {
            return string.Format("{0}: <color=green>" + HideParamsIfNeed(Math.Round(Unit.Health, 2).ToString()) + "</color>\n", LocalizationProvider.GetLocalization(LocalizationConstants.Health)) +
                string.Format("{0}: <color=green>" + HideParamsIfNeed(Unit.Armor == 0 ? "0" : Math.Round(Unit.Armor, 2).ToString()) + "</color>\n", LocalizationProvider.GetLocalization(LocalizationConstants.Armor)) +
                ((Unit is Healer)
                    ? LocalizationProvider.GetLocalization(LocalizationConstants.Healing) + ": <color=green>" + HideParamsIfNeed(Math.Round(Unit.GetDamageInfo() / Unit.GetKickRealTime(), 2).ToString()) + "</color>\n"
                    : LocalizationProvider.GetLocalization(LocalizationConstants.DamageMeat) + ": <color=green>" + HideParamsIfNeed(Math.Round(Unit.GetDamageInfo() * Unit.MeatDamageKoef / Unit.GetKickRealTime(), 2).ToString()) + "</color>\n" +
                                  LocalizationProvider.GetLocalization(LocalizationConstants.DamageArmor) + ": <color=green>" + HideParamsIfNeed(Math.Round(Unit.GetDamageInfo() * Unit.ArmorDamageKoef / Unit.GetKickRealTime(), 2).ToString()) + "</color>\n") +
                (Unit.Regeneration == default(float) ? string.Empty : LocalizationProvider.GetLocalization(LocalizationConstants.Regeneration) + ": <color=green>" +  HideParamsIfNeed(Math.Round(Unit.Regeneration, 2).ToString()) + "</color>\n") +
                    string.Format("\nCooldown: <color=teal>" + HideParamsIfNeed(Math.Round((Unit.CooldownTime / StaticParams.FightTimeScale), 2).ToString()) + "</color>\n") + string.Format("{0}: <color=teal>" + HideParamsIfNeed(Unit.Price.ToString()) + "</color>\n", LocalizationProvider.GetLocalization(LocalizationConstants.Price));
        }

        /// <summary>
        /// Returns the string as given; every value in GetUnitParamsDescription passes through
        /// here.
        /// </summary>
        private string HideParamsIfNeed(string str)
        {
            return str;
        }

        private void HideUnlockPanel()
        {
            _unlockPanel.transform.gameObject.SetActive(false);
        }

        /// <summary>
        /// Each unmet requirement sets State 1 on its own animator, and a money shortfall also
        /// opens the market; several of these can fire on one click.
        /// </summary>
        private void UnlockUnitClick()
        {
            int money = _upgradeSceneController.GetMoney();
            int stars = _upgradeSceneController.GetStars();
            int scoreIncrease = Repository.Repository.GetScoreIncreaseLevel();

            if (stars < Unit.UnlockStarsPrice)
            {
                GameObjectHelper.GetChildByName(_unlockPanel, "UnlockLevel").GetComponent<Animator>().SetInteger("State", 1);
            }

            if (Unit.ScoreUnlockLevel > scoreIncrease)
            {
                GameObjectHelper.GetChildByName(_unlockPanel, "UnlockMoneyLevel").GetComponent<Animator>().SetInteger("State", 1);
            }

            if (money < Unit.UnlockPrice)
            {
                GameObjectHelper.GetChildByName(_unlockPanel, "UnlockPrice").GetComponent<Animator>().SetInteger("State", 1);
                _upgradeSceneController.ShowMarket();
            }

            // Only when all three requirements hold are both currencies charged, the unlock saved
            // and the rows built. For example, price 500 with 600 money, star price 3 with 3
            // stars, and level 2 with level 2 passes and leaves 100 money and 0 stars.
            if (money >= Unit.UnlockPrice && stars >= Unit.UnlockStarsPrice && Unit.ScoreUnlockLevel <= scoreIncrease)
            {
                Repository.Repository.SaveMoney(money - Unit.UnlockPrice);
                Repository.Repository.SaveStars(stars - Unit.UnlockStarsPrice);
                Repository.Repository.SaveUpgrade(Unit);
                _upgradeSceneController.UpdateMoney();
                HideUnlockPanel();
                FillUnitUpgrades();
            }
        }

        /// <summary>
        /// Only switches the menu state and starts the close animation; the object stays alive
        /// until DestroyPanel.
        /// </summary>
        private void CloseUpgradePanel()
        {
            _menuSwithcer.SwitchStateToUpgradePage();
            _animator.SetInteger(UpgradePanelState, 1);
        }

        /// <summary>
        /// Clearing UpgradePanelOpened lets UpgradeUnitButton.ShowUpgradePanel open another panel.
        /// Unity defers Destroy to the end of the frame, so the score-increase call below still
        /// runs.
        /// </summary>
        public void DestroyPanel()
        {
            _menu.UpgradePanelOpened = false;
            Destroy(transform.gameObject);
            if (_openScoreIncPanelOnDestroy)
            {
                _menu.ShowScoreIncUpgradePanel();
            }
        }

        /// <summary>
        /// Wires one row. The model gets the strategy and unit and draws itself, the row's button
        /// gets the prefab, the strategy and both sets of delegates, and the row's delegates are
        /// registered for later UpdateUi calls.
        /// </summary>
        private void InitUpgradePanelItem(GameObject panelItemModel,
            UpgradePanelItemModel upgradePanelItemModel, UnitUpgradeStrategyBase unitUpgradeStrategy, Unit unit)
        {
            var upgradeStrategyButton =
                GameObjectHelper.GetChildByName(panelItemModel, "UpgradeButton").GetComponent<UpgradeStrategyButton>();
            upgradePanelItemModel.UnitUpgradeStrategy = unitUpgradeStrategy;
            upgradePanelItemModel.SetUnit(unit);
            upgradePanelItemModel.UpdateUi();
            // The button builds a new unit from this prefab after each upgrade click.
            upgradeStrategyButton.Unit = UnitPrefab;
            upgradeStrategyButton.Strategy = unitUpgradeStrategy;
            upgradeStrategyButton.SetUnitAction = upgradePanelItemModel.SetUnit;
            upgradeStrategyButton.UpdateUiAction = upgradePanelItemModel.UpdateUi;
            upgradeStrategyButton.SetUnitForMainPanelAction = SetUnit;
            upgradeStrategyButton.UpdateMainPanelUiAction = UpdateUi;
            _upgradeActions.Add(upgradePanelItemModel.UpdateUi);
            _updateUnitActions.Add(upgradePanelItemModel.SetUnit);
        }

        private UpgradePanelItemModel GetUpgradePanelItemModel(GameObject upgradePanel)
        {
            return upgradePanel.GetComponent<UpgradePanelItemModel>();
        }

        /// <summary>
        /// Only replaces the reference; callers follow it with UpdateUi or InitPannels to redraw.
        /// </summary>
        public void SetUnit(Unit unit)
        {
            Unit = unit;
        }
    }
}
