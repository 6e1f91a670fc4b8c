/*
 * Builds in code a vertical form with a description editor, a photo attachment row, a phone entry
 * with its validation message and a send button, stacked in that order in one StackLayout. The
 * controls bind by path to the binding context they inherit: text and visibility bind to
 * ErrorReportFormItem, and the buttons and phone behavior bind to CameraCommand,
 * PhoneTextChangedCommand and ErrorReportCommand. Colors, icon glyphs, the icon font and a
 * converter come from FindResource. FindResource searches parentValues in order, then the current
 * application's resources, and throws if a key is found nowhere. So one missing key stops
 * LoadDataTemplate before it returns any layout.
 */
using System.Collections.Generic;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;
using ObveDex.Controls;
using ObveDex.Resources;

namespace ObveDex
{
    public partial class ErrorReportPage : ContentPage
    {
        private sealed partial class ao
        {
            /// <summary>
            /// Creates a new control tree on every call, so no control instance is shared between
            /// two results.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var layout = new StackLayout { Spacing = 10.0 };

                // Description
                var descriptionFrame = new Frame { Padding = new Thickness(2.0) };
                // The frame stays out of the accessibility tree, and only the editor inside it is
                // exposed with help text.
                AutomationProperties.SetIsInAccessibleTree(descriptionFrame, false);
                // Only Android and iOS get an explicit corner radius; any other platform keeps the
                // Frame default.
                if (Device.RuntimePlatform == Device.Android)
                    descriptionFrame.CornerRadius = 24f;
                else if (Device.RuntimePlatform == Device.iOS)
                    descriptionFrame.CornerRadius = 22f;

                var descriptionGrid = new Grid();
                // The Auto column sizes to the pen icon and the Star column gives the editor the
                // remaining width; the label has no column set, so it sits in column 0.
                descriptionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                descriptionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var penLabel = new Label { Margin = new Thickness(20.0, 12.0, 0.0, 0.0) };
                AutomationProperties.SetIsInAccessibleTree(penLabel, false);
                // FindResource returns object, so a resource stored under this key with another
                // type fails here with an InvalidCastException.
                penLabel.TextColor = (Color)FindResource("EntryIconColor");
                penLabel.Text = (string)FindResource("PenIcon");
                penLabel.FontFamily = (string)FindResource("FontAwesomeProRegular");
                descriptionGrid.Children.Add(penLabel);

                var descriptionEditor = new CustomEditor { BackgroundColor = Color.White };
                AutomationProperties.SetIsInAccessibleTree(descriptionEditor, true);
                AutomationProperties.SetHelpText(descriptionEditor, "Beskriv ditt problem. Formulär.");
                // With no mode given, the binding uses the Text property's default mode, which for
                // Editor is two-way, so typed text reaches Description.
                descriptionEditor.SetBinding(Editor.TextProperty, "ErrorReportFormItem.Description");
                descriptionEditor.FontSize = 14.0;
                Grid.SetColumn(descriptionEditor, 1);
                descriptionEditor.HeightRequest = 100.0;
                descriptionEditor.Placeholder = Strings.Placeholder_Describe_Problem;
                descriptionGrid.Children.Add(descriptionEditor);

                descriptionFrame.Content = descriptionGrid;
                layout.Children.Add(descriptionFrame);

                // Photo
                var photoGrid = new Grid { ColumnSpacing = 0.0 };
                photoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                photoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // The right margin of 8 keeps the badge apart from the camera button in the next
                // column.
                var attachedPhotoGrid = new Grid { Margin = new Thickness(0.0, 0.0, 8.0, 0.0) };
                AutomationProperties.SetIsInAccessibleTree(attachedPhotoGrid, true);
                AutomationProperties.SetHelpText(attachedPhotoGrid, "Felanmälan har ett bifogat foto.");
                // The whole attached-photo badge appears only while HasPhoto is true.
                attachedPhotoGrid.SetBinding(VisualElement.IsVisibleProperty, "ErrorReportFormItem.HasPhoto");

                // A corner radius of 22 on a 44 by 44 frame, half its side, draws a circle.
                var imageFrame = new Frame
                {
                    Padding = new Thickness(0.0),
                    CornerRadius = 22f,
                    HeightRequest = 44.0,
                    WidthRequest = 44.0,
                    VerticalOptions = LayoutOptions.Center
                };
                imageFrame.BackgroundColor = (Color)FindResource("EntryIconColor");
                imageFrame.BorderColor = (Color)FindResource("EntryIconColor");

