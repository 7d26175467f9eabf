/// <summary>
/// Declares event delegates that take the sender first and up to four typed arguments, a small
/// float floor constant, and an axis enum.
/// </summary>
public delegate void EventHandlerEx(object sender);
public delegate void EventHandlerEx<T>(object sender, T eventArg);
public delegate void EventHandlerEx<T, U>(object sender, T eventArg0, U eventArg1);
public delegate void EventHandlerEx<T, U, V>(object sender, T eventArg0, U eventArg1, V eventArg2);
public delegate void EventHandlerEx<T, U, V, W>(object sender, T eventArg0, U eventArg1, V eventArg2, W eventArg3);
/// <summary>
/// Its MinValue is 1e-12, a tiny positive number, unlike float.MinValue, which is the most negative
/// float.
/// </summary>
public struct Float
{
    /// <summary>
    /// 最低限制
    /// </summary>
    public const float MinValue = 0.000000000001F;

}
public enum Axis
{
    /// <summary>
    /// 横坐标
    /// </summary>
    X,
    /// <summary>
    /// 纵坐标
    /// </summary>
    Y,
    /// <summary>
    /// 深度坐标
    /// </summary>
    Z
}
