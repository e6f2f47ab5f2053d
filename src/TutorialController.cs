/*
 * Caches the GameScope singleton in Awake and forwards tutorial calls to it, so neither method
 * works before Awake.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour
{
    private Assets.Scripts.GameScope _gameScope;

    void Awake()
    {
        _gameScope = (Assets.Scripts.GameScope)Assets.Scripts.GameScope.GetInstance();
    }

    public void CreatePortal()
    {
        _gameScope.CreatePortal();
    }

    public void ShowVillageTutorial()
    {
        _gameScope.ShowVillageTutorial();
    }
}
