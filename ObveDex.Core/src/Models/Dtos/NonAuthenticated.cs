/*
 * A save result whose defaults mean not saved with id zero, and a disturbance notice with title,
 * description and display window.
 */
using System;

namespace ObveDex.Core.Models.Dtos
{
 public class SetOutputResponseDto
 {
  public String Message { get; set; }=null!;
  public int SavedId { get; set; }=0;
  public bool IsSaved { get; set; }=false;
 }
 
 public class ServerDisturbanceDto
 {
  public ServerDisturbanceDto()
  {
   Title = null!;
   Description = null!;
  }

  public String Title { get; set; } = null!;
  public String Description { get; set; } = null!;

  public DateTime ShowFrom { get; set; }
  public DateTime ShowTo { get; set; }
 }
}
