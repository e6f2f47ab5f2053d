/// <summary>
/// Unity stores enum fields as integers, so keep these values fixed.
/// </summary>
public enum Race
{
	// ReSharper disable once InconsistentNaming
	People=0,
	// ReSharper disable once InconsistentNaming
	Undead= 1
}
