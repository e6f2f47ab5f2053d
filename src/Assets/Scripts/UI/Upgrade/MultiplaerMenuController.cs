/*
 * Drives the multiplayer level menu, and waking sets the fight mode to village versus village.
 * Selecting a level stores it, seeds saved stars and money for that level, and unlocks a leading
 * range of Units. It then refreshes the money displays and upgrade buttons and moves the animator
 * on. The class also creates the wait panel for a quick game, and hides or destroys that panel
 * when the game is cancelled.
 */
using Assets.Scripts.Repository;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.UI.Upgrade
{
    public class MultiplaerMenuController : MonoBehaviour
    {
        public Unit[] Units;
        public GameObject MultiplaerWaitPanelPref;

        private GameObject _multiplaerWaitPanelInstanse;
        private Animator _animator;
        private GameScopeMultiplaer _gameScope;

        public void Awake()
        {
            StaticParams.FightMode = FightMode.MultipalerVillageVsVillage;
            _animator = GetComponent<Animator>();
            _gameScope = (GameScopeMultiplaer) GameScopeMultiplaer.GetInstance();
        }

        public void SelectLevel(int levelNum)
        {
            StaticParams.MultiplaerLevel = levelNum;
            InitMultiplaerLevel();
            // Unlocks the first levelNum + 4 units, so level 0 unlocks four. GetRange throws if
            // Units holds fewer than that.
            Repository.Repository.MultiplaerSetUnlockedUnits(new List<Unit>(Units).GetRange(0, levelNum + 4));
            // The stars and money counters both use MoneyController, so each must re-read the
            // values saved just above.
            GameObject.FindGameObjectWithTag("Stars").GetComponent<MoneyController>().UpdateMoney();
            GameObject.FindGameObjectWithTag("Money").GetComponent<MoneyController>().UpdateMoney();
            var upgradeButtons = GameObject.FindGameObjectsWithTag("UpgradeButton");
            foreach (var button in upgradeButtons)
            {
                button.GetComponent<UpgradeUnitButton>().UpdateInteractible();
            }
            _animator.SetInteger("State", 1);
        }

        private void InitMultiplaerLevel()
        {
            Repository.Repository.SaveStars(StaticParams.GetMultiplaerResourcesByLevel().First);
            Repository.Repository.SaveMoney(StaticParams.GetMultiplaerResourcesByLevel().Second);
        }

        public void BackToLevelSelect()
        {
            StaticParams.MultiplaerLevel = -1;
            _animator.SetInteger("State", 0);
        }

        public void CreateQuickGame()
        {
            _multiplaerWaitPanelInstanse = Instantiate(MultiplaerWaitPanelPref);
            _multiplaerWaitPanelInstanse.transform.SetParent(_gameScope.Canvas.transform, false);
            _multiplaerWaitPanelInstanse.GetComponent<MultiplaerWaitPanelController>().SetMultiplaerMenuController(this);
            _gameScope.InitMultiplaerCreateQuickGame();
        }

        public void CancelGame()
        {
            HideWaitPanel();
            _gameScope.CancelGame();
        }

        public void HideWaitPanel()
        {
            // CreateQuickGame must have run first; otherwise the instance field is unset and this
            // call fails.
            var multiplaerWaitPanelAnimator = _multiplaerWaitPanelInstanse.GetComponent<Animator>();
            multiplaerWaitPanelAnimator.SetInteger("State", 1);
        }

        public void DestroyWaitPanel()
        {
            Destroy(_multiplaerWaitPanelInstanse);
        }
    }
}
