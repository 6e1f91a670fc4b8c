using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Graphics;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class HomePage : ContentPageBase
{
}
