/*
 * Builds the page's error report form in code: a description editor, photo and position attachment
 * rows, a phone entry with its error message, and a send button, stacked in that order. Inputs and
 * buttons are tied by binding paths to ErrorReportFormItem and to commands on the inherited
 * binding context, so the form keeps no state of its own. Icons, colors and fonts are looked up by
 * key through GetResource. Sizes that differ per platform come from OnPlatformValue. Both
 * attachment rows share one builder, whose status icon and button text follow a single bound flag.
 */
using ObveDex.Controls;
using ObveDex.Resources;
using Xamarin.Forms;

namespace ObveDex
{
    public partial class ErrorReportPage : ContentPage
    {
        /// <summary>
        /// Returns a StackLayout that is not yet attached to anything. Its bindings only resolve
        /// once it inherits a BindingContext that exposes ErrorReportFormItem and the command
        /// properties named below.
        /// </summary>
        private View CreateErrorReportForm()
        {
            var form = new StackLayout { Spacing = 10 };

            // Description
            var descriptionIcon = new Label
            {
                Margin = new Thickness(20, 12, 0, 0),
                TextColor = GetResource<Color>("EntryIconColor"),
                Text = GetResource<string>("PenIcon"),
                FontFamily = GetResource<string>("FontAwesomeProRegular")
            };
            // The glyph is decorative, so it is hidden from screen readers and only the editor
            // beside it is announced.
            AutomationProperties.SetIsInAccessibleTree(descriptionIcon, false);

            var descriptionEditor = new CustomEditor
            {
                BackgroundColor = Color.White,
                FontSize = 14,
                HeightRequest = 100,
                Placeholder = Strings.Placeholder_Describe_Problem
            };
            AutomationProperties.SetIsInAccessibleTree(descriptionEditor, true);
            AutomationProperties.SetHelpText(descriptionEditor, "Beskriv ditt problem. Formulär.");
            // The path goes through ErrorReportFormItem, so the editor's text is read from and
            // written to that object's Description.
            descriptionEditor.SetBinding(Editor.TextProperty, "ErrorReportFormItem.Description");
            // Column 1 is the Star column of CreateTwoColumnGrid. The icon has no column set, so
            // it stays in the Auto column 0.
            Grid.SetColumn(descriptionEditor, 1);

            var descriptionGrid = CreateTwoColumnGrid();
            descriptionGrid.Children.Add(descriptionIcon);
            descriptionGrid.Children.Add(descriptionEditor);

            var descriptionFrame = new Frame
            {
                Padding = new Thickness(2),
                HeightRequest = 100,
                CornerRadius = OnPlatformValue(22f, 24f),
                Content = descriptionGrid
            };
            // The frame is only a container. Leaving it out of the accessibility tree lets focus
            // land directly on the editor.
            AutomationProperties.SetIsInAccessibleTree(descriptionFrame, false);
            form.Children.Add(descriptionFrame);

            // Photo
            form.Children.Add(CreateAttachmentRow(
                "Felanmälan har ett bifogat foto.",
                "ErrorReportFormItem.HasPhoto",
                "ImageIcon",
                "Bifoga foto. Knapp. Om möjligt, bifoga ett foto som visar problemet.",
                Strings.Attached_Photo,
                "CameraIcon",
                "CameraCommand",
                Strings.Replace_Photo));

            // Position
            form.Children.Add(CreateAttachmentRow(
                "Felanmälan har en bifogad position.",
                "ErrorReportFormItem.HasPosition",
                "PinIcon",
                "Välj position. Knapp. Om möjligt, bifoga en position som visar var problemet finns.",
                Strings.Select_Position,
                "PinIcon",
                "PositionCommand",
                Strings.Replace_Position));

            // Phone
            var phoneIcon = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                TextColor = GetResource<Color>("EntryIconColor"),
                Text = GetResource<string>("PhoneIcon"),
                FontFamily = GetResource<string>("FontAwesomeProRegular")
            };
            AutomationProperties.SetIsInAccessibleTree(phoneIcon, false);

            var phoneEntry = new BorderlessEntry
            {
                FontSize = 14,
                MaxLength = 30,
                Keyboard = Keyboard.Telephone,
                Placeholder = Strings.Placeholder_Phone,
                VerticalTextAlignment = TextAlignment.Start
            };
            AutomationProperties.SetIsInAccessibleTree(phoneEntry, true);
            AutomationProperties.SetHelpText(phoneEntry, "Ange telefonnummer. Formulär. Ange ditt telefonnummer.");
            Grid.SetColumn(phoneEntry, 1);
            // Phone is an object with Value, IsValid and Error. The entry edits Value, and the
            // error label below reads the other two.
            phoneEntry.SetBinding(Entry.TextProperty, "ErrorReportFormItem.Phone.Value", BindingMode.TwoWay);

