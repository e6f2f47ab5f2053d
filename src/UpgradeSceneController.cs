/*
 * Controls the upgrade screen and is found through the "SceneController" tag. It reads and writes
 * money and stars through Repository, refreshes their texts, and opens the market through the
 * menu. It also charges for and applies upgrades to SelectedUnit, which UpgradeUnitButton sets
 * when a panel opens.
 */
using System.Linq;
using Assets.Scripts.UnitUpgradeStrategies.UnitUpgradeStrategies;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Repository;
using Assets.Scripts.UI;

public class UpgradeSceneController : MonoBehaviour
{
    public Text MoneyText;
    public Text StarsText;

    public Unit SelectedUnit;

    public Canvas Canvas;

    private IMenu _menu;

    private void Awake()
    {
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
    }

    public void UpdateMoney()
    {
        MoneyText.GetComponent<MoneyController>().UpdateMoney();
        StarsText.GetComponent<MoneyController>().UpdateMoney();
    }

    /// <summary>
    /// Looks the object up by tag on each call instead of caching it.
    /// </summary>
    public static UpgradeSceneController GetInstance()
    {
        return GameObject.FindGameObjectWithTag("SceneController").GetComponent<UpgradeSceneController>();
    }

    public void ShowMarket()
    {
        _menu.OpenInApp();
    }

    /// <summary>
    /// If CanUpgrade refuses, the market opens and nothing is saved. Otherwise money drops by Price
    /// and stars by the star price, the strategy upgrades SelectedUnit, the texts refresh and the
    /// unit's upgrades are saved; for example, 300 money and price 120 saves 180.
    /// </summary>
    public void ExecuteUpgrade(UnitUpgradeStrategyBase strategy)
    {
        int money = GetMoney();
        int stars = GetStars();

        if (strategy.CanUpgrade(SelectedUnit, money, stars))
        {
            Repository.SaveMoney(money - strategy.Price);
            Repository.SaveStars(stars - strategy.GetStarPrice(SelectedUnit));
            strategy.Upgrade(SelectedUnit);
            UpdateMoney();
        }
        else
        {
            ShowMarket();
            return;
        }

        Repository.SaveUpgrade(SelectedUnit);
    }

    public int GetMoney()
    {
        return Repository.GetMoney();
    }

    public int GetStars()
    {
        return Repository.GetStars();
    }
}
