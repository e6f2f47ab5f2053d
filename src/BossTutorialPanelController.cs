/*
 * Drives a panel's Animator through its integer "State" parameter, which ShowPanel sets to 1 and
 * HidePanel to 2; DestroyThis removes the whole GameObject.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BossTutorialPanelController : MonoBehaviour
{
    private Animator _animator;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }
    public void ShowPanel()
    {
        _animator.SetInteger("State", 1);
    }

    public void HidePanel()
    {
        _animator.SetInteger("State", 2);
    }

    public void DestroyThis()
    { 
        Destroy(transform.gameObject);
    }
}
