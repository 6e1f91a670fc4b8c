/*
 * Turns data objects from the service layer into the app's item models through internal extension
 * methods, most of which copy fields one to one. DateTime values are mostly relabelled as UTC with
 * DateTime.SpecifyKind, which changes only the Kind flag and never the clock value, while
 * operating-info times are converted to local time instead. Composite mappers build nested item
 * lists by calling the smaller mappers: agreements call the article and offer mappers, offer
 * products and linked add-ons call each other recursively, and error options recurse through their
 * own option tree. "Seen" flags come from an id set the caller passes in, and map data is parsed
 * out of KML placemark text into pins, lines and status counts. The class holds no fields, so each
 * call depends only on its arguments and, for the local-time conversions, the machine's time zone.
 */
namespace ObveDex.Core;

using ObveDex.Core.Models;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.AppItems.MapItems;
using ObveDex.Core.Models.Dtos;
using ObveDex.Core.Models.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public static class Mapper
{
    #region Unique To App

    /// <summary>
    /// The result has its own two fields, copied from the DTO, so the DTO can be discarded
    /// afterwards.
    /// </summary>
    internal static CurrentWeatherYrNoItem ToCurrentWeatherYrNoItem(this CurrentWeatherYrNoDto currentWeatherYrNoDto)
    {
        return new CurrentWeatherYrNoItem
        {
            AirTemperature = currentWeatherYrNoDto.AirTemperature,
            SymbolCode = currentWeatherYrNoDto.SymbolCode
        };
    }

    internal static NordPoolSpotPricesItem ToNordPoolSpotPricesItem(this NordPoolSpotPricesDto nordPoolSpotPricesDto)
    {
        // PriceAtDate is only relabelled as UTC, so a value the service sent in another zone keeps
        // its clock digits and merely gains the UTC flag.
        NordPoolSpotPricesItem nordPoolSpotPricesItem = new()
        {
            PriceAtDate = DateTime.SpecifyKind(nordPoolSpotPricesDto.PriceAtDate, DateTimeKind.Utc)
        };

        // Each hour is appended once to every one of the four area lists, in the DTO's order, so
        // the lists grow in step and index i refers to the same hour in all of them.
        foreach (SpotHourDto spotHourDto in nordPoolSpotPricesDto.LiSpotHours)
        {
            nordPoolSpotPricesItem.LiSpotHoursEA1.Add(spotHourDto.ToSpotHourItem(spotHourDto.Price1));
            nordPoolSpotPricesItem.LiSpotHoursEA2.Add(spotHourDto.ToSpotHourItem(spotHourDto.Price2));
            nordPoolSpotPricesItem.LiSpotHoursEA3.Add(spotHourDto.ToSpotHourItem(spotHourDto.Price3));
            nordPoolSpotPricesItem.LiSpotHoursEA4.Add(spotHourDto.ToSpotHourItem(spotHourDto.Price4));
        }

        return nordPoolSpotPricesItem;
    }

    /// <summary>
    /// The price comes in as an argument so the same hour can be mapped once per area price; both
    /// the stored value and the display text are produced with 1 passed as the digit count.
    /// </summary>
    internal static SpotHourItem ToSpotHourItem(this SpotHourDto spotHourDto, double price)
    {
        return new SpotHourItem
        {
            Price = price.ToRounded(1),
            PriceFormatted = price.ToReadableString(1, true),
            SpotDate = DateTime.SpecifyKind(spotHourDto.SpotDate, DateTimeKind.Utc),
            Status = spotHourDto.Status
        };
    }

    /// <summary>
    /// Price is nullable here: a null price becomes 0 in Price and leaves PriceFormatted null, so
    /// callers can tell a real zero from a missing one through PriceFormatted or MissingValue
    /// rather than through Price.
    /// </summary>
    internal static SpotHourItem ToSpotHourItem(this SpotPriceDto spotPriceDto)
    {
        return new SpotHourItem
        {
            Price = spotPriceDto.Price?.ToRounded(1) ?? 0,
            PriceFormatted = spotPriceDto.Price?.ToReadableString(1, true),
            SpotDate = DateTime.SpecifyKind(spotPriceDto.SpotDate, DateTimeKind.Utc),
            Status = spotPriceDto.Status,
            MissingValue = spotPriceDto.MissingValue
        };
    }

    /// <summary>
    /// A straight copy of the four comparison fields, with no rounding or formatting applied.
    /// </summary>
    internal static CompareElHourVariablePriceItem ToCompareElHourVariablePriceItem(this CompareElHourVariablePriceDto compareElHourVariablePriceDto)
    {
        return new CompareElHourVariablePriceItem
        {
            IsSatisfied = compareElHourVariablePriceDto.IsSatisfied,
            Compare = compareElHourVariablePriceDto.Compare,
            HourPrice = compareElHourVariablePriceDto.HourPrice,
            VariablePrice = compareElHourVariablePriceDto.VariablePrice
        };
    }

    /// <summary>
    /// Copies the limits and subscription number as they are, with no check that LowerLimit is
    /// below UpperLimit.
    /// </summary>
    internal static MonitorItem ToMonitorItem(this MonitorDto monitorDto)
    {
        return new MonitorItem
        {
            SavedId = monitorDto.SavedId,
            Active = monitorDto.Active,
            LowerLimit = monitorDto.LowerLimit,
            SubscriptionNr = monitorDto.SubscriptionNr,
            UpperLimit = monitorDto.UpperLimit
        };
    }

    /// <summary>
    /// The notification date is relabelled as UTC first so that the Id below and the stored
    /// NotificationDate come from the same value.
    /// </summary>
    internal static MonitorTriggedItem ToMonitorTriggedItem(this MonitorTriggedDto monitorTriggedDto, IEnumerable<string>? seenIds = null)
    {
        var notificationDate = DateTime.SpecifyKind(monitorTriggedDto.NotificationDate, DateTimeKind.Utc);
        // The Id joins the subscription number and the notification day with underscores, year
        // first, so two triggers for the same subscription on the same day share one Id and are
        // marked seen together.
        var id = $"{monitorTriggedDto.SubscriptionNr}_{notificationDate.ToString("yyyy_MM_dd")}";
        
        return new MonitorTriggedItem
        {
            Id = id,
            Consumption = monitorTriggedDto.Consumption,
            LowerLimit = monitorTriggedDto.LowerLimit,
            UpperLimit = monitorTriggedDto.UpperLimit,
            SubscriptionNr = monitorTriggedDto.SubscriptionNr,
            SubscriptionName = monitorTriggedDto.SubscriptionName,
            NotificationMessage = monitorTriggedDto.NotificationMessage,
            ReadingDate = DateTime.SpecifyKind(monitorTriggedDto.ReadingDate, DateTimeKind.Utc),
            NotificationDate = notificationDate,
            IsSeen = seenIds != null ? seenIds.Contains(id) : false
        };
    }

    /// <summary>
    /// Rebuilds an already mapped item so IsSeen can be evaluated again against a new set of seen
    /// ids; every other field, including the dates, is copied unchanged.
    /// </summary>
    internal static MonitorTriggedItem ToMonitorTriggedItem(this MonitorTriggedItem monitorTriggedItem, IEnumerable<string>? seenIds = null)
    {
        return new MonitorTriggedItem
        {
            Id = monitorTriggedItem.Id,
            Consumption = monitorTriggedItem.Consumption,
            LowerLimit = monitorTriggedItem.LowerLimit,
            UpperLimit = monitorTriggedItem.UpperLimit,
            SubscriptionNr = monitorTriggedItem.SubscriptionNr,
            SubscriptionName = monitorTriggedItem.SubscriptionName,
            NotificationMessage = monitorTriggedItem.NotificationMessage,
            ReadingDate = monitorTriggedItem.ReadingDate,
            NotificationDate = monitorTriggedItem.NotificationDate,
            IsSeen = seenIds != null ? seenIds.Contains(monitorTriggedItem.Id) : false
        };
    }

    /// <summary>
    /// LoginBankID is a flag, so any user without it is reported as using UserCredentials; there is
    /// no third login method.
    /// </summary>
    internal static UserItem ToUserItem(this UserDto userDto)
    {

        return new UserItem
        {
            Email = userDto.Email,
            UserId = userDto.UserId,
            UserFullname = userDto.UserFullname,
            LoginMethod = userDto.LoginBankID ? LoginMethod.BankId : LoginMethod.UserCredentials,
            ShowSmartControl = userDto.ShowSmartControl,
            SmartControlConsentviceType = userDto.SmartControlConsentviceType,
            ShowSmartInsights = userDto.ShowSmartInsights,
            SmartInsightsConsentviceType = userDto.SmartInsightsConsentviceType
        };
    }

    /// <summary>
    /// The service's GroupId is stored as OwnerId, and DeliveredFrom becomes StartDate relabelled
    /// as UTC.
    /// </summary>
    internal static ServiceItem ToServiceItem(this ServicesDto servicesDto)
    {
        ServiceItem item = new()
        {
            CustomerId = servicesDto.CustomerId,
            IsHourMeasured = servicesDto.IsHourMeasured,
            ShowDay = servicesDto.ShowDay,
            OwnerId = servicesDto.GroupId,
            SubscriptionNr = servicesDto.SubscriptionNr,
            Utility = servicesDto.Utility,
            StartDate = DateTime.SpecifyKind(servicesDto.DeliveredFrom, DateTimeKind.Utc),
            SubscriptionType = servicesDto.SubscriptionType,
            SourceType = servicesDto.Source,
            YearConsumption1 = servicesDto.YearConsumption1
        };
        // Only EL, FV and PROD set ServiceType; any other subscription type leaves the item's
        // default value in place.
        switch (servicesDto.SubscriptionType)
        {
            case SubscrType.EL:
                item.ServiceType = ServiceType.El;
                break;
            case SubscrType.FV:
                item.ServiceType = ServiceType.Fjarrvarme;
                break;
            case SubscrType.PROD:
                item.ServiceType = ServiceType.Produktion;
                break;
            default:
                break;
        }
        return item;
    }

    /// <summary>
    /// The subscription fields are copied first, then the nested services are mapped in order.
    /// </summary>
    internal static SubscriptionItem ToSubscriptionItem(this GroupedSubscriptionDto subscriptionDto)
    {
        SubscriptionItem subscriptionItem = new()
        {
            Name = subscriptionDto.Name,
            GroupId = subscriptionDto.GroupId,
            IsFullmakt = subscriptionDto.IsPoa,
            ShowDay = subscriptionDto.ShowDay,
            ShowHour = subscriptionDto.ShowHour,
            IsLocalNetArea = subscriptionDto.IsLocalNetArea,
            SubscriptionAddress = subscriptionDto.SubscriptionAddress,
            SubscriptionCity = subscriptionDto.SubscriptionCity,
            SubscriptionZipCode = subscriptionDto.SubscriptionZipCode,
            ElAreaCode = subscriptionDto.ElAreaCode,
            PostalLatitude = subscriptionDto.PostalLatitude,
            PostalLongitude = subscriptionDto.PostalLongitude,
            IsInactiveSubscription = subscriptionDto.IsInactiveSubscription
        };

        // Each service goes through ToServiceItem, so the ServiceType rule above applies per
        // service, and the list keeps the DTO's order.
        foreach (ServicesDto service in subscriptionDto.Services)
        {
            subscriptionItem.Services.Add(service.ToServiceItem());
        }

        return subscriptionItem;
    }

    /// <summary>
    /// Both ends of the display window are relabelled as UTC; nothing checks that ShowFrom comes
    /// before ShowTo.
    /// </summary>
    internal static ServerDisturbanceItem ToServerDisturbanceItem(this ServerDisturbanceDto serverDisturbanceDto)
    {
        ServerDisturbanceItem serverDisturbanceItem = new()
        {
            Title = serverDisturbanceDto.Title,
            Description = serverDisturbanceDto.Description,
            ShowFrom = DateTime.SpecifyKind(serverDisturbanceDto.ShowFrom, DateTimeKind.Utc),
            ShowTo = DateTime.SpecifyKind(serverDisturbanceDto.ShowTo, DateTimeKind.Utc)
        };
        return serverDisturbanceItem;
    }

    /// <summary>
    /// Builds the display rows for the agreement in one of five layouts chosen by subscription type
    /// and content, then maps the raw cost, compare-price and add-on lists separately so they reach
    /// the item whichever layout was chosen.
    /// </summary>
    internal static AgreementItem ToAgreementItem(this AgreementDto agreementDto)
    {
        List<ArticleItem> articleItems = [];
        // The else-if order matters: an EL agreement with any variable or monthly cost takes this
        // branch even when its title or article names would match the next one.
        if (agreementDto.SubscriptionType.Equals(SubscrType.EL) && (agreementDto.VariableCosts.Count > 0 || agreementDto.MonthlyCosts.Count > 0))
        {
            // Header rows carry IsHeader and bold flags and take the section total and unit from
            // the agreement; with two variable and one monthly cost the list becomes header, 2
            // rows, header, 1 row, five in all.
            articleItems.Add(new ArticleItem()
            { ArticleName = "Timpris", ArticleVatValueFormatted = agreementDto.VariableVatCostTotalWithDiscountFormatted, ArticleUnit = agreementDto.VariableCostEntity, BoldArticleName = true, BoldArticleValue = true, IsHeader = true });
            foreach (OfferProductArticleDto offerProductArticleDto in agreementDto.VariableCosts)
            {
                articleItems.Add(offerProductArticleDto.ToArticleItem());
            }
            // Margin 25 on the second header spaces it away from the rows of the first section.
            articleItems.Add(new ArticleItem()
            { ArticleName = "Månadsavgift", ArticleVatValueFormatted = agreementDto.MonthlyVatCostTotalWithDiscountFormatted, ArticleUnit = agreementDto.MonthlyCostEntity, BoldArticleName = true, BoldArticleValue = true, IsHeader = true, Margin = 25 });
            foreach (OfferProductArticleDto offerProductArticleDto in agreementDto.MonthlyCosts)
            {
                articleItems.Add(offerProductArticleDto.ToArticleItem());
            }
        }
        else if (agreementDto.SubscriptionType.Equals(SubscrType.EL) && (agreementDto.ArticleInfoItems.Any(x => x.ArticleName.ToLower().Contains("abonnemang")) || agreementDto.Title.ToLower().Contains("säkring") || agreementDto.Title.ToLower().Contains("elnät")))
        {
            articleItems.Add(new ArticleItem()
            { ArticleName = "Fasta avgifter", ArticleVatValueFormatted = "", ArticleUnit = "", BoldArticleName = true, BoldArticleValue = true, IsHeader = true });
            // The two loops split ArticleInfoItems by whether the unit contains "öre/kwh", so
            // every article lands under exactly one of the two headers, in its original order
            // within each.
            foreach (ArticleInfoDto articleInfoDto in agreementDto.ArticleInfoItems)
            {
                if (!articleInfoDto.ArticleUnit.ToLower().Contains("öre/kwh"))
                {
                    articleItems.Add(articleInfoDto.ToArticleItem());
                }
            }

            articleItems.Add(new ArticleItem()
            { ArticleName = "Rörliga avgifter", ArticleVatValueFormatted = "", ArticleUnit = "", BoldArticleName = true, BoldArticleValue = true, IsHeader = true, Margin = 25 });
            foreach (ArticleInfoDto articleInfoDto in agreementDto.ArticleInfoItems)
            {
                if (articleInfoDto.ArticleUnit.ToLower().Contains("öre/kwh"))
                {
                    articleItems.Add(articleInfoDto.ToArticleItem());
                }
            }
        }
        else if (agreementDto.SubscriptionType.Equals(SubscrType.FV) && agreementDto.ArticleInfoItems.Any(x => x.ArticleName.ToLower().Contains("avgift")))
        {
            articleItems.Add(new ArticleItem()
            { ArticleName = "Fasta avgifter", ArticleVatValueFormatted = "", ArticleUnit = "", BoldArticleName = true, BoldArticleValue = true, IsHeader = true });
            foreach (ArticleInfoDto articleInfoDto in agreementDto.ArticleInfoItems)
            {
                if (!articleInfoDto.ArticleUnit.ToLower().Contains("/kwh"))
                {
                    articleItems.Add(articleInfoDto.ToArticleItem());
                }
            }

            articleItems.Add(new ArticleItem()
            { ArticleName = "Rörliga avgifter", ArticleVatValueFormatted = "", ArticleUnit = "", BoldArticleName = true, BoldArticleValue = true, IsHeader = true, Margin = 25 });
            foreach (ArticleInfoDto articleInfoDto in agreementDto.ArticleInfoItems)
            {
                if (articleInfoDto.ArticleUnit.ToLower().Contains("/kwh"))
                {
                    articleItems.Add(articleInfoDto.ToArticleItem());
                }
            }
        }
        else if (agreementDto.SubscriptionType.Equals(SubscrType.PROD) && (agreementDto.VariableCosts.Count > 0 || agreementDto.MonthlyCosts.Count > 0))
        {
            foreach (OfferProductArticleDto offerProductArticleDto in agreementDto.VariableCosts)
            {
                articleItems.Add(offerProductArticleDto.ToArticleItem());
            }
            foreach (OfferProductArticleDto offerProductArticleDto in agreementDto.MonthlyCosts)
            {
                articleItems.Add(offerProductArticleDto.ToArticleItem());
            }
        } else {
            // Fallback for every other case: all info articles listed in order with no headers,
            // possibly none.
            foreach (ArticleInfoDto articleInfoDto in agreementDto.ArticleInfoItems)
            {
                articleItems.Add(articleInfoDto.ToArticleItem());
            }
        }

        // These three lists are mapped from the DTO regardless of which layout branch ran above.
        List<OfferProductArticleItem> comparePrices = [];
        foreach (OfferProductArticleDto offerProductArticleDto in agreementDto.ComparePrices)
        {
            comparePrices.Add(offerProductArticleDto.ToOfferProductArticleItem());
        }

        List<OfferProductArticleItem> monthlyCosts = [];
        foreach (OfferProductArticleDto offerProductArticleDto in agreementDto.MonthlyCosts)
        {
            monthlyCosts.Add(offerProductArticleDto.ToOfferProductArticleItem());
        }

        List<OfferProductArticleItem> variableCosts = [];
        foreach (OfferProductArticleDto offerProductArticleDto in agreementDto.VariableCosts)
        {
            variableCosts.Add(offerProductArticleDto.ToOfferProductArticleItem());
        }

        List<OfferProductItem> addonOffers = [];
        // The agreement's own subscription type is passed down, because it decides which article
        // list each offer uses.
        foreach (OfferProductDto offerProductDto in agreementDto.AddOnOffers)
        {
            addonOffers.Add(offerProductDto.ToOfferProductItem(agreementDto.SubscriptionType));
        }

        // A missing latest variable-price date stays null instead of becoming a default DateTime.
        DateTime? variableDate = null;
        if (agreementDto.LatestVariablePriceDate.HasValue)
        {
            variableDate = DateTime.SpecifyKind(agreementDto.LatestVariablePriceDate.Value, DateTimeKind.Utc);
        }

        AgreementItem agreementItem = new()
        {
            AgreementBegin = DateTime.SpecifyKind(agreementDto.AgreementBegin, DateTimeKind.Utc),
            AgreementEnd = DateTime.SpecifyKind(agreementDto.AgreementEnd, DateTimeKind.Utc),
            AgreementId = agreementDto.AgreementId,
            AgreementType = agreementDto.AgreementType,
            CodeKey = agreementDto.CodeKey,
            DeliveryTypeName = agreementDto.DeliveryTypeName,
            Produkt = agreementDto.Produkt,
            Utility = agreementDto.Utility,
            Sort = agreementDto.Sort,
            AgrLengthMonth = agreementDto.AgrLengthMonth,
            TaxId = agreementDto.TaxId,
            VchInvoiceDistValue = agreementDto.VchInvoiceDistValue,
            Descriptions = agreementDto.Descriptions,
            InvoiceDistTypeId = agreementDto.InvoiceDistTypeId,
            ArticleItems = articleItems,
            CanRenewAgreement = agreementDto.CanRenewAgreement,
            CanShowSpotPrices = agreementDto.CanShowSpotPrices,
            AgreementIconType = agreementDto.AgreementIconType,
            IsFurtherMore = agreementDto.IsFurtherMore,
            LatestVariablePriceDate = variableDate,
            SubscriptionType = agreementDto.SubscriptionType,
            Title = agreementDto.Title,
            IsFutureAgreement = agreementDto.IsFutureAgreement,
            ComparePrices = comparePrices,
            VariableCosts = variableCosts,
            MonthlyCosts = monthlyCosts,
            VariableCostEntity = agreementDto.VariableCostEntity,
            MonthlyCostEntity = agreementDto.MonthlyCostEntity,
            MonthlyVatCostTotalWithDiscountFormatted = agreementDto.MonthlyVatCostTotalWithDiscountFormatted,
            VariableVatCostTotalWithDiscountFormatted = agreementDto.VariableVatCostTotalWithDiscountFormatted,
            AddOnOffers = addonOffers
        };

        return agreementItem;
    }

    /// <summary>
    /// Info articles are plain rows, so both bold flags are false and only IsDiscount is carried
    /// over.
    /// </summary>
    internal static ArticleItem ToArticleItem(this ArticleInfoDto articleInfoDto)
    {
        return new ArticleItem
        {
            ArticleName = articleInfoDto.ArticleName,
            ArticleUnit = articleInfoDto.ArticleUnit,
            ArticleValue = articleInfoDto.ArticleValue,
            ArticleVatValue = articleInfoDto.ArticleVatValue,
            ArticleVatValueFormatted = articleInfoDto.ArticleVatValueFormatted,
            BoldArticleName = false,
            BoldArticleValue = false,
            IsDiscount = articleInfoDto.IsDiscount
        };
    }

    /// <summary>
    /// Offer articles use different field names: Entity becomes the unit, Price and VatPrice the
    /// values, and PriceFormatted fills the formatted VAT value.
    /// </summary>
    internal static ArticleItem ToArticleItem(this OfferProductArticleDto offerProductArticleDto)
    {
        return new ArticleItem
        {
            ArticleName = offerProductArticleDto.ArticleName,
            ArticleUnit = offerProductArticleDto.Entity,
            ArticleValue = offerProductArticleDto.Price,
            ArticleVatValue = offerProductArticleDto.VatPrice,
            ArticleVatValueFormatted = offerProductArticleDto.PriceFormatted,
            BoldArticleName = false,
            BoldArticleValue = false,
            IsDiscount = offerProductArticleDto.IsDiscount
        };
    }

    /// <summary>
    /// Electricity readings keep the meter number; the reading date is relabelled as UTC without
    /// conversion.
    /// </summary>
    internal static ConsumptionItem ToConsumptionItem(this ConsumptionElDto dto)
    {

        var readingDate = dto.ReadingDate;
        return new ConsumptionItem
        {
            ServiceType = ServiceType.El,
            Value = dto.Value,
            MeterNumber = dto.MeterNumber,
            Date = DateTime.SpecifyKind(readingDate, DateTimeKind.Utc),
            MissingValue = dto.MissingValue
        };
    }

    /// <summary>
    /// District-heating readings have no meter number, so MeterNumber keeps its default.
    /// </summary>
    internal static ConsumptionItem ToConsumptionItem(this ConsumptionDto dto)
    {

        var readingDate = dto.ReadingDate;
        return new ConsumptionItem
        {
            ServiceType = ServiceType.Fjarrvarme,
            Date = DateTime.SpecifyKind(readingDate, DateTimeKind.Utc),
            Value = dto.Value,
            MissingValue = dto.MissingValue
        };
    }

    /// <summary>
    /// All three invoice dates are relabelled as UTC; amounts and balance are copied unrounded.
    /// </summary>
    internal static InvoiceItem ToInvoiceItem(this InvoiceDto invoiceDto)
    {
        return new InvoiceItem
        {
            InvoiceNumber = invoiceDto.InvoiceNumber,
            Amount = invoiceDto.Amount,
            Balance = invoiceDto.Balance,
            ExpiryDate = DateTime.SpecifyKind(invoiceDto.ExpiryDate, DateTimeKind.Utc),
            Ocr = invoiceDto.Ocr,
            PayDate = DateTime.SpecifyKind(invoiceDto.PayDate, DateTimeKind.Utc),
            Payment = invoiceDto.Payment,
            PdfExists = invoiceDto.PdfExists,
            InvoiceDate = DateTime.SpecifyKind(invoiceDto.InvoiceDate, DateTimeKind.Utc),
            IsCreditInvoice = invoiceDto.IsCreditInvoice,
            Source = invoiceDto.Source,
            Status = invoiceDto.Status,
            SubscriptionNr = invoiceDto.SubscriptionNr,
            SubscriptionType = invoiceDto.SubscriptionType,
            Utility = invoiceDto.Utility,
        };
    }

    /// <summary>
    /// Builds one offer item; the subscription type of the owning agreement is threaded through so
    /// linked add-ons are mapped under the same rule.
    /// </summary>
    internal static OfferProductItem ToOfferProductItem(this OfferProductDto offerDto, SubscrType subscrType)
    {
        List<OfferProductArticleDto> articleDtos = [];
        // The comparison with "Tillägg" is exact and case-sensitive; when it or PROD matches,
        // Articles is used as is, otherwise the variable costs are followed by the monthly ones,
        // so two variable and one monthly cost give three articles with the variable ones first.
        if (offerDto.PriceTypeName == "Tillägg" || subscrType.Equals(SubscrType.PROD))
        {
            articleDtos.AddRange(offerDto.Articles);
        }
        else
        {
            articleDtos.AddRange(offerDto.VariableCosts);
            articleDtos.AddRange(offerDto.MonthlyCosts);
        }

        List<OfferProductArticleItem> articleItems = [];
        foreach (OfferProductArticleDto offerArticleDto in articleDtos)
        {
            articleItems.Add(offerArticleDto.ToOfferProductArticleItem());
        }

        List<LinkedAddonItem> linkedAddonItems = [];
        // Each linked add-on maps its own product back through this method, so nested add-ons
        // recurse as deep as the data nests.
        foreach (LinkedAddOnDto linkedAddonDto in offerDto.LinkedAddOns)
        {
            linkedAddonItems.Add(linkedAddonDto.ToLinkedAddonItem(subscrType));
        }

        // These cost lists are mapped separately from Articles above and always come from the
        // DTO's own lists, whatever PriceTypeName says.
        List<OfferProductArticleItem> comparePrices = [];
        foreach (OfferProductArticleDto offerProductArticleDto in offerDto.ComparePrices)
        {
            comparePrices.Add(offerProductArticleDto.ToOfferProductArticleItem());
        }

        List<OfferProductArticleItem> monthlyCosts = [];
        foreach (OfferProductArticleDto offerProductArticleDto in offerDto.MonthlyCosts)
        {
            monthlyCosts.Add(offerProductArticleDto.ToOfferProductArticleItem());
        }

        List<OfferProductArticleItem> variableCosts = [];
        foreach (OfferProductArticleDto offerProductArticleDto in offerDto.VariableCosts)
        {
            variableCosts.Add(offerProductArticleDto.ToOfferProductArticleItem());
        }

        DateTime? variableDate = null;
        if (offerDto.LatestVariablePriceDate.HasValue)
        {
            variableDate = DateTime.SpecifyKind(offerDto.LatestVariablePriceDate.Value, DateTimeKind.Utc);
        }

        // A null StartDates yields an empty list rather than null, and each date is relabelled as
        // UTC.
        List<DateTime> dates = [];

        if (offerDto?.StartDates != null)
        {
            foreach (var date in offerDto.StartDates)
            {
                dates.Add(DateTime.SpecifyKind(date, DateTimeKind.Utc));
            }
        }

        OfferProductItem offerProductItem = new()
        {
            Articles = articleItems,
            FriendlyName = offerDto.FriendlyName,
            ProductName = offerDto.ProductName,
            EstimatedMonthlyPrice = offerDto.EstimatedMonthlyVatCostTotalWithDiscount,
            EstimatedMonthlyVatCostTotalWithDiscountFormatted = offerDto.EstimatedMonthlyVatCostTotalWithDiscountFormatted,
            EstimatedMonthlyEntity = offerDto.EstimatedMonthlyEntity,
            ProductDescription = offerDto.ProductDescription,
            ShowProductDescription = offerDto.ShowProductDescription,
            StartDate = DateTime.SpecifyKind(offerDto.StartDate, DateTimeKind.Utc),
            StartDates = dates,
            EndDate = DateTime.SpecifyKind(offerDto.EndDate, DateTimeKind.Utc),
            LinkedAddons = linkedAddonItems,
            IsFurtherMore = offerDto.IsFurtherMore,
            LatestVariablePriceDate = variableDate,
            OfferId = offerDto.OfferId,
            ProductId = offerDto.ProductId,
            ProductGroupId = offerDto.ProductGroupId,
            ProductGroupName = offerDto.ProductGroupName,
            ProductDescriptionPopup = offerDto.ProductDescriptionPopup,
            ProductTypeId = offerDto.ProductTypeId,
            PriceTypeId = offerDto.PriceTypeID,
            ComparePrices = comparePrices,
            VariableCosts = variableCosts,
            MonthlyCosts = monthlyCosts,
            VariableCostEntity = offerDto.VariableCostEntity,
            VariableVatCostTotalWithDiscountFormatted = offerDto.VariableVatCostTotalWithDiscountFormatted,
            MonthlyCostEntity = offerDto.MonthlyCostEntity,
            MonthlyVatCostTotalWithDiscountFormatted = offerDto.MonthlyVatCostTotalWithDiscountFormatted,
            ProductLength = offerDto.ProductLength,
            Sorting = offerDto.Sorting,
            ConfirmText = offerDto.ConfirmText,
            NeedConfirm = offerDto.NeedConfirm,
            Max = offerDto.Max,
            Min = offerDto.Min,
            ValidFrom = DateTime.SpecifyKind(offerDto.ValidFrom, DateTimeKind.Utc),
            ValidTo = DateTime.SpecifyKind(offerDto.ValidTo, DateTimeKind.Utc),
            SigningFeedback = offerDto.SigningFeedback,
            AddingFeedback = offerDto.AddingFeedback
        };
        return offerProductItem;
    }

    /// <summary>
    /// Only identifiers and formatted strings are copied; no numeric price reaches this item.
    /// </summary>
    internal static OfferProductArticleItem ToOfferProductArticleItem(this OfferProductArticleDto offerProductArticleDto)
    {
        return new OfferProductArticleItem
        {
            ArticleId = offerProductArticleDto.ArticleID,
            ArticleName = offerProductArticleDto.ArticleName,
            PriceFormatted = offerProductArticleDto.PriceFormatted,
            Entity = offerProductArticleDto.Entity,
            IsDiscount = offerProductArticleDto.IsDiscount,
            VatPriceFormatted = offerProductArticleDto.VatPriceFormatted,
        };
    }

    /// <summary>
    /// The add-on product is mapped first so that a failure reading display values below still
    /// leaves a complete item.
    /// </summary>
    internal static LinkedAddonItem ToLinkedAddonItem(this LinkedAddOnDto linkedAddonDto, SubscrType subscrType)
    {
        LinkedAddonItem linkedAddonItem = new()
        {
            AddonProduct = linkedAddonDto.AddonProduct.ToOfferProductItem(subscrType),
            AddOnProductFriendlyName = linkedAddonDto.AddOnProductFriendlyName,
            AddOnProductId = linkedAddonDto.AddOnProductId,
            AddOnProductName = linkedAddonDto.AddOnProductName,
            Mandatory = linkedAddonDto.Mandatory,
            Preselected = linkedAddonDto.Preselected
        };
        // The display price and unit come from the first raw article of the add-on DTO, not from
        // the mapped Articles list; when there is no first article the exception is swallowed and
        // both stay at their defaults.
        try
        {
            linkedAddonItem.DisplayPrice = linkedAddonDto.AddonProduct.Articles[0].VatPriceFormatted;
            linkedAddonItem.DisplayUnit = linkedAddonDto.AddonProduct.Articles[0].Entity;
        }
        catch (Exception)
        {

        }
        return linkedAddonItem;
    }

    /// <summary>
    /// A direct copy of the three status fields, with StatusId passed through unchanged.
    /// </summary>
    internal static SignAgreementStatusItem ToSignAgreementStatusItem(this SignAgreementStatusDto signAgreementStatusDto)
    {
        SignAgreementStatusItem item = new()
        {
            ErrorInfo = signAgreementStatusDto.ErrorInfo,
            Reason = signAgreementStatusDto.Reason,
            StatusId = signAgreementStatusDto.StatusId
        };
        return item;
    }

    /// <summary>
    /// The three times pass through ToLocalTime, which treats an Unspecified value as UTC and
    /// returns a Local one unchanged, so the displayed times follow the device's time zone.
    /// </summary>
    internal static OperatingInfoItem ToOperatingInfoItem(this OperatingInfoDto operatingInfoDto, IEnumerable<int>? seenIds = null)
    {
        return new OperatingInfoItem
        {
            Comments = operatingInfoDto.Comments,
            Created = operatingInfoDto.Created.ToLocalTime(),
            DisturbanceEndTime = operatingInfoDto.DisturbanceEnd.ToLocalTime(),
            DisturbanceStartTime = operatingInfoDto.DisturbanceStart.ToLocalTime(),
            DisturbanceFinished = operatingInfoDto.DisturbanceFinished,
            Title = operatingInfoDto.Title,
            Id = operatingInfoDto.Id,
            IsSeen = seenIds != null ? seenIds.Contains(operatingInfoDto.Id) : false
        };
    }

    /// <summary>
    /// Used to refresh IsSeen on an existing item; because the stored times are already Local,
    /// calling ToLocalTime again leaves them as they are.
    /// </summary>
    internal static OperatingInfoItem ToOperatingInfoItem(this OperatingInfoItem operatingInfoItem, IEnumerable<int>? seenIds = null)
    {
        return new OperatingInfoItem
        {
            Comments = operatingInfoItem.Comments,
            Created = operatingInfoItem.Created.ToLocalTime(),
            DisturbanceEndTime = operatingInfoItem.DisturbanceEndTime.ToLocalTime(),
            DisturbanceStartTime = operatingInfoItem.DisturbanceStartTime.ToLocalTime(),
            DisturbanceFinished = operatingInfoItem.DisturbanceFinished,
            Title = operatingInfoItem.Title,
            Id = operatingInfoItem.Id,
            IsSeen = seenIds != null ? seenIds.Contains(operatingInfoItem.Id) : false
        };
    }

    /// <summary>
    /// A straight copy of the failure fields with no conversion.
    /// </summary>
    internal static FailureItem ToFailureItem(this FailureDto failureDto)
    {
        return new FailureItem
        {
            AltNr = failureDto.AltNr,
            Info = failureDto.Info,
            Key = failureDto.Key,
            SubscriptionNr = failureDto.SubscriptionNr,
            Utility = failureDto.Utility,
            Value = failureDto.Value,
        };
    }

    /// <summary>
    /// Recurses through the option tree: each child option is mapped by this same method, and null
    /// Checkpoints or Options stay null instead of becoming empty lists.
    /// </summary>
    internal static ErrorOptionItem ToErrorOptionItem(this ErrorOptionDto errorOptionDto)
    {
        return new ErrorOptionItem
        {
            Checkpoints = errorOptionDto.Checkpoints?.Select(x => x.ToCheckPointItem()).ToList(),
            ErrorReport = errorOptionDto.ErrorReport == null ? null : errorOptionDto.ErrorReport.ToErrorReportItem(),
            IconId = errorOptionDto.IconId,
            Id = errorOptionDto.Id,
            HelpText = errorOptionDto.HelpText,
            Options = errorOptionDto.Options?.Select(x => x.ToErrorOptionItem()).ToList(),
            Question = errorOptionDto.Question,
            Title = errorOptionDto.Title,
        };
    }

    /// <summary>
    /// A straight copy of the three checkpoint fields.
    /// </summary>
    internal static CheckPointItem ToCheckPointItem(this CheckPointDto checkPointDto)
    {
        return new CheckPointItem
        {
            IconId = checkPointDto.IconId,
            IsBold = checkPointDto.IsBold,
            Title = checkPointDto.Title
        };
    }

    /// <summary>
    /// The numeric Type is cast to ErrorReportType; a number with no matching member is kept as
    /// that raw value without an error.
    /// </summary>
    internal static ErrorReportItem ToErrorReportItem(this ErrorReportDto errorReportItem)
    {
        return new ErrorReportItem
        {
            Contact = errorReportItem.Contact,
            IconId = errorReportItem.IconId,
            IsIconAtEnd = errorReportItem.IsIconAtEnd,
            Title = errorReportItem.Title,
            HelpText = errorReportItem.HelpText,
            Type = (ErrorReportType)errorReportItem.Type
        };
    }

    /// <summary>
    /// Walks every placemark in the KML document, parsing status, times and customer counts from
    /// its name and description text and its coordinates from Point or LineString, while keeping
    /// running totals; parse failures are swallowed at several levels so one bad placemark does not
    /// stop the rest.
    /// </summary>
    internal static MapDataItem ToMapDataItem(this kml mapDataDto)
    {
        List<PlacemarkItem> placemarks = [];
        int AmountOfAffectedCustomers = 0;
        int AmountOfErrors = 0;
        int AmountOfSolved = 0;
        int AmountOfMaintenance = 0;
        try
        {
            foreach (kmlDocumentPlacemark placemark in mapDataDto.Document.Placemark)
            {
                PlacemarkItem placemarkItem = new()
                {
                    Description = placemark.description,
                    Name = placemark.name,
                };
                try
                {
                    // Placemarks whose description starts with "åtgärdat", in any case, add
                    // nothing to the affected-customer total.
                    if (!placemark.description.ToLower().StartsWith("åtgärdat"))
                    {
                        // The count is the last space-separated word of the name: a name ending in
                        // " 12" adds 12, and a last word that is not a number throws and is
                        // ignored.
                        string[] affectedCustomersSplit = placemark.name.Split(' ');
                        string affectedCustomerString = affectedCustomersSplit[affectedCustomersSplit.Length - 1];
                        int affectedCustomers = Convert.ToInt32(affectedCustomerString);
                        AmountOfAffectedCustomers += affectedCustomers;
                    }

                }
                catch (Exception)
                {

                }
                try
                {
                    // Removing "br>" and splitting on '<' turns "A<br>B<br>C" into "A<B<C" and
                    // then into A, B and C; fewer than three parts makes the indexing below throw,
                    // and the catch then blanks the text fields and counts nothing.
                    string[] description = placemarkItem.Description.Replace("br>", "").Split('<');

                    try
                    {
                        // InfoText is taken only when there are more than four parts and the last
                        // one is not empty.
                        if (description.Length > 4 && !string.IsNullOrEmpty((description[description.Length - 1])))
                        {
                            placemarkItem.InfoText = description[description.Length - 1];
                        }
                    }
                    catch (Exception)
                    {

                    }

                    placemarkItem.StatusString = description[0];
                    placemarkItem.StartTime = description[1];
                    // The third part counts as an end time only if it contains "slut", in any
                    // case; otherwise EndTime is empty.
                    if (description[2].ToLower().Contains("slut"))
                    {
                        placemarkItem.EndTime = description[2];
                    }
                    else
                    {
                        placemarkItem.EndTime = "";
                    }

                    // Matching is exact and case-sensitive, so any status text other than the two
                    // known ones counts as an error.
                    switch (placemarkItem.StatusString)
                    {
                        case "Åtgärdat":
                            placemarkItem.Status = PlacemarkStatus.Solved;
                            break;
                        case "Planerat avbrott":
                            placemarkItem.Status = PlacemarkStatus.Maintenance;
                            break;
                        default:
                            placemarkItem.Status = PlacemarkStatus.Error;
                            break;
                    }

                    // Mirrors the status switch above, so the three totals add up to the number of
                    // placemarks whose description parsed; they are counted even if the coordinate
                    // parsing below later drops the placemark.
                    switch (placemarkItem.StatusString)
                    {
                        case "Åtgärdat":
                            AmountOfSolved += 1;
                            break;
                        case "Planerat avbrott":
                            AmountOfMaintenance += 1;
                            break;
                        default:
                            AmountOfErrors += 1;
                            break;
                    }
                }
                catch (Exception)
                {
                    placemarkItem.StatusString = "";
                    placemarkItem.StartTime = "";
                    placemarkItem.EndTime = "";
                }

                if (placemark.Point != null)
                {
                    try
                    {
                        // KML stores a coordinate as longitude,latitude, so the first value goes
                        // to Longitude and the second to Latitude even though the local variables
                        // are named the other way round.
                        string[] coords = placemark.Point.coordinates.Split(',');
                        double lat = Convert.ToDouble(coords[0], CultureInfo.InvariantCulture);
                        double lon = Convert.ToDouble(coords[1], CultureInfo.InvariantCulture);
                        placemarkItem.Points.Add(new Models.AppItems.MapItems.Point
                        {
                            Latitude = lon,
                            Longitude = lat
                        });
                    }
                    catch (Exception)
                    {
                        // A Point that fails to parse skips the whole placemark, including any
                        // LineString it has.
                        continue;
                    }

                    placemarks.Add(placemarkItem);
                }

                if (placemark.LineString != null)
                {
                    try
                    {
                        // Stripping ",0.0" drops a zero altitude, so "15.1,58.2,0.0 15.3,58.4,0.0"
                        // becomes two pairs split on spaces; any token that fails to parse,
                        // including an empty one from doubled spaces, drops the whole placemark.
                        string[] coords = placemark.LineString.coordinates.Replace(",0.0", "").Split(' ');
                        foreach (string coord in coords)
                        {
                            string[] split = coord.Split(',');
                            double lat = Convert.ToDouble(split[0], CultureInfo.InvariantCulture);
                            double lon = Convert.ToDouble(split[1], CultureInfo.InvariantCulture);
                            placemarkItem.Points.Add(new Models.AppItems.MapItems.Point
                            {
                                Latitude = lon,
                                Longitude = lat
                            });
                        }
                        // The placemark is added only after every pair parsed, so a line is never
                        // shown with just part of its points.
                        placemarks.Add(placemarkItem);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    
                }

            }
        }
        catch (Exception)
        {

        }

        // If the outer loop failed, for example on a missing Document, the result still holds
        // whatever placemarks and totals were gathered up to that point.
        MapDataItem mapDataItem = new()
        {
            AmountOfErrors = AmountOfErrors,
            AmountOfMaintenance = AmountOfMaintenance,
            AmountOfSolved = AmountOfSolved,
            AffectedCustomers = AmountOfAffectedCustomers,
            placemarks = placemarks
        };
        return mapDataItem;
    }

    /// <summary>
    /// Success is only StatusId 1; every other status, including 0, maps to IsSuccess false.
    /// </summary>
    internal static ErrorReportResponseItem ToErrorReportResponseItem(this ErrorReportResponseDto errorReportResponseDto)
    {
        return new ErrorReportResponseItem()
        {
            ErrorInfo = errorReportResponseDto.ErrorInfo,
            IsSuccess = errorReportResponseDto.StatusId == 1,
            StatusHeaderMessage = errorReportResponseDto.StatusHeaderMessage,
            StatusMessage = errorReportResponseDto.StatusMessage
        };
    }

    #endregion Unique To App
}
