/*
 * A content view that acts as a button. Its Command forwards each invocation to the bindable
 * ClickCommand, passing ClickCommandParameter. Text and HelpText are bindable strings. The two
 * background colours are plain fields that raise change notifications. Four event handlers keep
 * HasFocus in step with focus and press state and repaint buttonRoot, so the most recent focus,
 * unfocus, press or release event decides the colour shown.
 */
using System.Windows.Input;

namespace ObveDex.Maui.Controls;

public partial class ServerDisturbanceButton : ContentView
{
	public ServerDisturbanceButton()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Built once on first read. Its lambda reads ClickCommand and ClickCommandParameter each time
	/// it runs, so later changes take effect without a rebuild. If ClickCommand is null, running it
	/// does nothing.
	/// </summary>
	ICommand command;
	public ICommand Command =>
		command ?? (command = new Command(() => { ClickCommand?.Execute(ClickCommandParameter); }));

	public static readonly BindableProperty ClickCommandProperty =
		BindableProperty.Create(nameof(ClickCommand), typeof(ICommand), typeof(ServerDisturbanceButton), default(ICommand));

	public ICommand ClickCommand
	{
		get => (ICommand)GetValue(ClickCommandProperty);
		set
		{
			if (Equals(ClickCommand, value))
				return;

			SetValue(ClickCommandProperty, value);
			// The cached Command instance stays the same; this only tells bindings to read it
			// again.
			OnPropertyChanged(nameof(Command));
			OnPropertyChanged(nameof(ClickCommand));
		}
	}


	public static readonly BindableProperty ClickCommandParameterProperty =
		BindableProperty.Create(nameof(ClickCommandParameter), typeof(object), typeof(ServerDisturbanceButton), default(object));

	public object ClickCommandParameter
	{
		get => GetValue(ClickCommandParameterProperty);
		set
		{
			if (Equals(ClickCommandParameter, value))
				return;

			SetValue(ClickCommandParameterProperty, value);
			OnPropertyChanged(nameof(Command));
			OnPropertyChanged(nameof(ClickCommandParameter));
		}
	}

	public static readonly BindableProperty TextProperty =
		BindableProperty.Create(nameof(Text), typeof(string), typeof(ServerDisturbanceButton), default(string));

	public string Text
	{
		get => (string)GetValue(TextProperty);
		set
		{
			// Ordinal comparison, and two nulls count as equal, so setting null over null raises
			// nothing.
			if (string.Equals(Text, value, StringComparison.Ordinal))
				return;
			SetValue(TextProperty, value);
			OnPropertyChanged(nameof(Text));
		}
	}

	public static readonly BindableProperty HelpTextProperty =
	BindableProperty.Create(nameof(HelpText), typeof(string), typeof(ServerDisturbanceButton), default(string));

	public string HelpText
	{
		get => (string)GetValue(HelpTextProperty);
		set
		{
			if (string.Equals(HelpText, value, StringComparison.Ordinal))
				return;
			SetValue(HelpTextProperty, value);
			OnPropertyChanged(nameof(HelpText));
		}
	}

	/// <summary>
	/// Not bindable. A new value reaches buttonRoot only on the next unfocus or release event.
	/// </summary>
	Color buttonBackgroundColor = Color.FromArgb("#E03E52");

	public Color ButtonBackgroundColor
	{
		get => buttonBackgroundColor;
		set
		{
			if (Equals(buttonBackgroundColor, value))
				return;
			buttonBackgroundColor = value;
			OnPropertyChanged(nameof(ButtonBackgroundColor));
		}
	}

	/// <summary>
	/// Painted on buttonRoot while the control is focused or pressed.
	/// </summary>
	Color buttonSelectedBackgroundColor = Color.FromArgb("#40702082");

	public Color ButtonSelectedBackgroundColor
	{
		get => buttonSelectedBackgroundColor;
		set
		{
			if (Equals(buttonSelectedBackgroundColor, value))
				return;
			buttonSelectedBackgroundColor = value;
			OnPropertyChanged(nameof(ButtonSelectedBackgroundColor));
		}
	}

	bool hasFocus;

	public bool HasFocus
	{
		get => hasFocus;

		set
		{
			if (hasFocus == value)
				return;

			hasFocus = value;
			OnPropertyChanged(nameof(HasFocus));
		}
	}

	void Button_Focused(object sender, Microsoft.Maui.Controls.FocusEventArgs e)
	{
		HasFocus = true;
		buttonRoot.BackgroundColor = ButtonSelectedBackgroundColor;
	}

	void Button_Unfocused(object sender, Microsoft.Maui.Controls.FocusEventArgs e)
	{
		HasFocus = false;
		buttonRoot.BackgroundColor = ButtonBackgroundColor;
	}

	void Button_Pressed(object sender, EventArgs e)
	{
		HasFocus = true;
		buttonRoot.BackgroundColor = ButtonSelectedBackgroundColor;
	}

	/// <summary>
	/// Restores the normal colour and clears HasFocus regardless of any earlier Focused event.
	/// </summary>
	void Button_Released(object sender, EventArgs e)
	{
		HasFocus = false;
		buttonRoot.BackgroundColor = ButtonBackgroundColor;
	}
}
