/*
 * Builds the error-report form in code as a vertical stack of four parts: a framed multi-line
 * description editor, a framed phone entry, a phone validation label and a send button. Each
 * control binds by path to the binding context it inherits, so that context must expose
 * ErrorReportFormItem with Description and Phone (Value, IsValid, Error), plus
 * PhoneTextChangedCommand and ErrorReportCommand. Colors, icons and fonts come from FindResource,
 * which must find every key used here when LoadDataTemplate runs.
 */
using System.Collections.Generic;
using ObveDex.Controls;
using Xamarin.Forms;

namespace ObveDex
{
	public partial class ErrorReportPage
	{
		private sealed partial class ErrorReportFormTemplate
		{
			internal object LoadDataTemplate ()
			{
				var layout = new StackLayout ();
				layout.Spacing = 10d;

				// Problem description
				var descriptionFrame = new Frame ();
				// The frame is kept out of the accessibility tree so that screen readers reach the
				// editor inside it directly, using the editor's own help text.
				AutomationProperties.SetIsInAccessibleTree (descriptionFrame, false);
				descriptionFrame.Padding = new Thickness (2d);
				// Only Android and iOS get a corner radius. Other platforms keep the frame's
				// default.
				if (Device.RuntimePlatform == Device.Android)
					descriptionFrame.CornerRadius = 24f;
				else if (Device.RuntimePlatform == Device.iOS)
					descriptionFrame.CornerRadius = 22f;

				var descriptionGrid = new Grid ();
				// The Auto column fits the icon and the Star column gives the editor all remaining
				// width. The editor is placed in column 1 further down, and the icon stays in
				// column 0.
				descriptionGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
				descriptionGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });

				var descriptionIcon = new Label ();
				AutomationProperties.SetIsInAccessibleTree (descriptionIcon, false);
				descriptionIcon.Margin = new Thickness (20d, 12d, 0d, 0d);
				// These casts throw InvalidCastException if a resource exists but has a different
				// type.
				descriptionIcon.TextColor = (Color)FindResource ("EntryIconColor");
				descriptionIcon.Text = (string)FindResource ("PenIcon");
				descriptionIcon.FontFamily = (string)FindResource ("FontAwesomeProRegular");
				descriptionGrid.Children.Add (descriptionIcon);

				var descriptionEditor = new CustomEditor ();
				AutomationProperties.SetIsInAccessibleTree (descriptionEditor, true);
				AutomationProperties.SetHelpText (descriptionEditor, "Beskriv ditt problem. Formulär.");
				descriptionEditor.SetValue (VisualElement.BackgroundColorProperty, Color.White);
				// No binding mode is given, so the Editor's default for Text applies, which in
				// Xamarin.Forms is TwoWay.
				descriptionEditor.SetBinding (Editor.TextProperty, "ErrorReportFormItem.Description");
				descriptionEditor.SetValue (Editor.FontSizeProperty, 14d);
				Grid.SetColumn (descriptionEditor, 1);
				descriptionEditor.SetValue (VisualElement.HeightRequestProperty, 100d);
				descriptionEditor.SetValue (Editor.PlaceholderProperty, global::ObveDex.Resources.Strings.Placeholder_Describe_Problem);
				descriptionGrid.Children.Add (descriptionEditor);

				descriptionFrame.Content = descriptionGrid;
				layout.Children.Add (descriptionFrame);

				// Phone number
				var phoneFrame = new Frame ();
				AutomationProperties.SetIsInAccessibleTree (phoneFrame, false);
				if (Device.RuntimePlatform == Device.iOS)
					phoneFrame.CornerRadius = 24f;
				else if (Device.RuntimePlatform == Device.Android)
					phoneFrame.CornerRadius = 30f;
				// Android uses 20, 2, 20, 2 and iOS uses 20, 14, 20, 14. Any other platform gets
				// default(Thickness), which is zero on all sides.
				phoneFrame.Padding = Device.RuntimePlatform == Device.Android
					? new Thickness (20d, 2d, 20d, 2d)
					: Device.RuntimePlatform == Device.iOS
						? new Thickness (20d, 14d, 20d, 14d)
						: default (Thickness);

