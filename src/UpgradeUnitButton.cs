/*
 * Button for one unit on the upgrade screen. It shows the unit's image, enables itself only for
 * unlocked units, and opens an UpgradePanel. Opening is gated by the menu switcher and by the
 * menu's UpgradePanelOpened flag, which UpgradePanel.DestroyPanel clears again.
 */
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.GameObjects;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Upgrade;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Repository;

public class UpgradeUnitButton : MonoBehaviour
{
    public GameObject Unit;

    public GameObject UpgradePanel;
    private UpgradeSceneController _upgradeSceneController;
    private IMenuSwithcer _menuSwithcer;

    private IMenu _menu;

    /// <summary>
    /// Same fallbacks as UpgradePanel: the stub switcher when GetInstance returns null, and the
    /// stub menu when no object is tagged "Menu".
    /// </summary>
    private void Awake()
    {
        _menuSwithcer = MenuSwithcer.GetInstance();

        if (_menuSwithcer == null)
        {
            _menuSwithcer = new MultipalerMenuSwithcerStub ();
        }

        var menu = GameObject.FindGameObjectsWithTag("Menu").FirstOrDefault();
        if (menu != null)
        {
            _menu = menu.GetComponent<global::Assets.Scripts.UI.Menu>();
        }
        else
        {
            _menu = MultiplaerMenuStub.GetInstance();
        }
    }

    // Use this for initialization
    void Start()
    {
        var unit = Unit.GetComponent<Unit>();
        transform.gameObject.GetComponent<Image>().overrideSprite = unit.ButtonImage;
        _upgradeSceneController = UpgradeSceneController.GetInstance();
    }

    /// <summary>
    /// Enables the button only when Repository reports the unit as unlocked.
    /// </summary>
    public void UpdateInteractible()
    {
        var unit = Unit.GetComponent<Unit>();
        GetComponent<Button>().interactable = Repository.IsUnitUnlocked(unit.Name);
    }

    /// <summary>
    /// Does nothing while a panel is open or the switcher refuses, and otherwise marks a panel as
    /// open before building it. The unit is created from the prefab and given fight params, then
    /// becomes both the panel's Unit and the controller's SelectedUnit. InitPannels comes last
    /// because it reads Unit.
    /// </summary>
    public void ShowUpgradePanel()
    {
        if(!_menuSwithcer.CanSwitchStateToUpgradePanel() || _menu.UpgradePanelOpened)
            return;

        _menu.UpgradePanelOpened = true;
        _menuSwithcer.SwitchStateToUpgradePanel();

        var upgradePanel = Instantiate(UpgradePanel);
        // Passing false keeps the prefab's layout values relative to the canvas.
        upgradePanel.transform.SetParent(_upgradeSceneController.Canvas.transform, false);
        var panel = upgradePanel.GetComponent<global::Assets.Scripts.UI.Upgrade.UpgradePanel>();

        var unit = UnitCreator.CreateUnitForUpgradePanel(Unit);

        unit.InitFightParams();
        panel.SetUnit(unit);
        panel.UnitPrefab = Unit;
        _upgradeSceneController.SelectedUnit = unit;
        panel.OpenPanelAction = ShowUpgradePanel;
        panel.InitPannels();
    }
}
