/*
 * Calls three notification endpoints: fetching topics, registering a device token with its type
 * and model, and removing a registration. Each method loads the stored token and posts it with the
 * call's arguments as JSON. On any exception it logs the error and returns a fallback (an empty
 * list, null or false), so failures reach callers as those values rather than as exceptions.
 */
using ObveDex.Core.Exceptions;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.Dtos;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Services;
public class GetNotificationTopicsService : BaseService, IGetNotificationTopicsService
{
    private readonly ILoggerService logger;

    public GetNotificationTopicsService(ILoggerService logger, IHttpClientFactory httpClientFactory) : base(httpClientFactory)
    {
        this.logger = logger;
    }

    /// <summary>
    /// An empty list comes both from the server having no topics and from a failed request; callers
    /// cannot tell the two apart from the result.
    /// </summary>
    public async Task<IEnumerable<string>> RunAsync(DeviceType deviceType, bool isInternal)
    {
        try
        {
            var token = await SecureRepository.Current.LoadAsync<string>("Token");
            var topicReferenceRequest = new
            {
                Token = token,
                DeviceType = deviceType,
                IsInternal = isInternal,
            };

            var topics = await MakeRequestAsync<List<string>>
                (url: GetUrl("/notification/topics"), HttpMethod.Post, param: topicReferenceRequest, ParseType.JSON);
            return topics;
        }
        catch (Exception ex)
        {
            this.logger.LogException(ex, this.GetType().ToString());
            return new List<string>();
        }
    }

    /// <summary>
    /// Callers must handle null, which is returned on any exception.
    /// </summary>
    public async Task<SetOutputResponseDto> SendDeviceInfo(string deviceToken, DeviceType deviceType, string deviceModel)
    {
        try
        {
            var token = await SecureRepository.Current.LoadAsync<string>("Token");
            var credentials = new
            {
                Token = token,
                DeviceToken = deviceToken,
                DeviceType = deviceType,
                DeviceModel = deviceModel,
            };

            return await MakeRequestAsync<SetOutputResponseDto>
                (url: GetUrl("/notification/senddeviceinfo"), HttpMethod.Post, param: credentials, ParseType.JSON);
        }
        catch (Exception ex)
        {
            this.logger.LogException(ex, this.GetType().ToString());
            return null;
        }
    }

    /// <summary>
    /// False covers both a server answer of false and any exception, so it does not prove the
    /// device is still registered.
    /// </summary>
    public async Task<bool> DeleteDeviceInfo(string deviceToken)
    {
        try
        {
            var token = await SecureRepository.Current.LoadAsync<string>("Token");
            var credentials = new
            {
                Token = token,
                DeviceToken = deviceToken,
            };

            return await MakeRequestAsync<bool>
                (GetUrl("/notification/deletedeviceinfo"), HttpMethod.Post, param: credentials, ParseType.JSON);
        }
        catch (Exception ex)
        {
            this.logger.LogException(ex, this.GetType().ToString());
            return false;
        }
    }
}
