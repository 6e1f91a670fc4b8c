/*
 * Adds a HorizontalTextAlignment value to FocusableButton, held in a plain field rather than a
 * bindable property and announced only when the value actually changes.
 */
namespace ObveDex.Maui.Controls
{
    public class CustomButton : FocusableButton
    {
        private TextAlignment _horizontalTextAlignment;
        public TextAlignment HorizontalTextAlignment
        {
            get
            {
                return _horizontalTextAlignment;
            }
            set
            {
                if (_horizontalTextAlignment == value) return;
                _horizontalTextAlignment = value;
                OnPropertyChanged(nameof(HorizontalTextAlignment));
            }
        }
    }
}
