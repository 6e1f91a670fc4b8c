/*
 * Holds a time string and an id as bindable properties, both set through the constructor, with
 * each setter raising a change notification only when an ordinal string comparison finds a
 * different value.
 */
namespace ObveDex.Maui.ViewModels;

public class StartTimeItemViewModel : BaseViewModel
{
	private string _time;
	private string _id;

	public StartTimeItemViewModel(string time, string id)
	{
		Time = time;
		Id = id;
	}

	public string Time
	{
		get => _time;
		set
		{
			if (!string.Equals(_time, value, StringComparison.Ordinal))
			{
				_time = value;
				OnPropertyChanged(nameof(Time));
			}
		}
	}

	public string Id
	{
		get => _id;
		set
		{
			if (!string.Equals(_id, value, StringComparison.Ordinal))
			{
				_id = value;
				OnPropertyChanged(nameof(Id));
			}
		}
	}
}
