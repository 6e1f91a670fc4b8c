/*
 * Maps JSON names, through Newtonsoft.Json attributes, onto a date and a list of spot hours.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;

namespace ObveDex.Core.Models.Dtos
{
    internal class NordPoolSpotPricesDto
    {
        public NordPoolSpotPricesDto()
        {
            this.LiSpotHours = new List<SpotHourDto>();
        }

        [JsonProperty("priceAtDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime PriceAtDate { get; set; }

        /// <summary>
        /// Ignore skips a JSON null, so the empty list from the constructor then stays.
        /// </summary>
        [JsonProperty("areaStates", NullValueHandling = NullValueHandling.Ignore)]
        public List<SpotHourDto> LiSpotHours { get; set; }

    }
}
