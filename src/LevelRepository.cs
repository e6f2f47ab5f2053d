/*
 * Component holding level objects assigned in the inspector.
 */
using UnityEngine;

public class LevelRepository : MonoBehaviour
{
	public GameObject[] Levels;
}
