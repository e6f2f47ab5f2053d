/*
 * Component holding an ordered sprite array for replacers to step through.
 */
using UnityEngine;

namespace Assets.Scripts.SpriteReplacers
{
    public class SpriteCollection : MonoBehaviour
    {
        public Sprite[] Sprites;
    }
}
