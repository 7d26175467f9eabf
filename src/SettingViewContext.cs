/*
 * Pairs the settings screen with its view resource path for the context manager.
 */
using ZendaRa;

public class SettingViewContext: ZendaRa.BaseContext
{

   public SettingViewContext() : base(new UIType("View/HomeScene/SettingView"))
    {
        
    }
}
