/*
 * Loads the story text from the game scope into the panel's "Text" child when the panel wakes. Its
 * public methods drive the panel's animator, pause the game, or tear the panel down. Teardown may
 * show a video ad, then stops play, resets the game speed and hands control to the screen fader,
 * which fades in and then opens the main menu.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class StoryPanelController : MonoBehaviour
    {
        private GameScope _gameScope;
        private Animator _animator;
        private ScreenFader _screenFader;

        private const string State = "State";

        private void Awake()
        {
            _gameScope = (GameScope) GameScope.GetInstance();
            _animator = GetComponent<Animator>();
            var storyText = GameObjectHelper.GetChildByName(transform, "Text").GetComponent<Text>();
            storyText.text = _gameScope.GetStoryText();
            _screenFader = _gameScope.GetComponent<ScreenFader>();
        }

        public void HideGameMenu()
        {
            _animator.SetInteger(State, 1);
        }

        public void DestroyThis()
        {
            if(_gameScope.NeedShowAds())
            {
                Advertisement.Show("video");
            }

            _gameScope.IsGameCanPlay = false;
            _gameScope.FirstGameSpeed();
            // The fader is fully configured before it is enabled, so any code it runs on enable
            // already sees the fade direction, the re-enable flag and the main-menu action.
            _screenFader.fadeState = ScreenFader.FadeState.In;
            _screenFader.enableAfterFinish = true;
            _screenFader.Action = MenuHelper.MainMenu;
            _screenFader.enabled = true;
            _gameScope.FirstGameSpeed();
            Destroy(transform.gameObject);
        }

        public void GamePause()
        {
            _gameScope.PauseGame();
        }
    }
}
