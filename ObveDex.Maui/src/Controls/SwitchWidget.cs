/*
 * Exposes a tile's content and look as bindable properties: title, description, an optional value
 * with unit, icon, logo, colours and a toggled flag. A tap reaches the tile through Command.
 * Command forwards the tap to the bound ClickCommand and passes it ClickCommandParameter. Each
 * property wrapper skips the write when the new value equals the stored one, then stores it and
 * raises a change notice.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;

namespace ObveDex.Maui.Controls;

[XamlFilePath("Controls\\Widgets\\SwitchWidget.xaml")]
public partial class SwitchWidget : ContentView
{
	/// <summary>
	/// Stays null until Command is first read, and is then reused for the life of the tile.
	/// </summary>
	ICommand command;
	/// <summary>
	/// The wrapper does not capture ClickCommand or its parameter when it is built. It reads both
	/// on every tap, so later rebinding takes effect without a new Command. If ClickCommand is
	/// null, a tap does nothing.
	/// </summary>
	public System.Windows.Input.ICommand Command => command ?? (command = new Command(() => { ClickCommand?.Execute(ClickCommandParameter); }));

	public SwitchWidget()
	{
		// Builds the visual tree from the XAML named in the class attribute, which binds to the
		// properties below.
		InitializeComponent();
	}
	
	#region Click

	/// <summary>
	/// Neither property has a default value, so both start as null.
	/// </summary>
	public static readonly BindableProperty ClickCommandProperty = BindableProperty.Create(nameof(ClickCommand), typeof(ICommand), typeof(SwitchWidget));

	public static readonly BindableProperty ClickCommandParameterProperty = BindableProperty.Create(nameof(ClickCommandParameter), typeof(object), typeof(SwitchWidget));

	public ICommand ClickCommand
	{
		get => (ICommand)GetValue(ClickCommandProperty);
		set
		{
			// Equals compares by reference unless the command type overrides it. Setting the same
			// instance again therefore raises no notice.
			if (Equals(ClickCommand, value)) return;
			SetValue(ClickCommandProperty, value);
			// Bindings that target ClickCommandProperty call SetValue directly and skip this
			// wrapper. In that case the notice for Command is raised only when code assigns the
			// property.
			this.OnPropertyChanged(nameof(Command));
			this.OnPropertyChanged(nameof(ClickCommand));
		}
	}

	public object ClickCommandParameter
	{
		get => GetValue(ClickCommandParameterProperty);
		set
		{
			if (Equals(ClickCommandParameter, value)) return;
			SetValue(ClickCommandParameterProperty, value);
			this.OnPropertyChanged(nameof(Command));
			this.OnPropertyChanged(nameof(ClickCommandParameter));
		}
	}
	#endregion
	#region Texts

	public static readonly BindableProperty TextTitleProperty = BindableProperty.Create(nameof(TextTitle), typeof(string), typeof(SwitchWidget));

	public static readonly BindableProperty TextDescriptionProperty = BindableProperty.Create(nameof(TextDescription), typeof(string), typeof(SwitchWidget));

	public static readonly BindableProperty ShowValueProperty = BindableProperty.Create(nameof(ShowValue), typeof(bool), typeof(SwitchWidget), false);

	public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(string), typeof(SwitchWidget));

	public static readonly BindableProperty UnitProperty = BindableProperty.Create(nameof(Unit), typeof(string), typeof(SwitchWidget));

	public string TextTitle
	{
		get => (string)GetValue(TextTitleProperty);
		set
		{
			// Ordinal comparison treats two nulls as equal but null and an empty string as
			// different. Changing null to "" therefore still stores the new value and notifies.
			if (string.Equals(TextTitle, value, StringComparison.Ordinal)) return;
			SetValue(TextTitleProperty, value);
			OnPropertyChanged();
		}
	}
	

	public string TextDescription
	{
		get => (string)GetValue(TextDescriptionProperty);
		set
		{
			if (string.Equals(TextDescription, value, StringComparison.Ordinal)) return;
			SetValue(TextDescriptionProperty, value);
			OnPropertyChanged();
		}
	}
	

	/// <summary>
	/// The default is false, so the value and unit stay hidden unless a caller turns this on.
	/// </summary>
	public bool ShowValue
	{
		get => (bool)GetValue(ShowValueProperty);
		set
		{
			if (ShowValue == value) return;
			SetValue(ShowValueProperty, value);
			OnPropertyChanged();
		}
	}
	

	public string Value
	{
		get => (string)GetValue(ValueProperty);
		set
		{
			if (string.Equals(Value, value, StringComparison.Ordinal)) return;
			SetValue(ValueProperty, value);
			OnPropertyChanged();
		}
	}
	

	public string Unit
	{
		get => (string)GetValue(UnitProperty);
		set
		{
			if (string.Equals(Unit, value, StringComparison.Ordinal)) return;
			SetValue(UnitProperty, value);
			OnPropertyChanged();
		}
	}
	#endregion
	#region Icon

	/// <summary>
	/// Typed as object so a binding can supply any image or glyph source. The default is null.
	/// </summary>
	public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(object), typeof(SwitchWidget), null);

	[AllowNull]
	public object Icon
	{
		get => GetValue(IconProperty);
		set
		{
			if (Equals(Icon, value)) return;
			SetValue(IconProperty, value);
			OnPropertyChanged();
		}
	}
	#endregion
	#region Logo

	public static readonly BindableProperty LogoProperty = BindableProperty.Create(nameof(Logo), typeof(object), typeof(SwitchWidget), null);

	/// <summary>
	/// The default is false, so a logo set without this flag is not shown.
	/// </summary>
	public static readonly BindableProperty ShowLogoProperty = BindableProperty.Create(nameof(ShowLogo), typeof(bool), typeof(SwitchWidget), false);

	[AllowNull]
	public object Logo
	{
		get => GetValue(LogoProperty);
		set
		{
			if (Equals(Logo, value)) return;
			SetValue(LogoProperty, value);
			OnPropertyChanged();
		}
	}

	public bool ShowLogo
	{
		get => (bool)GetValue(ShowLogoProperty);
		set
		{
			if (ShowLogo == value) return;
			SetValue(ShowLogoProperty, value);
			OnPropertyChanged();
		}
	}
	#endregion
	#region States
	/// <summary>
	/// Both colour properties are typed as object with a null default, so any value a binding
	/// supplies is accepted as it is.
	/// </summary>
	public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(object), typeof(SwitchWidget), null);

	public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(object), typeof(SwitchWidget), null);

	public static readonly BindableProperty IsNotGrayProperty = BindableProperty.Create(nameof(IsNotGray), typeof(bool), typeof(SwitchWidget), false);

	public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(SwitchWidget), false);

	[AllowNull]
	public object Color
	{
		get => GetValue(ColorProperty);
		set
		{
			if (Equals(Color, value)) return;
			SetValue(ColorProperty, value);
			OnPropertyChanged();
		}
	}

	[AllowNull]
	public object TextColor
	{
		get => GetValue(TextColorProperty);
		set
		{
			if (Equals(TextColor, value)) return;
			SetValue(TextColorProperty, value);
			OnPropertyChanged();
		}
	}

	public bool IsNotGray
	{
		get => (bool)GetValue(IsNotGrayProperty);
		set
		{
			if (IsNotGray == value) return;
			SetValue(IsNotGrayProperty, value);
			OnPropertyChanged();
		}
	}

	/// <summary>
	/// The default is false. The setter notifies only when the value flips between true and false.
	/// </summary>
	public bool IsToggled
	{
		get => (bool)GetValue(IsToggledProperty);
		set
		{
			if (IsToggled == value) return;
			SetValue(IsToggledProperty, value);
			OnPropertyChanged();
		}
	}

	/// <summary>
	/// A plain field rather than a bindable property. IconFamily can therefore act as a binding
	/// source but not as a binding target.
	/// </summary>
	string iconFamily;
	public string IconFamily
	{
		get => iconFamily;
		set
		{
			if (string.Equals(iconFamily, value, StringComparison.Ordinal)) return;
			iconFamily = value;
			OnPropertyChanged();
		}
	}

	/// <summary>
	/// Like IconFamily, this state lives only in the field. Its notice is raised only when code
	/// assigns HasFocus.
	/// </summary>
	bool hasFocus;

	public bool HasFocus
	{
		get => hasFocus;
		set
		{
			if (hasFocus == value) return;
			hasFocus = value;
			OnPropertyChanged();
		}
	}

	#endregion
}
