/// <summary>
/// Property attribute with an optional label, stored in heatFoods.
/// </summary>
public class FlagsEnumAttribute : UnityEngine.PropertyAttribute
{
    public string heatFoods;

    public FlagsEnumAttribute(string label)
    {
        heatFoods = label;
    }

    public FlagsEnumAttribute() { }
}
