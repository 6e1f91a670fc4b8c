/*
 * Single asynchronous call returning the map data item, taking no arguments.
 */
using System.Threading.Tasks;
using ObveDex.Core.Models.AppItems;

namespace ObveDex.Core.Interfaces.Services;

public interface IMapService
{
    Task<MapDataItem> GetMapAsync();
}
