/*
 * Defines the row template for the error report page's checkpoint list. Each row is a horizontal
 * stack holding an icon glyph label bound to the item's IconId and a text label bound to its
 * Title. When the item's IsBold matches "True", data triggers switch both labels to the dark
 * primary color and heavier fonts. Fonts and colors come from application resources, so those keys
 * must exist when a row is built.
 */
using ObveDex.Core.Models.AppItems;
using ObveDex.Resources;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorReportPage : ContentPage
    {
        /// <summary>
        /// Sets ItemTemplate. The factory below runs each time a row is created, so resource
        /// lookups happen per row, not once.
        /// </summary>
        void LoadDataTemplate()
        {
            // The lambda returns a fresh layout per call; sharing one instance across rows would
            // not work.
            ItemTemplate = new DataTemplate(() =>
            {
               var stackLayout = new StackLayout
               {
                   Orientation = StackOrientation.Horizontal,
                   Children =
                   {
                       new Label
                       {
                           // The regular FontAwesome face is the default; the bold trigger swaps
                           // it for the solid face, so the glyph changes weight rather than color
                           // alone.
                           FontSize = 15,
                           FontFamily = (string)Application.Current.Resources["FontAwesomeProRegular"],
                           //Note: this is a fontawesome specific issue where the positioning of the font characters are not consistent with the font size.
                           //So when we use an other size then we need to move the image view to adjust.
                           VerticalOptions = LayoutOptions.Start,
                           Margin = new Thickness(0, 2, 0, 0),
                           Triggers =
                           {
                               new DataTrigger(typeof(Label))
                               {
                                     // IsBold is bound by a string path on the row's item; a
                                     // rename of that property would silently disable the trigger.
                                     Binding = new Binding("IsBold"),
                                     Value = "True",
                                     Setters = {
                                          new Setter{
                                              Property = Label.TextColorProperty,
                                              Value = (Color)Application.Current.Resources["DarkPrimaryColor"],
                                          },
                                          new Setter{
                                              Property = Label.FontFamilyProperty,
                                              Value = (string)Application.Current.Resources["FontAwesomeProSolid"],
                                          }
                                     }
                               }
                           },
                       }.Bind(Label.TextProperty, nameof(CheckPointItem.IconId)),
                       new Label
                       {
                           FontSize = 14,
                           Triggers =
                           {
                               new DataTrigger(typeof(Label))
                               {
                                     // Same IsBold condition as the icon, so icon and title always
                                     // change together.
                                     Binding = new Binding("IsBold"),
                                     Value = "True",
                                     Setters = {
                                          new Setter{
                                              Property = Label.TextColorProperty,
                                              Value = (Color)Application.Current.Resources["DarkPrimaryColor"],
                                          }
                                          ,
                                          new Setter{
                                              Property = Label.FontFamilyProperty,
                                              Value = (string)Application.Current.Resources["GothamMediumFont"],
                                          }

                                     }
                               }
                           },
                       }.Bind(Label.TextProperty, nameof(CheckPointItem.Title))
                   }
               };

                // Index 0 is the icon label because of the child order above; hiding it leaves
                // screen readers announcing only the title.
                AutomationProperties.SetIsInAccessibleTree(stackLayout.Children[0], false);
            
                return stackLayout;
            });
        }
        
    }
}
