using UnityEngine;

/// <summary>
/// Unity component that tags a GameObject with one upgrade kind, Power or Dexterity.
/// </summary>
public class UpgradeSrategyType : MonoBehaviour
{
    public UpgradeSrategyTypeEnum SrategyType;
}

public enum UpgradeSrategyTypeEnum
{
    Power,
    Dexterity
}
