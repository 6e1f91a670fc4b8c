/*
 * Bindable id and name pair; each setter raises a property change only when the new value differs
 * from the stored one.
 */
namespace ObveDex.Maui.ViewModels
{
    public class CompareItemViewModel: BaseViewModel
    {
        public CompareItemViewModel() { }

        private int id;
        public int Id
        {
            get => id;
            set
            {
                if (id == value) return;
                id = value;
                OnPropertyChanged();
            }
        }

        private string name;
        public string Name
        {
            get => name;
            set
            {
                // Ordinal comparison means names that differ only in letter case still count as a
                // change.
                if (string.Equals(name, value, StringComparison.Ordinal)) return;
                name = value;
                OnPropertyChanged();
            }
        }
    }
}
