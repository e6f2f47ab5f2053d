/// <summary>
/// Two horizontal directions, where Left is zero and therefore the default value.
/// </summary>
public enum Direction
{
	Left = 0,
	Right = 1
}
