using CommunityToolkit.Mvvm.ComponentModel;
using ObveDex_Core.Extensions;
using System.Runtime.CompilerServices;

namespace ObveDex.Maui.ViewModels
{
	public class BaseViewModel : ObservableObject
    {
		public BaseViewModel()
		{
		}
	}
}
