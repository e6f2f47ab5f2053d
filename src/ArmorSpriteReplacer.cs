/*
 * Sets this object's sprite from the unit's armor upgrade. The first ArmorUpgradeStrategy in the
 * unit's list supplies its Level, which is used as the index into Sprites.
 */
using Assets.Scripts.SpriteReplacers;
using Assets.Scripts.UnitUpgradeStrategies.UnitUpgradeStrategies;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class ArmorSpriteReplacer : SpriteReplacerBase
{
    public Sprite[] Sprites;

    public override void ChangeSpriteIfNeed(Unit unit)
    {
        for (int i = 0; i < unit.UpgradeStrategies.Length; i++)
        {
            var upgrageStrategy = unit.UpgradeStrategies[i];

            // Only the first armor strategy counts. With none, the sprite stays unchanged.
            if (upgrageStrategy is ArmorUpgradeStrategy)
            {
                this.ChangeSprite(upgrageStrategy.Level);
                return;
            }
        }
    }
    private void ChangeSprite(int level)
    {
        transform.GetComponent<SpriteRenderer>().sprite = Sprites[level];
    }
}
