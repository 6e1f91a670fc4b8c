/*
 * Styles the native field of the multi-line editor with a transparent background, no keyboard
 * suggestions and black hint text.
 */
using Android.Content;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Controls;
using Android.Text;
using Android.Views;
using Android.Widget;
using Graphics = Android.Graphics;
using Android.Content.Res;


namespace ObveDex.Maui.Droid.Renderers
{
    public class CustomEditor_Droid : EditorRenderer
    {
        public CustomEditor_Droid(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                var gd = new Graphics.Drawables.GradientDrawable();
                gd.SetColor((int)Graphics.Color.Transparent);
                Control.SetBackground(gd);
                // SetRawInputType changes the input flags without altering how the existing text
                // is shown; here it asks the keyboard not to offer suggestions.
                Control.SetRawInputType(Control.InputType | InputTypes.TextFlagNoSuggestions);
                // ValueOf gives one colour for every state, so the hint stays black when focused
                // or disabled.
                Control.SetHintTextColor(global::Android.Content.Res.ColorStateList.ValueOf(Graphics.Color.Black));
            }
        }
    }
}
