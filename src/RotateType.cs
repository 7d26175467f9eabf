using UnityEngine;

/// <summary>
/// Freezing is 0, so an unset field means no rotation.
/// </summary>
public enum RotateType
{
    /// <summary>
    /// 冻结
    /// </summary>
    Freezing,
    WithVelocity,
    Random
}
