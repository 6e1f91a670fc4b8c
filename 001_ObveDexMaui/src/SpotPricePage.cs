using MvvmHelpers;
using ObveDex.Core.Helpers;
using ObveDex.Core.Models;
using ObveDex.Core.Services.Interfaces;
using ObveDex.Maui.Shared.Helpers;
using ObveDex.Maui.Shared.Utilities;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.ViewModels.Base;
using ObveDex.Maui.Views;
using ObservableObject = CommunityToolkit.Mvvm.ComponentModel.ObservableObject;

namespace ObveDex.Maui;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SpotPricePage : ContentPageBase
{
}
