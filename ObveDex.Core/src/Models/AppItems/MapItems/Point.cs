/*
 * One map coordinate, stored as latitude and longitude doubles.
 */
namespace ObveDex.Core.Models.AppItems.MapItems
{
    public class Point
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
