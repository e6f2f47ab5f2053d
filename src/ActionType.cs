/// <summary>
/// Lists the seven unit action states, numbered explicitly from zero to six.
/// </summary>
public enum ActionType
{
	BossCall = 0,
	Stay = 1,
	Move = 2,
	Attack = 3,
	Die = 4,
	Fight = 5,
	Wait = 6
}
