/*
 * Describes one invoice in a list and turns its raw status, amounts and OCR into display values: a
 * spaced balance, a status heading, an icon, a colour and screen-reader sentences. The help texts
 * fill HelpTextStrings format strings with values from the other getters, so Title, ExpiryDate and
 * PaidOrTransferredHelpText feed them. Every derived value is worked out again each time it is
 * read.
 */
using System.ComponentModel;
using PropertyChanged;
using ObveDex.Core.Models.Enums;
using ObveDex.Resources;
using Xamarin.Forms;

namespace ObveDex.ViewModels
{
        public partial class InvoiceItemViewModel : INotifyPropertyChanged
        {
            public string InvoiceNr { get; set; }
            public string ExpiryDate { get; set; }
            public double Amount { get; set; }
            public double Balance { get; set; }
            public string OCR { get; set; }
            /// <summary>
            /// The whole-number digits of the default string form are split into groups of three
            /// with spaces. For example, 1500 gives "1 500" and 150 stays "150". A sign and any
            /// decimals are left as they are.
            /// </summary>
            public string DisplayBalance
            {
                get
                {
                    var temp = Balance.ToString();
                    var start = temp.Length > 0 && !char.IsDigit(temp[0]) ? 1 : 0;
                    var end = start;
                    while (end < temp.Length && char.IsDigit(temp[end]))
                    {
                        end++;
                    }
                    for (var i = end - 3; i > start; i -= 3)
                    {
                        temp = temp.Insert(i, " ");
                    }
                    return temp;
                }
            }
            public InvoiceStatus Status { get; set; }
            public bool HasPDF { get; set; }

            /// <summary>
            /// Only these three statuses map to a heading. Paid, Partner and every other status
            /// give an empty string.
            /// </summary>
            public string Title
            {
                get
                {
                    switch (Status)
                    {
                        case InvoiceStatus.InvoicedUnPaid:
                            return Strings.New_Invoices;
                        case InvoiceStatus.PartiallyPaid:
                            return Strings.Partly_Paid_Invoices;
                        case InvoiceStatus.MaturedUnPaid:
                            return Strings.Unpaid_Invoices;
                        default:
                            return "";
                    }
                }
            }

            public bool IsPaid => (Status == InvoiceStatus.Paid ? true : false);
            /// <summary>
            /// Partner invoices show the exchange icon and every other status shows the check icon.
            /// Both are looked up in the application resources each time the property is read.
            /// </summary>
            public string IsPaidIcon
            {
                get
                {
                    if (Status == InvoiceStatus.Partner)
                    {
                        return Application.Current.Resources["ExchangeIcon"].ToString();
                    }
                    else
                    {
                        return Application.Current.Resources["CheckIconCircle"].ToString();
                    }
                }
            }
            public string IconColor
            {
                get
                {

                    // Zero counts as non-negative, so it gets the first colour.
                    if (Amount >= 0)
                    {
                        return "#49C5B1";
                    }
                    else
                    {
                        return "#6F6F70";
                    }
                }
            }

            public string UnpaidInvoiceHelpText
            {
                get
                {
                    // helptext stod uppläst med accent på varje siffra, lade in mellanslag för att slippa göra en ny sträng
                    var seperatedOCR = string.Empty;
                    // OCR must not be null here, because the loop enumerates it. An OCR of "123"
                    // becomes "1 2 3 ", with a trailing space.
                    foreach (var c in this.OCR)
                    {
                        seperatedOCR += c.ToString() + " "; 
                    }
                    return string.Format(HelpTextStrings.UnpaidInvoiceHelpText, Title, ExpiryDate, DisplayAmount, seperatedOCR);
                }
                
            }

            public string PdfButtonHelpText
            {
                get
                {
                    return string.Format(HelpTextStrings.PdfButtonHelpText, ExpiryDate);
                }
            }
            public string PaidInvoiceHelpText
            {
                get
                {
                    // Amount is passed in as a double, not as the spaced DisplayBalance.
                    return string.Format(HelpTextStrings.PaidInvoiceHelpText, ExpiryDate, PaidOrTransferredHelpText, Amount);
                }
            }

            public string PaidOrTransferredHelpText
            {
                get
                {
                    // Partner status is read out as transferred, and every other status as paid.
                    return Status == InvoiceStatus.Partner ? HelpTextStrings.Transferred : HelpTextStrings.Paid;
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }
}
