/*
 * Base for animated sprite replacers, which set themselves up in Init.
 */
using UnityEngine;

namespace Assets.Scripts.SpriteReplacers
{
    public abstract class AnimationSpriteReplacerBase : MonoBehaviour
    {
        public abstract void Init();
    }
}
