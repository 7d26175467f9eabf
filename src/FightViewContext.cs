/*
 * Context that opens the fight view from the View/FightScene/FightView path.
 */
using Mogo.Util;
using ZendaRa;

public class FightViewContext : BaseContext
{
    public FightViewContext () : base(new UIType("View/FightScene/FightView"))
	{
	}
}
