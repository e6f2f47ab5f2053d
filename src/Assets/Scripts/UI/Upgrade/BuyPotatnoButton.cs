/*
 * Opens a purchase panel for bags of potatoes and buys them with saved money. A click creates the
 * panel under the upgrade scene canvas, wires its close and buy buttons, and fills the price and
 * count text from repository values. The shared menu flag UpgradePanelOpened stops a second panel
 * from opening, and the panel's own script clears it. A purchase takes the price from saved money,
 * raises the stored bag count up to the cap, and refreshes the panel and the scene's money
 * display.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Repository;

namespace Assets.Scripts.UI.Upgrade
{
    public class BuyPotatnoButton : MonoBehaviour
    {
        public GameObject UpgradePanel;

        /// <summary>
        /// Bag prices are keyed by the score-increase level from the repository, not by the bag
        /// count. Keys run from 0 to 10, so any other level throws on lookup.
        /// </summary>
        public static Dictionary<int, int> PotatoBagPriceByLevel = new Dictionary<int, int>()
        {
            {0, 100}, {1, 200}, {2, 300}, {3, 500}, {4, 800}, {5, 1500}, {6, 3000}, {7, 5000}, {8, 10000}, {9, 20000}, {10, 30000}
        };

        /// <summary>
        /// Gives the number shown in the bag description, keyed by the same level as the price
        /// table.
        /// </summary>
        public static Dictionary<int, int> PotatoBagCountByLevel = new Dictionary<int, int>()
        {
            {0, 10}, {1, 20}, {2, 30}, {3, 45}, {4, 60}, {5, 80}, {6, 120}, {7, 180}, {8, 280}, {9, 400}, {10, 600}
        };

        private UpgradeSceneController _upgradeSceneController;
        private Transform _price;
        private Transform _paramsValue;
        private GameObject _upgradePanel;
        private UpgradeCommonPanelScript _upgradePanelScript;
        private IMenuSwithcer _menuSwithcer;
        private Transform _button;
        private IMenu _menu;

        /// <summary>
        /// Cap on bags that can be bought.
        /// </summary>
        private const int  _maxCount = 2;

        /// <summary>
        /// When there is no menu switcher or no object tagged "Menu", multiplayer stubs stand in,
        /// so both fields are filled before any click.
        /// </summary>
        private void Awake()
        {
            _menuSwithcer = MenuSwithcer.GetInstance();
            if (_menuSwithcer == null)
            {
                _menuSwithcer = new MultipalerMenuSwithcerStub();
            }
            var menugo = GameObject.FindGameObjectsWithTag("Menu").FirstOrDefault();
            if (menugo != null)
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
            _upgradeSceneController = UpgradeSceneController.GetInstance();

            transform.GetComponent<Button>().onClick.AddListener(ShowUpgradePanel);
        }

        void Update()
        {
            // The null check keeps Escape inactive until a panel has been opened. Once the panel
            // object is destroyed, Unity's null comparison turns the check off again.
            if (Input.GetKeyDown(KeyCode.Escape) && _upgradePanelScript != null)
            {
                ClosePanel();
            }
        }

        public void ShowUpgradePanel()
        {
            // Refuses to open while the switcher forbids it or while another upgrade panel is
            // still up.
            if(!_menuSwithcer.CanSwitchStateToUpgradePanel() || _menu.UpgradePanelOpened)
            {
                return;
            }
            _menu.UpgradePanelOpened = true;
            _menuSwithcer.SwitchStateToUpgradePanel();

            _upgradePanel = Instantiate(UpgradePanel, _upgradeSceneController.Canvas.transform, false);
            _upgradePanelScript = _upgradePanel.GetComponent<UpgradeCommonPanelScript>();

            _price = GameObjectHelper.GetChildByName(_upgradePanel, "Price");
            _paramsValue = GameObjectHelper.GetChildByName(_upgradePanel, "ParamsValue");

            GameObjectHelper.GetChildByName(_upgradePanel, "BackCloseButton").GetComponent<Button>().onClick.AddListener(ClosePanel);
            GameObjectHelper.GetChildByName(_upgradePanel, "CloseButton").GetComponent<Button>().onClick.AddListener(ClosePanel);

            // At the cap, the buy button is disabled and gets no listener. Each open creates a
            // fresh panel, so listeners never pile up.
            var level = Repository.Repository.GetCountBagOfPotatoes(); 
            _button = GameObjectHelper.GetChildByName(_upgradePanel, "UpgradeButton");
            if (level < _maxCount) _button.GetComponent<Button>().onClick.AddListener(ExecuteUpgradeIfCan);
            else _button.GetComponent<Button>().interactable = false;
            UpdateLevelAndPrice();
        }

        private void ClosePanel()
        {
            _upgradePanelScript.HidePanel();
        }

        private void UpdateLevelAndPrice()
        {
            var level = Repository.Repository.GetCountBagOfPotatoes();
            var potatoBagLevel = Repository.Repository.GetScoreIncreaseLevel();
            _price.GetComponent<Text>().text = PotatoBagPriceByLevel[potatoBagLevel].ToString();
            _paramsValue.GetComponent<Text>().text = string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.CountBagOfPotatoes), "<color=green>" + level + "</color>", "<color=teal>" + _maxCount + "</color>");

            var upgradeDescription = GameObjectHelper.GetChildByName(_upgradePanel, "UpgradeDescription").GetComponent<Text>();
            upgradeDescription.text = string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.BagOfPotatoesDescription), "<color=green>" + PotatoBagCountByLevel[potatoBagLevel] + "</color>");
        }

        private void ExecuteUpgradeIfCan()
        {
            var money = Repository.Repository.GetMoney();
            var potatoLevel = Repository.Repository.GetScoreIncreaseLevel();
            var price = PotatoBagPriceByLevel[potatoLevel];
            // Money is checked before the cap. With too little money the market opens instead: for
            // example, 150 money against a level-1 price of 200.
            if (money < price)
            {
                _upgradeSceneController.ShowMarket();
                return;
            }
            var level = Repository.Repository.GetCountBagOfPotatoes();
            // Example: with 250 money, score-increase level 1 and a count of 0, the price of 200
            // leaves 50 saved and sets the count to 1.
            if (level < _maxCount)
            {
                level++;
                Repository.Repository.SaveMoney(money - price);
                Repository.Repository.SetCountBagOfPotatoes(level);
                UpdateLevelAndPrice();
                _upgradeSceneController.UpdateMoney();
            }

            // If this purchase reaches the cap, the button is disabled at once, without reopening
            // the panel.
            if (level >= _maxCount)
            {
                _button.GetComponent<Button>().interactable = false;
            }
        }
    }
}
