/*
 * Android canvas handler for BaseChart views. On any touch it asks the parent view not to
 * intercept touch events, so an enclosing container does not take over gestures on the chart. The
 * delegate is stored in a field so that DisconnectHandler unsubscribes the same instance it added.
 */
using Android.Views;
using ObveDex.Maui.Controls.Charts;
using SkiaSharp.Views.Android;
using SkiaSharp.Views.Maui.Handlers;

namespace ObveDex.Maui.Handlers;

public class OldGraphBaseChartSKCanvasHandler : SKCanvasViewHandler
{
    private EventHandler<View.TouchEventArgs> _customEvent;
    protected override SKCanvasView CreatePlatformView() => new SKCanvasView(Context);
    
    protected override void ConnectHandler(SKCanvasView platformView)
    {
        base.ConnectHandler(platformView);

        _customEvent = (s, e) =>
        {
            // A detached view has no parent, so the request is skipped.
            if (platformView.Parent != null)
            {
                platformView.Parent.RequestDisallowInterceptTouchEvent(true);
            }
        };

        if (VirtualView is BaseChart entry)
        {
            platformView.Touch += _customEvent;
        }
    }

    protected override void DisconnectHandler(SKCanvasView platformView)
    {
        base.DisconnectHandler(platformView);
        
        if (VirtualView is BaseChart entry)
        {
            platformView.Touch -= _customEvent;
        }
    }
}
