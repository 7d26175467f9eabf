using UnityEngine;
/// <summary>
/// Underlying values follow declaration order: Circle 0, Square 1, Ray 2.
/// </summary>
public enum BoxType
{
    /// <summary>
    /// 圆
    /// </summary>
    Circle,
    /// <summary>
    /// 方
    /// </summary>
    Square,
    Ray
}
