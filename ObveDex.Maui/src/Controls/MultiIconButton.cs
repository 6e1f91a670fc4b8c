/*
 * Declares the bindable properties of a composite button, a ContentView with up to five content
 * slots. Each slot can show text or an icon, with its own alignment, margin, size, color and font
 * style. A command and parameter, a background color and a help text complete the set. Every
 * property is created with BindingMode.TwoWay, so any binding that does not state a mode also
 * writes changes from the control back to its source.
 */
using System.Windows.Input;

namespace ObveDex.Maui.Controls;

public partial class MultiIconButton : ContentView
{
    /// <summary>
    /// Typed as ICommand from System.Windows.Input, which is why that namespace is imported. With a
    /// null default, nothing runs until a command is bound.
    /// </summary>
    public static readonly BindableProperty ClickCommandProperty = BindableProperty.Create(nameof(ClickCommand), typeof(ICommand), typeof(MultiIconButton), null, BindingMode.TwoWay);
    /// <summary>
    /// Typed as object so any value can be passed along with the command.
    /// </summary>
    public static readonly BindableProperty ClickCommandParameterProperty = BindableProperty.Create(nameof(ClickCommandParameter), typeof(object), typeof(MultiIconButton), null, BindingMode.TwoWay);
    /// <summary>
    /// The default is a fixed Colors.White rather than a theme lookup, unlike the slot colors
    /// below.
    /// </summary>
    public static readonly BindableProperty ElementBackgroundColorProperty = BindableProperty.Create(nameof(ElementBackgroundColor), typeof(Color), typeof(MultiIconButton), Colors.White, BindingMode.TwoWay);
    /// <summary>
    /// Slot one is centered by default. Slot two's StartAndExpand and slot five's EndAndExpand
    /// defaults push slot five toward the far end of the row.
    /// </summary>
    public static readonly BindableProperty ElementOneHorizontalOptionsProperty = BindableProperty.Create(nameof(ElementOneHorizontalOptions), typeof(LayoutOptions), typeof(MultiIconButton), LayoutOptions.Center, BindingMode.TwoWay);
    /// <summary>
    /// The text and the icon of a slot are separate properties, both null by default, so a slot
    /// stays empty until one of them is set.
    /// </summary>
    public static readonly BindableProperty ElementOneAsTextProperty = BindableProperty.Create(nameof(ElementOneAsText), typeof(string), typeof(MultiIconButton), null, BindingMode.TwoWay);
    /// <summary>
    /// Registered under the name ElementOneAsIconValue rather than the field's stem.
    /// PropertyChanged notifications for it carry that registered name. Being typed as object, it
    /// accepts any value without a type check.
    /// </summary>
    public static readonly BindableProperty ElementOneAsIconProperty = BindableProperty.Create(nameof(ElementOneAsIconValue), typeof(object), typeof(MultiIconButton), null, BindingMode.TwoWay);
    /// <summary>
    /// Thickness, double and FontAttributes are value types. With a null default, MAUI substitutes
    /// the type's default value: a zero Thickness, 0.0 or FontAttributes.None.
    /// </summary>
    public static readonly BindableProperty ElementOneMarginProperty = BindableProperty.Create(nameof(ElementOneMargin), typeof(Thickness), typeof(MultiIconButton), null, BindingMode.TwoWay);
    public static readonly BindableProperty ElementOneFontSizeProperty = BindableProperty.Create(nameof(ElementOneFontSize), typeof(double), typeof(MultiIconButton), null, BindingMode.TwoWay);
    /// <summary>
    /// Only slot one has a separate icon size; the other slots have a font size only.
    /// </summary>
    public static readonly BindableProperty ElementOneIconSizeProperty = BindableProperty.Create(nameof(ElementOneIconSize), typeof(double), typeof(MultiIconButton), null, BindingMode.TwoWay);
    /// <summary>
    /// This default is read once, when the static fields are initialized on first use of the type,
    /// from whatever Application.Current is at that moment. Later changes to the application's
    /// colors do not change it. The same holds for the color defaults of slots two to five.
    /// </summary>
    public static readonly BindableProperty ElementOneColorProperty = BindableProperty.Create(nameof(ElementOneColor), typeof(Color), typeof(MultiIconButton), ApplicationExtension.DarkPrimaryColor(Application.Current), BindingMode.TwoWay);
    public static readonly BindableProperty ElementOneFontAttributeProperty = BindableProperty.Create(nameof(ElementOneFontAttribute), typeof(FontAttributes), typeof(MultiIconButton), null, BindingMode.TwoWay);
    /// <summary>
    /// Slot two's defaults differ from the other slots only in horizontal options. StartAndExpand
    /// lets it take the spare width after slot one.
    /// </summary>
    public static readonly BindableProperty ElementTwoHorizontalOptionsProperty = BindableProperty.Create(nameof(ElementTwoHorizontalOptions), typeof(LayoutOptions), typeof(MultiIconButton), LayoutOptions.StartAndExpand, BindingMode.TwoWay);
    /// <summary>
    /// Slot two declares its icon before its text, the reverse of the other slots, but registration
    /// order has no effect on behavior.
    /// </summary>
    public static readonly BindableProperty ElementTwoAsIconProperty = BindableProperty.Create(nameof(ElementTwoAsIconValue), typeof(object), typeof(MultiIconButton), null, BindingMode.TwoWay);
    public static readonly BindableProperty ElementTwoAsTextProperty = BindableProperty.Create(nameof(ElementTwoAsText), typeof(string), typeof(MultiIconButton), null, BindingMode.TwoWay);
    public static readonly BindableProperty ElementTwoMarginProperty = BindableProperty.Create(nameof(ElementTwoMargin), typeof(Thickness), typeof(MultiIconButton), null, BindingMode.TwoWay);
    public static readonly BindableProperty ElementTwoFontSizeProperty = BindableProperty.Create(nameof(ElementTwoFontSize), typeof(double), typeof(MultiIconButton), null, BindingMode.TwoWay);
    public static readonly BindableProperty ElementTwoColorProperty = BindableProperty.Create(nameof(ElementTwoColor), typeof(Color), typeof(MultiIconButton), ApplicationExtension.DarkPrimaryColor(Application.Current), BindingMode.TwoWay);
    public static readonly BindableProperty ElementTwoFontAttributeProperty = BindableProperty.Create(nameof(ElementTwoFontAttribute), typeof(FontAttributes), typeof(MultiIconButton), null, BindingMode.TwoWay);

