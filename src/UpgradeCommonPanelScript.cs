/*
 * Controls an upgrade panel, whose animator starts in state 0. HidePanel switches the menu back to
 * the upgrade page and plays state 1. ClosePanel clears the menu's UpgradePanelOpened flag and
 * destroys the panel. Until ClosePanel runs, the upgrade buttons refuse to open another panel.
 */
using Assets.Scripts;
using Assets.Scripts.UI;
using System.Linq;
using UnityEngine;

public class UpgradeCommonPanelScript : MonoBehaviour
{
    private Animator _animator;
    private IMenuSwithcer _menuSwithcer;
    private IMenu _menu;

    private const string CommonUpgradePanelAnimState = "CommonUpgradePanelAnimState";

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        _animator.SetInteger(CommonUpgradePanelAnimState, 0);
        _menuSwithcer = MenuSwithcer.GetInstance();
        if (_menuSwithcer == null)
        {
            _menuSwithcer = new MultipalerMenuSwithcerStub();
        }
        // If no object is tagged "Menu", the multiplayer stub supplies the flag that ClosePanel
        // clears.
        var menugo = GameObject.FindGameObjectsWithTag("Menu").FirstOrDefault();
        if (menugo != null)
        {
            _menu = menugo.GetComponent<Menu>();
        }
        else
        {
            _menu = MultiplaerMenuStub.GetInstance();
        }
    }

    public void ClosePanel()
    {
        _menu.UpgradePanelOpened = false;
        Destroy(transform.gameObject);
    }

    public void HidePanel()
    {
        _menuSwithcer.SwitchStateToUpgradePage();
        _animator.SetInteger(CommonUpgradePanelAnimState, 1);
    }
}
