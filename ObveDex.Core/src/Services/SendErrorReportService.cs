/*
 * Builds an error report from the caller's item plus locally stored user data and a matching
 * subscription, posts it to a failure-mail endpoint, and maps the reply. The secure token, first
 * stored user and subscriptions are all loaded before the request.
 */
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Dtos;
using System.Linq;
using System.Threading.Tasks;

namespace ObveDex.Core.Services
{
    public class SendErrorReportService : BaseService, ISendErrorReportService
    {
        private readonly ISubscriptionService subscriptionService;

        public SendErrorReportService(ISubscriptionService subscriptionService, System.Net.Http.IHttpClientFactory httpClientFactory) : base(httpClientFactory)
        {
            this.subscriptionService = subscriptionService;
        }

        public async Task<ErrorReportResponseItem> SendErrorReportAsync(SendErrorReportItem reportItem)
        {
            var UserToken = await SecureRepository.Current.LoadAsync<string>("Token");
            // Only the first stored user is read; if none is stored or the load returns null, the
            // name stays null.
            var userFullname = (await DatabaseRepository.Current.LoadAllAsync<UserItem>())?.FirstOrDefault()?.UserFullname;
            var subscriptions = await subscriptionService.GetSubscriptionsAsync();
            // Matched on GroupId; with no match, every subscription field below is null.
            var subscription = subscriptions.FirstOrDefault(x => x.GroupId == reportItem.GroupId);
            // Dst carries the stored token, and SubscriptionNr takes only the first service's
            // number.
            var reportDto = new SendErrorReportDto()
            {
                Attachment = reportItem.Attachment,
                Contact = reportItem.Contact,
                Description = reportItem.Description,
                Dst = UserToken,
                Errorflow = reportItem.Errorflow,
                Latitude = reportItem.Latitude,
                Longitude = reportItem.Longitude,
                Phone = reportItem.Phone,
                Mail = reportItem.Email,
                SubscriptionAddress = subscription?.SubscriptionAddress,
                SubscriptionCity = subscription?.SubscriptionCity,
                SubscriptionNr = subscription?.Services.Select(x => x.SubscriptionNr).FirstOrDefault(),
                SubscriptionZipCode = subscription?.SubscriptionZipCode,
                UserFullname = userFullname
            };
            var response = await MakeRequestAsync<ErrorReportResponseDto>(GetUrl($"/Failure/sendmail"), System.Net.Http.HttpMethod.Post, reportDto, ParseType.JSON);
            // Converts the deserialized reply into the app-side response item.
            return Mapper.ToErrorReportResponseItem(response);
        }
    }
}
