/*
 * Renders the time picker with a plain background whose zero-width stroke draws no border,
 * replacing the default underlined field.
 */
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;
using Android.Content;
using Graphics = Android.Graphics;

namespace ObveDex.Maui.Droid
{
    public class ExtendedTimePicker_Droid : TimePickerRenderer
    {
        public ExtendedTimePicker_Droid(Context context) : base(context)
        {
            
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            base.OnElementChanged(e);

            // Control is null until the native view exists; styling is applied only once it does.
            if (Control != null)
            {
                var gd = new Graphics.Drawables.GradientDrawable();
                gd.SetStroke(0, Graphics.Color.LightGray);
                Control.SetBackground(gd);
            }
        }
    }
}
