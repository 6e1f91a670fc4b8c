/*
 * Builds the page in code: a tappable subscription title, invoice and agreement tabs with
 * pull-to-refresh, and a busy overlay above them.
 */
using System.Collections.ObjectModel;
using ObveDex.Controls;
using ObveDex.Resources;
using ObveDex.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    public partial class AgreementsPage : ContentPage
    {
        private void InitializeComponent()
        {
            Visual = VisualMarker.Material;

            // Title view with the selected subscription
            var subscriptionIcon = new Label
            {
                FontFamily = GetStaticResource<string>("FontAwesomeProRegular"),
                FontSize = 24,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            var ownSubscriptionTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("SubscriptionsViewModel.SelectedSubscription.IsFullmakt"),
                Value = "False"
            };
            ownSubscriptionTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "\uF015" });
            subscriptionIcon.Triggers.Add(ownSubscriptionTrigger);
            var proxySubscriptionTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("SubscriptionsViewModel.SelectedSubscription.IsFullmakt"),
                Value = "True"
            };
            proxySubscriptionTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "\uF2C2" });
            subscriptionIcon.Triggers.Add(proxySubscriptionTrigger);

            var subscriptionName = new Label
            {
                FontFamily = GetStaticResource<string>("GothamMediumFont"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Fill,
                TextColor = Color.White
            };
            subscriptionName.SetBinding(Label.TextProperty, "SubscriptionsViewModel.SubscriptionName");
            var subscriptionNameStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Children = { subscriptionName }
            };
            Grid.SetColumn(subscriptionNameStack, 1);

            var subscriptionChevron = new Label
            {
                FontFamily = GetStaticResource<string>("FontAwesomeProRegular"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Text = "\uF078",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(subscriptionChevron, 2);
            AutomationProperties.SetIsInAccessibleTree(subscriptionChevron, false);
            subscriptionChevron.SetBinding(VisualElement.IsVisibleProperty, "SubscriptionsViewModel.CanChangeSubscription");

            var subscriptionTap = new TapGestureRecognizer();
            subscriptionTap.SetBinding(TapGestureRecognizer.CommandProperty, "SubscriptionsViewModel.SubscriptionSelectedCommand");

            var titleGrid = new Grid
            {
                ColumnSpacing = 12,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            titleGrid.GestureRecognizers.Add(subscriptionTap);
            titleGrid.Children.Add(subscriptionIcon);
            titleGrid.Children.Add(subscriptionNameStack);
            titleGrid.Children.Add(subscriptionChevron);

            NavigationPage.SetTitleView(this, new ContentView
            {
                BackgroundColor = Color.Transparent,
                Content = titleGrid
            });

            // Page content
            var rootGrid = new Grid();

            MainContent = new Grid
            {
                BackgroundColor = GetStaticResource<Color>("BackgroundGrey"),
                RowSpacing = 2,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("MainContent", MainContent);
            if (MainContent.StyleId == null)
                MainContent.StyleId = "MainContent";

            var documentsHeader = new Label
            {
                Padding = new Thickness(20, 10),
                FontFamily = GetStaticResource<string>("GothamMediumFont"),
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center,
                Text = Strings.Your_Documents,
                TextColor = Color.FromRgb(106, 110, 110)
            };
            MainContent.Children.Add(documentsHeader);

            var segmentView = new SegmentView
            {
                SectionBackground = GetStaticResource<Color>("BackgroundGrey"),
                SectionHorizontalayout = LayoutOptions.Fill,
                SectionTextColor = GetStaticResource<Color>("DarkPrimaryColor"),
                SelectedSectionBackground = GetStaticResource<Color>("AccentPink"),
                SelectedSectionTextColor = Color.White
            };
            Grid.SetRow(segmentView, 1);

            // Invoices tab
            var invoicesSegment = new SegmentControlItem
            {
                FontFamily = GetStaticResource<string>("GothamMediumFont"),
                IconFontFamily = GetStaticResource<string>("FontAwesomeProRegular"),
                IconSource = GetStaticResource<string>("InvoicesIcon"),
                IsSelected = true,
                Tag = "1",
                Text = Strings.Gen_Invoices
            };
            var invoicesRefresh = new RefreshView
            {
                RefreshColor = GetStaticResource<Color>("PrimaryColor")
            };
            invoicesRefresh.SetBinding(RefreshView.CommandProperty, "RefreshInvoicesCommand");
            invoicesRefresh.SetBinding(RefreshView.IsRefreshingProperty, "IsRefreshingInvoices");
            var invoicesScroll = new ScrollView { BackgroundColor = Color.White };
            var invoicesStack = new StackLayout
            {
                Margin = new Thickness(10, 0, 10, 10),
                Spacing = 0
            };

            var expiredInvoices = new ItemsControl { Margin = new Thickness(0) };
            expiredInvoices.SetBinding(VisualElement.IsVisibleProperty, new Binding("ExpiredInvoices", converter: GetStaticResource<IValueConverter>("NullOrEmptyToBoolConverter")));
            expiredInvoices.SetBinding(ItemsControl.ItemsSourceProperty, "ExpiredInvoices");
            var expiredInvoicesLoader = new v { root = this };
            var expiredInvoicesTemplate = new DataTemplate(expiredInvoicesLoader.LoadDataTemplate);
            expiredInvoicesLoader.parentValues = new object[] { expiredInvoicesTemplate, expiredInvoices, invoicesStack, invoicesScroll, invoicesRefresh, invoicesSegment, segmentView, MainContent, rootGrid, this };
            expiredInvoices.SetValue(ItemsControl.ItemTemplateProperty, expiredInvoicesTemplate);
            invoicesStack.Children.Add(expiredInvoices);

            var partlyPaidInvoices = new ItemsControl { Margin = new Thickness(0) };
            partlyPaidInvoices.SetBinding(VisualElement.IsVisibleProperty, new Binding("PartlyPaidInvoices", converter: GetStaticResource<IValueConverter>("NullOrEmptyToBoolConverter")));
            partlyPaidInvoices.SetBinding(ItemsControl.ItemsSourceProperty, "PartlyPaidInvoices");
            var partlyPaidInvoicesLoader = new w { root = this };
            var partlyPaidInvoicesTemplate = new DataTemplate(partlyPaidInvoicesLoader.LoadDataTemplate);
            partlyPaidInvoicesLoader.parentValues = new object[] { partlyPaidInvoicesTemplate, partlyPaidInvoices, invoicesStack, invoicesScroll, invoicesRefresh, invoicesSegment, segmentView, MainContent, rootGrid, this };
            partlyPaidInvoices.SetValue(ItemsControl.ItemTemplateProperty, partlyPaidInvoicesTemplate);
            invoicesStack.Children.Add(partlyPaidInvoices);

            var newInvoices = new ItemsControl { Margin = new Thickness(0) };
            newInvoices.SetBinding(VisualElement.IsVisibleProperty, new Binding("NewInvoices", converter: GetStaticResource<IValueConverter>("NullOrEmptyToBoolConverter")));
            newInvoices.SetBinding(ItemsControl.ItemsSourceProperty, "NewInvoices");
            var newInvoicesLoader = new z { root = this };
            var newInvoicesTemplate = new DataTemplate(newInvoicesLoader.LoadDataTemplate);
            newInvoicesLoader.parentValues = new object[] { newInvoicesTemplate, newInvoices, invoicesStack, invoicesScroll, invoicesRefresh, invoicesSegment, segmentView, MainContent, rootGrid, this };
            newInvoices.SetValue(ItemsControl.ItemTemplateProperty, newInvoicesTemplate);
            invoicesStack.Children.Add(newInvoices);

            var paidInvoicesGrid = new Grid
            {
                Margin = new Thickness(0, 10, 0, 10),
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            var paidInvoicesHeader = new Grid
            {
                ColumnSpacing = 2,
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(21, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(36, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(22, GridUnitType.Star) }
                }
            };

            var headerBackground = new Frame
            {
                Margin = new Thickness(1, 0, 1, -20),
                Padding = new Thickness(30),
                BackgroundColor = GetStaticResource<Color>("DarkPrimaryColor"),
                BorderColor = Color.Transparent,
                CornerRadius = 15,
                HasShadow = false,
                HeightRequest = 0,
                Opacity = 1
            };
            Grid.SetColumnSpan(headerBackground, 4);
            paidInvoicesHeader.Children.Add(headerBackground);

            var statusHeader = new Label
            {
                Padding = new Thickness(0),
                FontFamily = GetStaticResource<string>("GothamMediumFont"),
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Center,
                Text = "Status",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(statusHeader, 0);
            paidInvoicesHeader.Children.Add(statusHeader);

            var expirationDateHeader = new Label
            {
                Padding = new Thickness(3),
                FontFamily = GetStaticResource<string>("GothamMediumFont"),
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = Strings.Title_Expiration_Date,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(expirationDateHeader, 1);
            paidInvoicesHeader.Children.Add(expirationDateHeader);

            var amountHeader = new Label
            {
                Padding = new Thickness(0),
                FontFamily = GetStaticResource<string>("GothamMediumFont"),
                FontSize = 14,
                Text = Strings.Title_Amount,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(amountHeader, 2);
            paidInvoicesHeader.Children.Add(amountHeader);

            var invoiceHeader = new Label
            {
                Padding = new Thickness(0),
                FontFamily = GetStaticResource<string>("GothamMediumFont"),
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Center,
                Text = Strings.Title_Invoice,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(invoiceHeader, 3);
            paidInvoicesHeader.Children.Add(invoiceHeader);

            paidInvoicesGrid.Children.Add(paidInvoicesHeader);

            var paidInvoices = new ItemsControl { HasStripedBackground = true };
            Grid.SetRow(paidInvoices, 1);
            paidInvoices.SetBinding(ItemsControl.ItemClickCommandProperty, "InvoiceSelectedCommand");
            paidInvoices.SetBinding(ItemsControl.ItemsSourceProperty, "PaidInvoices");
            var paidInvoicesLoader = new aa { root = this };
            var paidInvoicesTemplate = new DataTemplate(paidInvoicesLoader.LoadDataTemplate);
            paidInvoicesLoader.parentValues = new object[] { paidInvoicesTemplate, paidInvoices, paidInvoicesGrid, invoicesStack, invoicesScroll, invoicesRefresh, invoicesSegment, segmentView, MainContent, rootGrid, this };
            paidInvoices.SetValue(ItemsControl.ItemTemplateProperty, paidInvoicesTemplate);
            paidInvoicesGrid.Children.Add(paidInvoices);

            invoicesStack.Children.Add(paidInvoicesGrid);
            invoicesScroll.Content = invoicesStack;
            invoicesRefresh.Content = invoicesScroll;
            invoicesSegment.Content = invoicesRefresh;
            ((Collection<SegmentControlItem>)segmentView.GetValue(SegmentView.ItemsSourceProperty)).Add(invoicesSegment);

            // Agreements tab
            var agreementsSegment = new SegmentControlItem
            {
                FontFamily = GetStaticResource<string>("GothamMediumFont"),
                IconFontFamily = GetStaticResource<string>("FontAwesomeProRegular"),
                IconSource = GetStaticResource<string>("AgreementIcon"),
                Tag = "2",
                Text = Strings.Gen_Contract
            };
            var agreementsRefresh = new RefreshView
            {
                RefreshColor = GetStaticResource<Color>("PrimaryColor")
            };
            agreementsRefresh.SetBinding(RefreshView.CommandProperty, "RefreshAgreementsCommand");
            agreementsRefresh.SetBinding(RefreshView.IsRefreshingProperty, "IsRefreshingAgreements");
            var agreementsScroll = new ScrollView { BackgroundColor = Color.White };
            var agreementsStack = new StackLayout
            {
                Padding = new Thickness(14),
                Spacing = 0
            };

            var ongoingHeader = new Grid { Padding = new Thickness(0, 10) };
            ongoingHeader.Children.Add(new Label
            {
                FontFamily = GetStaticResource<string>("GothamMediumFont"),
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = Strings.Ongoing_Agreements,
                TextColor = Color.Black
            });
            ongoingHeader.Children.Add(new Label
            {
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.End,
                Text = Strings.Gen_Price_Inluding_Moms,
                TextColor = Color.Black
            });
            agreementsStack.Children.Add(ongoingHeader);

            var currentAgreements = new ItemsControl { Spacing = 12 };
            currentAgreements.SetBinding(ItemsControl.ItemsSourceProperty, "CurrentAgreements");
            var currentAgreementsLoader = new ab { root = this };
            var currentAgreementsTemplate = new DataTemplate(currentAgreementsLoader.LoadDataTemplate);
            currentAgreementsLoader.parentValues = new object[] { currentAgreementsTemplate, currentAgreements, agreementsStack, agreementsScroll, agreementsRefresh, agreementsSegment, segmentView, MainContent, rootGrid, this };
            currentAgreements.SetValue(ItemsControl.ItemTemplateProperty, currentAgreementsTemplate);
            agreementsStack.Children.Add(currentAgreements);

            agreementsStack.Children.Add(new Label
            {
                Margin = new Thickness(0, 24, 0, 6),
                FontFamily = GetStaticResource<string>("GothamMediumFont"),
                FontSize = 14,
                Text = Strings.Upcoming_Agreements,
                TextColor = Color.Black
            });

            var noUpcomingAgreements = new Label
            {
                FontFamily = GetStaticResource<string>("GothamBookFont"),
                FontSize = 14,
                Text = Strings.Upcoming_Agreements_Exists,
                TextColor = Color.Black
            };
            noUpcomingAgreements.SetBinding(VisualElement.IsVisibleProperty, "NoFurtherAgreements");
            agreementsStack.Children.Add(noUpcomingAgreements);

            var furtherAgreements = new ItemsControl { Spacing = 12 };
            furtherAgreements.SetBinding(ItemsControl.ItemsSourceProperty, "FurtherAgreements");
            var furtherAgreementsLoader = new ad { root = this };
            var furtherAgreementsTemplate = new DataTemplate(furtherAgreementsLoader.LoadDataTemplate);
            furtherAgreementsLoader.parentValues = new object[] { furtherAgreementsTemplate, furtherAgreements, agreementsStack, agreementsScroll, agreementsRefresh, agreementsSegment, segmentView, MainContent, rootGrid, this };
            furtherAgreements.SetValue(ItemsControl.ItemTemplateProperty, furtherAgreementsTemplate);
            agreementsStack.Children.Add(furtherAgreements);

            agreementsScroll.Content = agreementsStack;
            agreementsRefresh.Content = agreementsScroll;
            agreementsSegment.Content = agreementsRefresh;
            ((Collection<SegmentControlItem>)segmentView.GetValue(SegmentView.ItemsSourceProperty)).Add(agreementsSegment);

            MainContent.Children.Add(segmentView);
            rootGrid.Children.Add(MainContent);

            var busyIndicator = new ActivityIndicator
            {
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 50
            };
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            rootGrid.Children.Add(busyIndicator);

            Content = rootGrid;
        }

        private static T GetStaticResource<T>(string key)
        {
            // A missing key or a value of another type throws here instead of returning a default.
            return (T)Application.Current.Resources[key];
        }
    }
}
