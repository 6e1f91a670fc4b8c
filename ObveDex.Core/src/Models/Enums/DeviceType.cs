/*
 * Device platforms; Unknown is zero, the default, before Android and IOS.
 */
namespace ObveDex.Core.Models.Enums;

public enum DeviceType
{
	Unknown,
	Android,
	IOS
}
