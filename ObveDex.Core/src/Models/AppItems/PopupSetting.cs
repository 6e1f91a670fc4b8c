/*
 * Pairs a PopupDialog value with a Hide flag for that dialog.
 */
namespace ObveDex.Core.Models.AppItems;

public class PopupSetting
{
	public PopupDialog Id { get; set; }
	public bool Hide { get; set; }
}