    /// <summary>
    /// Slot three repeats slot one's set of properties and defaults, apart from the icon size.
    /// </summary>
    public static readonly BindableProperty ElementThreeHorizontalOptionsProperty = BindableProperty.Create(nameof(ElementThreeHorizontalOptions), typeof(LayoutOptions), typeof(MultiIconButton), LayoutOptions.Center, BindingMode.TwoWay);
    public static readonly BindableProperty ElementThreeAsTextProperty = BindableProperty.Create(nameof(ElementThreeAsText), typeof(string), typeof(MultiIconButton), null, BindingMode.TwoWay);
    public static readonly BindableProperty ElementThreeAsIconProperty = BindableProperty.Create(nameof(ElementThreeAsIconValue), typeof(object), typeof(MultiIconButton), null, BindingMode.TwoWay);
    public static readonly BindableProperty ElementThreeMarginProperty = BindableProperty.Create(nameof(ElementThreeMargin), typeof(Thickness), typeof(MultiIconButton), null, BindingMode.TwoWay);
    public static readonly BindableProperty ElementThreeFontSizeProperty = BindableProperty.Create(nameof(ElementThreeFontSize), typeof(double), typeof(MultiIconButton), null, BindingMode.TwoWay);
    public static readonly BindableProperty ElementThreeColorProperty = BindableProperty.Create(nameof(ElementThreeColor), typeof(Color), typeof(MultiIconButton), ApplicationExtension.DarkPrimaryColor(Application.Current), BindingMode.TwoWay);
    public static readonly BindableProperty ElementThreeFontAttributeProperty = BindableProperty.Create(nameof(ElementThreeFontAttribute), typeof(FontAttributes), typeof(MultiIconButton), null, BindingMode.TwoWay);

