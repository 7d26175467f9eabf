/// <summary>
/// Two prop kinds; Projectile is 0 and so is the default.
/// </summary>
public enum PropType
{
    Projectile,
    DamageBox,
}
