/*
 * Unity component for a multiplayer waiting panel. It forwards a cancel request to the menu
 * controller given through SetMultiplaerMenuController and can destroy its own game object.
 */
using Assets.Scripts.UI.Upgrade;
using UnityEngine;

public class MultiplaerWaitPanelController : MonoBehaviour
{
    private MultiplaerMenuController _multiplaerMenuController;
    public MultiplaerWaitPanelController()
    {

    }

    public void SetMultiplaerMenuController(MultiplaerMenuController multiplaerMenuController)
    {
        _multiplaerMenuController = multiplaerMenuController;
    }

    public void CancelGame()
    {
        _multiplaerMenuController.CancelGame();
    }

    public void DestroyThis()
    {
        Destroy(gameObject);
    }
}
