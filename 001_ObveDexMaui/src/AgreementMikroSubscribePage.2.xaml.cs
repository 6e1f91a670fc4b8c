using Maui.Skeleton;
using Maui.Skeleton.Views;
using ObveDex.Core;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views.Shared;
using MvvmHelpers;
using System.Net.Http;

namespace ObveDex.Maui;

public partial class AgreementMikroSubscribePage : Views.ContentPageBase
{
}
