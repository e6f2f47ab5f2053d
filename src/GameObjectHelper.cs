/*
 * Small lookup helpers for Unity objects.
 */
using UnityEngine;

public class GameObjectHelper
{
	public static Transform GetChildByName(GameObject gameObject, string childName)
	{
		return GetChildByName(gameObject.transform, childName);
	}

	/// <summary>
	/// Searches direct children only and returns the first match, or null.
	/// </summary>
	public static Transform GetChildByName(Transform transform, string childName)
	{
		for (var i = 0; i < transform.childCount; i++)
		{
			var child = transform.GetChild(i);
			if (child.name == childName)
			{
				return child;
			}
		}
		
		return null;
	}

	public static bool IsNull(object o)
	{
		// Because o is typed object, this is a reference check, so a destroyed Unity object does
		// not count as null here.
		return o == null;
	}
}
