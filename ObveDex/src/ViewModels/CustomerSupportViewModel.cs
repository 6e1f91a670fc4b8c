/*
 * Backs a customer support screen by exposing fixed contact details and social links as read-only
 * properties, each paired with a command that opens the browser, phone dialer or mail composer and
 * then logs a "link_open" analytics event naming the target. The caller passes in whether the user
 * is in the local area and an optional callback, which the operating-info command simply forwards
 * to. A top margin for the view is derived from Margin and IsLocalArea, and both of their setters
 * raise change notification for MarginBinding so any binding to it recomputes.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Extensions;

namespace ObveDex.ViewModels
{
    public class CustomerSupportViewModel : BaseViewModel
    {
        /// <summary>
        /// The callback may be null, in which case OperatingInfoCommand does nothing. IsLocalArea
        /// is set through its property, so passing false raises no notification because the field
        /// already defaults to false.
        /// </summary>
        public CustomerSupportViewModel(bool isLocalNetArea, Action openOperatorInfo)
        {
            this.openOperatorInfo = openOperatorInfo;
            IsLocalArea = isLocalNetArea;
        }

        public override void Appearing()
        {
            base.Appearing();
        }

        #region Commands
        /// <summary>
        /// Each command field starts null and is filled on the first read of its property, so every
        /// later read returns the same Command instance.
        /// </summary>
        ICommand openFacebookCommand;
        public ICommand OpenFacebookCommand
        {
            get => openFacebookCommand ?? (openFacebookCommand = new Command(async () =>
            {
                // The analytics event is logged only after OpenAsync has completed, so a call that
                // throws logs nothing.
                await Browser.OpenAsync(FacebookLink);
                FirebaseAnalyticsService.LogEvent("link_open", "link_target", "facebook");
            }));
        }

        ICommand openInstagramCommand;
        public ICommand OpenInstagramCommand
        {
            get => openInstagramCommand ?? (openInstagramCommand = new Command(async () =>
            {
                await Browser.OpenAsync(InstagramLink);
                FirebaseAnalyticsService.LogEvent("link_open", "link_target", "instagram");
            }));
        }

        ICommand openTwitterCommand;
        public ICommand OpenTwitterCommand
        {
            get => openTwitterCommand ?? (openTwitterCommand = new Command(async () =>
            {
                await Browser.OpenAsync(TwitterLink);
                FirebaseAnalyticsService.LogEvent("link_open", "link_target", "twitter");
            }));
        }

        ICommand openLinkedInCommand;
        public ICommand OpenLinkedInCommand
        {
            get => openLinkedInCommand ?? (openLinkedInCommand = new Command(async () =>
            {
                await Browser.OpenAsync(LinkedInLink);
                FirebaseAnalyticsService.LogEvent("link_open", "link_target", "linkedIn");
            }));
        }

        ICommand openYoutubeCommand;
        public ICommand OpenYoutubeCommand
        {
            get => openYoutubeCommand ?? (openYoutubeCommand = new Command(async () =>
            {
                await Browser.OpenAsync(YoutubeLink);
                FirebaseAnalyticsService.LogEvent("link_open", "link_target", "youtube");
            }));
        }

        ICommand openForumCommand;
        public ICommand OpenForumCommand
        {
            get => openForumCommand ?? (openForumCommand = new Command(async () =>
            {
                await Browser.OpenAsync(Forum);
                FirebaseAnalyticsService.LogEvent("link_open", "link_target", "customerforum");
            }));
        }

        ICommand callCommand;
        public ICommand CallCommand
        {
            get => callCommand ?? (callCommand = new Command(() =>
            {
                try
                {
                    // PhoneDialer.Open can throw on devices without a dialer, for example with
                    // FeatureNotSupportedException. The catch below shows the error, and in that
                    // case no analytics event is logged.
                    PhoneDialer.Open(PhoneNumber);
                    FirebaseAnalyticsService.LogEvent("link_open", "link_target", "phone");
                }
                catch (Exception ex)
                {
                    ShowExceptionDialog(ex, true, true);
                }
            }));
        }

        ICommand emailCommand;
        public ICommand EmailCommand
        {
            get => emailCommand ?? (emailCommand = new Command(async () =>
            {
                try
                {
                    // Only the recipient is filled in, so the composer opens with an empty subject
                    // and body. A failure, such as no mail client being available, skips the
                    // analytics call and goes to the dialog.
                    await Xamarin.Essentials.Email.ComposeAsync(new EmailMessage { To = new List<string>() { Email } });
                    FirebaseAnalyticsService.LogEvent("link_open", "link_target", "email");
                }
                catch (Exception ex)
                {
                    ShowExceptionDialog(ex, true, true);
                }
            }));
        }

        ICommand operatingInfoCommand;
        public ICommand OperatingInfoCommand
        {
            get => operatingInfoCommand ?? (operatingInfoCommand = new Command(() =>
            {
                try
                {
                    // This only invokes the caller's callback. Any exception it throws is caught
                    // here and shown instead of reaching the command.
                    openOperatorInfo?.Invoke();
                }
                catch (Exception e)
                {
                    ShowExceptionDialog(e, true, true);
                }
            }));
        }
        #endregion

        #region Bindable Properties
        readonly Action openOperatorInfo;

        public Thickness MarginBinding
        {
            get
            {
                // Only the top edge is set. For example, with Margin 20 a local-area user gets a
                // top margin of 20, while any other user gets 30.
                return isLocalArea ? new Thickness(0, Margin, 0, 0) : new Thickness(0, Margin + 10, 0, 0);
            }
        }

        public string PhoneNumber { get => "0123-45 67 89"; }

        public string Email { get => "kundservice@exempelenergi.example"; }

        public string Forum { get => "https://kundforum.exempelenergi.example/org/exempelenergi/?utm_source=Exempelenergi%20app&utm_medium=appen&utm_campaign=app%20kundforum&utm_term=appen&utm_content=Kundforumsida)"; }

        public string FacebookLink { get => "https://www.facebook.com/exempelenergi"; }

        public string TwitterLink { get => "https://twitter.com/exempelenergi"; }

        public string YoutubeLink { get => "https://www.youtube.com/channel/UC0000000000000000000000"; }

        public string InstagramLink { get => "https://www.instagram.com/exempelenergi/"; }

        public string LinkedInLink { get => "https://www.linkedin.com/company/exempelenergi/"; }

        /// <summary>
        /// Built from PhoneNumber on every read, so changing the number also changes this text.
        /// MailHelpText does the same with Email.
        /// </summary>
        public string PhoneHelpText { get => "Ring kundservice. Knapp. Kontakta oss med telefon, nummer. " + PhoneNumber; }

        public string MailHelpText { get => "Mejla kundservice. Knapp. Kontakta oss via mejl, epost " + Email; }

        bool isLocalArea;
        public bool IsLocalArea
        {
            get => isLocalArea;
            set
            {
                // Returning early on an unchanged value avoids redundant notifications.
                // MarginBinding is raised too because its value depends on this field.
                if (isLocalArea == value) return;
                isLocalArea = value;
                OnPropertyChanged(nameof(MarginBinding));
                OnPropertyChanged(nameof(IsLocalArea));
            }
        }

        int margin;
        public int Margin
        {
            get => margin;
            set
            {
                // The same pattern as IsLocalArea: MarginBinding has no stored value and is
                // recomputed from margin, so it has to be announced whenever margin changes.
                if (margin == value) return;
                margin = value;
                OnPropertyChanged(nameof(MarginBinding));
                OnPropertyChanged(nameof(Margin));
            }
        }
        #endregion
    }
}
