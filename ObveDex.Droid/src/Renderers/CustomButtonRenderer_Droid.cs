/*
 * Renders the custom button with a fast renderer. The label is aligned horizontally from the
 * element's HorizontalTextAlignment and always centred vertically.
 */
using Android.Content;
using Android.Views;
using ObveDex.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.FastRenderers;

namespace ObveDex.Droid.Renderers
{
    public class CustomButtonRenderer_Droid : Xamarin.Forms.Platform.Android.FastRenderers.ButtonRenderer
    {
        public CustomButtonRenderer_Droid(Context context) : base(context)
        {
        }

        /// <summary>
        /// Hides the base Element behind a cast to the custom button type; the cast throws if the
        /// renderer is attached to a plain Button.
        /// </summary>
        public global::ObveDex.Controls.CustomButton Element => ((global::ObveDex.Controls.CustomButton)base.Element);

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            SetTextAlignment();
        }

        public void SetTextAlignment()
        {
            // OR-ing in CenterVertical keeps the text vertically centred whatever horizontal
            // gravity the helper returns.
            Control.Gravity = AlignmentHelper.ToHorizontalGravityFlags(Element.HorizontalTextAlignment) | GravityFlags.CenterVertical;
        }
    }
}
