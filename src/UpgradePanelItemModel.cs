/*
 * Fills one upgrade row from its UnitUpgradeStrategy and the unit given to SetUnit, so SetUnit has
 * to come before UpdateUi. Name and description are localized, and the parameters are shown as
 * rich text. Below max level the money and star prices are shown; at max level both are cleared,
 * their icons hidden and the button disabled.
 */
using Assets.Scripts.Repository;
using Assets.Scripts.UnitUpgradeStrategies.UnitUpgradeStrategies;
using UnityEngine;
using UnityEngine.UI;

public class UpgradePanelItemModel : MonoBehaviour
{
    public Image Image;
    public Text Name;
    public Text Description;
    public Text Params;

    public Text Price;
    public UnitUpgradeStrategyBase UnitUpgradeStrategy;
    public Button UpgradeButton;
    public Image MoneyIcon;
    public Image StarIcon;
    public Text Stars;

    private Unit _unit;

    public void UpdateUi()
    {
        Image.overrideSprite = UnitUpgradeStrategy.Image;
        Name.text = Assets.Scripts.UI.LocalizationProvider.GetLocalization(UnitUpgradeStrategy.Name);
        Description.text = Assets.Scripts.UI.LocalizationProvider.GetLocalization(UnitUpgradeStrategy.Description);
        // Rich text is turned on so that color tags in the parameter string show as colors rather
        // than as raw text.
        Params.supportRichText = true;
        Params.text = UnitUpgradeStrategy.GetPatamsValue(_unit);
        if (!UnitUpgradeStrategy.IsMaxLevel(_unit))
        {
            Price.text = UnitUpgradeStrategy.Price.ToString();
            Stars.text = UnitUpgradeStrategy.GetStarPrice(_unit).ToString();
        }
        else
        {
            Price.text = string.Empty;
            Stars.text = string.Empty;
            UpgradeButton.interactable = false;
            MoneyIcon.transform.gameObject.SetActive(false);
            StarIcon.transform.gameObject.SetActive(false);
        }

        // A star price of 0 hides the star price and its icon, so an upgrade that costs only money
        // shows just one price.
        if (Stars.text == "0")
        {
            Stars.text = string.Empty;
            StarIcon.transform.gameObject.SetActive(false);
        }
    }

    public void SetUnit(Unit unit)
    {
        _unit = unit;
    }
}
