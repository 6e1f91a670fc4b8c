/*
 * Tests the app's memory, storage and database repositories on the temporary platform that
 * CorePlatformSetup builds. Each test writes through a repository's Current instance and reads the
 * values back, checking expiry, deletion by item type and the replacement of a subscription's
 * services. All tests share one database and one storage folder.
 */
using ObveDex.Core;
using ObveDex.Core.Models;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Tests;

/// <summary>The repositories are the app's own: these tests keep to keys and item types that the app does not store, so that
/// they change none of its caches.</summary>
public class CoreRepositoryTests
{
    /// <summary>
    /// Calling the empty Init forces CorePlatformSetup's static constructor to run once, so the
    /// folder, the platform and the tables exist before any repository is used.
    /// </summary>
    public CoreRepositoryTests() => CorePlatformSetup.Init();

    /// <summary>
    /// The cases expect an expiry of -1 to keep the value and an expiry of 0 to drop it at once.
    /// </summary>
    [Theory]
    [InlineData(-1, true)]
    [InlineData(0, false)]
    public async Task MemoryValuesLastUntilTheyExpire(int expireIn, bool kept)
    {
        await MemoryRepository.Current.SaveAsync(key: "735-1invoices", value: new List<InvoiceItem> { new() }, expireIn: expireIn);

        Assert.Equal(kept, await MemoryRepository.Current.LoadAsync<List<InvoiceItem>>("735-1invoices") != null);
    }

    [Fact]
    public async Task StoredValuesOutliveTheAppUntilTheyExpire()
    {
        await StorageRepository.Current.SaveAsync("KeptSetting", DiagramType.Bar, -1);
        await StorageRepository.Current.SaveAsync("KeptForMinutes", new List<ServerDisturbanceItem> { new() }, TimeSpan.FromMinutes(20));
        await StorageRepository.Current.SaveAsync("Expired", new List<OperatingInfoItem> { new() }, 0);

        // A second instance stands for the app after a restart, so the assertions read through it
        // instead of through Current, which wrote the values.
        var restarted = new StorageRepository();

        Assert.Equal(DiagramType.Bar, await restarted.LoadAsync<DiagramType>("KeptSetting"));
        Assert.Single(await restarted.LoadAsync<List<ServerDisturbanceItem>>("KeptForMinutes"));
        Assert.Null(await restarted.LoadAsync<List<OperatingInfoItem>>("Expired"));
    }

    [Fact]
    public async Task DeleteAllRemovesEveryListOfThatItem()
    {
        await StorageRepository.Current.SaveAsync("Invoices", new List<InvoiceItem> { new() }, 1);
        await StorageRepository.Current.SaveAsync("Version", "1.0");

        // The InvoiceItem list under its own key must go, while the string saved under another key
        // must survive.
        await StorageRepository.Current.DeleteAllAsync<InvoiceItem>();

        Assert.Null(await StorageRepository.Current.LoadAsync<List<InvoiceItem>>("Invoices"));
        Assert.Equal("1.0", await StorageRepository.Current.LoadAsync<string>("Version"));
    }

    [Fact]
    public async Task SavingWithChildrenReplacesOnlyThatItemsServices()
    {
        var db = DatabaseRepository.Current;
        // Services are cleared first because the database is shared with other tests, and the
        // single-service check below would fail on leftover rows.
        await db.ClearAsync<ServiceItem>();
        await db.InsertOrReplaceWithChildrenAsync(new SubscriptionItem { GroupId = "A", Services = [new() { SubscriptionNr = "1" }, new() { SubscriptionNr = "2" }] });
        await db.InsertOrReplaceWithChildrenAsync(new SubscriptionItem { GroupId = "B", Services = [new() { SubscriptionNr = "3" }] });
        var start = new DateTime(2020, 5, 1, 0, 0, 0, DateTimeKind.Utc);

        await db.InsertOrReplaceWithChildrenAsync(new SubscriptionItem { GroupId = "A", Name = "Nytt namn",
            Services = [new() { SubscriptionNr = "4", ServiceType = ServiceType.Produktion, SubscriptionType = SubscrType.PROD, StartDate = start }] });

        var a = await db.LoadWithChildrenAsync<SubscriptionItem>("A");
        var service = Assert.Single(a.Services);
        Assert.Equal("Nytt namn", a.Name);
        // OwnerId was never set on the new service, so the test expects a save with children to
        // fill it from the parent's GroupId.
        Assert.Equal(("4", ServiceType.Produktion, SubscrType.PROD, "A", start), (service.SubscriptionNr, service.ServiceType, service.SubscriptionType, service.OwnerId, service.StartDate.ToUniversalTime()));
        Assert.Equal("3", (await db.LoadWithChildrenAsync<SubscriptionItem>("B")).Services.Single().SubscriptionNr);
    }
}
