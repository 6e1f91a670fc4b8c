/*
 * Builds the event group view in code. A heading label shows the group's Title and follows its
 * Show flag, and displays as a skeleton placeholder while the page's EventViewModel reports
 * IsBusyLoadEvents. Below the heading, a stack repeats CreateEventItemView for each entry in
 * Events. Resources are looked up in the page first, then in the application.
 */
namespace ObveDex.Maui
{
    using global::Microsoft.Maui;
    using global::Microsoft.Maui.Controls;
    using global::Microsoft.Maui.Controls.Xaml;
    using global::Microsoft.Maui.Graphics;
    using global::Maui.Skeleton;
    using global::Maui.Skeleton.Animations;
    using global::ObveDex.Maui.ViewModels;
    using global::ObveDex.Maui.Views;

    public partial class EventPage : global::ObveDex.Maui.Views.ContentPageBase {

        private View CreateEventGroupView() {
            StackLayout stackLayout1 = new StackLayout();

            Label label1 = new Label();
            // This source climbs to the nearest ancestor whose binding context is an
            // EventViewModel, so the busy flag comes from the page model while the other bindings
            // read the group item's context.
            RelativeBindingSource relativeSource1 = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(EventViewModel));
            label1.SetBinding(global::Maui.Skeleton.Skeleton.IsBusyProperty, new Binding("IsBusyLoadEvents", source: relativeSource1));
            label1.SetValue(global::Maui.Skeleton.Skeleton.HideProperty, true);
            DefaultAnimationExtension defaultAnimationExtension1 = new DefaultAnimationExtension();
            defaultAnimationExtension1.Interval = 200;
            defaultAnimationExtension1.Parameter = 0.9D;
            defaultAnimationExtension1.Source = global::Maui.Skeleton.Animations.AnimationTypes.Fade;
            // The extension is invoked directly to turn the fade settings (interval 200, parameter
            // 0.9) into an animation object.
            BaseAnimation baseAnimation1 = ((IMarkupExtension<BaseAnimation>)defaultAnimationExtension1).ProvideValue(null);
            label1.SetValue(global::Maui.Skeleton.Skeleton.AnimationProperty, baseAnimation1);
            label1.SetValue(global::Maui.Skeleton.Skeleton.BackgroundColorProperty, FindStaticResource("SkeletonGrayColor"));
            label1.SetBinding(VisualElement.IsVisibleProperty, new Binding("Show"));
            label1.SetValue(View.MarginProperty, new Thickness(16, 32, 0, 0));
            label1.SetBinding(Label.TextProperty, new Binding("Title"));
            label1.SetValue(Label.FontSizeProperty, 14D);
            label1.SetValue(Label.FontFamilyProperty, "SKSansBold");
            label1.TextColor = (Color)FindStaticResource("PrimaryColor");
            stackLayout1.Children.Add(label1);

            StackLayout stackLayout2 = new StackLayout();
            stackLayout2.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Events"));
            // Every element of Events gets its own view from CreateEventItemView.
            DataTemplate dataTemplate1 = new DataTemplate(CreateEventItemView);
            stackLayout2.SetValue(BindableLayout.ItemTemplateProperty, dataTemplate1);
            stackLayout1.Children.Add(stackLayout2);
            return stackLayout1;
        }

        /// <summary>
        /// Page-level entries win over application-level entries with the same key.
        /// </summary>
        private object FindStaticResource(string key) {
            if (Resources.TryGetValue(key, out object value))
                return value;
            // Reached only when the page dictionary has no entry for the key.
            return Application.Current.Resources[key];
        }
    }
}
