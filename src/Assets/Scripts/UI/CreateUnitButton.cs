using System.Collections;
using Assets.Scripts.GameObjects;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Sends out one of the player's units for its Price in potatoes. The unit's own values, with
    /// its saved upgrades, give the cooldown and the number of charges (ClipSize). In the
    /// two-player scene the unit is queued for the next turn and announced to the opponent.
    /// </summary>
    public class CreateUnitButton : CooldownButton
    {
        public GameObject Unit;
        public int Index;
        public Image Icon;
        public Text PriceText;

        private Unit _unit;
        private GameScopeBase _gameScope;
        private GameScopeMultiplaer _multiplaerGameScope;

        private IEnumerator Start()
        {
            InitImage();
            StartCooldownValue = 1;
            FinishCooldownValue = 0;
            _gameScope = GameScope.GetInstance();
            _multiplaerGameScope = _gameScope as GameScopeMultiplaer;
            // Two-player units are known once both players are in the fight.
            while (_multiplaerGameScope != null && !_gameScope.IsGameCanPlay)
            {
                yield return null;
            }
            _unit = UnitCreator.CreateUnitForUpgradePanel(Unit);
            _unit.InitFightParams();
            _isEffectUnlocked = Repository.Repository.IsUnitUnlocked(_unit.Name);
            if (!_isEffectUnlocked)
            {
                transform.gameObject.SetActive(false);
                yield break;
            }
            if (_multiplaerGameScope == null)
            {
                _gameScope.ObjectPooler.InitPlayerUnit(Unit, Index);
            }
            Icon.sprite = _unit.ButtonImage;
            PriceText.text = _unit.Price.ToString();
            _cooldownTime = _unit.CooldownTime;
            _clipSize = _unit.ClipSize;
            StartCooldown();
        }

        public void OnClick()
        {
            if (!_isEffectUnlocked || Clip == 0 || _gameScope.IsFightFinished() || _gameScope.GetScore() < _unit.Price)
            {
                return;
            }
            _gameScope.IncScore(-_unit.Price);
            _gameScope.SetNeedUpdateScoreTrue();
            Clip--;
            if (!_isCooling)
            {
                StartCooldown();
            }
            if (_multiplaerGameScope == null)
            {
                var unit = _gameScope.ObjectPooler.DequeuePlayerUnit(Index, Unit);
                _gameScope.GetPlayerUnits().Add(unit);
                _gameScope.IncCreatedCount(Index);
                if (_unit.IncMoneyBuffer)
                {
                    _gameScope.SetMoneyBuffer(_gameScope.GetCreatedCount(Index));
                    _gameScope.ShowIncMoneyBuffer();
                }
            }
            else
            {
                var z = UnitCreator.RandomizeZ();
                var speed = _unit.RandomizeSpeed();
                // Small enough to travel as a float and come back as an int.
                var randomizer = Random.Range(0, 1000000);
                var createTime = _multiplaerGameScope.GetNextCreationTime();
                var id = _gameScope.GetNextId();
                _multiplaerGameScope.AddPlayerUnitToCreateQueue(Index, Unit, z, speed, randomizer, createTime, id);
                _multiplaerGameScope.SendUnitCreatedMessage(Index, z, speed, randomizer, createTime, id);
            }
        }
    }
}
