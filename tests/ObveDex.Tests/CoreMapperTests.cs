/*
 * Checks the extension methods that turn backend DTOs into app items, without any backend. Each
 * test builds a DTO or parses a feed in place and checks what the mapper returns: facility and
 * service types, the login method, article lists of agreements and offers with their section
 * headers, the KML outage feed as counts and placemarks, and spot prices split per area.
 */
using System.Xml.Serialization;
using ObveDex.Core;
using ObveDex.Core.Models.AppItems.MapItems;
using ObveDex.Core.Models.Dtos;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Tests;

public class CoreMapperTests
{
    [Theory]
    [InlineData(SubscrType.EL, ServiceType.El)]
    [InlineData(SubscrType.FV, ServiceType.Fjarrvarme)]
    [InlineData(SubscrType.PROD, ServiceType.Produktion)]
    public void FacilityServicesGetTheirServiceTypeAndOwner(SubscrType subscriptionType, ServiceType serviceType)
    {
        // IsPoa adds "(fullmakt)" to the display name, and each service takes the facility's
        // GroupId as OwnerId.
        var dto = new GroupedSubscriptionDto { GroupId = "G1", Name = "Storgatan 1", IsPoa = true, Services = [new ServicesDto { GroupId = "G1", SubscriptionType = subscriptionType }] };

        var item = dto.ToSubscriptionItem();

        Assert.Equal("Storgatan 1 (fullmakt)", item.DisplayName);
        Assert.Equal(serviceType, item.Services.Single().ServiceType);
        Assert.Equal("G1", item.Services.Single().OwnerId);
    }

    [Theory]
    [InlineData(true, LoginMethod.BankId)]
    [InlineData(false, LoginMethod.UserCredentials)]
    public void UserKeepsHowTheyLoggedIn(bool bankId, LoginMethod method)
    {
        Assert.Equal(method, new UserDto { LoginBankID = bankId }.ToUserItem().LoginMethod);
    }

    [Fact]
    public void HourPriceAgreementShowsHourPriceAndMonthlyFeeSections()
    {
        var dto = new AgreementDto
        {
            SubscriptionType = SubscrType.EL, Title = "Timpris", AddOnOffers = [],
            VariableCosts = [new OfferProductArticleDto { ArticleName = "Spotpris" }],
            MonthlyCosts = [new OfferProductArticleDto { ArticleName = "Fast avgift" }],
        };

        var articles = dto.ToAgreementItem().ArticleItems;

        // For an EL hour-price agreement, the title heads the variable costs, then a
        // "Månadsavgift" header heads the monthly costs; IsHeader marks the two section rows.
        Assert.Equal(["Timpris", "Spotpris", "Månadsavgift", "Fast avgift"], articles.Select(x => x.ArticleName));
        Assert.Equal([true, false, true, false], articles.Select(x => x.IsHeader));
    }

    [Fact]
    public void GridAgreementSplitsFixedAndPerKwhFees()
    {
        var dto = new AgreementDto
        {
            SubscriptionType = SubscrType.EL, Title = "Elnät 16A", AddOnOffers = [],
            ArticleInfoItems = [new ArticleInfoDto { ArticleName = "Överföring", ArticleUnit = "öre/kWh" }, new ArticleInfoDto { ArticleName = "Abonnemang", ArticleUnit = "kr/år" }],
        };

        // The unit decides the section: kr/år goes under "Fasta avgifter" and öre/kWh goes under
        // "Rörliga avgifter". The fixed section comes first even though the input lists the
        // per-kWh fee first.
        var articles = dto.ToAgreementItem().ArticleItems;

        Assert.Equal(["Fasta avgifter", "Abonnemang", "Rörliga avgifter", "Överföring"], articles.Select(x => x.ArticleName));
    }

