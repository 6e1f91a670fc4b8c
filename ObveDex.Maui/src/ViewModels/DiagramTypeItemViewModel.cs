/*
 * Pairs a display name with a DiagramType for listing diagram kinds. Each setter skips an equal
 * value and otherwise raises PropertyChanged for the property it changed.
 */
using ObveDex.Core.Models.Enums;

namespace ObveDex.Maui.ViewModels
{
    public class DiagramTypeItemViewModel : BaseViewModel
    {
        private string _name;
        private DiagramType _value;

        public string Name
        {
            get => _name;
            set
            {
                if (Equals(_name, value))
                    return;

                _name = value;
                OnPropertyChanged();
            }
        }

        public DiagramType Value
        {
            get => _value;
            set
            {
                if (_value == value)
                    return;

                _value = value;
                OnPropertyChanged();
            }
        }
    }
}
