/*
 * Restyles the native editor. Its background is replaced with a transparent drawable, which
 * removes the default underline. Text suggestions are turned off, and the hint text is drawn in
 * black.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ObveDex.Droid.Renderers
{
    public class CustomEditor_Droid : EditorRenderer
    {
        public CustomEditor_Droid(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            // Styling runs only once a native control exists.
            if (Control != null)
            {
                var gd = new GradientDrawable();
                gd.SetColor((int)Android.Graphics.Color.Transparent);
                Control.SetBackground(gd);
                // The no-suggestions flag is added to the raw input type, so the keyboard
                // offers no word suggestions.
                Control.SetRawInputType(Control.InputType | global::Android.Text.InputTypes.TextFlagNoSuggestions);
                Control.SetHintTextColor(ColorStateList.ValueOf(Android.Graphics.Color.Black));
            }
        }
    }
}