    /// <summary>
    /// An add-on price type, or any non-EL subscription, shows Articles; a "Fast" EL offer shows
    /// its variable costs and then its monthly costs.
    /// </summary>
    [Theory]
    [InlineData("Tillägg", SubscrType.EL, new[] { "Tjänst" })]
    [InlineData("Fast", SubscrType.PROD, new[] { "Tjänst" })]
    [InlineData("Fast", SubscrType.EL, new[] { "Elpris", "Månadsavgift" })]
    public void OfferShowsAddOnArticlesOrItsCosts(string priceType, SubscrType subscriptionType, string[] shown)
    {
        var dto = new OfferProductDto
        {
            PriceTypeName = priceType, Articles = [new OfferProductArticleDto { ArticleName = "Tjänst" }],
            VariableCosts = [new OfferProductArticleDto { ArticleName = "Elpris" }], MonthlyCosts = [new OfferProductArticleDto { ArticleName = "Månadsavgift" }],
        };

        Assert.Equal(shown, dto.ToOfferProductItem(subscriptionType).Articles.Select(x => x.ArticleName));
    }

    [Fact]
    public void OutageMapCountsOutagesAndPlacesTheirPoints()
    {
        // The <br> separators are escaped inside the XML and split each description into status,
        // start, end and further parts.
        const string feed = """
            <kml xmlns="http://www.opengis.net/kml/2.2"><Document>
              <Placemark><name>Avbrott Byn 12</name><description>Fel&lt;br&gt;Start 2024-01-01 10:00&lt;br&gt;Beräknat slut 12:00&lt;br&gt;x&lt;br&gt;Grävskada</description>
                <Point><coordinates>17.5,60.1,0.0</coordinates></Point></Placemark>
              <Placemark><name>Arbete Åsen 3</name><description>Planerat avbrott&lt;br&gt;Start 2024-01-02&lt;br&gt;Slut 2024-01-02</description>
                <LineString><coordinates>17.0,60.0,0.0 17.1,60.2,0.0</coordinates></LineString></Placemark>
              <Placemark><name>Klart Dalen 7</name><description>Åtgärdat&lt;br&gt;Start 2024-01-01&lt;br&gt;-</description>
                <Point><coordinates>16.0,59.0</coordinates></Point></Placemark>
            </Document></kml>
            """;
        // The type kml is named after the KML root element; Deserialize returns object?, hence the
        // cast and the null-forgiving operator.
        var kml = (kml)new XmlSerializer(typeof(kml)).Deserialize(new StringReader(feed))!;

        var map = kml.ToMapDataItem();

        // The 15 matches 12 + 3 from the error and maintenance names; the solved placemark's 7 is
        // not in the sum.
        Assert.Equal((1, 1, 1, 15), (map.AmountOfErrors, map.AmountOfMaintenance, map.AmountOfSolved, map.AffectedCustomers));
        Assert.Equal([PlacemarkStatus.Error, PlacemarkStatus.Maintenance, PlacemarkStatus.Solved], map.placemarks.Select(x => x.Status));
        // InfoText is the fifth description part; the "x" before it is not shown.
        Assert.Equal("Grävskada", map.placemarks[0].InfoText);
        // KML writes longitude first, so "17.5,60.1,0.0" gives latitude 60.1 and longitude 17.5.
        Assert.Equal((60.1, 17.5), (map.placemarks[0].Points[0].Latitude, map.placemarks[0].Points[0].Longitude));
        // A LineString yields one point per coordinate tuple, two here.
        Assert.Equal(2, map.placemarks[1].Points.Count);
        // A "-" in the end position gives an empty EndTime.
        Assert.Equal("", map.placemarks[2].EndTime);
    }

    [Fact]
    public void SpotPricesAreSplitPerAreaAndRounded()
    {
        var dto = new NordPoolSpotPricesDto { LiSpotHours = [new SpotHourDto { Price1 = 10.04, Price2 = 20.05, Price3 = 30, Price4 = 40.16 }] };

        var item = dto.ToNordPoolSpotPricesItem();

        // Price1 to Price4 go to areas EA1 to EA4, each rounded to one decimal: 10.04 → 10.0,
        // 20.05 → 20.1, 40.16 → 40.2.
        Assert.Equal([10.0, 20.1, 30.0, 40.2], new[] { item.LiSpotHoursEA1, item.LiSpotHoursEA2, item.LiSpotHoursEA3, item.LiSpotHoursEA4 }.Select(x => x.Single().Price));
    }
}
