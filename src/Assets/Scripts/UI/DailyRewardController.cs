using System;
using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// The daily reward panel: shown on the first visit of a day; taking the reward plays the
    /// money effect, stores the visit date and lets the menu start a battle again.
    /// </summary>
    public class DailyRewardController : MonoBehaviour
    {
        public GameObject ScoreIncTextEffect;

        /// <summary>
        /// Pure date arithmetic, so Menu can ask from a worker thread.
        /// </summary>
        public static bool NeedShowDailyRewardPanel(DateTime previousVisitDate)
        {
            return previousVisitDate.Date < DateTime.Now.Date;
        }

        public void TakeReward()
        {
            var effect = Instantiate(ScoreIncTextEffect, transform.parent);
            effect.GetComponent<ScoreIncTextEffectController>().SetScore(ScoreIncTextEffectController.GetScoreByAds());
            Repository.Repository.SetVisitDate(DateTime.Now);
            GameObject.FindGameObjectWithTag("Menu").GetComponent<Menu>().SetDailyRewardHidden();
            Destroy(transform.gameObject);
        }
    }
}
