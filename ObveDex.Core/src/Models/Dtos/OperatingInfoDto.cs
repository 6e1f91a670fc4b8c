/*
 * One operating notice (outage or disturbance) with its period and whether it is finished.
 */
namespace ObveDex.Core.Models.Dtos;

public class OperatingInfoDto
{
    public int Id { get; set; }
    public string Title { get; set; }
    public string Comments { get; set; }
    public DateTime Created { get; set; }
    public DateTime DisturbanceStart { get; set; }
    public DateTime DisturbanceEnd { get; set; }
    public string DisturbanceFinished { get; set; }
}
