using Assets.Scripts.Repository;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the stored money and stars in two optional labels, skipping any label that is unassigned.
/// Start fills them once, and other code calls UpdateMoney after it changes the money.
/// </summary>
public class MoneyController : MonoBehaviour
{
    public Text MoneyText;
    public Text StarsText;

    void Start()
    {
        UpdateMoney();
    }

    private void Update()
    {
    }

    public void UpdateMoney()
    {
        if (MoneyText != null)
        {
            MoneyText.text = Repository.GetMoney().ToString();
        }

        if (StarsText != null)
        {
            StarsText.text = Repository.GetStars().ToString();
        }
    }
}
