/*
 * Map placemark model: a named entry with text fields, a status, start and end times kept as
 * strings, and a list of coordinate points.
 */
using System.Collections.Generic;

namespace ObveDex.Core.Models.AppItems.MapItems
{
    public class PlacemarkItem
    {
        public PlacemarkItem()
        {
            // Points starts as an empty list, so callers can add to it at once.
            Points = new List<Point>();
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public string InfoText { get; set; }
        public string StatusString { get; set; }
        /// <summary>
        /// Affected-customer text has no storage of its own: it reads and writes Name.
        /// </summary>
        public string AffectedCustomers { get => Name; set => Name = value; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public List<Point> Points { get; set; }
        public PlacemarkStatus Status { get; set; }
    }
}
