/*
 * Device notification contract: RunAsync returns topic names for a device type and internal flag,
 * while device info is sent with token, type and model and deleted by token.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ObveDex.Core.Models.Dtos;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Interfaces.Services;

public interface IGetNotificationTopicsService
{
    Task<IEnumerable<string>> RunAsync(DeviceType deviceType, bool isInternal);

    Task<SetOutputResponseDto> SendDeviceInfo(string deviceToken, DeviceType deviceType, string deviceModel);

    Task<bool> DeleteDeviceInfo(string deviceToken);
}
