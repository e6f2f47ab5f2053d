/*
 * Shows a value in its text label through SetText; DestroyThis removes the object the label
 * belongs to.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class PotatoBufferController : MonoBehaviour
    {
        public Text Text;

        public void SetText(string value)
        {
            Text.text = value;
        }

        public void DestroyThis()
        {
            Destroy(transform.gameObject);
        }
    }
}
