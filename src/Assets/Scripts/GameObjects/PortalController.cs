/*
 * Drives a portal's lifecycle: DestroyPortal sets the animator "State" to 1, DestroyGameObject
 * removes the portal and ends the game with true, and GameCanPlay has the game scope create the
 * boss.
 */
using UnityEngine;

namespace Assets.Scripts.GameObjects
{
    public class PortalController : MonoBehaviour
    {
        private Animator _animator;
        private GameScope _gameScope;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
            // Cached once here, and DestroyGameObject and GameCanPlay then use it without a null
            // check.
            _gameScope = (GameScope)GameScope.GetInstance();
        }

        public void DestroyPortal()
        {
            if (_animator != null)
            {
                _animator.SetInteger("State", 1);
            }
        }

        public void DestroyGameObject()
        {
            Destroy(transform.gameObject);
            _gameScope.EndGame(true);
        }

        public void GameCanPlay()
        {
            _gameScope.CreateBoss();
        }

    }
}
