/*
 * Wraps the smart-control backend calls for the app. Each request method reads the stored token
 * from SecureRepository under the "Token" key and packs it with its request fields into an
 * anonymous object. It then posts that object as JSON through the base class's MakeRequestAsync
 * and maps any returned DTOs into app items. Calls scoped to a subscription take the first service
 * item, or the first EL service. Only the two setting-saving methods log and rethrow, and they
 * turn a false save result into a SmartControlCannotBeSavedException.
 */
using Newtonsoft.Json;
using ObveDex.Core.Exceptions;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.AppItems.SmartControlItems;
using ObveDex.Core.Models.Dtos;
using ObveDex.Core.Models.Dtos.SmartControlDtos;
using ObveDex.Core.Models.Enums;
using ObveDex.Core.Services;
using System.Net.Http;

namespace ObveDex.Core.Services
{
    public class SmartControlService : BaseService, ISmartControlService
    {
        /// <summary>
        /// Used only by SetDeviceSettingsAsync and SetDeviceSPOAsync, which log every exception
        /// before rethrowing it.
        /// </summary>
        private readonly ILoggerService loggerService;

        /// <summary>
        /// Raised only by UpdateSmartControlData.
        /// </summary>
        public event EventHandler<DeviceItem> SmartControlChanged;

        public SmartControlService(ILoggerService loggerService, IHttpClientFactory httpClientFactory) : base(httpClientFactory)
        {
            this.loggerService = loggerService;
        }

        public async Task<SmartControlItem> GetJwtResponseAsync()
        {
            // The token is read again on every call rather than held in a field, so a token stored
            // later is picked up by the next request.
            var token = await SecureRepository.Current.LoadAsync<string>("Token");

            var credentials = new
            {
                token = token
            };

            // The null-conditional turns a null response into a null item instead of a
            // NullReferenceException.
            var scDto = await MakeRequestAsync<SmartControlDto>(GetUrl("/SmartControl/ejwt"), HttpMethod.Post, credentials, ParseType.JSON);
            return scDto?.ToSmartControlItem();
        }

        public async Task<bool> GetShowSmartControlAsync()
        {
            // Only the first stored user row is consulted.
            var user = await DatabaseRepository.Current.LoadAllAsync<UserItem>();
            var isVisible = user?.FirstOrDefault()?.ShowSmartControl;
            // An empty table, a null list or a null ShowSmartControl all give false; for example,
            // a user with ShowSmartControl unset yields null here and so false.
            return isVisible.HasValue ? isVisible.Value : false;
        }

        public async Task<bool> SetDeviceSettingsAsync(DeviceItem deviceItem)
        {
            try
            {
                var token = await SecureRepository.Current.LoadAsync<string>("Token");

                // Missing settings fall back to zero rather than null. With Settings null,
                // ChargeUntilHour, ChargeUntilMinute and MinimumCharge are all sent as 0,
                // SkipSpoUntil is sent as null, and PowerLimit is always sent as null.
                var deviceSettings = new DeviceSettingsDto
                {
                    ChargeUntilHour = deviceItem.Settings != null && deviceItem.Settings.ChargeUntilHour.HasValue ? deviceItem.Settings.ChargeUntilHour.Value : 0,
                    ChargeUntilMinute = deviceItem.Settings != null && deviceItem.Settings.ChargeUntilMinute.HasValue ? deviceItem.Settings.ChargeUntilMinute.Value : 0,
                    SkipSpoUntil = deviceItem.Settings?.SkipSpoUntil,
                    MinimumCharge = deviceItem.Settings != null && deviceItem.Settings.MinimumCharge.HasValue ? deviceItem.Settings.MinimumCharge.Value : 0,
                    PowerLimit = null
                };

                var credentials = new
                {
                    token = token,
                    deviceId = deviceItem.DeviceId,
                    deviceSettings = deviceSettings,
                    productType = deviceItem.ProductType
                };

                // The endpoint answers with a bool, and the check below turns false into an
                // exception, so this method either returns true or throws.
                var isDeviceSettingsSaved = await MakeRequestAsync<bool>(GetUrl("/smartcontrol/setdevicesettingsv3"), HttpMethod.Post, credentials, ParseType.JSON);

                if (!isDeviceSettingsSaved)
                {
                    throw new SmartControlCannotBeSavedException("Enhetens inställningar kan inte sparas");
                }

                return isDeviceSettingsSaved;
            }
            catch (Exception ex)
            {
                // Catches request failures, the SmartControlCannotBeSavedException above and a
                // NullReferenceException from a null deviceItem alike. It logs them under this
                // class's runtime type name, and the bare throw keeps the original stack trace.
                loggerService.LogException(ex, GetType().ToString());
                throw;
            }
        }

