/*
 * StandardButton subclass whose constructor builds it from its paired XAML markup.
 */
namespace ObveDex.Maui.Controls;

public partial class PurpleButton : StandardButton
{
    public PurpleButton()
    {
        InitializeComponent();
    }
}
