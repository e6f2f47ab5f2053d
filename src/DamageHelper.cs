/*
 * Applies one hit to a target by scaling damage for range and armor state, reducing it by the
 * armor percentage, and then lowering health, armor and speed. Negative damage heals instead, and
 * healing weakens once the target has already restored a lot.
 */
using Assets.Scripts;

public class DamageHelper
{
	private static GameScopeBase _gameScope = GameScope.GetInstance();

	public static void MakeDamage(ITarget target, Unit unit, float damage, float meatKoef, float armorKoef,
		float deaceleration, float deacelerationDuration)
	{
		var dInvert = 1f;
		// Melee reduction example: with AttackDistance 9, a gap of 2 halves the damage, a gap of 5
		// keeps 0.75 of it, and a gap of 7 leaves it whole.
		if (unit.IsClosreDamageReduction)
		{
			//add damage reduction for melee
			var absDistance = System.Math.Abs(target.GetCurrentPosition().x - unit.GetCurrentPosition().x);
			if (absDistance <= unit.AttackDistance/3)
			{
				dInvert = 0.5f;
			}
			else if (absDistance <= (unit.AttackDistance/3)*2)
			{
				dInvert = 0.75f;
			}
		}
		var armor = target.GetArmor();
		var health = target.GetCurrentHealth();
		var maxHealth = target.GetMaxHealth();
		// Armored targets use armorKoef and unarmored ones use meatKoef.
		damage = armor <= 0 ? damage*meatKoef : damage*armorKoef*1;
		damage *= dInvert;
		var damageForHealth = CalculateDamage(damage, armor, health, maxHealth, target.GetRestoredHealth());
		var deltaArmor = CalculateArmorDamage(damage, armor);
		target.DecreaseCurrentHealth(damageForHealth);
		target.DecreaseArmor(deltaArmor);

		target.DecreaseSpeed(deaceleration, deacelerationDuration);
	}

	private static float CalculateArmorDamage(float damage, float targetArmor)
	{
		if (damage < 0)
		{
			return 0;
		}
		// Removes one armor point per 100 damage, capped at the remaining armor: 50 damage removes
		// 0.5.
		var delta = damage/100;
		if (delta > targetArmor)
		{
			delta = targetArmor;
		}
		return delta;
	}

	private static float CalculateDamage(float damage, float targetArmor, float targetHealth, float targetMaxHealth, float restoredHealth)
	{
		if (damage < 0)
		{
			var healKoef = 1f;
			// Healing drops to 0.66 once restored health exceeds max health, and to 0.3 past 1.7
			// times max health.
			if (restoredHealth > targetMaxHealth)
			{
				healKoef = 0.66f;
			}
			if (restoredHealth > (targetMaxHealth*1.7))
			{
				healKoef = 0.3f;
			}
			damage *= healKoef;

			// Healing is capped so health cannot exceed max: health 80, max 100 and damage -30
			// return -20.
			var delta = targetHealth - targetMaxHealth;
			if (delta > damage)
			{
				return delta;
			}
			return damage;
		}

		// Armor is a percentage reduction: 25 armor leaves 75% of the damage, and the result is
		// clamped between zero and current health.
		var forDamage = damage*(1 - targetArmor/100);
		if (forDamage < 0)
		{
			forDamage = 0;
		}
		if (forDamage > targetHealth)
		{
			forDamage = targetHealth;
		}
		return forDamage;
	}
}
