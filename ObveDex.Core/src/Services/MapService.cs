/*
 * Downloads the outage map as XML, parses it into kml and maps it to a MapDataItem; any error is
 * printed and rethrown to the caller.
 */
using System.Net.Http;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;

namespace ObveDex.Core.Services;

public class MapService : BaseService, IMapService
{
	public MapService(IHttpClientFactory httpClientFactory) : base(httpClientFactory)
	{
	}

	public async Task<MapDataItem> GetMapAsync()
	{
		try
		{
			// Appending the local time makes the URL differ for requests made in different
			// seconds.
			var url = (Environment.GetEnvironmentVariable("OBVEDEX_OUTAGEMAP_URL") ?? "https://driftinfo.example") + "/outages/XMLimport/geoms.xml?u=" +
			          DateTime.Now.ToString("s"); // "s" är yyyy-MM-ddTHH:mm:ss
			var mapData = await MakeRequestAsync<kml>(url, HttpMethod.Get, null, ParseType.XML);
			var item = Mapper.ToMapDataItem(mapData);
			return item;
		}
		catch (Exception exc)
		{
			exc.Print();
			throw;
		}
	}
}
