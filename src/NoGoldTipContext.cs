/*
 * Pairs the gold-shortage prompt with its view resource path for the context manager.
 */
using ZendaRa;

public class NoGoldTipContext: ZendaRa.BaseContext
{

   public NoGoldTipContext() : base(new UIType("View/HomeScene/NoGoldTipView"))
    {
        
    }
}
