/*
 * Declares callback delegates that take zero to four arguments and return nothing, and a
 * controller interface.
 */
using ZendaRa.StrategyGameKit;

public delegate void Callback();//无参数无返回值
public delegate void Callback<T>(T arg1); // 一个参数无返回值
public delegate void Callback<T, U>(T arg1, U arg2); //两个参数
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);//三个参数无返回值
public delegate void Callback<T, U, V, W>(T arg1, U arg2, V arg3, W arg4);

/// <summary>
/// Implementers must expose all four controllers with setters, so each controller can be assigned
/// after construction.
/// </summary>
public interface IController
{
    SkeletonController SkeletonController
    {
        get;
        set;
    }
    ColliderController ColliderController
    {
        get;
        set;
    }
    CharacterUIController CharacterUIController
    {
        get;
        set;
    }
    PointController PointController
    {
        get;
        set;
    }
}
