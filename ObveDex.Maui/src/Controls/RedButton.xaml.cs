/*
 * A StandardButton subclass whose constructor only loads its paired XAML markup.
 */
namespace ObveDex.Maui.Controls;

public partial class RedButton : StandardButton
{
	public RedButton()
	{
		InitializeComponent();
	}
}
