/*
 * Agreement contract: the list is built from service items with requestForCacheRefresh defaulting
 * to false, a single agreement is found by id and title, and sync returns no data.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;

namespace ObveDex.Core.Interfaces.Services;

public interface IAgreementService
{
    Task<List<AgreementItem>> GetAgreementsAsync(List<ServiceItem> serviceItems, bool requestForCacheRefresh = false);

    Task<AgreementItem> GetAgreementAsync(string id, string title);

    Task SyncAgreementsAsync(List<ServiceItem> serviceItems);
}