        public async Task<bool> SetDeviceSPOAsync(DeviceItem deviceItem)
        {
            try
            {
                var token = await SecureRepository.Current.LoadAsync<string>("Token");

                var credentials = new
                {
                    token = token,
                    deviceId = deviceItem.DeviceId,
                    optimizationEnabled = deviceItem.OptimizationEnabled
                };

                // Sends only the device id and its OptimizationEnabled flag; the rest of the
                // device settings are left out of this request.
                var isDeviceSPOSaved = await MakeRequestAsync<bool>(GetUrl("/smartcontrol/setdevicespo"), HttpMethod.Post, credentials, ParseType.JSON);

                if (!isDeviceSPOSaved)
                {
                    // As in SetDeviceSettingsAsync, a false reply becomes an exception, so callers
                    // see true or a thrown error and never false.
                    throw new SmartControlCannotBeSavedException("Enhetens spotprisoptimering kunde inte ändras");
                }

                return isDeviceSPOSaved;
            }
            catch (Exception ex)
            {
                loggerService.LogException(ex, GetType().ToString());
                throw;
            }
        }

        public async Task<DeviceCostAndSavingsItem> GetDeviceCostAndSavingsAsync(DeviceItem deviceItem, DateTime fromDate, DateTime toDate)
        {
            var token = await SecureRepository.Current.LoadAsync<string>("Token");

            var credentials = new
            {
                token = token,
                deviceId = deviceItem.DeviceId,
                fromDate = fromDate,
                toDate = toDate
            };

            // The from and to dates are passed through as given, with no ordering or range check
            // on this side.
            var costAndSavingsDto = await MakeRequestAsync<DeviceCostAndSavingsDto>(GetUrl("/smartcontrol/devicecostandsavings"), HttpMethod.Post, credentials, ParseType.JSON);

            // The DTO is mapped straight to the item, and the result is returned as the mapper
            // builds it.
            var costAndSavings = costAndSavingsDto.ToDeviceCostAndSavingsItem();

            return costAndSavings;
        }

        public async Task<List<CompatibleManufacturerItem>> GetCompatibleManufacturersAsync()
        {
            var token = await SecureRepository.Current.LoadAsync<string>("Token");

            var credentials = new
            {
                token = token
            };

            var manufacturerDtos = await MakeRequestAsync<List<CompatibleManufacturerDto>>(GetUrl("/smartcontrol/manufacturers"), HttpMethod.Post, credentials, ParseType.JSON);

            var manufacturers = new List<CompatibleManufacturerItem>();

            // A null reply yields an empty list, so callers never receive null from this method.
            if (manufacturerDtos != null)
            {
                foreach (var manufacturer in manufacturerDtos)
                {
                    var manufacturerItem = manufacturer.ToManufacturerItem();

                    manufacturers.Add(manufacturerItem);
                }
            }

            return manufacturers;
        }

