/*
 * Defines a support unit whose "damage" is its Mind value with the sign flipped, so its attacks
 * restore health. It selects other Unit objects on its own side as targets and only attacks those
 * below maximum health. It moves toward the first wounded ally; if no ally is wounded, it moves to
 * stand two units behind the frontmost ally. With no allies it falls back to the retreat point.
 * Move targets never go below the retreat point on x, and null means no move is needed.
 */
using Assets.Scripts;
using Assets.Scripts.GameObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class Healer : Unit
{
    private int _healthPoints;

    public Healer() { }

    public override void InitDamage()
    {
        _damage = -Mind;
        _damageWithoutWeapon = _damage;
    }

    protected override IEnumerable<ITarget> GetApponents()
    {
        // Despite the name, this returns the healer's own side: player units for a player healer,
        // enemy units otherwise.
        return FilterTargets(IsPlayer ? _gameScope.GetPlayerUnits() : _gameScope.GetEnemyUnits());
    }

    private IEnumerable<ITarget> FilterTargets(List<ITarget> targets)
    {
        return targets.Where(u => u is Unit && u != this);
    }

    public override NullableFloat GetMoveTarget()
    {
        // Excludes dead units and the Village, so the castle is never chosen.
        var apponents = GetApponents().Where(a => Unit.IsAlive(a) && !(a is Village));//кроме замка
        var playerRetreatPoint = _gameScope.GetPlayerRetreatPoint();
        if (!apponents.Any())
        {
            return _currentPosition.x == playerRetreatPoint ? null : new NullableFloat(playerRetreatPoint);
        }

        ITarget appoint = apponents.FirstOrDefault(u => u.GetCurrentHealth() < u.GetMaxHealth());
        if (appoint != null)
        {
            // Heads for the first wounded ally, held at or above the retreat point.
            return new NullableFloat( Math.Max(appoint.GetCurrentPosition().x, playerRetreatPoint));
        }
        else
        {
            return PositionBehindUnit(apponents, playerRetreatPoint);
        }

    }

    /// <summary>
    /// Healing is attempted only on targets below maximum health.
    /// </summary>
    protected override bool AdditionalAttackCondition(ITarget unit)
    {
        return unit.GetCurrentHealth() < unit.GetMaxHealth();
    }

    /// <summary>
    /// Cycles the counter 2, 1, 0, then back to 2 on each attack.
    /// </summary>
    protected override void AdditionaAttackAction()
    {
        if (_healthPoints <= 0)
        {
            _healthPoints = 2;
        }
        else
        {
            _healthPoints--;
        }
    }

    public override void InitAttackPoint()
    {
        // Returns early while no game scope is set.
        if(_gameScope == null)
        {
            return;
        }
        _attackPoint = this.IsPlayer ? _gameScope.GetPlayerAttackPointPosition() : _gameScope.GetEnemyAttackPointPosition();
    }

    public override void InitOnFightField()
    {
        OnFightField = true;
    }

    private NullableFloat PositionBehindUnit(IEnumerable<ITarget> apponents, float playerRetreatPoint)
    {
        //отходим назад, пытаемся передать удар
        float maxPostion = float.MinValue;
        ITarget maxPositionAppoint = null;
        foreach (var apponent in apponents)
        {
            var appointPosition = apponent.GetCurrentPosition().x;
            if (appointPosition > maxPostion)
            {
                maxPostion = appointPosition;
                maxPositionAppoint = apponent;
            }
        }
        // The frontmost ally is the one with the greatest x. The caller has already checked that
        // the list is not empty, so an ally is always found here.
        float position = maxPositionAppoint.GetCurrentPosition().x - (2 * GetOperationSignByPlayer());
        return position == _currentPosition.x ? null : new NullableFloat(Math.Max(position, playerRetreatPoint));
    }
}
