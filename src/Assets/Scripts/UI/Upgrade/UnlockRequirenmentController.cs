/*
 * Sets its own animator's State parameter back to 0 when UnlockRequirenmentStay is called.
 */
using UnityEngine;

namespace Assets.Scripts.UI.Upgrade
{
    public class UnlockRequirenmentController : MonoBehaviour
    {
        public void UnlockRequirenmentStay()
        {
            GetComponent<Animator>().SetInteger("State", 0);
        }
    }
}
