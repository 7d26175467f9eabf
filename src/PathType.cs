/// <summary>
/// 子弹轨迹
/// </summary>
public enum PathType
{

    /// <summary>
    /// 直线锁定敌人
    /// </summary>
    StraightLine_AimTarget,
    /// <summary>
    /// 抛物线锁定敌人
    /// </summary>
    Parabola_AimTarget,
    /// <summary>
    /// 没有目标的直线
    /// </summary>
    StraightLine_NoTarget,
    /// <summary>
    /// 未指定目标的抛物线
    /// </summary>
    Parabola_NoTarget,
 
}
