/*
 * Fills a unit info card. On start it builds an upgraded copy of the prefab in Unit and
 * initializes its fight stats. It then puts the unit's button sprite on Icon and writes a
 * localized name, a description and a rich-text stat sheet.
 */
using System;
using Assets.Scripts.GameObjects;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class UnitInfoModel : MonoBehaviour
    {
        public Image Icon;
        public Text Name;
        public Text Description;
        public Text Params;
        public GameObject Unit;

        /// <summary>
        /// The card shows a copy of its unit prefab with the unit's upgrade levels applied.
        /// </summary>
        private void Start()
        {
            var unit = UnitCreator.CreateUnitForUpgradePanel(Unit);
            unit.InitFightParams();
            SetUnit(unit);
            UpdateUi(unit);
        }

        public void SetUnit(Unit unit)
        {
            Icon.overrideSprite = unit.ButtonImage;
        }

        public void UpdateUi(Unit unit)
        {
            Name.text = LocalizationProvider.GetLocalization(unit.DisplayName);
            // Rich text must be on, or the color tags built below show up as literal text.
            Description.supportRichText = true;
            Params.text = LocalizationProvider.GetLocalization(unit.DisplayName + "Description");
            // Each stat line is a localized label followed by a value in maroon, rounded to two
            // places. Each damage line multiplies damage by the meat or armor factor and divides
            // by the kick time: damage 10, factor 1.5 and kick time 2 give 7.5. Healers get only
            // the healing label, with no value or line break. The regeneration line is left out
            // when regeneration is zero.
            Description.text = string.Format("{0}: <color=maroon>" + Math.Round(unit.Health, 2) + "</color>\n", LocalizationProvider.GetLocalization(LocalizationConstants.Health)) +
                               string.Format("{0}: <color=maroon>" + (unit.Armor == 0 ? "0" : Math.Round(unit.Armor, 2).ToString()) + "</color>\n", LocalizationProvider.GetLocalization(LocalizationConstants.Armor)) +
                               (unit is Healer ?
                                    LocalizationProvider.GetLocalization(LocalizationConstants.Healing) :
                                    LocalizationProvider.GetLocalization(LocalizationConstants.DamageMeat) + ": <color=maroon>" + Math.Round(unit.GetDamageInfo() * unit.MeatDamageKoef / unit.GetKickRealTime(), 2) + "</color>\n" +
                                    LocalizationProvider.GetLocalization(LocalizationConstants.DamageArmor) + ": <color=maroon>" + Math.Round(unit.GetDamageInfo() * unit.ArmorDamageKoef / unit.GetKickRealTime(), 2) + "</color>\n") +
                                (unit.Regeneration == 0 ? string.Empty : LocalizationProvider.GetLocalization(LocalizationConstants.Regeneration) + ": <color=maroon>" + Math.Round(unit.Regeneration, 2) + "</color>\n") +
                                string.Format("{0}: <color=maroon>" + Math.Round(unit.Speed * unit.MovingSpeedKoef, 2) + "</color>\n", LocalizationProvider.GetLocalization(LocalizationConstants.MoveSpeed));
        }
    }
}