    /// <summary>
    /// Slot four has the same defaults as slot three, so both stay centered unless told otherwise.
    /// </summary>
    public static readonly BindableProperty ElementFourHorizontalOptionsProperty = BindableProperty.Create(nameof(ElementFourHorizontalOptions), typeof(LayoutOptions), typeof(MultiIconButton), LayoutOptions.Center, BindingMode.TwoWay);
    public static readonly BindableProperty ElementFourAsTextProperty = BindableProperty.Create(nameof(ElementFourAsText), typeof(string), typeof(MultiIconButton), null, BindingMode.TwoWay);
    public static readonly BindableProperty ElementFourAsIconProperty = BindableProperty.Create(nameof(ElementFourAsIconValue), typeof(object), typeof(MultiIconButton), null, BindingMode.TwoWay);
    public static readonly BindableProperty ElementFourMarginProperty = BindableProperty.Create(nameof(ElementFourMargin), typeof(Thickness), typeof(MultiIconButton), null, BindingMode.TwoWay);
    public static readonly BindableProperty ElementFourFontSizeProperty = BindableProperty.Create(nameof(ElementFourFontSize), typeof(double), typeof(MultiIconButton), null, BindingMode.TwoWay);
    public static readonly BindableProperty ElementFourColorProperty = BindableProperty.Create(nameof(ElementFourColor), typeof(Color), typeof(MultiIconButton), ApplicationExtension.DarkPrimaryColor(Application.Current), BindingMode.TwoWay);
    public static readonly BindableProperty ElementFourFontAttributeProperty = BindableProperty.Create(nameof(ElementFourFontAttribute), typeof(FontAttributes), typeof(MultiIconButton), null, BindingMode.TwoWay);

    /// <summary>
    /// EndAndExpand by default, so slot five sits at the trailing edge when the slots share a row.
    /// </summary>
    public static readonly BindableProperty ElementFiveHorizontalOptionsProperty = BindableProperty.Create(nameof(ElementFiveHorizontalOptions), typeof(LayoutOptions), typeof(MultiIconButton), LayoutOptions.EndAndExpand, BindingMode.TwoWay);
    public static readonly BindableProperty ElementFiveAsTextProperty = BindableProperty.Create(nameof(ElementFiveAsText), typeof(string), typeof(MultiIconButton), null, BindingMode.TwoWay);
    public static readonly BindableProperty ElementFiveAsIconProperty = BindableProperty.Create(nameof(ElementFiveAsIconValue), typeof(object), typeof(MultiIconButton), null, BindingMode.TwoWay);
    public static readonly BindableProperty ElementFiveMarginProperty = BindableProperty.Create(nameof(ElementFiveMargin), typeof(Thickness), typeof(MultiIconButton), null, BindingMode.TwoWay);
    public static readonly BindableProperty ElementFiveFontSizeProperty = BindableProperty.Create(nameof(ElementFiveFontSize), typeof(double), typeof(MultiIconButton), null, BindingMode.TwoWay);
    public static readonly BindableProperty ElementFiveColorProperty = BindableProperty.Create(nameof(ElementFiveColor), typeof(Color), typeof(MultiIconButton), ApplicationExtension.DarkPrimaryColor(Application.Current), BindingMode.TwoWay);
    public static readonly BindableProperty ElementFiveFontAttributeProperty = BindableProperty.Create(nameof(ElementFiveFontAttribute), typeof(FontAttributes), typeof(MultiIconButton), null, BindingMode.TwoWay);

    /// <summary>
    /// A plain string with a null default. Like every other property here, it is bound two-way
    /// unless a binding says otherwise.
    /// </summary>
    public static readonly BindableProperty HelpTextProperty = BindableProperty.Create(nameof(HelpText), typeof(string), typeof(MultiIconButton), null, BindingMode.TwoWay);
}
