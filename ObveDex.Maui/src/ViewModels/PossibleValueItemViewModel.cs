/*
 * Holds a name, a type and a value as three strings for binding; each setter calls
 * OnPropertyChanged only when it receives a different string.
 */
namespace ObveDex.Maui.ViewModels
{
    public class PossibleValueItemViewModel : BaseViewModel
    {
        private string name;
        private string type;
        private string value;

        public string Name
        {
            get => this.name;
            set
            {
                // The comparison is ordinal, so changing "Abc" to "abc" counts as a change and
                // notifies, while null to null is equal and raises nothing.
                if (string.Equals(this.name, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string Type
        {
            get => this.type;
            set
            {
                if (string.Equals(this.type, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.type = value;
                OnPropertyChanged(nameof(Type));
            }
        }

        public string Value
        {
            get => this.value;
            set
            {
                // Inside this setter, this.value is the field and bare value is the incoming
                // argument, so the this. prefix is what keeps the comparison from reading the same
                // value twice.
                if (string.Equals(this.value, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.value = value;
                OnPropertyChanged(nameof(Value));
            }
        }
    }
}
