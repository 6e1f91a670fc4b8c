/*
 * Android renderer exported for every Xamarin.Forms TimePicker. After the base setup, it replaces
 * the native control's background with a drawable whose stroke width is 0, so no border line is
 * visible.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using ObveDex.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;
using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(Xamarin.Forms.TimePicker), typeof(ObveDex.Droid.ExtendedTimePicker_Droid))]

namespace ObveDex.Droid
{
    /// <summary>
    ///     Extended time picker renderer with border
    /// </summary>
    public class ExtendedTimePicker_Droid : TimePickerRenderer
    {
        public ExtendedTimePicker_Droid(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                var gradientDrawable = new GradientDrawable();
                gradientDrawable.SetStroke(0, Color.LightGray);
                Control.SetBackground(gradientDrawable);
            }
        }
    }
}
