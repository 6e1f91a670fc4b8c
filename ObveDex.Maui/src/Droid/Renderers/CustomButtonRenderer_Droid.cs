/*
 * Button renderer that keeps the native text vertically centred and aligns it horizontally from
 * the CustomButton's HorizontalTextAlignment each time the element changes.
 */
using Android.Content;
using Android.Views;
using Microsoft.Maui.Controls.Compatibility.Platform.Android.FastRenderers;
using Microsoft.Maui;
using Microsoft.Maui.Controls.Platform;
using Widget = Microsoft.Maui.Controls;
using ObveDex.Maui.Controls;


namespace ObveDex.Maui.Droid.Renderers
{
    public class CustomButtonRenderer_Droid : ButtonRenderer
    {
        
        public CustomButtonRenderer_Droid(Context context) : base(context)
        {
        }

        /// <summary>
        /// Casts the base element, so this renderer must only be attached to CustomButton
        /// instances, or the cast throws.
        /// </summary>
        public new CustomButton Element => (CustomButton)base.Element;

        protected override void OnElementChanged(ElementChangedEventArgs<Widget.Button?> e)
        {
            base.OnElementChanged(e);

            SetTextAlignment();
        }

        public void SetTextAlignment()
        {
            Control.Gravity = Element.HorizontalTextAlignment.ToHorizontalGravityFlags() | GravityFlags.CenterVertical;
        }
    }
}
