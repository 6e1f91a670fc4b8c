using Maui.Skeleton;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;
using ObveDex.Maui.Views.Orders;
using ObveDex.Maui.Views.Payments;

namespace ObveDex.Maui;

public partial class InvoicesPage : ContentPageBase
{

}
