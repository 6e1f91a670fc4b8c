using ObveDex.Core.Models.Account.DTOs;
using ObveDex.Core.Models.CustomData.DTOs;
using ObveDex.Core.Models.DataObjects;
using ObveDex.Core.Models.Json;
using ObveDex.Maui.Helpers;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;
using ObveDex.Maui.Views.Start;
using Microsoft.Extensions.DependencyInjection;

namespace ObveDex.Maui;

public partial class LoginPage : ContentPageBase
{
}
