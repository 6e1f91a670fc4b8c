/*
 * Button that stores its own horizontal text alignment, hiding any inherited member of that name,
 * and raises a change notification only when the value differs.
 */
using Xamarin.Forms;

namespace ObveDex.Controls
{
    public class CustomButton : FocusableButton
    {

        private TextAlignment horizontalTextAlignment;

        public new TextAlignment HorizontalTextAlignment
        {
            get => horizontalTextAlignment;
            set
            {
                if (horizontalTextAlignment == value)
                    return;
                horizontalTextAlignment = value;
                OnPropertyChanged(nameof(HorizontalTextAlignment));
            }
        }
    }
}