				var phoneGrid = new Grid ();
				phoneGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
				phoneGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });

				var phoneIcon = new Label ();
				AutomationProperties.SetIsInAccessibleTree (phoneIcon, false);
				phoneIcon.VerticalOptions = LayoutOptions.Center;
				phoneIcon.TextColor = (Color)FindResource ("EntryIconColor");
				phoneIcon.Text = (string)FindResource ("PhoneIcon");
				phoneIcon.FontFamily = (string)FindResource ("FontAwesomeProRegular");
				phoneGrid.Children.Add (phoneIcon);

				var phoneEntry = new BorderlessEntry ();
				AutomationProperties.SetIsInAccessibleTree (phoneEntry, true);
				AutomationProperties.SetHelpText (phoneEntry, "Ange telefonnummer. Formulär. Ange ditt telefonnummer.");
				Grid.SetColumn (phoneEntry, 1);
				phoneEntry.SetValue (Entry.FontSizeProperty, 14d);
				// Caps typed input at 30 characters before anything reaches the bound Phone.Value.
				phoneEntry.SetValue (InputView.MaxLengthProperty, 30);
				// TwoWay is set explicitly, so text typed here is written back to Phone.Value.
				phoneEntry.SetBinding (Entry.TextProperty, new Binding ("ErrorReportFormItem.Phone.Value", BindingMode.TwoWay));
				phoneEntry.SetValue (InputView.KeyboardProperty, Keyboard.Telephone);
				phoneEntry.SetValue (Entry.PlaceholderProperty, global::ObveDex.Resources.Strings.Placeholder_Phone);
				phoneEntry.SetValue (Entry.VerticalTextAlignmentProperty, TextAlignment.Start);

				// The behavior receives the event name TextChanged, and its command is bound to
				// PhoneTextChangedCommand on the inherited context.
				var phoneTextChangedBehavior = new EventToCommandBehavior ();
				phoneTextChangedBehavior.SetValue (EventToCommandBehavior.EventNameProperty, "TextChanged");
				phoneTextChangedBehavior.SetBinding (EventToCommandBehavior.CommandProperty, "PhoneTextChangedCommand");
				phoneEntry.Behaviors.Add (phoneTextChangedBehavior);
				phoneGrid.Children.Add (phoneEntry);

				phoneFrame.Content = phoneGrid;
				layout.Children.Add (phoneFrame);

				// Phone validation message
				var phoneErrorLabel = new Label ();
				phoneErrorLabel.Margin = new Thickness (20d, 0d, 0d, 0d);
				phoneErrorLabel.TextColor = Color.White;
				phoneErrorLabel.FontSize = Device.GetNamedSize (NamedSize.Small, typeof (Label));
				// Visibility follows Phone.IsValid passed through the converter stored under
				// InvertedBoolConverter. The label's text comes from Phone.Error.
				phoneErrorLabel.SetBinding (VisualElement.IsVisibleProperty, new Binding ("ErrorReportFormItem.Phone.IsValid", converter: (IValueConverter)FindResource ("InvertedBoolConverter")));
				phoneErrorLabel.SetBinding (Label.TextProperty, "ErrorReportFormItem.Phone.Error");
				layout.Children.Add (phoneErrorLabel);

				// Send button
				var sendButton = new RoundedImageTextButton ();
				AutomationProperties.SetIsInAccessibleTree (sendButton, true);
				AutomationProperties.SetHelpText (sendButton, "Skicka felanmälan. Knapp. Skicka din felanmälan.");
				sendButton.Margin = new Thickness (0d, 10d);
				sendButton.SetValue (RoundedImageTextButton.TextProperty, global::ObveDex.Resources.Strings.Send_Error_Report);
				sendButton.SetValue (RoundedImageTextButton.IconProperty, FindResource ("CheckIcon"));
				sendButton.IconFamily = (string)FindResource ("FontAwesomeProRegular");
				// Sending is not done here. Clicks are routed to the context's ErrorReportCommand.
				sendButton.SetBinding (RoundedImageTextButton.ClickCommandProperty, "ErrorReportCommand");
				layout.Children.Add (sendButton);

				// The children are added in order (description, phone, error label, button), and
				// that order is the on-screen top-to-bottom order. The return type is object, so
				// callers must cast.
				return layout;
			}

			/// <summary>
			/// Resolves a resource key the way a StaticResource lookup would. It checks
			/// parentValues in order and returns the value from the first VisualElement whose
			/// Resources holds the key. Otherwise it falls back to the application's resources.
			/// </summary>
			private object FindResource (string key)
			{
				// Entries that are not VisualElement are skipped, so only element resource
				// dictionaries are searched.
				foreach (var parent in parentValues) {
					if (parent is VisualElement element && element.Resources.TryGetValue (key, out var value))
						return value;
				}
				// This fallback is skipped when Application.Current is null, and the lookup then
				// goes straight to the exception.
				if (Application.Current != null && Application.Current.Resources.TryGetValue (key, out var appValue))
					return appValue;
				// A missing key stops template construction instead of leaving a control unstyled.
				throw new KeyNotFoundException ($"StaticResource not found for key {key}");
			}
		}
	}
}
