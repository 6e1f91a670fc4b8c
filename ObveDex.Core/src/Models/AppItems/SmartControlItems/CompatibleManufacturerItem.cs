/*
 * A manufacturer that smart control supports: its identity, product type, logo, aggregator, state
 * text and the list of its compatible models.
 */
using System.Collections.Generic;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Models.AppItems.SmartControlItems
{
    public class CompatibleManufacturerItem
    {
        public string ManufacturerId { get; set; }
        public string Name { get; set; }
        public ProductType ProductType { get; set; }
        public string LogoUrl { get; set; }
        public string Aggregator { get; set; }
        public string ManufacturerState { get; set; }
        /// <summary>
        /// Nothing here creates this list, so it stays null unless a caller sets it.
        /// </summary>
        public List<CompatibleModelItem> Models { get; set; }
    }
}
