using UnityEngine;

/// <summary>
/// Contract for a combat target: health and armor queries and reductions, a timed speed decrease,
/// position, field presence, id and player flag.
/// </summary>
public interface ITarget
{
	void DecreaseCurrentHealth(float damage);
	void DecreaseArmor(float damage);
	float GetCurrentHealth();
	float GetMaxHealth();
	float GetArmor();
	Vector2 GetCurrentPosition();
	void DecreaseSpeed(float deceleration, float decelerationDuration);
	void SetMaxHealth(float maxHealth);
	float GetRestoredHealth();
	bool IsOnAfightField();
	int GetId();
	bool GetIsPlayer();
}
