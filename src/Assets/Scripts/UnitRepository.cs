/*
 * Inspector-set data: level distribution items and unit prefabs, with no behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts
{
    public class UnitRepository : MonoBehaviour
    {
        public List<UnitLevelsDistributionItem> UnitLevelsDistribution;

        public GameObject[] Units;
    }
}
