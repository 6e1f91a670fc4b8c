/*
 * Builds, in code, the visual for one selectable error option on ErrorReportPage: a rounded frame
 * holding an icon label and a title label, with a transparent button laid over them in the same
 * grid. The labels and the button's help text and enabled state bind to the option item, while the
 * button's command is taken from the enclosing page's binding context. Frame triggers fade the
 * option when it is disabled and recolour it while the button has focus. Fonts, colours and the
 * converter come from FindResource, which checks parentValues before the application resources.
 */
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using ObveDex.Controls;
using ObveDex.ViewModels;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorReportPage : ContentPage
    {
        public ErrorReportPage()
        {
            InitializeComponent();

        }

        private sealed partial class ErrorOptionTemplate
        {
            /// <summary>
            /// Each call builds a new tree, so every option gets its own button and triggers;
            /// bindings given no source resolve against that option's binding context.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var optionButton = new FocusableButton();
                // An existing StyleId is kept; "btnOption" is only a fallback.
                if (optionButton.StyleId == null)
                    optionButton.StyleId = "btnOption";

                var root = new Grid();

                var frame = new Frame
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Padding = new Thickness(20, 0),
                    BackgroundColor = Color.White,
                    HasShadow = false,
                    CornerRadius = 22f,
                    BorderColor = (Color)FindResource("Accent")
                };

                // Options that cannot be chosen are shown faded
                var disabledTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("IsDisabled"),
                    Value = "True"
                };
                // When the option's IsDisabled is true the frame drops to 0.8 opacity.
                disabledTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.8 });
                frame.Triggers.Add(disabledTrigger);

                // Highlight the option while its button has focus
                var focusedTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("HasFocus", source: optionButton),
                    Value = "True"
                };
                focusedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.LightGray });
                frame.Triggers.Add(focusedTrigger);

                var unfocusedTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("HasFocus", source: optionButton),
                    Value = "False"
                };
                unfocusedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White });
                frame.Triggers.Add(unfocusedTrigger);

                // The layout and the button share one grid cell, and the button, added later, sits
                // on top and takes taps across the whole option.
                var contentGrid = new Grid();

                var optionLayout = new StackLayout
                {
                    Spacing = 10,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };

                var iconLabel = new Label
                {
                    WidthRequest = 26,
                    VerticalOptions = LayoutOptions.Start,
                    FontSize = 20
                };
                iconLabel.SetBinding(Label.TextProperty, "IconSource");
                iconLabel.FontFamily = (string)FindResource("FontAwesomeProRegular");
                iconLabel.TextColor = (Color)FindResource("Accent");
                optionLayout.Children.Add(iconLabel);

                var titleLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    FontSize = 16
                };
                titleLabel.FontFamily = (string)FindResource("GothamMediumFont");
                titleLabel.TextColor = (Color)FindResource("Accent");
                titleLabel.SetBinding(Label.TextProperty, "Title");
                optionLayout.Children.Add(titleLabel);

                contentGrid.Children.Add(optionLayout);

                // The labels sit behind the button, so the button carries the accessible HelpText
                // for the option.
                AutomationProperties.SetIsInAccessibleTree(optionButton, true);
                optionButton.SetBinding(AutomationProperties.HelpTextProperty, "HelpText");
                optionButton.ButtonBackgroundColor = Color.Transparent;
                optionButton.ButtonSelectedBackgroundColor = Color.Transparent;
                // Enabled is the inverse of IsDisabled through InvertedBoolConverter, e.g.
                // IsDisabled true gives IsEnabled false.
                optionButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsDisabled", converter: (IValueConverter)FindResource("InvertedBoolConverter")));
                // "." passes the option item itself to the command.
                optionButton.SetBinding(Button.CommandParameterProperty, ".");
                // FindAncestor walks up to the ErrorReportPage and reads SelectErrorOptionCommand
                // from its BindingContext, because the item's own context does not hold the
                // command.
                optionButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.SelectErrorOptionCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ErrorReportPage))));
                // A transparent button lets the frame and labels show through while still catching
                // input.
                optionButton.BackgroundColor = Color.Transparent;
                contentGrid.Children.Add(optionButton);

                frame.Content = contentGrid;
                root.Children.Add(frame);
                return root;
            }

            /// <summary>
            /// Looks up a resource key in order: each entry of parentValues, where the first match
            /// wins, then Application.Current resources, and returns null if none holds the key.
            /// </summary>
            object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // Entries that are not VisualElements, or that have no Resources, are
                        // skipped.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }

                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                return null;
            }
        }
    }
}
