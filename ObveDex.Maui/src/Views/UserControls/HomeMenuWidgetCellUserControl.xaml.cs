/*
 * Defines a home-menu widget cell. Its bindable properties cover text, icon, image, a value flag,
 * edit mode, span, and a click command with a parameter. A paint handler enlarges and backfills
 * circle sketches of a chart. HomeMenuWidgetsUserControl creates these cells in code, sets the
 * properties directly, and later finds a cell again through ClickCommandParameter, so that
 * property carries the widget model's identity. Most properties default to TwoWay binding; the
 * click command and its parameter keep the platform default.
 */
using SkiaSharp;
using SkiaSharp.Views.Maui;
using System.Windows.Input;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.Kernel;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore;

namespace ObveDex.Maui.Views.UserControls;

public partial class HomeMenuWidgetCellUserControl : ContentViewBase
{
    public HomeMenuWidgetCellUserControl()
	{
		InitializeComponent();
        
	}

    /// <summary>
    /// Only RectangleSketch&lt;CircleGeometry&gt; sketches are altered; any other sketch is left as
    /// drawn. The matched rectangle grows by one unit on every side, moves back in z-order and is
    /// filled with the app's SecondaryColor.
    /// </summary>
    protected void MyView_OnPaintDrawable(object sender, PaintDrawableEventArgs e)
    {
        // The paint is built on every call, before the type check, from the "SecondaryColor"
        // application resource. That key must hold a Color or the cast throws.
        SkiaPaint geometryFill = new SolidColorPaint(
                new SKColor(
                    ColorUtility.CreateSKColor((Color)App.Current.Resources["SecondaryColor"])
                )
            );

        if (e.Sketch is not RectangleSketch<CircleGeometry> rectangle)
            return;

        // X and Y move back by 1 while Width and Height grow by 2, which keeps the centre fixed.
        // For example, a 10 by 10 sketch at (5,5) becomes 12 by 12 at (4,4).
        rectangle.Y -= 1; 
        rectangle.Height += 2;
        rectangle.X -= 1;
        rectangle.Width += 2;
        

        // ZIndex -1 draws this fill below anything with a higher ZIndex, so it shows as a rim
        // around the shape rather than covering it.
        rectangle.ZIndex = -1;
        rectangle.FillPaint = geometryFill;
    }

    /// <summary>
    /// Reads and writes CircularImageSourceProperty, whose registered name is
    /// "IsCircularImageSource". Bindings by name must use that string, not the field name.
    /// </summary>
    public bool  IsCircularImageSource
    {
        get { return (bool)GetValue(CircularImageSourceProperty); }
        set { SetValue(CircularImageSourceProperty, value); }
    }

    public int SpanSize
    {
        get { return (int)GetValue(SpanSizeProperty); }
        set { SetValue(SpanSizeProperty, value); }
    }

    public const string IsEditModePropertyName = nameof(IsEditMode);
    /// <summary>
    /// TwoWay by default, so a binding on IsEditMode also pushes changes made on the cell back to
    /// its source. The parent sets this on each cell at creation and again whenever its own
    /// IsEditMode changes.
    /// </summary>
    public static readonly BindableProperty IsEditModeProperty =
            BindableProperty.Create(
                propertyName: IsEditModePropertyName,
                returnType: typeof(bool),
                declaringType: typeof(HomeMenuWidgetCellUserControl),
                defaultBindingMode: BindingMode.TwoWay);
    public bool IsEditMode
    {
        get { return (bool)GetValue(IsEditModeProperty); }
        set { SetValue(IsEditModeProperty, value); }
    }

    public const string IconPropertyName = nameof(Icon);
    /// <summary>
    /// Holds the glyph drawn with IconFamily. The parent sets both only when the widget model has a
    /// non-null Icon.
    /// </summary>
    public static readonly BindableProperty IconProperty =
                BindableProperty.Create(
                propertyName: IconPropertyName,
                returnType: typeof(string),
                declaringType: typeof(HomeMenuWidgetCellUserControl),
                defaultBindingMode: BindingMode.TwoWay);

    public string Icon
    {
        get { return (string)GetValue(IconProperty); }
        set { SetValue(IconProperty, value); }
    }

    public const string IconFamilyPropertyName = nameof(IconFamily);
    public static readonly BindableProperty IconFamilyProperty =
                BindableProperty.Create(
                propertyName: IconFamilyPropertyName,
                returnType: typeof(string),
                declaringType: typeof(HomeMenuWidgetCellUserControl),
                defaultBindingMode: BindingMode.TwoWay);

    public string IconFamily
    {
        get { return (string)GetValue(IconFamilyProperty); }
        set { SetValue(IconFamilyProperty, value); }
    }



    public const string IsIconVisiblePropertyName = nameof(IsIconVisible);
    public static readonly BindableProperty IsIconVisibleProperty =
                BindableProperty.Create(
                propertyName: IsIconVisiblePropertyName,
                returnType: typeof(bool),
                declaringType: typeof(HomeMenuWidgetCellUserControl),
                defaultBindingMode: BindingMode.TwoWay);

