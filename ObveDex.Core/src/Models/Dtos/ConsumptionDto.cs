/*
 * One consumption reading with a date, a value, a numeric unit code and a missing-value flag.
 */
using System;

namespace ObveDex.Core.Models.Dtos;

public class ConsumptionDto
{
    public DateTime ReadingDate { get; set; }

    public double Value  { get; set; }

    public int Unit { get; set; }

    public bool MissingValue { get; set; }
}

/// <summary>
/// Adds a meter number; this subclass is internal to the assembly.
/// </summary>
class ConsumptionElDto : ConsumptionDto
{
    public string MeterNumber { get; set; }
}
