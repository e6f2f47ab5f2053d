/*
 * Offers a rewarded video ad during a fight at most once per hour. A coroutine waits until an ad
 * is loaded and the hour has passed, reveals a button through the animator, then waits until the
 * button is hidden again. Clicking shows the ad with the game paused. The result callback restores
 * the time scale and grants a score reward if the video finished.
 */
using System;
using System.Collections;
using Assets.Scripts.Repository;
using UnityEngine;
using UnityEngine.Advertisements;

namespace Assets.Scripts.UI
{
    public class AdsInFightManager : MonoBehaviour
    {
        public GameObject ScoreIncTextEffect;
        private volatile bool _isButtonVisible;
        private volatile int _showQueue = 5;

        private Animator _animator;
        private volatile float _time;
        private float _currentTimeScale;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        private void Start()
        {
            StartCoroutine(ShowAdWhenReady());
        }

        void Update()
        {
            _time += Time.deltaTime;
        }

        private IEnumerator ShowAdWhenReady()
        {
            while (true)
            {
                // Polls once per frame, and both conditions must hold: the ad service reports an
                // ad ready and the one-hour gap stored in the repository has passed.
                while (!Advertisement.IsReady() || !CanShowAd())
                {
                    yield return null;
                }

                ShowAdButton();
                // Stays here until ShowAd or the ad callback clears the flag, so the button is not
                // shown again while it is still visible.
                while (_isButtonVisible)
                {
                    yield return null;
                }

            }
        }

        private bool CanShowAd()
        {
            // For example, a previous ad at 14:10 keeps the button hidden until 15:10 local time.
            if (Repository.Repository.GetPrevoiusAdTime().AddHours(1) > DateTime.Now)
            {
                return false;
            }
            return true;
        }

        private void ShowAdButton()
        {
            _isButtonVisible = true;
            _animator.SetInteger("State", 1);
        }

        public void ShowAd()
        {
            _showQueue--;
            // The current scale is saved before pausing so the callback can restore whatever speed
            // the fight had, rather than forcing 1.
            _currentTimeScale = Time.timeScale;
            Time.timeScale = 0;
            // The time is recorded at the click, before any result arrives, so the one-hour wait
            // starts even if the ad is skipped or fails.
            Repository.Repository.SetPrevoiusAdTime(DateTime.Now);
            _isButtonVisible = false;
            _time = 0;
            _animator.SetInteger("State", 0);

            var options = new ShowOptions { resultCallback = AdCallbackhandler };

            Advertisement.Show("rewardedVideo", options);
        }
        private void AdCallbackhandler(ShowResult result)
        {
            switch (result)
            {
                case ShowResult.Finished:
                    AddMoney();
                    break;
                case ShowResult.Skipped:
                    break;
                case ShowResult.Failed:
                    // A failed show gives back the count taken in ShowAd.
                    _showQueue++;
                    break;
            }
            Time.timeScale = _currentTimeScale;
            _isButtonVisible = false;
        }

        private void AddMoney()
        {        
            // Spawns the floating score effect under the object tagged Canvas and places it at
            // this manager's position.
            var effect = Instantiate(ScoreIncTextEffect, GameObject.FindGameObjectWithTag("Canvas").transform);
            effect.GetComponent<ScoreIncTextEffectController>().SetScore(ScoreIncTextEffectController.GetScoreByAds());
            effect.transform.position = transform.position;
        }
    }
}
