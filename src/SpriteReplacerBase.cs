/*
 * Base for components that update their sprite from a unit's state.
 */
using UnityEngine;

public abstract class SpriteReplacerBase : MonoBehaviour
{
    public abstract void ChangeSpriteIfNeed(Unit unit);
}
