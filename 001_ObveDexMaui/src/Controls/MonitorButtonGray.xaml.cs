using ObveDex.CoreBl.Auth.Entities;
using ObveDex.CoreBl.Core.Entities;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace ObveDex.Maui.Controls;

public partial class MonitorButtonGray : StandardButton
{
	public MonitorButtonGray()
	{
		InitializeComponent();
	}
}
