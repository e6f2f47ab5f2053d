using UnityEngine;

/// <summary>
/// Inspector-set spawn wave settings: unit prefabs with per-unit create intervals, a repeat count,
/// and start and repeat timing rules.
/// </summary>
public class Wave : MonoBehaviour
{
    public GameObject[] Units;
    public float[] UnitCreateIntervals;
    public int RepeatCount;
    public bool RepeateWhenAllDie;
    public float WaveRepeateInterval;
    public float WaveRepeateDeltaInterval;
    public bool StartWhenAllDie;
    public float WaveStartInterval;
}
