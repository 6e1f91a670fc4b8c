/*
 * Converts a MAUI text alignment into Android horizontal gravity for native views.
 */
using Android.Views;

namespace ObveDex.Maui.Droid.Renderers
{
    public static class AlignmentHelper
    {
        public static GravityFlags ToHorizontalGravityFlags(this Microsoft.Maui.TextAlignment alignment)
        {
            if (alignment == Microsoft.Maui.TextAlignment.Center)
            {
                return GravityFlags.CenterHorizontal;
            }

            // End maps to Right and Start to Left, which are fixed sides that do not mirror in
            // right-to-left layouts.
            return alignment == Microsoft.Maui.TextAlignment.End ? GravityFlags.Right : GravityFlags.Left;
        }
    }
}
