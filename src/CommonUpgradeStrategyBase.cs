/*
 * Base for upgrade strategies: subclasses supply level, value, price and upgrade logic, while the
 * base checks the price against saved money and resolves the game scope lazily.
 */
using Assets.Scripts;
using Assets.Scripts.Repository;
using Assets.Scripts.UI;
using UnityEngine;

public abstract class CommonUpgradeStrategyBase : MonoBehaviour
{
    public string Name;
    public Sprite Image;
    public string Description;
    public string MaxLevelDescription;

    public int StartPrice;

    public int MaxLevel;

    private GameScopeBase _gameScope;

    /// <summary>
    /// Returns true when saved money is at least the price, so equal money counts as enough.
    /// </summary>
    public bool IsEnoughMoney()
    {
        int price = GetUpgradePrice();
        return Repository.GetMoney() >= price;
    }

    /// <summary>
    /// Fetches GameScope on first access and caches it; it is fetched again only while the cached
    /// reference is null.
    /// </summary>
    protected GameScopeBase GameScope
    {
        get
        {
            if (_gameScope == null)
            {
                _gameScope = Assets.Scripts.GameScope.GetInstance();
            }

            return _gameScope;
        }
    }
    
    public abstract void InitCurrentValue();

    public abstract float GetNextValue();

    public abstract int GetUpgradePrice();

    public abstract bool IsNotMaxLevel();

    public abstract void Upgrade();

    public abstract float GetCurrentValue();

    public abstract int GetCurrentLevel();

    public abstract int GetAttackCount(int? level = null);

    public virtual string GetDescription()
    {
        return LocalizationProvider.GetLocalization(Description);
    }
}
