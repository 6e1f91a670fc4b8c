/*
 * Declares a parameterless constructor for the agreement subscribe page, a ContentPageBase
 * subclass linked to its XAML view through XamlFilePath.
 */
using ObveDex.Core.Services.Dtos.Agreements;
using ObveDex.Core.Services.Dtos.Prices;
using ObveDex.Core.Services.Dtos.Responses;
using ObveDex.Core.Enums;
using ObveDex.Core.ViewModels;
using ObveDex.Maui.Constants.Agreements;
using ObveDex.Maui.Services;
using ObveDex.Maui.Views;
using System.Text.Json;

namespace ObveDex.Maui;

[XamlFilePath("Views\\Agreements\\AgreementSubscribePage.xaml")]
public partial class AgreementSubscribePage : ContentPageBase
{
	/// <summary>
	/// The body is empty, so construction does only what the base class constructor and any field
	/// initializers do.
	/// </summary>
	public AgreementSubscribePage()
	{
	}
}
