/*
 * Pairs the home scene screen with its view resource path, given to the base context as a UIType.
 */
using ZendaRa;

public class HomeSceneContext : BaseContext
{
    public HomeSceneContext() : base(new UIType("View/HomeScene/HomeSceneView"))
    {
       
    }
}
