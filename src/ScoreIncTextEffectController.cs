/*
 * Floating score text. SetScore shows and stores an amount, and IncMoney pays it out. Inside a
 * fight, where a GameScope instance exists, the stored score is added to the fight score.
 * Elsewhere the payout is GetScoreByAds, added straight to saved money and shown through the
 * object tagged Money.
 */
using Assets.Scripts.Repository;
using UnityEngine;
using UnityEngine.UI;

public class ScoreIncTextEffectController : MonoBehaviour
{
    public Text Text;
    private int _score;
    private Assets.Scripts.GameScopeBase _gameScope;

    // Use this for initialization
    void Awake ()
	{
        try
        {
	        // Outside a fight this lookup can fail. _gameScope then stays null, which sends
	        // IncMoney to the money branch.
	        _gameScope = Assets.Scripts.GameScope.GetInstance();
        }
        catch (System.Exception ex)
        {
            
        }
	}

    public void SetScore(int score)
    {
        Text.text = score.ToString();
        _score = score;
    }

    public void IncMoney()
    {
        if (_gameScope != null)
        { 
            _gameScope.IncScore(_score);
            // The label is redrawn only on request, as for kill rewards.
            _gameScope.SetNeedUpdateScoreTrue();
        }
        else
        {
            // This branch ignores _score and recomputes the amount from the highest level reached.
            Repository.SaveMoney(Repository.GetMoney() + GetScoreByAds());
            GameObject.FindGameObjectWithTag("Money").GetComponent<MoneyController>().UpdateMoney();
        }
    }

    public static int GetScoreByAds()
    {
        var maxLevel = Repository.GetMaxLevel(Assets.Scripts.StaticParams.SelectedSide);
        // The payout is a fifth of the level bonus times a multiplier that rises linearly from 1.3
        // + 2.7 / (MaxLevel + 1) at level 0 to 4.0 at MaxLevel. Example: bonus 500, MaxLevel 29
        // and maxLevel 14 give 100 × (0.09 × 15 + 1.3) = 100 × 2.65 = 265.
        return (int)(Assets.Scripts.GameScope.GetLevelBonusWithoutKoef(maxLevel) / 5 * (2.7f / (Assets.Scripts.StaticParams.MaxLevel + 1f) * (maxLevel + 1) + 1.3f));
    }

    public void DestroyThis()
    {
        Destroy(transform.gameObject);
    }

}