                var imageLabel = new Label { FontSize = 20.0, TextColor = Color.White };
                imageLabel.Text = (string)FindResource("ImageIcon");
                imageLabel.FontFamily = (string)FindResource("FontAwesomeProRegular");
                imageLabel.VerticalOptions = LayoutOptions.Center;
                imageLabel.HorizontalOptions = LayoutOptions.Center;
                imageFrame.Content = imageLabel;
                attachedPhotoGrid.Children.Add(imageFrame);

                // The 22 by 22 frame with radius 11 is also a circle, and its End alignments pin
                // it to the bottom-right of the shared grid cell, over the image circle.
                var checkFrame = new Frame
                {
                    Padding = new Thickness(0.0),
                    CornerRadius = 11f,
                    HeightRequest = 22.0,
                    WidthRequest = 22.0
                };
                checkFrame.BackgroundColor = (Color)FindResource("AccentPink");
                checkFrame.BorderColor = (Color)FindResource("AccentPink");
                checkFrame.VerticalOptions = LayoutOptions.End;
                checkFrame.HorizontalOptions = LayoutOptions.End;

                var checkLabel = new Label { FontSize = 14.0, TextColor = Color.White };
                checkLabel.Text = (string)FindResource("CheckIcon");
                checkLabel.FontFamily = (string)FindResource("FontAwesomeProRegular");
                checkLabel.VerticalOptions = LayoutOptions.Center;
                checkLabel.HorizontalOptions = LayoutOptions.Center;
                checkFrame.Content = checkLabel;
                attachedPhotoGrid.Children.Add(checkFrame);

                photoGrid.Children.Add(attachedPhotoGrid);

                // Placed in the Star column, the button fills the width the badge leaves free.
                var cameraButton = new RoundedImageTextButton();
                AutomationProperties.SetIsInAccessibleTree(cameraButton, true);
                AutomationProperties.SetHelpText(cameraButton, "Bifoga foto. Knapp. Om möjligt, bifoga ett foto som visar problemet.");
                Grid.SetColumn(cameraButton, 1);
                cameraButton.SetValue(RoundedImageTextButton.IconProperty, FindResource("CameraIcon"));
                cameraButton.IconFamily = (string)FindResource("FontAwesomeProRegular");
                cameraButton.SetValue(RoundedImageTextButton.TextProperty, Strings.Attached_Photo);
                cameraButton.SetBinding(RoundedImageTextButton.ClickCommandProperty, "CameraCommand");
                // While the trigger matches HasPhoto, its setter shows Replace_Photo; once it
                // stops matching, the text given by SetValue below the trigger, Attached_Photo,
                // applies again.
                var hasPhotoTrigger = new DataTrigger(typeof(RoundedImageTextButton))
                {
                    Binding = new Binding("ErrorReportFormItem.HasPhoto"),
                    Value = "True"
                };
                hasPhotoTrigger.Setters.Add(new Setter
                {
                    Property = RoundedImageTextButton.TextProperty,
                    Value = Strings.Replace_Photo
                });
                cameraButton.Triggers.Add(hasPhotoTrigger);
                photoGrid.Children.Add(cameraButton);

                layout.Children.Add(photoGrid);

                // Phone
                var phoneFrame = new Frame();
                // The radii here differ from the description frame: iOS gets 24 and Android gets
                // 30.
                if (Device.RuntimePlatform == Device.iOS)
                    phoneFrame.CornerRadius = 24f;
                else if (Device.RuntimePlatform == Device.Android)
                    phoneFrame.CornerRadius = 30f;
                // The OnPlatform object converts to a Thickness for the current runtime platform
                // at assignment. Android gets vertical padding 2 and iOS gets 14, both with 20 at
                // the sides, and any other platform gets the default, which is zero.
                phoneFrame.Padding = new OnPlatform<Thickness>
                {
                    Platforms =
                    {
                        new On { Platform = new List<string> { "Android" }, Value = new Thickness(20.0, 2.0, 20.0, 2.0) },
                        new On { Platform = new List<string> { "iOS" }, Value = new Thickness(20.0, 14.0, 20.0, 14.0) }
                    }
                };

