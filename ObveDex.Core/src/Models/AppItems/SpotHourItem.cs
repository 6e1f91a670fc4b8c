/*
 * One spot hour: price as a double and as preformatted text, its date, an int Status and a
 * MissingValue flag.
 */
using System;

namespace ObveDex.Core.Models.AppItems;

public class SpotHourItem
{
	public double Price { get; set; }
	public string PriceFormatted { get; set; }
	public DateTime SpotDate { get; set; }
	public int Status { get; set; }
	public bool MissingValue { get; set; }

}
