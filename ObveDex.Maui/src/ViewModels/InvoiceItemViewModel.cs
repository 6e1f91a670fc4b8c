/*
 * Wraps one invoice for display. Backing fields hold the raw values, and read-only properties
 * derive Swedish labels, formatted amounts, screen-reader strings and help texts from them. Each
 * setter returns early on an unchanged value. Otherwise it raises change notifications for itself
 * and for the derived properties built from that value, so bound views refresh those too. Status
 * feeds most of the derived text, while Amount, OCR and ExpiryDate feed the help texts.
 */
using System;
using System.Globalization;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.Resources;

namespace ObveDex.Maui.ViewModels
{
    public partial class InvoiceItemViewModel : BaseViewModel
    {
        string _invoiceNr;
        string _expiryDate;
        string _expiryDateAccessibility;
        string _invoiceDate;
        int _expiryMonth;
        string _expiryMonthShortName;
        string _expiryMonthName;
        double _amount;
        double _balance;
        string _ocr;
        InvoiceStatus _status;
        bool _hasPDF;

        public string InvoiceNr
        {
            get => _invoiceNr;
            set
            {
                // Ordinal comparison, so a change in letter case counts as a change, and setting
                // null over null raises nothing.
                if (string.Equals(_invoiceNr, value, StringComparison.Ordinal))
                    return;

                _invoiceNr = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Only Paid counts as paid; PartlyPaid and Transferred give false.
        /// </summary>
        public bool IsPaid => Status == InvoiceStatus.Paid;

        /// <summary>
        /// Checks the status values in turn, and any status not matched below, including Paid,
        /// falls through to "Betald".
        /// </summary>
        public string StatusTranslated
        {
            get
            {
                if (Status == InvoiceStatus.PartlyPaid)
                {
                    return "Delbetald";
                }

                if (Status == InvoiceStatus.Transferred)
                {
                    return "Kredit";
                }

                if (Status == InvoiceStatus.New)
                {
                    return "Ny";
                }

                if (Status == InvoiceStatus.Expired)
                {
                    return "Obetald";
                }

                return "Betald";
            }
        }

        public bool HasExpired
        {
            get
            {
                if (Status == InvoiceStatus.Expired)
                {
                    return true;
                }
                    return false;
            }
        }

        public string ExpiryDate
        {
            get => _expiryDate;
            set
            {
                if (string.Equals(_expiryDate, value, StringComparison.Ordinal))
                    return;

                _expiryDate = value;
                // The help texts read ExpiryDate, so they are notified along with this property.
                OnPropertyChanged(nameof(UnpaidInvoiceHelpText));
                OnPropertyChanged(nameof(PdfButtonHelpText));
                OnPropertyChanged(nameof(PaidInvoiceHelpText));
                OnPropertyChanged();
            }
        }

        public string ExpiryDateAccessibility
        {
            get => _expiryDateAccessibility;
            set
            {
                if (string.Equals(_expiryDateAccessibility, value, StringComparison.Ordinal))
                    return;

                _expiryDateAccessibility = value;
                // ExpiredDateAccessibility is built from this value, so it must be re-read when
                // this changes.
                OnPropertyChanged(nameof(ExpiredDateAccessibility));
                OnPropertyChanged();
            }
        }

        public string InvoiceDate
        {
            get => _invoiceDate;
            set
            {
                if (string.Equals(_invoiceDate, value, StringComparison.Ordinal))
                    return;

                _invoiceDate = value;
                OnPropertyChanged();
            }
        }

        public int ExpiryMonth
        {
            get => _expiryMonth;
            set
            {
                if (_expiryMonth == value)
                    return;

                _expiryMonth = value;
                OnPropertyChanged();
            }
        }

        public string ExpiryMonthShortName
        {
            get => _expiryMonthShortName;
            set
            {
                if (string.Equals(_expiryMonthShortName, value, StringComparison.Ordinal))
                    return;

                _expiryMonthShortName = value;
                OnPropertyChanged();
            }
        }

        public string ExpiryMonthName
        {
            get => _expiryMonthName;
            set
            {
                if (string.Equals(_expiryMonthName, value, StringComparison.Ordinal))
                    return;

                _expiryMonthName = value;
                OnPropertyChanged();
            }
        }

        public double Amount
        {
            get => _amount;
            set
            {
                // Exact double equality, so values that differ only by rounding still count as a
                // change and notify.
                if (_amount == value)
                    return;

                _amount = value;
                OnPropertyChanged(nameof(DisplayAmount));
                OnPropertyChanged(nameof(AmountAccessibility));
                OnPropertyChanged(nameof(UnpaidInvoiceHelpText));
                OnPropertyChanged(nameof(IconColor));
                OnPropertyChanged(nameof(PaidInvoiceHelpText));
                OnPropertyChanged();
            }
        }

        public double Balance
        {
            get => _balance;
            set
            {
                if (_balance == value)
                    return;

                _balance = value;
                OnPropertyChanged(nameof(DisplayBalance));
                OnPropertyChanged();
            }
        }

        public string OCR
        {
            get => _ocr;
            set
            {
                if (string.Equals(_ocr, value, StringComparison.Ordinal))
                    return;

                _ocr = value;
                OnPropertyChanged(nameof(OcrAccessibility));
                OnPropertyChanged(nameof(UnpaidInvoiceHelpText));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Built from DisplayAmount, so the spoken amount keeps the sv-SE digit grouping and
        /// decimal comma.
        /// </summary>
        public string AmountAccessibility => "Belopp. " + DisplayAmount + " Kronor";

        public string ExpiredDateAccessibility => "Förfallodatum. " + ExpiryDateAccessibility;

        public string OcrAccessibility => "OCR-nummer. " + OCR;

        public string StatusAccessibility => "Fakturans status är. " + StatusTranslated;

        /// <summary>
        /// Uses a fixed sv-SE culture whatever the device culture is, so 1234.5 gives "1 234,50"
        /// with a comma and two decimals.
        /// </summary>
        public string DisplayAmount => Amount.ToString("N2", CultureInfo.GetCultureInfo("sv-SE"));

        public string DisplayBalance
        {
            // Balance.ToString() uses the current culture, and then GroupDigits adds spaces to the
            // whole-number digits.
            get => GroupDigits(Balance.ToString());
        }

        /// <summary>
        /// Skips to the first run of digits, finds where it ends, and inserts a space every three
        /// digits counted back from that end. For "-1234567.5", start=1 and end=8, so spaces go in
        /// at 5 and then at 2, giving "-1 234 567.5". Digits after the first non-digit stay
        /// ungrouped, and an empty or digit-free string comes back unchanged.
        /// </summary>
        private static string GroupDigits(string s)
        {
            int start = 0;
            while (start < s.Length && !char.IsDigit(s[start]))
                start++;
            int end = start;
            while (end < s.Length && char.IsDigit(s[end]))
                end++;
            // Inserting from the right keeps the smaller indices still to be used valid, and i >
            // start stops a space from going before the first digit.
            for (int i = end - 3; i > start; i -= 3)
                s = s.Insert(i, " ");
            return s;
        }

        public InvoiceStatus Status
        {
            get => _status;
            set
            {
                if (_status == value)
                    return;

                _status = value;
                // Most derived text reads Status, so all of those properties are notified,
                // including UnpaidInvoiceHelpText through Title.
                OnPropertyChanged(nameof(IsPaid));
                OnPropertyChanged(nameof(StatusTranslated));
                OnPropertyChanged(nameof(StatusAccessibility));
                OnPropertyChanged(nameof(HasExpired));
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(UnpaidInvoiceHelpText));
                OnPropertyChanged(nameof(IsPaidIcon));
                OnPropertyChanged(nameof(PaidOrTransferredHelpText));
                OnPropertyChanged(nameof(PaidInvoiceHelpText));
                OnPropertyChanged();
            }
        }

        public bool HasPDF
        {
            get => _hasPDF;
            set
            {
                if (_hasPDF == value)
                    return;

                _hasPDF = value;
                OnPropertyChanged();
            }
        }

        public string Title
        {
            // Paid and Transferred have no heading and give an empty string.
            get => Status switch
            {
                InvoiceStatus.New => Strings.New_Invoices,
                InvoiceStatus.PartlyPaid => Strings.Partly_Paid_Invoices,
                InvoiceStatus.Expired => Strings.Unpaid_Invoices,
                _ => "",
            };
        }

        /// <summary>
        /// Reads the app resource dictionary, so both icon keys must exist and Application.Current
        /// must be set when this is read.
        /// </summary>
        public string IsPaidIcon => Status == InvoiceStatus.Transferred ? Application.Current.Resources["ExchangeIcon"].ToString() : Application.Current.Resources["CheckIconCircle"].ToString();

        /// <summary>
        /// Zero counts as non-negative and gets the first color.
        /// </summary>
        public string IconColor => Amount >= 0 ? "#49C5B1" : "#6F6F70";

        public string UnpaidInvoiceHelpText
        {
            get
            {
                string ocrWithSpaces = string.Empty;
                // Puts a space after each OCR digit, so "123" becomes "1 2 3 " with a trailing
                // space. OCR must be non-null here, because a foreach over a null string throws.
                foreach (char c in OCR)
                {
                    ocrWithSpaces = ocrWithSpaces + c + ' ';
                }
                // The resource format string gets its arguments in this order: Title, ExpiryDate,
                // DisplayAmount, then the spaced OCR.
                return string.Format(HelpTextStrings.UnpaidInvoiceHelpText, Title, ExpiryDate, DisplayAmount, ocrWithSpaces);
            }
        }
        public string PdfButtonHelpText => string.Format(HelpTextStrings.PdfButtonHelpText, ExpiryDate);

        /// <summary>
        /// Passes the raw double Amount, not DisplayAmount, so how it looks depends on the resource
        /// format string and the current culture.
        /// </summary>
        public string PaidInvoiceHelpText => string.Format(HelpTextStrings.PaidInvoiceHelpText, ExpiryDate, PaidOrTransferredHelpText, Amount);

        /// <summary>
        /// Only Transferred picks the transferred text; every other status gets the paid text.
        /// </summary>
        public string PaidOrTransferredHelpText => Status == InvoiceStatus.Transferred ? HelpTextStrings.Transferred : HelpTextStrings.Paid;
    }
}
