/// <summary>
/// Holds a float in a class, so that null can mean no value.
/// </summary>
public class NullableFloat
{
    public float Value;

    public NullableFloat(float value)
    {
        Value = value;
    }
}
