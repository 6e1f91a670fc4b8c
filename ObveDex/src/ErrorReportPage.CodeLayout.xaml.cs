/*
 * Builds the error report page's layout in code: response-type templates feed a selector that
 * picks the form view's content from CurrentResponseType, while IsBusy and IsLoading switch
 * sections between visible and hidden.
 */
using ObveDex.Controls;
using ObveDex.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorReportPage : ContentPage
    {
        private ErrorReportPage ErrorReportRoot;

        public ErrorReportPage()
        {
            InitializeComponent();
        }

        private static T StaticResource<T>(string key)
        {
            // The cast fails if the application resource under the key is missing or is not a T.
            return (T)Application.Current.Resources[key];
        }

        private void InitializeComponent()
        {
            ErrorReportRoot = this;

            var resources = new ResourceDictionary();

            var noneTemplate = new DataTemplate();
            var formTemplate = new DataTemplate(LoadFormTemplate);
            var formWithPhotoTemplate = new DataTemplate(LoadFormWithPhotoTemplate);
            var formWithPhotoGpsTemplate = new DataTemplate(LoadFormWithPhotoGpsTemplate);
            var callTemplate = new DataTemplate(LoadCallTemplate);
            var webpageTemplate = new DataTemplate(LoadWebpageTemplate);

            resources.Add("NoneTemplate", noneTemplate);
            resources.Add("FormTemplate", formTemplate);
            resources.Add("FormWithPhotoTemplate", formWithPhotoTemplate);
            resources.Add("FormWithPhotoGpsTemplate", formWithPhotoGpsTemplate);
            resources.Add("CallTemplate", callTemplate);
            resources.Add("WebpageTemplate", webpageTemplate);

            var templateSelector = new ErrorReportFormTemplateSelector
            {
                NoneTemplate = noneTemplate,
                FormTemplate = formTemplate,
                FormWithPhotoTemplate = formWithPhotoTemplate,
                FormWithPhotoGpsTemplate = formWithPhotoGpsTemplate,
                CallTemplate = callTemplate,
                WebpageTemplate = webpageTemplate
            };
            resources.Add("ErrorReportFormTemplateSelector", templateSelector);

            Resources = resources;

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            Visual = VisualMarker.Material;

            var invertedBoolConverter = StaticResource<IValueConverter>("InvertedBoolConverter");
            var darkPrimaryColor = StaticResource<Color>("DarkPrimaryColor");

            SetBinding(NavigationPage.HasBackButtonProperty, new Binding("IsBusy", converter: invertedBoolConverter));

            var titleView = new PageTitleView { IsCentered = true };
            titleView.SetValue(PageTitleView.TextProperty, Strings.Gen_Error_Report);
            NavigationPage.SetTitleView(this, titleView);

            var rootGrid = new Grid { BackgroundColor = darkPrimaryColor };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var scrollView = new ScrollView();
            scrollView.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading", converter: invertedBoolConverter));

            var contentGrid = new Grid();
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var formStack = new StackLayout { VerticalOptions = LayoutOptions.Start };

            var selectedOptionsStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Color.White,
                Spacing = 20,
                Padding = new Thickness(20)
            };
            selectedOptionsStack.SetBinding(VisualElement.IsVisibleProperty, "IsSelectedOptionsVisible");
            selectedOptionsStack.SetBinding(BindableLayout.ItemsSourceProperty, "SelectedErrorOptions");
            BindableLayout.SetItemTemplate(selectedOptionsStack, new DataTemplate(LoadSelectedErrorOptionTemplate));
            formStack.Children.Add(selectedOptionsStack);

            var questionLabel = new Label
            {
                FontSize = 16,
                FontFamily = StaticResource<string>("GothamBoldFont"),
                Padding = new Thickness(20, 15, 20, 0),
                TextColor = Color.White
            };
            questionLabel.SetBinding(Label.TextProperty, "CurrentErrorOption.Question");
            formStack.Children.Add(questionLabel);

            var knownIssuesStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(20, 9, 20, 14),
                Padding = new Thickness(16, 12),
                BackgroundColor = Color.White
            };
            knownIssuesStack.SetBinding(VisualElement.IsVisibleProperty, "IsKnownIssuesVisible");

            var knownIssuesHeader = new StackLayout { Orientation = StackOrientation.Horizontal };

            var infoIconLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Text = StaticResource<string>("InfoIcon"),
                FontFamily = StaticResource<string>("FontAwesomeProSolid"),
                TextColor = darkPrimaryColor
            };
            AutomationProperties.SetIsInAccessibleTree(infoIconLabel, false);
            knownIssuesHeader.Children.Add(infoIconLabel);

            var knownIssuesTitle = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 14,
                Text = Strings.Known_Errors_And_Issues,
                FontFamily = StaticResource<string>("GothamMediumFont"),
                TextColor = darkPrimaryColor
            };
            knownIssuesHeader.Children.Add(knownIssuesTitle);
            knownIssuesStack.Children.Add(knownIssuesHeader);

            var knownErrorLabel = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#6F6F70"),
                FontSize = 14,
                Text = Strings.Known_Error_On_User_Address
            };
            knownIssuesStack.Children.Add(knownErrorLabel);
            formStack.Children.Add(knownIssuesStack);

            var optionsStack = new StackLayout
            {
                Padding = new Thickness(20, 5, 20, 0),
                Spacing = 10,
                VerticalOptions = LayoutOptions.Start
            };
            optionsStack.SetBinding(BindableLayout.ItemsSourceProperty, "CurrentErrorOption.Options");
            BindableLayout.SetItemTemplate(optionsStack, new DataTemplate(LoadErrorOptionTemplate));
            formStack.Children.Add(optionsStack);

            var checkpointsStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(20, 0, 20, 10),
                Padding = new Thickness(10),
                BackgroundColor = Color.White
            };
            AutomationProperties.SetIsInAccessibleTree(checkpointsStack, true);
            checkpointsStack.SetBinding(AutomationProperties.HelpTextProperty, "CurrentErrorOption.CheckPointHelpText");
            checkpointsStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("CurrentErrorOption.Checkpoints", converter: StaticResource<IValueConverter>("NullOrEmptyToBoolConverter")));
            checkpointsStack.SetBinding(BindableLayout.ItemsSourceProperty, "CurrentErrorOption.Checkpoints");
            BindableLayout.SetItemTemplate(checkpointsStack, new DataTemplate(LoadCheckPointTemplate));
            formStack.Children.Add(checkpointsStack);

            contentGrid.Children.Add(formStack);

            var formView = new ContentTemplateView
            {
                Padding = new Thickness(20, 0, 20, 10),
                BackgroundColor = Color.Transparent
            };
            Grid.SetRow(formView, 1);
            formView.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: invertedBoolConverter));
            formView.SetBinding(ContentTemplateView.ItemBindableSelectorObjectProperty, "CurrentResponseType");
            formView.ItemTemplateSelector = templateSelector;
            contentGrid.Children.Add(formView);

            var busyStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRow(busyStack, 1);
            busyStack.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");

            var sendingIndicator = new ActivityIndicator
            {
                Color = Color.White,
                HorizontalOptions = LayoutOptions.Center
            };
            sendingIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            sendingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            busyStack.Children.Add(sendingIndicator);

            var sendingLabel = new Label
            {
                FontSize = 14,
                FontFamily = StaticResource<string>("GothamMediumFont"),
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Strings.Sending_Error_Report
            };
            busyStack.Children.Add(sendingLabel);
            contentGrid.Children.Add(busyStack);

            scrollView.Content = contentGrid;
            rootGrid.Children.Add(scrollView);

            var cancelStack = new StackLayout { BackgroundColor = StaticResource<Color>("BackgroundGrey") };
            Grid.SetRow(cancelStack, 1);
            cancelStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: invertedBoolConverter));

            var cancelButton = new RoundedImageTextButton
            {
                Margin = new Thickness(20, 10),
                IconFamily = StaticResource<string>("FontAwesomeProRegular")
            };
            AutomationProperties.SetIsInAccessibleTree(cancelButton, true);
            AutomationProperties.SetHelpText(cancelButton, "Avbryt felanmälan");
            cancelButton.SetValue(RoundedImageTextButton.TextProperty, "Avbryt");
            cancelButton.SetValue(RoundedImageTextButton.IconProperty, StaticResource<object>("CloseIcon"));
            cancelButton.SetBinding(RoundedImageTextButton.ClickCommandProperty, "CancelCommand");
            cancelStack.Children.Add(cancelButton);
            rootGrid.Children.Add(cancelStack);

            var loadingIndicator = new ActivityIndicator
            {
                Color = Color.White,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRowSpan(loadingIndicator, 2);
            loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
            loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");
            rootGrid.Children.Add(loadingIndicator);

            Content = rootGrid;
        }
    }
}
