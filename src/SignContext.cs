/*
 * Context for the sign-in view, bound to its resource path.
 */
using UnityEngine;
using ZendaRa;

public class SignContext : BaseContext
{
    public SignContext() : base(new UIType("View/HomeScene/Signin"))
    {
    }
}
