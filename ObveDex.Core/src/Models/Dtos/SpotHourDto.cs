/*
 * One hour of Nord Pool spot prices, with one price for each electricity area (Price1 = SE1 ...
 * Price4 = SE4).
 */
namespace ObveDex.Core.Models.Dtos;

public class SpotHourDto
{
    public DateTime SpotDate { get; set; }
    public double Price1 { get; set; }
    public double Price2 { get; set; }
    public double Price3 { get; set; }
    public double Price4 { get; set; }
    public int Status { get; set; }
}