            // Hooks the entry's TextChanged event to PhoneTextChangedCommand through the behavior,
            // so the binding context hears about each edit.
            var phoneChangedBehavior = new EventToCommandBehavior();
            phoneChangedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "TextChanged");
            phoneChangedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "PhoneTextChangedCommand");
            phoneEntry.Behaviors.Add(phoneChangedBehavior);

            var phoneGrid = CreateTwoColumnGrid();
            phoneGrid.Children.Add(phoneIcon);
            phoneGrid.Children.Add(phoneEntry);

            var phoneFrame = new Frame
            {
                CornerRadius = OnPlatformValue(24f, 30f),
                Padding = OnPlatformValue(new Thickness(20, 14, 20, 14), new Thickness(20, 2, 20, 2)),
                Content = phoneGrid
            };
            AutomationProperties.SetIsInAccessibleTree(phoneFrame, false);
            form.Children.Add(phoneFrame);

            var phoneError = new Label
            {
                Margin = new Thickness(20, 0, 0, 0),
                TextColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            // The InvertedBoolConverter flips IsValid. For example, IsValid true becomes false and
            // hides the label, while IsValid false shows the bound Error text.
            phoneError.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ErrorReportFormItem.Phone.IsValid", converter: GetResource<IValueConverter>("InvertedBoolConverter")));
            phoneError.SetBinding(Label.TextProperty, "ErrorReportFormItem.Phone.Error");
            form.Children.Add(phoneError);

            // Send
            var sendButton = new RoundedImageTextButton
            {
                Margin = new Thickness(0, 10)
            };
            AutomationProperties.SetIsInAccessibleTree(sendButton, true);
            AutomationProperties.SetHelpText(sendButton, "Skicka felanmälan. Knapp. Skicka din felanmälan.");
            sendButton.SetValue(RoundedImageTextButton.TextProperty, Strings.Send_Error_Report);
            sendButton.SetValue(RoundedImageTextButton.IconProperty, GetResource<object>("CheckIcon"));
            sendButton.IconFamily = GetResource<string>("FontAwesomeProRegular");
            // Pressing Send runs ErrorReportCommand from the binding context. Nothing else in the
            // form triggers submission.
            sendButton.SetBinding(RoundedImageTextButton.ClickCommandProperty, "ErrorReportCommand");
            form.Children.Add(sendButton);

            return form;
        }

        /// <summary>
        /// Returns a two-column row: a status badge in the Auto column and a button in the Star
        /// column. The boolean at statusPath drives both the badge's visibility and the button's
        /// label, and commandPath names the command the button runs.
        /// </summary>
        private Grid CreateAttachmentRow(string statusHelpText, string statusPath, string statusIconKey,
            string buttonHelpText, string buttonText, string buttonIconKey, string commandPath, string attachedText)
        {
            var status = new Grid
            {
                Margin = new Thickness(0, 0, 8, 0)
            };
            AutomationProperties.SetIsInAccessibleTree(status, true);
            AutomationProperties.SetHelpText(status, statusHelpText);
            // While the flag is false the badge is hidden and its Auto column shrinks, so the
            // button fills the row.
            status.SetBinding(VisualElement.IsVisibleProperty, statusPath);

            // The frame is 44 by 44 with radius 22, half its size, so it draws as a circle around
            // the icon.
            status.Children.Add(new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 22,
                HeightRequest = 44,
                WidthRequest = 44,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = GetResource<Color>("EntryIconColor"),
                BorderColor = GetResource<Color>("EntryIconColor"),
                Content = CreateIconLabel(statusIconKey, 20)
            });

            // Check badge
            status.Children.Add(new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 11,
                HeightRequest = 22,
                WidthRequest = 22,
                BackgroundColor = GetResource<Color>("AccentPink"),
                BorderColor = GetResource<Color>("AccentPink"),
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.End,
                Content = CreateIconLabel("CheckIcon", 14)
            });

            var button = new RoundedImageTextButton();
            AutomationProperties.SetIsInAccessibleTree(button, true);
            AutomationProperties.SetHelpText(button, buttonHelpText);
            Grid.SetColumn(button, 1);
            button.SetValue(RoundedImageTextButton.TextProperty, buttonText);
            button.SetValue(RoundedImageTextButton.IconProperty, GetResource<object>(buttonIconKey));
            button.IconFamily = GetResource<string>("FontAwesomeProRegular");
            button.SetBinding(RoundedImageTextButton.ClickCommandProperty, commandPath);

            // The trigger compares the value at statusPath with "True". While they match,
            // attachedText replaces buttonText, and the button goes back to buttonText when they
            // stop matching.
            var attachedTrigger = new DataTrigger(typeof(RoundedImageTextButton))
            {
                Binding = new Binding(statusPath),
                Value = "True"
            };
            attachedTrigger.Setters.Add(new Setter
            {
                Property = RoundedImageTextButton.TextProperty,
                Value = attachedText
            });
            button.Triggers.Add(attachedTrigger);

            var row = CreateTwoColumnGrid();
            // The status grid's right margin of 8 already separates it from the button, so the row
            // adds no column spacing of its own.
            row.ColumnSpacing = 0;
            row.Children.Add(status);
            row.Children.Add(button);
            return row;
        }

        /// <summary>
        /// Makes a white, centred glyph label from an icon resource key. The attachment badges use
        /// it inside their coloured circles.
        /// </summary>
        private Label CreateIconLabel(string iconKey, double fontSize)
        {
            return new Label
            {
                FontSize = fontSize,
                TextColor = Color.White,
                Text = GetResource<string>(iconKey),
                FontFamily = GetResource<string>("FontAwesomeProRegular"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
        }

        /// <summary>
        /// Column 0 sizes to its content and column 1 takes the remaining width. Any child without
        /// Grid.SetColumn lands in column 0.
        /// </summary>
        private static Grid CreateTwoColumnGrid()
        {
            return new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
        }

        /// <summary>
        /// A key in the page's own Resources takes precedence over the application's. A key found
        /// in neither makes the application ResourceDictionary indexer throw, and a value of
        /// another type makes the cast throw.
        /// </summary>
        private T GetResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Picks the value for the running platform. Any other platform gets default(T), such as 0f
        /// or a zero Thickness.
        /// </summary>
        private static T OnPlatformValue<T>(T iOS, T android)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return iOS;
                case Device.Android:
                    return android;
                default:
                    return default(T);
            }
        }
    }
}
