/*
 * Extension method that turns a Xamarin.Forms text alignment into Android horizontal gravity;
 * Center and End have their own flags.
 */
using Android.Runtime;
using Android.Views;
using Xamarin.Forms;
using XFGravity = Xamarin.Forms.TextAlignment;

namespace ObveDex.Droid.Renderers
{
    public static class AlignmentHelper
    {
        public static GravityFlags ToHorizontalGravityFlags(this XFGravity alignment)
        {
            switch (alignment)
            {
                case XFGravity.Center:
                    return GravityFlags.CenterHorizontal;
                case XFGravity.End:
                    return GravityFlags.Right;
                // Start, and any value not listed above, falls back to Left gravity.
                default:
                    return GravityFlags.Left;
            }
        }



    }
}
