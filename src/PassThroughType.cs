/// <summary>
/// Three pass-through modes; NotPass is 0 and so is the default.
/// </summary>
public enum PassThroughType
{
    NotPass,
    DamagePass,
    NoDamagePass

}
