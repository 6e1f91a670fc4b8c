/*
 * Extends the MAUI map handler: after the base connects the Android MapView, a MapCallbackHandler
 * holding this handler receives the map asynchronously through GetMapAsync.
 */
using Android.Gms.Maps;
using Microsoft.Maui.Maps.Handlers;
using ObveDex.Maui.Platforms.Android.Handlers;
using View = Android.Views.View;

namespace ObveDex.Maui.Handlers;

public class CustomMapHandler : MapHandler
{
    
    protected override void ConnectHandler(MapView platformView)
    {
        base.ConnectHandler(platformView);
                
        MapCallbackHandler mapCallbackHandler = new MapCallbackHandler(this);
        
        PlatformView.GetMapAsync(mapCallbackHandler);
        
    }
}
