using Microsoft.Maui.Controls;
using ObveDex.Maui.Models;
using ObveDex.Maui.Services;
using ObveDex.Maui.Services.Deeplinking;
using ObveDex.Maui.Views;
using ObveDex.Maui.Views.StatisticsDetails;
using ObveDex.Maui.Views.Live;
using ObveDex.Core.Models;
namespace ObveDex.Maui;
public static partial class Routing
{
}
