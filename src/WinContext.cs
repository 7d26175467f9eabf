/*
 * Context that maps the win screen to its fight-scene prefab path.
 */
using UnityEngine;
using ZendaRa;
using UnityEngine.UI;




public class WinContext : BaseContext
{
    public WinContext() : base(new UIType("View/FightScene/WinView"))
    {
    }
}
