/*
 * Shows the end of a fight. SetTexts stores the outcome and fills the victory or defeat title, the
 * three bonus labels and their total. Close either swaps this panel for the story panel, when the
 * game scope has a story to show, or fades out to the main menu through SubMenu. AfterShowAction
 * pauses the game.
 */
using System;
using Assets.Scripts;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

public class MultiplaerEndGamePanelController : MonoBehaviour
{
    public Text Text;
    public Text ScoreText;
    public Text KillBonusText;
    public Text PerfectVictoryText;
    public Text LevelBonusText;
    private bool _isVictory;
    private GameScopeBase _gameScope;
    private Animator _animator;
    private ScreenFader _screenFader;
    private int _starsCount;
    private int _previousStarsCount;

    // Use this for initialization
    void Awake ()
	{
        _gameScope = GameScope.GetInstance();
	    _animator = GetComponent<Animator>();
	    // The ScreenFader must sit on the same object as the game scope; SubMenu uses it.
	    _screenFader = _gameScope.GetComponent<ScreenFader>();
	}

    public void SetTexts(bool isVictory, int killScore, int perfectVictory, int levelBonus, Race race, int starsCount, int previousStarsCount)
    {
        _isVictory = isVictory;
        _starsCount = starsCount;
        _previousStarsCount = previousStarsCount;
        if (isVictory)
        {
            Text.text = LocalizationProvider.GetLocalization(LocalizationConstants.Victory);
        }
        else
        {
            Text.text = LocalizationProvider.GetLocalization(LocalizationConstants.Defeat);
        }

        KillBonusText.text = killScore.ToString();
        PerfectVictoryText.text = perfectVictory.ToString();
        LevelBonusText.text = levelBonus.ToString();
        // The score is the plain sum of the three parts. Example: kill 120, perfect victory 50 and
        // level bonus 30 give 200.
        ScoreText.text = (killScore + perfectVictory + levelBonus).ToString();
    }

    /// <summary>
    /// After a fight that unlocked a level with a story, the story panel comes first; it leads
    /// back to the menu.
    /// </summary>
    public void Close()
    {
        // The cast gives null for a scope that is not a GameScope, so such a scope skips the story
        // and goes straight to the menu.
        var gameScope = _gameScope as GameScope;
        if (gameScope != null && gameScope.NeedShowStory())
        {
            Instantiate(gameScope.StoryPanel, _gameScope.Canvas.transform, false);
            Destroy(transform.gameObject);
            return;
        }
        SubMenu();
    }

    public void SubMenu()
    {
        // Play is stopped before the fade starts, so the fight cannot go on behind the fading
        // screen.
        _gameScope.IsGameCanPlay = false;
        _gameScope.FirstGameSpeed();
        _screenFader.fadeState = ScreenFader.FadeState.In;
        _screenFader.enableAfterFinish = true;
        // MenuHelper.MainMenu also resets Time.timeScale to 1 before it loads the menu scene.
        _screenFader.Action = MenuHelper.MainMenu;
        _screenFader.enabled = true;
    }

    public void RestartBattle()
    {
        // Reloads the fight scene only for the People side; for any other side nothing happens.
        MenuHelper.StartBattle();
    }

    public void DestroyThis()
    {
        _gameScope.FirstGameSpeed();
        Destroy(transform.gameObject);
    }

    public void AfterShowAction()
    {
        try
        {
            _gameScope.PauseGame();
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }
}