                var phoneGrid = new Grid();
                phoneGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                phoneGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var phoneLabel = new Label { VerticalOptions = LayoutOptions.Center };
                AutomationProperties.SetIsInAccessibleTree(phoneLabel, false);
                phoneLabel.TextColor = (Color)FindResource("EntryIconColor");
                phoneLabel.Text = (string)FindResource("PhoneIcon");
                phoneLabel.FontFamily = (string)FindResource("FontAwesomeProRegular");
                phoneGrid.Children.Add(phoneLabel);

                // The entry sits in the Star column next to the phone icon, like the editor in the
                // description grid.
                var phoneEntry = new BorderlessEntry();
                AutomationProperties.SetIsInAccessibleTree(phoneEntry, true);
                AutomationProperties.SetHelpText(phoneEntry, "Ange telefonnummer. Formulär. Ange ditt telefonnummer.");
                Grid.SetColumn(phoneEntry, 1);
                phoneEntry.FontSize = 14.0;
                // Input is capped at 30 characters before it reaches the bound Phone.Value.
                phoneEntry.MaxLength = 30;
                // The mode is set to TwoWay explicitly, so each edit writes into Phone.Value.
                phoneEntry.SetBinding(Entry.TextProperty, new Binding("ErrorReportFormItem.Phone.Value", BindingMode.TwoWay));
                phoneEntry.Keyboard = Keyboard.Telephone;
                phoneEntry.Placeholder = Strings.Placeholder_Phone;
                phoneEntry.VerticalTextAlignment = TextAlignment.Start;
                // Each TextChanged event on the entry runs PhoneTextChangedCommand, resolved
                // against the entry's binding context.
                var phoneTextChangedBehavior = new EventToCommandBehavior { EventName = "TextChanged" };
                phoneTextChangedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "PhoneTextChangedCommand");
                phoneEntry.Behaviors.Add(phoneTextChangedBehavior);
                phoneGrid.Children.Add(phoneEntry);

                phoneFrame.Content = phoneGrid;
                layout.Children.Add(phoneFrame);

                // Phone validation error
                var phoneErrorLabel = new Label
                {
                    Margin = new Thickness(20.0, 0.0, 0.0, 0.0),
                    TextColor = Color.White,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                // The converter turns IsValid into its inverse, so the label shows Phone.Error
                // only while IsValid is false; for example, IsValid false gives IsVisible true.
                phoneErrorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ErrorReportFormItem.Phone.IsValid")
                {
                    Converter = (IValueConverter)FindResource("InvertedBoolConverter")
                });
                phoneErrorLabel.SetBinding(Label.TextProperty, "ErrorReportFormItem.Phone.Error");
                layout.Children.Add(phoneErrorLabel);

                // Send
                var sendButton = new RoundedImageTextButton { Margin = new Thickness(0.0, 10.0) };
                AutomationProperties.SetIsInAccessibleTree(sendButton, true);
                AutomationProperties.SetHelpText(sendButton, "Skicka felanmälan. Knapp. Skicka din felanmälan.");
                sendButton.SetValue(RoundedImageTextButton.TextProperty, Strings.Send_Error_Report);
                sendButton.SetValue(RoundedImageTextButton.IconProperty, FindResource("CheckIcon"));
                sendButton.IconFamily = (string)FindResource("FontAwesomeProRegular");
                // The send button only invokes ErrorReportCommand; nothing in this layout blocks
                // it while the phone number is invalid.
                sendButton.SetBinding(RoundedImageTextButton.ClickCommandProperty, "ErrorReportCommand");
                layout.Children.Add(sendButton);

                return layout;
            }

            /// <summary>
            /// Resolves a resource key by checking each parent in parentValues, then the current
            /// application's resources. It returns the first match and throws KeyNotFoundException
            /// when neither source has the key.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    // The first match wins, so a key defined on an earlier parent shadows the same
                    // key on later parents and in the application.
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                        // An Application among the parents is searched through its own Resources
                        // dictionary.
                        if (parent is Application application && application.Resources != null && application.Resources.TryGetValue(key, out value))
                            return value;
                        // A bare ResourceDictionary entry is searched directly, since it has no
                        // Resources property.
                        if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out value))
                            return value;
                    }
                }

                // The null-conditional lets lookup continue to the throw below when there is no
                // current application or it has no resources.
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                // Reaching this line means the key exists in no parent and not in the application,
                // so every caller of FindResource fails with the key named in the message.
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
