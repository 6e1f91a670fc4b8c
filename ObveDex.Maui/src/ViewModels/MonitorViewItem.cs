/*
 * Two view models for one row of a list whose items can have a switch and optional lower and upper
 * limits. MonitorViewItem keeps backing fields, and each setter returns early when the value is
 * unchanged. Otherwise a setter raises change notifications for its own property and for every
 * computed property that reads it. For example, Active refreshes SwitchColor, HelpText and both
 * value/active flags. LimitValues must be set before ThicknessForMonitorValues,
 * NoValueAndNotActive or HasValueAndNotActive is read, because those getters dereference it
 * without a null check.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using ObveDex.Core.Models;
using Microsoft.Maui.Storage;

namespace ObveDex.Maui.ViewModels;

/// <summary>
/// Plain holder of the limits as auto-properties; changing them in place raises no notification, so
/// dependants refresh only when a new instance is assigned to MonitorViewItem.LimitValues.
/// </summary>
public class MonitorLimitValues : INotifyPropertyChanged
{
	public event PropertyChangedEventHandler? PropertyChanged;
	public int? LowerLimit { get; set; }
	public int? UpperLimit { get; set; }
	public string? LowerLimitString { get; set; }
	public string? UpperLimitString { get; set; }
	public bool HasLowerLimit { get; set; }
	public bool HasUpperLimit { get; set; }
	public bool HasValues { get; set; }
}

public class MonitorViewItem : BaseViewModel
{
	private bool _isOnlyItemInList = false;
	private bool _isLastItem = false;
	private bool _isFirstItem = false;
	private string _name;
	private bool _active = false;
	private bool _canHaveMonitor = false;
	private int _savedId;
	private string _subscriptionNr;
	private MonitorLimitValues limitValues;
	private string acessibilityLowLabelText;
	private string acessibilityHighLabelText;
	
	public bool IsOnlyItemInList
	{
		get => _isOnlyItemInList;
		set
		{
			if(_isOnlyItemInList == value) return;
			_isOnlyItemInList = value;
			// Thickness depends on this flag, so it is refreshed before the flag's own
			// notification.
			OnPropertyChanged(nameof(Thickness));
			OnPropertyChanged(nameof(IsOnlyItemInList));
		}
	}
	/// <summary>
	/// Derived from Active alone; the Active setter raises its change notification.
	/// </summary>
	public string SwitchColor
	{
		get
		{
			if(Active)
			{
				return "#702082";
			}
			else
			{
				return "#F3F3F3";
			}
		}
	}
	public bool IsLastItem
	{
		get => _isLastItem;
		set
		{
			if(_isLastItem == value) return;
			_isLastItem = value;
			OnPropertyChanged(nameof(Thickness));
			OnPropertyChanged(nameof(IsLastItem));
		}
	}
	public bool IsFirstItem
	{
		get => _isFirstItem;
		set
		{
			if(_isFirstItem == value) return;
			_isFirstItem = value;
			OnPropertyChanged(nameof(Thickness));
			OnPropertyChanged(nameof(IsFirstItem));
		}
	}
	public string Name
	{
		get => _name;
		set
		{
			// A null value reaches value.Length below and throws, unless the current name is also
			// null.
			if(string.Equals(_name, value, StringComparison.Ordinal))	 return;
			// Truncation depends on CanHaveMonitor at the moment Name is set, so CanHaveMonitor
			// has to be assigned first. Example: a 30-character name becomes its first 28
			// characters plus "...", 31 characters in all.
			if(value.Length > 28 && CanHaveMonitor)	
			{
				_name = value[0..28] + "...";
				OnPropertyChanged(nameof(HelpText));
			}
			else
			{
				_name = value;
				OnPropertyChanged(nameof(HelpText));
			}
			OnPropertyChanged(nameof(Name));
		}
	}
	/// <summary>
	/// Appends one fixed sentence to the name. CanHaveMonitor is checked first, so Active only
	/// matters for items that can have a monitor.
	/// </summary>
	public string HelpText
	{
		get
		{
			if(!_canHaveMonitor)
			{
				return _name + ". Bevakning kan inte skapas för denna anläggning.";
			}
			else
			{
				if(_active)
				{
					return _name + ". Switch. Bevakningen för anläggningen är påslagen.";
				}
				else
				{
					return _name + ". Switch. Bevakningen för anläggningen är avslagen.";
				}
			}
		}
	}
	public bool CanHaveMonitor
	{
		get => _canHaveMonitor;
		set
		{
			if(_canHaveMonitor == value) return;
			_canHaveMonitor = value;
			OnPropertyChanged(nameof(HelpText));
			OnPropertyChanged(nameof(CanHaveMonitor));
		}
	}
	public int SavedId
	{
		get => _savedId;
		set
		{
			if(_savedId == value) return;
			_savedId = value;
			OnPropertyChanged(nameof(SavedId));
		}
	}
	public string SubscriptionNr
	{
		get => _subscriptionNr;
		set
		{
			if(string.Equals(_subscriptionNr, value, StringComparison.Ordinal))	 return;
			_subscriptionNr = value;
			OnPropertyChanged(nameof(SubscriptionNr));
		}
	}
	public bool Active
	{
		get => _active;
		set
		{
			if(_active == value) return;
			_active = value;
			OnPropertyChanged(nameof(SwitchColor));
			OnPropertyChanged(nameof(HelpText));
			OnPropertyChanged(nameof(NoValueAndNotActive));
			OnPropertyChanged(nameof(HasValueAndNotActive));
			OnPropertyChanged(nameof(Active));
		}
	}
	
	/// <summary>
	/// The iOS and Android branches are identical; any other platform gets no vertical margin. The
	/// middle-item check runs first, so an item with IsOnlyItemInList set but neither IsFirstItem
	/// nor IsLastItem gets (16,0,16,0). Example: first but not last and not only gives (16,8,16,0),
	/// which is top spacing only.
	/// </summary>
	public Thickness Thickness
	{
	get
	{
		if (DeviceInfo.Platform == DevicePlatform.iOS)
		{
			if (!IsLastItem && !IsFirstItem)
			{
				return new Thickness(16, 0, 16, 0);
			}
			if(IsOnlyItemInList)
			{
				return new Thickness(16, 8, 16, 8);
			}
			if (IsLastItem)
			{
				return new Thickness(16, 0, 16, 8);
			}
			if (IsFirstItem)
			{
				return new Thickness(16, 8, 16, 0);
			}
		}
		else if (DeviceInfo.Platform == DevicePlatform.Android)
		{
			if (!IsLastItem && !IsFirstItem)
			{
				return new Thickness(16, 0, 16, 0);
			}
			if(IsOnlyItemInList)
			{
				return new Thickness(16, 8, 16, 8);
			}
			if (IsLastItem)
			{
				return new Thickness(16, 0, 16, 8);
			}
			if (IsFirstItem)
			{
				return new Thickness(16, 8, 16, 0);
			}
		}
		// Also reached when the platform branches fall through, which they cannot for iOS or
		// Android.
		return new Thickness(16,0,16,0);
	}
	}
	/// <summary>
	/// On iOS and Android, any limit present removes the 8-unit top margin. With no limits, or on
	/// other platforms, the result is (42,8,0,0).
	/// </summary>
	public Microsoft.Maui.Thickness ThicknessForMonitorValues
	{
		get
		{
			if (DeviceInfo.Platform == DevicePlatform.iOS)
			{
				
				if(LimitValues.HasUpperLimit && LimitValues.HasLowerLimit)	
				{
					return new Thickness(42, 0, 0, 0);
				}	
				else if(LimitValues.HasUpperLimit && !LimitValues.HasLowerLimit)		
				{
					return new Thickness(42, 0, 0, 0);
				}
				else if	(!LimitValues.HasUpperLimit && LimitValues.HasLowerLimit)	
				{
					return new Thickness(42, 0, 0, 0);
				}
			}
			else if (DeviceInfo.Platform == DevicePlatform.Android) 
			{
				if(LimitValues.HasUpperLimit && LimitValues.HasLowerLimit)	
				{
					return new Thickness(42, 0, 0, 0);
				}	
				else if(LimitValues.HasUpperLimit && !LimitValues.HasLowerLimit)		
				{
					return new Thickness(42, 0, 0, 0);
				}
				else if	(!LimitValues.HasUpperLimit && LimitValues.HasLowerLimit)	
				{
					return new Thickness(42, 0, 0, 0);
				}
			}
			return new Thickness(42, 8, 0, 0);
		}
	}
	public MonitorLimitValues LimitValues
	{
		get => limitValues;
		set
		{
			// MonitorLimitValues does not override Equals, so this compares references. Assigning
			// a new instance with equal contents still notifies.
			if(Equals(limitValues, value))	 return;
			limitValues = value;
			OnPropertyChanged(nameof(ThicknessForMonitorValues));
			OnPropertyChanged(nameof(NoValueAndNotActive));
			OnPropertyChanged(nameof(HasValueAndNotActive));
			OnPropertyChanged(nameof(LimitValues));
		}
	}
	/// <summary>
	/// NoValueAndNotActive and HasValueAndNotActive are mutually exclusive, and both are false
	/// while Active is true.
	/// </summary>
	public bool NoValueAndNotActive
	{
		get
		{
			if(!Active && !LimitValues.HasValues)
			{
				return true;
			}
			return false;
		}
	}
	public bool HasValueAndNotActive
	{
		get
		{
			if(!Active && LimitValues.HasValues)
			{
				return true;
			}
			return false;
		}
	}
	public string AcessibilityLowLabelText
	{
		get => acessibilityLowLabelText;
		set
		{
			if(string.Equals(acessibilityLowLabelText, value, StringComparison.Ordinal))	 return;
			acessibilityLowLabelText = value;
			OnPropertyChanged(nameof(AcessibilityLowLabelText));
		}
	}
	public string AcessibilityHighLabelText
	{
		get => acessibilityHighLabelText;
		set
		{
			if(string.Equals(acessibilityHighLabelText, value, StringComparison.Ordinal))	 return;
			acessibilityHighLabelText = value;
			OnPropertyChanged(nameof(AcessibilityHighLabelText));
		}
	}
}
