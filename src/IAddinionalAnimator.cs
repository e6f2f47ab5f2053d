/// <summary>
/// Single-method contract for an extra animation step run through Animate.
/// </summary>
public interface IAddinionalAnimator
{
	void Animate();
}
