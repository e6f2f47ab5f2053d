/*
 * Hides the perfect-level star by setting the Animator's "state" integer to 1; the controller's
 * transitions do the rest.
 */
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class PerfectStarController : MonoBehaviour
    {
        private Animator _animator;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        public void Hide()
        {
            _animator.SetInteger("state", 1);
        }
    }
}
