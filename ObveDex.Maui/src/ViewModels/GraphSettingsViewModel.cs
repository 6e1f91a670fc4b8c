/*
 * Backs the graph settings page, where the user picks a line or a bar diagram. The constructor
 * builds the two fixed choices and the list that holds them. OnAppearing reads the stored diagram
 * type from the consumption service and selects the matching item, and SetGraphSettingsCommand
 * saves the selected type back. Disappearing returns the date, tab and period type, received as
 * navigation query values, to the service and then asks it to update the graph.
 * ReadMeasuredValuesCommand navigates to the measured values page.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using MvvmHelpers;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.Enums;
using Command = Microsoft.Maui.Controls.Command;

namespace ObveDex.Maui.ViewModels
{
    /// <summary>
    /// Shell copies the selectedDate, selectedTab and selectedPeriodType query values into these
    /// properties, and Disappearing passes them back to the service.
    /// </summary>
    [QueryProperty(nameof(SelectedDate), "selectedDate")]
    [QueryProperty(nameof(SelectedTab), "selectedTab")]
    [QueryProperty(nameof(SelectedPeriodType), "selectedPeriodType")]
    public class GraphSettingsViewModel : BaseViewModel
    {
        private readonly IConsumptionService _consumptionService;
        /// <summary>
        /// Blocks re-entry into ReadMeasuredValuesCommand while a navigation is still running.
        /// </summary>
        private bool _isCommandExecuting=false;
        private ICommand setGraphSettingsCommand;
        private DateTime _selectedDate;
        private int _selectedTab;
        private PeriodType _selectedPeriodType;
        private ICommand readMeasuredValuesCommand;
        private DiagramTypeItemViewModel _lineDiagram;
        private DiagramTypeItemViewModel _barDiagram;
        private DiagramTypeItemViewModel _selectedDiagramType;
        private ObservableRangeCollection<DiagramTypeItemViewModel> _diagramTypeList;


        public GraphSettingsViewModel(
            IConsumptionService consumptionService)
        {
            _consumptionService = consumptionService;
            
            // The list holds these same instances, so SelectedDiagramType, set by reference in
            // OnAppearing, is always one of the entries in DiagramTypeList.
            LineDiagram = new DiagramTypeItemViewModel { Name = "Linje", Value = DiagramType.Line };
            BarDiagram = new DiagramTypeItemViewModel { Name = "Stapel", Value = DiagramType.Bar };
            var list = new ObservableRangeCollection<DiagramTypeItemViewModel>();
            list.Add(LineDiagram);
            list.Add(BarDiagram);
            DiagramTypeList = list;

        }

        #region Methods

        /// <summary>
        /// This is async void because it overrides a void lifecycle hook. Exceptions cannot reach a
        /// caller, so they are caught here and shown in a dialog.
        /// </summary>
        public override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                var graphdatatype = await _consumptionService.GetGraphSettings();

                // Any value other than Line selects the bar item.
                if(graphdatatype.Equals(DiagramType.Line))
                {
                    SelectedDiagramType = LineDiagram;
                }
                else
                {
                    SelectedDiagramType = BarDiagram;
                }
                
            }
            catch (Exception exception)
            {
                ShowExceptionDialog(exception, true);
            }
        }

        /// <summary>
        /// The view state is handed back before the graph update is requested. Errors here are
        /// logged rather than shown in a dialog.
        /// </summary>
        public override void Disappearing()
        {
            try
            {
                base.Disappearing();
                _consumptionService.UpdateServicesViewModel(SelectedDate, SelectedTab, SelectedPeriodType);
                _consumptionService.UpdateGraphWithNewSettings();
            }
            catch (Exception exception)
            {
                Logger.LogException(exception, GetType().ToString());
            }
        }

        /// <summary>
        /// Saves the chosen type through the service. A failure is shown in a dialog instead of
        /// propagating into the command.
        /// </summary>
        private async Task SaveGraphSettings(DiagramType type)
        {
            try
            {
                await _consumptionService.SaveGraphSettings(type);
            }
            catch (Exception exception)
            {
                ShowExceptionDialog(exception, true);
            }
        }

        #endregion

        #region Commands

        public ICommand SetGraphSettingsCommand
        {
            get
            {
                // The command is created on first access and cached, so bindings always get the
                // same instance. Its parameter must be a GraphSettingsViewModel; any other value,
                // including null, is ignored, and otherwise that view model's selected type is
                // saved.
                return setGraphSettingsCommand ?? (setGraphSettingsCommand = new Microsoft.Maui.Controls.Command<object>(async param =>
                {
                    if (!(param is GraphSettingsViewModel viewmodel))
                        return;

                    await SaveGraphSettings(viewmodel.SelectedDiagramType.Value);
                }));
            }
        }

        public ICommand ReadMeasuredValuesCommand
        {
            get
            {
                return readMeasuredValuesCommand ?? (readMeasuredValuesCommand = new Command(async () =>
                {
                    // A second tap during navigation returns at once. The finally block clears the
                    // flag even when GoToAsync throws, so the command does not stay locked.
                    if (IsCommandExecuting)
                        return;

                    IsCommandExecuting = true;
                    try
                    {
                        await Shell.Current.GoToAsync($"MeasuredValuePage");
                    }
                    finally
                    {
                        IsCommandExecuting = false;
                    }
                }));
            }
        }

        #endregion

        #region Properties

        public DateTime SelectedDate
        {
            get => _selectedDate;
            set
            {
                // DateTime.Equals compares ticks only, so a value that differs only in Kind counts
                // as equal and raises no notification.
                if (DateTime.Equals(_selectedDate, value))
                    return;

                _selectedDate = value;
                OnPropertyChanged();

            }
        }

        public int SelectedTab
        {
            get => _selectedTab;
            set
            {
                if (_selectedTab == value)
                    return;
                _selectedTab = value;
                OnPropertyChanged();
            }
        }

        public PeriodType SelectedPeriodType
        {
            get => _selectedPeriodType;
            set
            {
                if (_selectedPeriodType == value)
                    return;
                _selectedPeriodType = value;
                OnPropertyChanged();
            }
        }

        public bool IsCommandExecuting
        {
            get => _isCommandExecuting;
            // The setter is private because only the navigation command toggles it. Each change
            // raises PropertyChanged so bindings see the busy state.
            private set
            {
                if (_isCommandExecuting == value)
                    return;

                _isCommandExecuting = value;
                OnPropertyChanged();
            }
        }

        public DiagramTypeItemViewModel LineDiagram
        {
            get => _lineDiagram;
            set
            {
                if (Equals(_lineDiagram, value))
                    return;

                _lineDiagram = value;
                OnPropertyChanged();
            }
        }

        public DiagramTypeItemViewModel BarDiagram
        {
            get => _barDiagram;
            set
            {
                if (Equals(_barDiagram, value))
                    return;

                _barDiagram = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// OnAppearing sets this from the stored setting, and SetGraphSettingsCommand saves its
        /// Value.
        /// </summary>
        public DiagramTypeItemViewModel SelectedDiagramType
        {
            get => _selectedDiagramType;
            set
            {
                if (Equals(_selectedDiagramType, value))
                    return;

                _selectedDiagramType = value;
                OnPropertyChanged();
            }
        }

        public ObservableRangeCollection<DiagramTypeItemViewModel> DiagramTypeList
        {
            get => _diagramTypeList;
            set
            {
                if (Equals(_diagramTypeList, value))
                    return;

                _diagramTypeList = value;
                OnPropertyChanged();
            }
        }

        #endregion

    }
}
