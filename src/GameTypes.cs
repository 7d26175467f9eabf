/// <summary>
/// Declares game-wide enums for displayed equipment, curve modes, equipment parts and properties,
/// currencies, game modes, gun kinds, items, difficulties and ground lines, along with an interface
/// for reading and setting ammo counts.
/// </summary>
public enum CurrentDisplayInterfaceType
{
    MianGun,
    OffHandGun,
    Helmet,
    Cloth,
    Shoe
}

public enum CurveIntegralType
{
    Weighting,
    Integral
}

public enum EquipPartType
{
    Head,
    Body,
    Shoe
}

public enum EquipPropertyType
{
    HP,
    Defence,
    Critical
}

public enum GameCashType
{
    GOLD,
    DIAMOND,
    BLOOD_PACK,
    AdsPoint
}

public enum GameMode
{
    MainMission,
    /// <summary>
    /// Mission and Single are aliases of MainMission and all equal 0, so a switch cannot list them
    /// as separate cases.
    /// </summary>
    Mission = MainMission, Single = MainMission,
    Endless
}

/// <summary>
/// Values are explicit and out of declaration order: SMG is 1 and ShotGun is 3, and no member has a
/// value from 5 to 8.
/// </summary>
public enum GunType
{
    HandGun = 0,
    ShotGun = 3,
    SMG = 1,
    AWP = 2,
    Bow = 4,
    Compose = 9
}

public interface IGunInfo
{
    int CurrentAmmoRemain
    {
        get;
        set;
    }
    int TotalAmmo
    {
        get;
        set;
    }
}

public enum IapProductType
{
    Gun,
    Helmet,
    Cloth,
    Shoe
}

public enum ItemEffectType
{
    Gold,
    HP,
    Antidote
}

public enum ItemType
{
    Gold,
    Consume,
    Compound_Full,
    Compound_Chip,
    Unable,
    Gun,
    Helmet,
    Cloth,
    Shoe
}

public enum StageDifficulty
{
    Easy,
    Normal,
    Hard
}

public enum StandInGroundLine
{
    Ground,
    Ground1,
    Ground2,
    Ground3,
    Ground4
}
