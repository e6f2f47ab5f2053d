using UnityEngine;

// ReSharper disable once CheckNamespace
public class DamageSpriteReplacer : SpriteReplacerBase
{
    public Sprite[] Sprites;
    public float[] DamageSteps;

    /// <summary>
    /// A fixed index on the unit overrides the damage-based choice.
    /// </summary>
    public override void ChangeSpriteIfNeed(Unit unit)
    {
        if (unit.UseSpriteReplacerIndex)
        {
            ChangeSprite(unit.SpriteReplacerIndex);
        }
        else
        {
            var damage = unit.GetDamagePerSecondWithoutWeapon();

            // Below the first step the current sprite is kept.
            if (DamageSteps.Length > 0 && damage < DamageSteps[0])
            {
                return;
            }

            // Damage exactly on a step belongs to the band above it. For example, with steps 10,
            // 20, 30, damage 20 gets Sprites[1], and damage 30 or more the last sprite.
            for (int i = 0; i < DamageSteps.Length - 1; i++)
            {
                if (damage >= DamageSteps[i] && damage < DamageSteps[i + 1])
                {
                    ChangeSprite(i);
                    return;
                }
            }

            ChangeSprite(DamageSteps.Length - 1);
        }
    }

    private void ChangeSprite(int level)
    {
        transform.GetComponent<SpriteRenderer>().sprite = Sprites[level];
    }
}
