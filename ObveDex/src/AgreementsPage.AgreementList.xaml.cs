/*
 * Shows the agreements held by the AgreementNotifier singleton and keeps the list current while
 * the page is visible. The list is read at construction and again on every appearing, and
 * reassigned as ItemsSource each time. The page subscribes to AgreementsReceived while shown and
 * unsubscribes on disappearing. Selecting a row is immediately undone, and the back gesture pops
 * the page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ObveDex.Core.Models;
using ObveDex.Core.Authentication;
using ObveDex.Services.LannozaApiService;
using ObveDex.Views.Payment;
using Unity;
using ObveDex.Core.Statics;
using ObveDex.Services.PopUpService;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgreementsPage : ContentPage
    {
        private List <Agreement_body>  agreements = new List<Agreement_body>();
        
        public AgreementsPage()
        {
            InitializeComponent();

            Title = "Abonnement";
            AgreementsLabel.Text = "Aktive abonnement";

            agreements = AgreementNotifier.GetInstance().ReadAgreements();

            HandleAgreementsReceived();

            AgreementsListView.SelectionChanged += AgreementSelected;
            AgreementBackGesture.Tapped += HandleBackBtnTapped;

            AgreementsListView.ItemsSource = agreements;
        }

        #region Handlers

        // Automatically updates whenever a new agreement is received
        private void HandleAgreementsReceived()
        {
            // Removing the handler before adding it keeps the page at a single subscription, even
            // though both the constructor and OnAppearing call this method.
            AgreementNotifier.GetInstance().AgreementsReceived -= OnAgreementsReceived;
            AgreementNotifier.GetInstance().AgreementsReceived += OnAgreementsReceived;
        }

        private void OnAgreementsReceived(List<Agreement_body> Agreements)
        {
            // ItemsSource is reassigned because the list is replaced by a new plain List, which
            // would not notify the view by itself.
            agreements = Agreements;
            AgreementsListView.ItemsSource = agreements;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            agreements = AgreementNotifier.GetInstance().ReadAgreements();
            AgreementsListView.ItemsSource = agreements;
            HandleAgreementsReceived();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // While the page is hidden, no updates arrive; OnAppearing rereads the agreements to
            // catch up on anything missed.
            AgreementNotifier.GetInstance().AgreementsReceived -= OnAgreementsReceived;
        }

        private void AgreementSelected(object sender, SelectionChangedEventArgs e)
        {
            AgreementsListView.SelectedItem = null; // We need only the "OnSelectionChanged" implementation;
        }

        private void HandleBackBtnTapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        #endregion
    }
}
