/*
 * Internal manufacturer record with identifier, label, product type, logo URL, aggregator, state
 * and models; Models has no initialiser and stays null until set.
 */
using ObveDex.Core.Models.Enums;
using System.Collections.Generic;

namespace ObveDex.Core.Models.Dtos.SmartControlDtos
{
    internal class CompatibleManufacturerDto
    {
        public string ID { get; set; }

        public string Label { get; set; }

        public ProductType Type { get; set; }

        public string LogoURL { get; set; }

        public string Aggregator { get; set; }

        public string State { get; set; }

        public List<CompatibleModelDto> Models { get; set; }
    }
}
