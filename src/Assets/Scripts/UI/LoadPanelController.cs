using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// The loading panel before a fight: one button per star of difficulty, lit up to the
    /// difficulty chosen for the fight.
    /// </summary>
    public class LoadPanelController : MonoBehaviour
    {
        public Button[] DifficultButtons;

        public void UpdateDifficultButtons()
        {
            for (var i = 0; i < DifficultButtons.Length; i++)
            {
                DifficultButtons[i].interactable = i < (int)StaticParams.Difficult;
            }
        }
    }
}
