// Stands in for Syncfusion's SfBadgeView and BadgeSettings: a view that shows its content and holds its badge's text and settings.
namespace Syncfusion.Maui.Core
{
    public class SfBadgeView : ContentView
    {
        public static readonly BindableProperty BadgeTextProperty =
            BindableProperty.Create(nameof(BadgeText), typeof(string), typeof(SfBadgeView));

        public static readonly BindableProperty BadgeSettingsProperty =
            BindableProperty.Create(nameof(BadgeSettings), typeof(BadgeSettings), typeof(SfBadgeView),
                propertyChanged: (b, o, n) => ((SfBadgeView)b).OnBindingContextChanged());

        public string BadgeText
        {
            get => (string)GetValue(BadgeTextProperty);
            set => SetValue(BadgeTextProperty, value);
        }

        public BadgeSettings BadgeSettings
        {
            get => (BadgeSettings)GetValue(BadgeSettingsProperty);
            set => SetValue(BadgeSettingsProperty, value);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BadgeSettings != null)
                SetInheritedBindingContext(BadgeSettings, BindingContext);
        }
    }

    public class BadgeSettings : BindableObject
    {
        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(BadgeSettings));

        public static readonly BindableProperty TextPaddingProperty =
            BindableProperty.Create(nameof(TextPadding), typeof(Thickness), typeof(BadgeSettings), default(Thickness));

        public static readonly BindableProperty TypeProperty =
            BindableProperty.Create(nameof(Type), typeof(BadgeType), typeof(BadgeSettings), default(BadgeType));

        public static readonly BindableProperty BackgroundProperty =
            BindableProperty.Create(nameof(Background), typeof(Brush), typeof(BadgeSettings));

        public static readonly BindableProperty OffsetProperty =
            BindableProperty.Create(nameof(Offset), typeof(Point), typeof(BadgeSettings), default(Point));

        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(BadgePosition), typeof(BadgeSettings), default(BadgePosition));

        public string FontFamily
        {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        public Thickness TextPadding
        {
            get => (Thickness)GetValue(TextPaddingProperty);
            set => SetValue(TextPaddingProperty, value);
        }

        public BadgeType Type
        {
            get => (BadgeType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        public Brush Background
        {
            get => (Brush)GetValue(BackgroundProperty);
            set => SetValue(BackgroundProperty, value);
        }

        public Point Offset
        {
            get => (Point)GetValue(OffsetProperty);
            set => SetValue(OffsetProperty, value);
        }

        public BadgePosition Position
        {
            get => (BadgePosition)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }
    }

    public enum BadgeType
    {
        None
    }

    public enum BadgePosition
    {
        TopRight,
        Bottom
    }
}

// A namespace of the package that an app file imports without using a member from it.
namespace Syncfusion.Maui.Core.Internals { internal static class NamespaceMarker { } }
