/*
 * Pairs the quit confirmation dialog with its view resource path for the context manager.
 */
using ZendaRa;

public class QuitGameContext: ZendaRa.BaseContext
{

   public QuitGameContext() : base(new UIType("View/HomeScene/QuitGameView"))
    {
        
    }
}
