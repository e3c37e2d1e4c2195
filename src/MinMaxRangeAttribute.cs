/// <summary>
/// Attribute that holds a minimum and a maximum float, set once by its constructor and readable
/// through Min and Max.
/// </summary>
public class MinMaxRangeAttribute : System.Attribute
{
    public MinMaxRangeAttribute(float min, float max) 
    { 
        Min = min; Max = max;
    }

    public float Min { get; private set; }
    public float Max { get; private set; }
}
