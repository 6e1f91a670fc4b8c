/*
 * Gives the partial AgreementSubscribePage class, a ContentPageBase page, a parameterless
 * constructor.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;
using ObveDex.Core.Services.API.Lannoza.TimusAgreement;
using ObveDex.Core.ViewModels.Agreements;
using ObveDex.Maui.Extensions;
using ObveDex.Maui.Services;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;
using ObveDex.Maui.Views.Toast;

namespace ObveDex.Maui;
public partial class AgreementSubscribePage : ContentPageBase
{
	/// <summary>
	/// The body is empty, so this constructor runs only field initializers and the base
	/// constructor.
	/// </summary>
	public AgreementSubscribePage()
	{
	}
}
