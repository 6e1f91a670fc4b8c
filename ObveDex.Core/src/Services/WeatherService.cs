/*
 * Fetches current weather for a subscription through two POST requests, both carrying the token
 * loaded from the secure repository. When the subscription already holds both postal coordinates
 * they are used directly. Otherwise /weather/geometry supplies them, they are written onto the
 * item and persisted through the database repository, and only then is /weather/currentweatheryrno
 * called. The DTO that comes back is mapped to an app item.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;

namespace ObveDex.Core.Services
{
    public class WeatherService : BaseService, IWeatherService
    {
        public WeatherService(IHttpClientFactory httpClientFactory)
            : base(httpClientFactory)
        {
        }

        public async Task<CurrentWeatherYrNoItem> GetCurrentWeatherYrNo(SubscriptionItem subscriptionItem)
        {
            var token = await SecureRepository.Current.LoadAsync<string>("Token");

            double? latitude = subscriptionItem?.PostalLatitude == null ? null : subscriptionItem.PostalLatitude.Value;
            double? longitude = subscriptionItem?.PostalLongitude == null ? null : subscriptionItem.PostalLongitude.Value;

            // Both coordinates must be present to skip the lookup; with latitude 59.3 and
            // longitude null, both are fetched again and overwritten.
            if (latitude == null || longitude == null)
            {
                var request = new
                {
                    token,
                    subscriptionId = subscriptionItem?.SubscriptionZipCode
                };

                var geometryDto = await MakeRequestAsync<GeometryDto>(GetUrl("/weather/geometry"), HttpMethod.Post, request, ParseType.JSON);

                latitude = geometryDto.Latitude;
                longitude = geometryDto.Longitude;

                // Save to DB for future use
                subscriptionItem.PostalLatitude = latitude;
                subscriptionItem.PostalLongitude = longitude;
                // The update is awaited before the weather request, so the coordinates stay saved
                // even if that request then fails.
                await DatabaseRepository.Current.UpdateAsync(subscriptionItem);
            }

            var request2 = new
            {
                token,
                latitude = latitude.Value,
                longitude = longitude.Value
            };

            var currentWeatherYrNoDto = await MakeRequestAsync<CurrentWeatherYrNoDto>(GetUrl("/weather/currentweatheryrno"), HttpMethod.Post, request2, ParseType.JSON);

            return Mapper.ToCurrentWeatherYrNoItem(currentWeatherYrNoDto);
        }
    }
}
