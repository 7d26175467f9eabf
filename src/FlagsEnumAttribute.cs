/// <summary>
/// Property attribute with an optional label, stored in displayName.
/// </summary>
public class FlagsEnumAttribute : UnityEngine.PropertyAttribute
{
    public string displayName;

    public FlagsEnumAttribute(string label)
    {
        displayName = label;
    }

    public FlagsEnumAttribute() { }
}
