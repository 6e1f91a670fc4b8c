/*
 * Pairs a display name with an integer status value; SetDeviceSPOCommand branches on Value being
 * 1, 0 or anything else, and each setter notifies only on a real change.
 */
namespace ObveDex.Maui.ViewModels;

public class StatusItemViewModel : BaseViewModel
{
	private string _name;
	private int _value;

	public string Name
    {
		get => _name;
		set
        {
			if (!string.Equals(_name, value, StringComparison.Ordinal))
			{
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
    }

	public int Value
    {
		get => _value;
		set
        {
			if (_value != value)
			{
				_value = value;
				OnPropertyChanged(nameof(Value));
			}
		}
    }
}
