/*
 * Inspector data for one level: the waves and loop settings that LevelEnemyCreateStaregy reads,
 * plus point and enemy settings.
 */
using UnityEngine;

public class Level : MonoBehaviour
{
	public string StoryText;

	public GameObject[] Waves;

	public bool Loop;

	public float LoopRepeateInterval;

	public float LoopRepeateDeltaInterval;

	/// <summary>
	/// Index into Waves where a looping level restarts.
	/// </summary>
	public int LoopStartWave;

	[Space(20)]
	public float LevelPointsInSec;

	public float FuncLength;

	public float FuncShift;

	[Space(10)]
	public bool UseLocalUnits;

	public GameObject[] Enemies;

	[Space(10)]
	public float[] WavesKoefs;
}
