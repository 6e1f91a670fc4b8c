using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using ObveDex.Core;
using ObveDex.Core.Features.HomePageEdit.DTOs;
using ObveDex.Core.Features.HomePageEdit.Interfaces;
using ObveDex.Core.Features.HomePageEdit.Enums;
using ObveDex.Core.Features.Widgets.Enums;
using ObveDex.Maui.Utils.Interfaces;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui
{
    public partial class EditHomePage : ContentPageBase
    {
    }
}
