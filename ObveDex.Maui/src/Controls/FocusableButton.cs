/*
 * A Button that switches its BackgroundColor between two configurable colours as it gains or loses
 * focus and, unless OnlyOnFocus is set, as it is pressed and released. The handlers hooked up in
 * the constructor set HasFocus and copy one of the colour properties into BackgroundColor.
 * Changing a colour property takes effect only at the next focus or press event.
 */
namespace ObveDex.Maui.Controls;
public class FocusableButton : Microsoft.Maui.Controls.Button {
	/// <summary>
	/// False by default, so pressing also recolours the button. With true, only focus does: a press
	/// leaves the white background as it is, and focusing it turns it light grey.
	/// </summary>
	private bool _onlyOnFocus = false;
	private bool _hasFocus = false;
	private Color _buttonBackgroundColor = Colors.White;
	private Color _buttonSelectedBackgroundColor = Colors.LightGray;

	public FocusableButton() {
		Focused += Button_Focused;
		Unfocused += Button_Unfocused;

		Pressed += Button_Pressed;
		Released += Button_Released;
	}

	public Color ButtonBackgroundColor {
		get => _buttonBackgroundColor;
		set {
			if (Equals(_buttonBackgroundColor, value)) {
				return;
			}

			_buttonBackgroundColor = value;

			OnPropertyChanged();
		}
	}

	public Color ButtonSelectedBackgroundColor {
		get => _buttonSelectedBackgroundColor;
		set {
			if (Equals(_buttonSelectedBackgroundColor, value)) {
				return;
			}

			_buttonSelectedBackgroundColor = value;
			OnPropertyChanged();
		}
	}

	public bool OnlyOnFocus {
		get => _onlyOnFocus;
		set {
			if (_onlyOnFocus == value) {
				return;
			}

			_onlyOnFocus = value;

			OnPropertyChanged();
		}
	}

	public bool HasFocus {
		get => _hasFocus;
		set {
			if (_hasFocus == value) {
				return;
			}

			_hasFocus = value;

			OnPropertyChanged();
		}
	}

	private void Button_Focused(object sender, FocusEventArgs e) {
		HasFocus = true;
		BackgroundColor = ButtonSelectedBackgroundColor;
	}

	private void Button_Unfocused(object sender, FocusEventArgs e) {
		HasFocus = false;
		BackgroundColor = ButtonBackgroundColor;
	}

	private void Button_Pressed(object sender, EventArgs e) {
		if (OnlyOnFocus) {
			return;
		}

		// HasFocus is set on a press even without real focus, so it stays true until a release or
		// unfocus event clears it.
		HasFocus = true;
		BackgroundColor = ButtonSelectedBackgroundColor;
	}

	private void Button_Released(object sender, EventArgs e) {
		if (OnlyOnFocus) {
			return;
		}

		HasFocus = false;
		BackgroundColor = ButtonBackgroundColor;
	}
}
