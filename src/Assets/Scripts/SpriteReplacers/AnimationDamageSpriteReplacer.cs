/*
 * Picks one sprite collection by the unit's damage per second, then steps a separate object's
 * sprite forward or back through it, clamped at both ends. Init must run first: it caches the
 * renderer of Object, remembers that renderer's starting sprite and chooses the collection that
 * the other methods read.
 */
using UnityEngine;

namespace Assets.Scripts.SpriteReplacers
{
    public class AnimationDamageSpriteReplacer : AnimationSpriteReplacerBase
    {
        public GameObject Object;
        public SpriteCollection[] SpriteCollections;
        public float[] DamageSteps;
        private SpriteCollection _spriteCollection;
        private SpriteRenderer _spriteRenderer;
        private int _currentSpriteNumber;
        private int _spriteCount;
        private Sprite _defaultSprite;

        public override void Init()
        {
            _spriteRenderer = Object.transform.GetComponent<SpriteRenderer>();
            // Captured before any change so SetDefaultSprite can restore it.
            _defaultSprite = _spriteRenderer.sprite;
            var unit = transform.GetComponent<Unit>();
            var damage = unit.GetDamagePerSecondWithoutWeapon();

            // With steps 0, 10, 20, damage 5 takes SpriteCollections[0] and damage 15 or 25 takes
            // SpriteCollections[1]. Fewer than two steps leaves no collection chosen.
            for (int i = 0; i < DamageSteps.Length - 1; i++)
            {
                // Damage on a step belongs to the band above it; damage below the first step takes
                // the first band, and damage at or above the last step takes the last band.
                if (damage < DamageSteps[i + 1] || i == DamageSteps.Length - 2)
                {
                    _spriteCollection = SpriteCollections[i];
                    _spriteCount = SpriteCollections[i].Sprites.Length;
                    return;

                }
            }
        }

        public void SetNextSprite()
        {
            // Stops at the last sprite: with three sprites, repeated calls move the index to 1, 2,
            // 2.
            if (_spriteCount - 1 > _currentSpriteNumber)
            {
                _currentSpriteNumber++;
            }
            _spriteRenderer.sprite = _spriteCollection.Sprites[_currentSpriteNumber];
        }

        public void SetPreviousSprite()
        {
            if (_currentSpriteNumber > 0)
            {
                _currentSpriteNumber--;
            }
            _spriteRenderer.sprite = _spriteCollection.Sprites[_currentSpriteNumber];
        }

        public void SetDefaultSprite()
        {
            _spriteRenderer.sprite = _defaultSprite;
            _currentSpriteNumber = 0;
        }
    }
}
