/*
 * Holds one energy-use category for a bound view; each setter stores the new value and raises a
 * change notification only when it differs from the stored one, comparing strings ordinally
 * (case-sensitive) and numbers exactly.
 */
using System;

namespace ObveDex.Maui.ViewModels;

public class EnergyCategoryItemViewModel : BaseViewModel
{
	private string icon;
	private string name;
	private double value;
	private double percentage;
	private double width;

	public string Icon
	{
		get => icon;
		set
		{
			if (string.Equals(icon, value, StringComparison.Ordinal))
				return;

			icon = value;
			OnPropertyChanged();
		}
	}

	public string Name
	{
		get => name;
		set
		{
			if (string.Equals(name, value, StringComparison.Ordinal))
				return;

			name = value;
			OnPropertyChanged();
		}
	}

	public double Value
	{
		get => this.value;
		set
		{
			// NaN never equals itself, so assigning NaN again still notifies.
			if (this.value == value)
				return;

			this.value = value;
			OnPropertyChanged();
		}
	}

	public double Percentage
	{
		get => percentage;
		set
		{
			if (percentage == value)
				return;

			percentage = value;
			OnPropertyChanged();
		}
	}

	public double Width
	{
		get => width;
		set
		{
			if (width == value)
				return;

			width = value;
			OnPropertyChanged();
		}
	}
}
