/*
 * A button for a generic upgrade whose rules come from a CommonUpgradeStrategyBase on the same
 * object: its image, name, description, level, price and the upgrade itself. A click opens an
 * instance of UpgradePanel under the upgrade scene canvas and fills it from the strategy. It does
 * nothing if the switcher forbids it or another panel is open. The buy button asks the strategy
 * about money and level, upgrades, then rewrites the texts, level, price and the scene's money.
 */
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Upgrade
{
    public class UpgradeCommonButton : MonoBehaviour
    {
        public GameObject UpgradePanel;

        private UpgradeSceneController _upgradeSceneController;
        private CommonUpgradeStrategyBase _upgradeStrategy;
        private Transform _price;
        private Transform _priceImage;
        private Transform _paramsValue;
        private GameObject _upgradePanel;
        private UpgradeCommonPanelScript _upgradePanelScript;
        private IMenuSwithcer _menuSwithcer;
        private IMenu _menu;

        /// <summary>
        /// Stubs replace a missing switcher or a missing "Menu" object, so both fields are set
        /// before Start and the click handler use them.
        /// </summary>
        private void Awake()
        {
            _menuSwithcer = MenuSwithcer.GetInstance();
            if (_menuSwithcer == null)
            {
                _menuSwithcer = new MultipalerMenuSwithcerStub();
            }
            var menugo = GameObject.FindGameObjectsWithTag("Menu").FirstOrDefault();
            if(menugo != null)
            {
                _menu = menugo.GetComponent<Menu>();
            }
            else
            {
                _menu = MultiplaerMenuStub.GetInstance();
            }
        }

        private void Start()
        {
            // The strategy is fetched once here and used by every later method, so it must sit on
            // the same object as this button.
            _upgradeStrategy = transform.GetComponent<CommonUpgradeStrategyBase>();
            transform.gameObject.GetComponent<Image>().overrideSprite = _upgradeStrategy.Image;
            _upgradeSceneController = UpgradeSceneController.GetInstance();

            transform.GetComponent<Button>().onClick.AddListener(ShowUpgradePanel);
        }

        void Update()
        {
            // Escape closes only a panel opened from this button. Once that panel is destroyed,
            // Unity's null comparison turns this off again.
            if (Input.GetKeyDown(KeyCode.Escape) && _upgradePanelScript != null)
            {
                ClosePanel();
            }
        }

        public void ShowUpgradePanel()
        {
            if (!_menuSwithcer.CanSwitchStateToUpgradePanel() || _menu.UpgradePanelOpened)
            {
                return;
            }
            _menu.UpgradePanelOpened = true;
            _menuSwithcer.SwitchStateToUpgradePanel();

            _upgradePanel = Instantiate(UpgradePanel, _upgradeSceneController.Canvas.transform, false);
            _upgradePanelScript = _upgradePanel.GetComponent<UpgradeCommonPanelScript>();

            _price = GameObjectHelper.GetChildByName(_upgradePanel, "Price");
            _priceImage = GameObjectHelper.GetChildByName(_upgradePanel, "PriceImage");
            _paramsValue = GameObjectHelper.GetChildByName(_upgradePanel, "ParamsValue");

            GameObjectHelper.GetChildByName(_upgradePanel, "UpgradeIcon").GetComponent<Image>().overrideSprite = _upgradeStrategy.Image;
            UpdateTexts();

            GameObjectHelper.GetChildByName(_upgradePanel, "BackCloseButton").GetComponent<Button>().onClick.AddListener(ClosePanel);
            GameObjectHelper.GetChildByName(_upgradePanel, "CloseButton").GetComponent<Button>().onClick.AddListener(ClosePanel);

            var level = _upgradeStrategy.GetCurrentLevel(); 
            var button = GameObjectHelper.GetChildByName(_upgradePanel, "UpgradeButton");
            // At MaxLevel, the buy button is disabled and gets no listener. Each open makes a new
            // panel, so listeners are never duplicated.
            if (level < _upgradeStrategy.MaxLevel) button.GetComponent<Button>().onClick.AddListener(ExecuteUpgradeIfCan);
            else button.GetComponent<Button>().interactable = false;
            UpdateLevelAndPrice();
        }

        private void UpdateTexts()
        {
            var upgradeName = GameObjectHelper.GetChildByName(_upgradePanel, "UpgradeName").GetComponent<Text>();
            upgradeName.text = LocalizationProvider.GetLocalization(_upgradeStrategy.Name);

            var upgradeDescription = GameObjectHelper.GetChildByName(_upgradePanel, "UpgradeDescription").GetComponent<Text>();
            upgradeDescription.text = _upgradeStrategy.GetDescription();
        }

        private void ClosePanel()
        {
            _upgradePanelScript.HidePanel();
        }

        private void UpdateLevelAndPrice()
        {
            // Below MaxLevel the strategy's price is shown. At MaxLevel the price image is hidden
            // and the price text is blanked, so a maxed upgrade shows only its level.
            if (_upgradeStrategy.GetCurrentLevel() < _upgradeStrategy.MaxLevel)
            {
                _price.GetComponent<Text>().text = _upgradeStrategy.GetUpgradePrice().ToString();
            }
            else
            {
                _priceImage.gameObject.SetActive(false);
                _price.GetComponent<Text>().text = string.Empty;
            }
            // Fills the two slots of the localized LevelOf pattern with the current and maximum
            // level, for example 2 and 5.
            _paramsValue.GetComponent<Text>().text = string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), _upgradeStrategy.GetCurrentLevel(), _upgradeStrategy.MaxLevel);
        }

        private void ExecuteUpgradeIfCan()
        {
            // Money is checked before the level, so a shortfall always opens the market.
            if (!_upgradeStrategy.IsEnoughMoney())
            {
                _upgradeSceneController.ShowMarket();
                return;
            }

            if (_upgradeStrategy.IsNotMaxLevel())
            {
                _upgradeStrategy.Upgrade();
                // The description is rebuilt because the strategy is read again after the upgrade.
                UpdateTexts();
                UpdateLevelAndPrice();
                _upgradeSceneController.UpdateMoney();
            }
        }
    }
}