    public bool IsIconVisible
    {
        get { return (bool)GetValue(IsIconVisibleProperty); }
        set { SetValue(IsIconVisibleProperty, value); }
    }




    public const string ImageSourcePropertyName = nameof(ImageSource);
    /// <summary>
    /// The parent fills this from the model's Logo file only when ShowLogo is true, and then sets
    /// IsImageVisible.
    /// </summary>
    public static readonly BindableProperty ImageSourceProperty =
                BindableProperty.Create(
                propertyName: ImageSourcePropertyName,
                returnType: typeof(ImageSource),
                declaringType: typeof(HomeMenuWidgetCellUserControl),
                defaultBindingMode: BindingMode.TwoWay);

    public ImageSource ImageSource
    {
        get { return (ImageSource)GetValue(ImageSourceProperty); }
        set { SetValue(ImageSourceProperty, value); }
    }

    public const string IsImageVisiblePropertyName = nameof(IsImageVisible);
    public static readonly BindableProperty IsImageVisibleProperty =
                BindableProperty.Create(
                propertyName: IsImageVisiblePropertyName,
                returnType: typeof(bool),
                declaringType: typeof(HomeMenuWidgetCellUserControl),
                defaultBindingMode: BindingMode.TwoWay);

    public bool IsImageVisible
    {
        get { return (bool)GetValue(IsImageVisibleProperty); }
        set { SetValue(IsImageVisibleProperty, value); }
    }




    /// <summary>
    /// The parent sets this from the widget model's Title.
    /// </summary>
    public const string TextPropertyName = nameof(Text);
    public static readonly BindableProperty TextProperty =
                    BindableProperty.Create(
                        propertyName: nameof(Text),
                        returnType: typeof(string),
                        declaringType: typeof(HomeMenuWidgetCellUserControl),
                        defaultBindingMode: BindingMode.TwoWay);

    public string Text
    {
        get { return (string)GetValue(TextProperty); }
        set { SetValue(TextProperty, value); }
    }





    public const string ShowValuePropertyName = nameof(ShowValue);
    /// <summary>
    /// Set at creation from the model's ShowValue. The parent updates it again whenever the model
    /// reports a ShowValue change.
    /// </summary>
    public static readonly BindableProperty ShowValueProperty =
                    BindableProperty.Create(
                        propertyName: ShowValuePropertyName,
                        returnType: typeof(bool),
                        declaringType: typeof(HomeMenuWidgetCellUserControl),
                        defaultBindingMode: BindingMode.TwoWay);

    public bool ShowValue
    {
        get { return (bool)GetValue(ShowValueProperty); }
        set { SetValue(ShowValueProperty, value); }
    }





    public const string IsCircularImageSourcePropertyName = nameof(IsCircularImageSource);
    /// <summary>
    /// The field name drops the "Is" prefix, but the registered property name keeps it. The parent
    /// sets this to false for icon widgets and to true otherwise.
    /// </summary>
    public static readonly BindableProperty CircularImageSourceProperty =
                    BindableProperty.Create(
                        propertyName: IsCircularImageSourcePropertyName,
                        returnType: typeof(bool),
                        declaringType: typeof(HomeMenuWidgetCellUserControl),
                        defaultBindingMode: BindingMode.TwoWay);


    public const string SpanSizePropertyName = nameof(SpanSize);
    public static readonly BindableProperty SpanSizeProperty =
                    BindableProperty.Create(
                        propertyName: SpanSizePropertyName,
                        returnType: typeof(int),
                        declaringType: typeof(HomeMenuWidgetCellUserControl),
                        defaultBindingMode: BindingMode.TwoWay);




    public const string ClickCommandPropertyName = nameof(ClickCommand);
    /// <summary>
    /// No defaultBindingMode is given, so the platform default applies instead of TwoWay. The
    /// parent assigns its RemoveWidgetCommand here.
    /// </summary>
    public static readonly BindableProperty ClickCommandProperty =
        BindableProperty.Create(
            propertyName: ClickCommandPropertyName,
            returnType: typeof(ICommand),
            declaringType: typeof(HomeMenuWidgetCellUserControl));
    public ICommand ClickCommand
    {
        get { return (ICommand)GetValue(ClickCommandProperty); }
        set { SetValue(ClickCommandProperty, value); }
    }






    public const string ClickCommandParameterPropertyName = nameof(ClickCommandParameter);
    /// <summary>
    /// The parent stores the WidgetModel here and later finds this cell by reference equality on
    /// this value. Reassigning the parameter would leave the cell unfindable for removal.
    /// </summary>
    public static readonly BindableProperty ClickCommandParameterProperty =
        BindableProperty.Create(
            propertyName: ClickCommandParameterPropertyName,
            returnType: typeof(object),
            declaringType: typeof(HomeMenuWidgetCellUserControl));
    public object ClickCommandParameter
    {
        get { return (object)GetValue(ClickCommandParameterProperty); }
        set { SetValue(ClickCommandParameterProperty, value); }
    }

    private void OnPaintDrawable(object sender, PaintDrawableEventArgs e)
    {
    }
}
