using UnityEngine;

/// <summary>
/// Component base that holds an upgrade's display data, its current Price and a protected
/// StartPrice.
/// </summary>
public class UpgradeStrategyBase : MonoBehaviour
{
	public string Name;
	public Sprite Image;
	public string Description;
	public int Price;
	protected int StartPrice;
}
