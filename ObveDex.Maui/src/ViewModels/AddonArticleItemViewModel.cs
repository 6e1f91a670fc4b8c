/*
 * Holds one article's value and unit as text and joins them into an accessibility label; changing
 * either part also re-announces that label.
 */
namespace ObveDex.Maui.ViewModels
{
    public class AddonArticleItemViewModel : BaseViewModel
    {
        private string _value;
        public string Value
        {
            get => _value;
            set
            {
                if (string.Equals(_value, value, StringComparison.Ordinal))
                    return;

                _value = value;
                OnPropertyChanged(nameof(AddonArticleAccessibility));
                OnPropertyChanged(nameof(Value));
            }
        }
        private string _unit;
        public string Unit
        {
            get => _unit;
            set
            {
                if (string.Equals(_unit, value, StringComparison.Ordinal))
                    return;

                _unit = value;
                OnPropertyChanged(nameof(AddonArticleAccessibility));
                OnPropertyChanged(nameof(Unit));
            }
        }
        public string AddonArticleAccessibility
        {
            // Concatenation turns a null part into empty text, so Value "2" with Unit "kg" gives
            // "2 kg", and Value "2" with no unit gives "2 ".
            get => _value + " " + _unit;
        }
    }
}
