/*
 * Scroll view whose public scrollable flag switches off touch scrolling: when it is false, the
 * view neither intercepts touches from its children nor accepts a new gesture.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Microsoft.Maui.Platform;

namespace ObveDex.Maui.Platforms.Android
{
    public class CustomScrollView : MauiScrollView
    {
        public bool scrollable = true;
        public CustomScrollView(global::Android.Content.Context context) : base(context)
        {
        }
        public CustomScrollView(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public override bool OnTouchEvent(MotionEvent? e)
        {
            //Disable scroll
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    // Returning false on Down tells Android this view does not want the gesture,
                    // so it receives none of the move events that follow.
                    return scrollable && base.OnTouchEvent(e);
                default:
                    break;
            }
            return base.OnTouchEvent(e);
        }

        public override bool OnInterceptTouchEvent(MotionEvent? ev)
        {
            return scrollable && base.OnInterceptTouchEvent(ev);
        }
    }
}
