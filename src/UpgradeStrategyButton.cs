/*
 * Row button that buys one upgrade. A click charges and applies the strategy through
 * UpgradeSceneController, creates a new unit from the prefab, hands it to the main panel, and
 * redraws both the main panel and this row. UpgradePanel.InitUpgradePanelItem fills the fields and
 * delegates it uses.
 */
using System;
using Assets.Scripts.GameObjects;
using Assets.Scripts.UnitUpgradeStrategies.UnitUpgradeStrategies;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeStrategyButton : MonoBehaviour
{
    private UpgradeSceneController _upgradeSceneController;

    public UnitUpgradeStrategyBase Strategy { get; set; }

    public Action UpdateMainPanelUiAction;
    public Action<Unit> SetUnitForMainPanelAction;
    public Action<Unit> SetUnitAction;
    public Action UpdateUiAction;
    public Action UpdateUI;

    public GameObject Unit;
    private UpgradePanelItemModel _upgradePanelItemModel;

    // Use this for initialization
    public void Start()
    {
        _upgradeSceneController = UpgradeSceneController.GetInstance();
        GetComponent<Button>().onClick.AddListener(OnButtonClick);
        _upgradePanelItemModel = transform.parent.GetComponent<UpgradePanelItemModel>();
    }

    /// <summary>
    /// Runs the unit rebuild and both redraws even when ExecuteUpgrade refused the purchase;
    /// SetUnitForMainPanelAction, UpdateMainPanelUiAction and UpdateUiAction must all be set.
    /// </summary>
    public void OnButtonClick()
    {
        _upgradeSceneController.ExecuteUpgrade(Strategy);
        Unit unit = UnitCreator.CreateUnitForUpgradePanel(Unit);
        unit.InitFightParams();
        SetUnitForMainPanelAction(unit);
        UpdateMainPanelUiAction();
        UpdateUiAction();
    }
}
