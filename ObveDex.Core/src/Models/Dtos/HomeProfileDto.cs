/*
 * Describes a home profile as five option groups, each a list of options. An option carries a data
 * type, a required flag, string, number and multi-string value slots, numeric limits, possible
 * values and dependent properties. The group lists have no initialiser, so each is null until set.
 */
using ObveDex.Core.Models.Enums;
using System;
using System.Collections.Generic;

namespace ObveDex.Core.Models.Dtos
{
 public class DependentPropertyDto
 {
  public string Property { get; set; }

  public List<string> AcceptedValues { get; set; }
 }

 public class HomeProfileDto
 {
  public List<HomeProfileOptionDto> Properties { get; set; }

  public List<HomeProfileOptionDto> Cooking { get; set; }

  public List<HomeProfileOptionDto> Appliances { get; set; }

  public List<HomeProfileOptionDto> FridgesAndFreezers { get; set; }

  public List<HomeProfileOptionDto> Extras { get; set; }
 }

 public class HomeProfileOptionDto
 {
  public string? Name { get; set; }

  public string? Key { get; set; }

  public SIDataType DataType { get; set; }

  public bool IsRequired { get; set; }

  /// <summary>
  /// Nothing here ties the filled value slot to DataType; the two are kept in step only by whoever
  /// sets them.
  /// </summary>
  public string? ValueString { get; set; }

  public double? ValueNumber { get; set; }

  public List<string>? ValueStringMulti { get; set; }

  public LimitsDto? Limits { get; set; }

  public List<PossibleValueDto>? PossibleValues { get; set; }

  public List<DependentPropertyDto>? DependentProperties { get; set; }
 }

 public class LimitsDto
 {
  public double Min { get; set; }

  public double Max { get; set; }

  public double Step { get; set; }
 }

 public class PossibleValueDto
 {
  public string? Name { get; set; }
  public string? Type { get; set; }
  public string? Value { get; set; }
 }
}
