namespace ObveDex.Maui.Controls;

public partial class MonitorButton : StandardButton
{
    // This class extends StandardButton but doesn't add new properties
    // It simply overrides how the button appears when used in the monitor
    public MonitorButton()
    {
        InitializeComponent();
    }
}
