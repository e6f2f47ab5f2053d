using Assets.Scripts;
using UnityEngine;

/// <summary>
/// Controls money-generation animation states and adds one point to the score on each AddMoney
/// call.
/// </summary>
public class MoneyIncManager : MonoBehaviour
{
    private GameScopeBase _gameScope;
    private Animator _animator;
    private const string State = "State";

    public void Awake()
    {
        _animator = GetComponent<Animator>();
        _gameScope = GameScope.GetInstance();
    }

    public void StopGenegateMoney()
    {
        // The animator's State value is 0 when stopped and 1 when generating.
        _animator.SetInteger(State, 0);
    }

    public void StartGenegateMoney()
    {
        _animator.SetInteger(State, 1);
    }

    public void AddMoney()
    {
        _gameScope.IncScore(1);
    }
}
