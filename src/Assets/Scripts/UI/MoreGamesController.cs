/*
 * Animates a history-type panel out and then removes it. HidePanel switches the animator state to
 * 1. DestroyPanel tells MenuSwithcer the history panel closed, frees the menu's panel flag and
 * destroys the object.
 */
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class MoreGamesController : MonoBehaviour
    {
        private Animator _animator;
        private const string AnimState = "UpgradePanelState";

        private void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        public void HidePanel()
        {
            _animator.SetInteger(AnimState, 1);
        }

        public void DestroyPanel()
        {
            // This needs an object tagged Menu carrying a Menu component; otherwise the
            // GetComponent call fails.
            MenuSwithcer.GetInstance().CloseHistory();
            // History and enemy info open with the menu's UpgradePanelOpened set; closing frees it.
            GameObject.FindGameObjectWithTag("Menu").GetComponent<Menu>().UpgradePanelOpened = false;
            Destroy(transform.gameObject);
        }
    }
}