        public async Task<string> GetOnboardingLinkAsync(List<ServiceItem> serviceItems, string manufacturerId)
        {
            var token = await SecureRepository.Current.LoadAsync<string>("Token");

            var credentials = new
            {
                token = token,
                manufacturerId = manufacturerId,
                subscriptionno = serviceItems.FirstOrDefault()?.SubscriptionNr
            };

            var onboardingLink = await MakeRequestAsync<string>(GetUrl("/smartcontrol/onboardinglink"), HttpMethod.Post, credentials, ParseType.JSON);

            return onboardingLink;
        }

        public async Task<List<DeviceItem>> GetDevicesAsync(List<ServiceItem> serviceItems)
        {
            var token = await SecureRepository.Current.LoadAsync<string>("Token");

            var credentials = new
            {
                token = token,
                subscriptionno = serviceItems.FirstOrDefault()?.SubscriptionNr
            };

            // Same subscription selection as GetOnboardingLinkAsync: the first service item's
            // number, or null when the list is empty.
            var deviceDtos = await MakeRequestAsync<List<DeviceDto>>(GetUrl("/smartcontrol/devicesv3"), HttpMethod.Post, credentials, ParseType.JSON);

            var devices = new List<DeviceItem>();

            // A null reply maps to an empty list, and each DTO maps to one DeviceItem in the same
            // order.
            if (deviceDtos != null)
            {
                foreach (var device in deviceDtos)
                {
                    var deviceItem = device.ToDeviceItem();

                    devices.Add(deviceItem);
                }
            }

            return devices;
        }

        public async Task<bool> RemoveDeviceAsync(DeviceItem deviceItem)
        {
            var token = await SecureRepository.Current.LoadAsync<string>("Token");

            var credentials = new
            {
                token = token,
                deviceId = deviceItem.DeviceId
            };

            // The server's bool is returned as is; unlike the setter methods, false is not turned
            // into an exception and nothing is logged.
            var result = await MakeRequestAsync<bool>(GetUrl("/smartcontrol/removedevice"), HttpMethod.Post, credentials, ParseType.JSON);

            return result;
        }

        public async Task<SIConnectStatusType> GetServiceConnectStatusAsync(List<ServiceItem> serviceItems)
        {
            var token = await SecureRepository.Current.LoadAsync<string>("Token");

            var credentials = new
            {
                token = token,
                subscriptionNr = serviceItems.FirstOrDefault(x => x.SubscriptionType.Equals(SubscrType.EL))?.SubscriptionNr,
            };

            var status = await MakeRequestAsync<SIConnectStatusType>(GetUrl("/smartcontrol/serviceconnectstatus"), HttpMethod.Post, credentials, ParseType.JSON);

            return status;
        }

        public async Task<bool?> SetServiceConsentviceAsync(List<ServiceItem> serviceItems, bool consentviceApproved)
        {
            // Picks the same first EL service as GetServiceConnectStatusAsync. With none,
            // customerNr, subscriptionNr and utilityType are all sent as null.
            var service = serviceItems.Where(s => s.SubscriptionType == SubscrType.EL).FirstOrDefault();

            var token = await SecureRepository.Current.LoadAsync<string>("Token");

            var credentials = new
            {
                token = token,
                customerNr = service?.CustomerId,
                subscriptionNr = service?.SubscriptionNr,
                utilityType = service?.Utility,
                consentviceApproved = consentviceApproved
            };

            var status = await MakeRequestAsync<SetOutputResponseDto>(GetUrl("/smartcontrol/setserviceconsentvice"), HttpMethod.Post, credentials, ParseType.JSON);

            // Three outcomes: no response gives null, a save with a blank or whitespace message
            // gives true, and anything else gives false. For example, IsSaved true with a
            // non-empty message still gives false.
            if (status != null)
            {
                if (status.IsSaved && string.IsNullOrWhiteSpace(status.Message))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return null;
            }
        }

        public void UpdateSmartControlData()
        {
            // Listeners receive a new, empty DeviceItem rather than a real device, so it serves
            // only as a change signal. The null-conditional skips the call when there are no
            // subscribers.
            SmartControlChanged?.Invoke(this, new DeviceItem());
        }
    }
}
