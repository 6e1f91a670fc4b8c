/*
 * Holds the data for signing an agreement: date, offer id, current agreement id and chosen product
 * ids, with SelectedProducts started as an empty list.
 */
using System;
using System.Collections.Generic;

namespace ObveDex.Core.Models.AppItems;

public class SignAgreementItem
{
    public SignAgreementItem()
    {
        SelectedProducts = new List<int>();
    }

    public DateTime AgreementDate { get; set; }
    public int OfferId { get; set; }
    public string CurrentAgreementId { get; set; }
    public List<int> SelectedProducts { get; set; }
}
