// Stands in for Maui.Skeleton's attached properties and DefaultAnimation markup extension; they hold the values and animate nothing.
using Maui.Skeleton.Animations;

namespace Maui.Skeleton
{
    public static class Skeleton
    {
        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.CreateAttached("IsBusy", typeof(bool), typeof(Skeleton), false);

        public static readonly BindableProperty IsParentProperty =
            BindableProperty.CreateAttached("IsParent", typeof(bool), typeof(Skeleton), false);

        public static readonly BindableProperty HideProperty =
            BindableProperty.CreateAttached("Hide", typeof(bool), typeof(Skeleton), false);

        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.CreateAttached("BackgroundColor", typeof(Color), typeof(Skeleton), null);

        public static readonly BindableProperty AnimationProperty =
            BindableProperty.CreateAttached("Animation", typeof(BaseAnimation), typeof(Skeleton), null);

        public static bool GetIsBusy(BindableObject b) => (bool)b.GetValue(IsBusyProperty);

        public static void SetIsBusy(BindableObject b, bool value) => b.SetValue(IsBusyProperty, value);

        public static bool GetIsParent(BindableObject b) => (bool)b.GetValue(IsParentProperty);

        public static void SetIsParent(BindableObject b, bool value) => b.SetValue(IsParentProperty, value);

        public static bool GetHide(BindableObject b) => (bool)b.GetValue(HideProperty);

        public static void SetHide(BindableObject b, bool value) => b.SetValue(HideProperty, value);

        public static Color GetBackgroundColor(BindableObject b) => (Color)b.GetValue(BackgroundColorProperty);

        public static void SetBackgroundColor(BindableObject b, Color value) => b.SetValue(BackgroundColorProperty, value);

        public static BaseAnimation GetAnimation(BindableObject b) => (BaseAnimation)b.GetValue(AnimationProperty);

        public static void SetAnimation(BindableObject b, BaseAnimation value) => b.SetValue(AnimationProperty, value);
    }

    public class DefaultAnimationExtension : IMarkupExtension<BaseAnimation>
    {
        public AnimationTypes Source { get; set; }

        public int Interval { get; set; }

        public double Parameter { get; set; }

        public BaseAnimation ProvideValue(IServiceProvider serviceProvider) => new(Source, Interval, Parameter);

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}

namespace Maui.Skeleton.Animations
{
    /// <summary>
    /// Only Fade is defined here. The library also offers Beat, VerticalShake and HorizontalShake,
    /// which XAML cannot name against this stub.
    /// </summary>
    public enum AnimationTypes
    {
        Fade
    }

    public class BaseAnimation
    {
        public BaseAnimation(AnimationTypes type, int interval, double parameter)
        {
            Type = type;
            Interval = interval;
            Parameter = parameter;
        }

        public AnimationTypes Type { get; }

        public int Interval { get; }

        public double Parameter { get; }
    }
}
