/*
 * Runs the main window: it builds the menu, gives view models to the pages it navigates to, and
 * runs the background work that finds the filter on a serial port and keeps polling it. Initialize
 * creates the shared filter controller and starts a port search and a connection-pulsing task,
 * then blocks until the search ends. A successful probe starts the polling loop. That loop copies
 * each reading into shared application data and debounces pump-mode and flow-step changes before
 * switching pages or raising OnSollStepChanged; after enough failed rounds it marks the filter
 * disconnected and reconnects. The background loops share the controller's busy flag,
 * App.IsFilterInitialized, _portFound and the shutdown flag, and SetActiveTab moves page and title
 * changes onto the UI thread.
 */
using System;
using System.Windows.Controls;
using System.IO.Ports;
using System.Reflection;
using System.Runtime.Remoting;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using System.Threading.Tasks;
using Jaldenix.Filter.Common;
using Jaldenix.Filter.Control.Classes;
using Jaldenix.Filter.Control.Resources;
using Jaldenix.Filter.Control.View;
using Jaldenix.Filter.Driver;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Controls;
using System.Windows.Markup;
using System.Diagnostics;

namespace Jaldenix.Filter.Control
{
    /// <summary>
    /// View model for the main window.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase, IViewModelBase
    {
        #region Properties

        /// <summary>
        /// Set only by ProbePort when a device answers with a type above 2000. It ends the search
        /// loop in InitializeFilterDriver and is read and written from background threads.
        /// </summary>
        private bool _portFound;

        /// <summary>
        /// Kept so the polling loop can start a new pulser after a disconnect, but only when the
        /// current one is no longer running.
        /// </summary>
        private Task _filterInitializationSignalTask;

        /// <summary>
        /// ProbePort checks this so that a probe made while the loop is running starts no second
        /// polling loop.
        /// </summary>
        private Task _pollFilterDataTask;

        private bool _isTabActivated;

        #region Public properties

        /// <summary>
        /// SetActiveTab sets this to true after every page choice, and nothing in this class sets
        /// it back to false.
        /// </summary>
        public bool IsTabActivated
        {
            get
            {
                return _isTabActivated;
            }
            set
            {
                _isTabActivated = value;
                OnPropertyChanged(() => IsTabActivated);
            }
        }

        #endregion 
        #region Event handlers

        /// <summary>
        /// These two events forward the matching events of each SystemSettings page's view model
        /// and pass on that view model as the sender.
        /// </summary>
        public event EventHandler OnUnitSystemChanged;

        public event EventHandler OnCableTypeChanged;

        /// <summary>
        /// Raised from the polling thread with a null sender and null arguments once a new flow
        /// step has been read steadily enough (see PollFilterData).
        /// </summary>
        public event EventHandler OnSollStepChanged;

        #endregion 

        #endregion

        #region Private fields

        /// <summary>
        /// Counts pump-off readings in a row. A pump-on reading resets it, and reaching 10 forces
        /// the reconnect path.
        /// </summary>
        private int _shutdownFailureCount;

        /// <summary>
        /// The pump mode the page was last switched for. Each reading is compared with it to detect
        /// a change.
        /// </summary>
        private PumpModes _previousPumpMode;

        /// <summary>
        /// The flow step last accepted. Readings that differ from it start the flow-step debounce.
        /// </summary>
        private byte _previousSollStep;

        /// <summary>
        /// The mode from the previous differing reading. A differing reading that matches it counts
        /// as a repeat.
        /// </summary>
        private PumpModes _lastRecordedPumpMode;

        /// <summary>
        /// The step from the previous differing reading, used the same way as
        /// _lastRecordedPumpMode.
        /// </summary>
        private byte _lastRecordedSollStep;

        /// <summary>
        /// Repeat counters for the two debounces. Each is reset only when its change is accepted,
        /// not when readings alternate.
        /// </summary>
        private int _pumpModeCounter;

        private int _sollStepCounter;

        #endregion Private fields

        #region Constructor

        public MainWindowViewModel()
        {
            // Only Major, Minor and Revision are shown, so the Build part is skipped.
            Version version = Assembly.GetEntryAssembly().GetName().Version;
            Version = " v. " + version.Major + "." + version.Minor + "." + version.Revision + " " + (AppSettings.IsBetaVersion ? " - Beta Version" : string.Empty);

            // Created here so the shared instance exists before the polling loop writes readings
            // into it.
            App.ActualFilterData = new ActualFilterData();

            MenuLinksGroup = new LinkGroupCollection();

            #region Main menu

            // Each link stores its translation key in ResourceCode so App_OnLanguageChanged can
            // translate the caption again later.
            MainLinkGroup = new LinkGroup { DisplayName = "Jaldenix Control Center" };
            MainLinkGroup.Links.Add(new Link { ResourceCode = "FilterControlMenuCaption", DisplayName = TranslationManager.Instance.TranslationProvider.Translate("FilterControlMenuCaption").ToString(), Source = new Uri("/View/FilterControl.xaml", UriKind.Relative) });
            MainLinkGroup.Links.Add(new Link { ResourceCode = "SettingsMenuCaption", DisplayName = TranslationManager.Instance.TranslationProvider.Translate("SettingsMenuCaption").ToString(), Source = new Uri("/View/Settings.xaml", UriKind.Relative) });
            MainLinkGroup.Links.Add(new Link { ResourceCode = "SystemSettingsMenuCaption", DisplayName = TranslationManager.Instance.TranslationProvider.Translate("SystemSettingsMenuCaption").ToString(), Source = new Uri("/View/SystemSettings.xaml", UriKind.Relative) });

            MenuLinksGroup.Add(MainLinkGroup);


            #endregion

            // This instance is reused for every FilterControl page. Settings pages get a new view
            // model in SourceChanged instead of the one created below.
            FilterControlViewModel = new FilterControlViewModel();

            SettingsViewModel = new SettingsViewModel();
        }

        /// <summary>
        /// Looks up each main link's caption again from its stored ResourceCode. The group's
        /// DisplayName is left as SetActiveTab last set it.
        /// </summary>
        private void App_OnLanguageChanged(object sender, EventArgs e)
        {
            foreach (Link link in MainLinkGroup.Links)
            {
                link.DisplayName = TranslationManager.Instance.TranslationProvider.Translate(link.ResourceCode).ToString();
            }
        }

        #endregion

        #region Public properties

        public Uri ContentSource
        {
            get { return _contentSource; }
            set
            {
                _contentSource = value;
                OnPropertyChanged(() => ContentSource);
            }
        }

        public FilterControlViewModel FilterControlViewModel
        {
            get { return _filterControlViewModel; }
            set
            {
                _filterControlViewModel = value;
                OnPropertyChanged(() => FilterControlViewModel);
            }
        }

        public SettingsViewModel SettingsViewModel
        {
            get { return _settingsViewModel; }
            set
            {
                _settingsViewModel = value;
                OnPropertyChanged(() => SettingsViewModel);
            }
        }

        public ConstantFlowViewModel ConstantFlowViewModel
        {
            get { return _constantFlowViewModel; }
            set
            {
                _constantFlowViewModel = value;
                OnPropertyChanged(() => ConstantFlowViewModel);
            }
        }

        public ErrorModeViewModel ErrorModeViewModel
        {
            // Created on first read, so the error cases in SetActiveTab always get an instance to
            // configure.
            get { return _errorModeViewModel ?? (_errorModeViewModel = new ErrorModeViewModel()); }
            set
            {
                _errorModeViewModel = value;
                OnPropertyChanged(() => ErrorModeViewModel);
            }
        }

        /// <summary>
        /// Flipped by SignalPulser while connecting, set true by a good reading and false after
        /// repeated failures. It is written from background threads.
        /// </summary>
        public bool FilterConnected
        {
            get { return _filterConnected; }
            set
            {
                _filterConnected = value;
                OnPropertyChanged(() => FilterConnected);
            }
        }

        public Uri SelectedSource
        {
            get { return _selectedSource; }
            set
            {
                _selectedSource = value;
                OnPropertyChanged(() => SelectedSource);
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged(() => IsEnabled);
            }
        }

        public bool IsCalibrating
        {
            get { return _isCalibrating; }
            set
            {
                _isCalibrating = value;
                OnPropertyChanged(() => IsCalibrating);
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged(() => Title);
            }
        }

        public string Version
        {
            get { return _version; }
            set
            {
                _version = value;
                OnPropertyChanged(() => Version);
            }
        }

        public LinkGroupCollection MenuLinksGroup
        {
            get { return _menuLinksGroup; }
            set
            {
                _menuLinksGroup = value;
                OnPropertyChanged(() => MenuLinksGroup);
            }
        }

        public LinkGroup MainLinkGroup
        {
            get { return _mainLinkGroup; }
            set
            {
                _mainLinkGroup = value;
                OnPropertyChanged(() => MainLinkGroup);
            }
        }

        /// <summary>
        /// Built once on first access. It can always execute and shuts the application down through
        /// CloseWindow.
        /// </summary>
        public ICommand ClosingCommand
        {
            get
            {
                if (closingCommand == null)
                {
                    closingCommand = new RelayCommand(a =>
                                                {
                                                    CloseWindow();
                                                }, b =>
                                                {
                                                    return true;
                                                });
                }
                return closingCommand;
            }
        }

        /// <summary>
        /// The command parameter is passed on to SourceChanged, which acts only when it is a
        /// UserControl of a known page type.
        /// </summary>
        public ICommand SourceChangingCommand
        {
            get
            {
                if (sourceChangingCommand == null)
                {
                    sourceChangingCommand = new RelayCommand(a =>
                    {
                        SourceChanged(a);
                    }, b =>
                    {
                        return true;
                    });
                }
                return sourceChangingCommand;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Sets the datacontext for the certain user control content.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private void SourceChanged(object sender)
        {
            // Parameters that are not user controls, and pages of other types, get no DataContext
            // from here.
            var usercontrol = sender as UserControl;
            if (usercontrol != null)
            {
                if (usercontrol is FilterControl)
                {
                    usercontrol.DataContext = FilterControlViewModel;
                }
                else if (usercontrol is Settings)
                {
                    // A new view model is created on every visit, so no settings page state
                    // carries over between navigations.
                    usercontrol.DataContext = new SettingsViewModel();
                }
                else if (usercontrol is SystemSettings)
                {
                    // Each visit creates a new view model and subscribes to its events. The
                    // handlers pass the unit and cable changes on to this class's listeners.
                    var viewModel = new SystemSettingsViewModel();
                    viewModel.OnUnitSystemChanged += systemSettingsViewModel_OnUnitSystemChanged;
                    viewModel.OnCableTypeChanged += systemSettingsViewModel_OnCableTypeChanged;
                    usercontrol.DataContext = viewModel;
                }
            }
        }

        #endregion

        /// <summary>
        /// Subscribers are notified first, and then the controller's device type is updated from
        /// the new cable setting.
        /// </summary>
        void systemSettingsViewModel_OnCableTypeChanged(object sender, EventArgs e)
        {
            if (OnCableTypeChanged != null) OnCableTypeChanged(sender, EventArgs.Empty);
            // The running controller reads the echo only on a mixed bus.
            App.GlobalFilterController.SetDeviceType(GlobalApplicationClass.GetCableType == CableTypes.MixedBus);
        }

        void systemSettingsViewModel_OnUnitSystemChanged(object sender, EventArgs e)
        {
            if (OnUnitSystemChanged != null) OnUnitSystemChanged(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Initializes the filter driver.
        /// </summary>
        public void Initialize()
        {
            // Cleared first so the pulser started below keeps flashing until a probe succeeds and
            // sets it again.
            App.IsFilterInitialized = false;

            // The controller is created once here and stored in App, where the probe, polling and
            // settings code reach it.
            FilterController.CreateInstance();

            App.GlobalFilterController = FilterController.Instance;

            // The controller is handed a subscribe callback so it can attach its own handler to
            // App.OnProgramShuttingDown.
            App.GlobalFilterController.AttachToProgramShutdownEvent(handler => { App.OnProgramShuttingDown += handler; });

            // The mixed-bus device type is applied before the first probe. For other cable types
            // the controller's default is left as it is.
            if (GlobalApplicationClass.GetCableType == CableTypes.MixedBus) App.GlobalFilterController.SetDeviceType(true);

            // The search and the pulser run on pool threads. Wait blocks the caller until the
            // search returns: the port is found, shutdown is flagged, or an exception ends it.
            Task initializationTask = Task.Factory.StartNew(InitializeFilterDriver);
            _filterInitializationSignalTask = Task.Factory.StartNew(SignalPulser);
            initializationTask.Wait();
        }

        /// <summary>
        /// Closes the window.
        /// </summary>
        private void CloseWindow()
        {
            Trace.WriteLine("[JALDENIX] Application is shutting down...");
            // Setting the flag before ShutDown lets the search, scan and polling loops exit at
            // their next check.
            GlobalApplicationClass.ApplicationShuttingDown = true;
            App.ShutDown();
        }

        /// <summary>
        /// The port finder.
        /// </summary>
        private void InitializeFilterDriver()
        {
            try
            {
                Trace.WriteLine("Initializing filter driver.");
                // Each round tries the saved port first and, if it fails, scans every port in the
                // same round, then pauses before the next round.
                while (!_portFound && !GlobalApplicationClass.ApplicationShuttingDown)
                {
                    if (GlobalApplicationClass.IsComPortSet())
                    {
                        App.PortName = GlobalApplicationClass.GetComPort;
                        Trace.WriteLine(string.Format( "Found the user set port name: {0}", App.PortName));
                        ProbePort(App.PortName);
                        if (!_portFound && !GlobalApplicationClass.ApplicationShuttingDown)
                        {
                            ProbeAllAvailablePorts();
                        }
                    }
                    else
                    {
                            ProbeAllAvailablePorts();
                    }
                    // The pause between failed rounds is _probePause, 300 ms.
                    if (!_portFound)
                    {
                        Thread.Sleep(_probePause);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception stops the search. The message box is shown synchronously on the UI
                // thread, so this thread waits until the user closes it.
                Application.Current.Dispatcher.Invoke(new Action(() => ModernDialog.ShowMessage("Error while initializing filter.", "Error", MessageBoxButton.OK)));
            }
        }

        private void ProbeAllAvailablePorts()
        {
            if (!GlobalApplicationClass.ApplicationShuttingDown)
            {
                // Ports are tried in the order GetPortNames returns them, and the scan stops at
                // the first one that answers as a filter.
                string[] ports = SerialPort.GetPortNames();
                foreach (string port in ports)
                {
                    ProbePort(port);
                    if (_portFound)
                    {
                        // The firmware version is read again here after a successful probe;
                        // ProbePort has already read it once.
                        App.FirmwareVersion = App.GlobalFilterController.GetFilterFirmwareVersion();
                        break;
                    }
                }
                // A warning is shown on the UI thread when no controller instance exists.
                if (App.GlobalFilterController == null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => ModernDialog.ShowMessage("The filter could not be initialized.", "Warning", MessageBoxButton.OK)));
                }
            }
        }

        /// <summary>
        /// Probes the port if a filter is connected.
        /// </summary>
        /// <param name="portName">Name of the port.</param>
        private void ProbePort(object portName)
        {
            try
            {
                // A port counts as a filter when the driver opens it and reports a device type
                // above 2000. That type is then stored as the FilterTypes value.
                Trace.WriteLine(string.Format("Probing port name: {0} ",portName.ToString()));
                App.GlobalFilterController.InitializeFilterDriver(portName.ToString());
                int deviceType = App.GlobalFilterController.GetFilterDeviceType();
                if (deviceType > 2000)
                {
                    // The found port is saved so the next start tries it first.
                    GlobalApplicationClass.SetComPort(portName.ToString());
                    Trace.WriteLine(string.Format("Found the filter at port: {0} ", portName.ToString()));
                    App.PortName = portName.ToString();
                    App.FilterType = (FilterTypes)deviceType;
                    App.IsFilterInitialized = true;
                    _portFound = true;
                    // The polling loop starts only after the port and the initialized flag are
                    // set, because it reads through the same controller. A reconnect from within
                    // the running loop starts no second one.
                    if (_pollFilterDataTask == null || _pollFilterDataTask.Status != TaskStatus.Running)
                    {
                        _pollFilterDataTask = Task.Factory.StartNew(PollFilterData);
                    }
                    App.FirmwareVersion = App.GlobalFilterController.GetFilterFirmwareVersion();
                }
                else
                {
                    Trace.WriteLine(string.Format("Probing port name: {0} failed!", portName.ToString()));
                    // Every failure path clears the busy flag and the found and initialized flags,
                    // so later polling or probes are not skipped as busy.
                    App.GlobalFilterController.IsExecutingCommand = false;
                    App.IsFilterInitialized = false;
                    _portFound = false;
                }
            }
            catch (TimeoutException ex)
            {
                // A timeout is handled the same way as any other exception.
                Trace.WriteLine(string.Format("Probing port name: {0} failed with an exception: {1}!", portName.ToString(),ex));
                App.IsFilterInitialized = false;
                App.GlobalFilterController.IsExecutingCommand = false;
                _portFound = false;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Probing port name: {0} failed with an exception: {1}!", portName.ToString(), ex));
                App.GlobalFilterController.IsExecutingCommand = false;
                App.IsFilterInitialized = false;
                _portFound = false;
            }
        }

        /// <summary>
        /// All pauses are in milliseconds: 300 between search rounds, 100 between polls, and 200
        /// after errors and between pulser toggles.
        /// </summary>
        private readonly int _probePause = 300;

        private readonly int _pulsePause = 100;

        private readonly int _errorPause = 200;

        /// <summary>
        /// Polls the filter data.
        /// </summary>
        private void PollFilterData()
        {
            // Number of failed rounds that triggers a disconnect and reconnect.
            const int threshold = 20;
            // Counts failed rounds. Good readings do not lower it; it is reset only when a
            // reconnect attempt starts.
            int timeoutCount = 0;
            // Special data and settings are read once before the loop starts. Only the live filter
            // data is read on each round.
            App.SpecialFilterData = App.GlobalFilterController.GetSpecialFilterData(false);
            App.FilterSettingsData = App.GlobalFilterController.GetFilterSettingsData(false);
            while (!GlobalApplicationClass.ApplicationShuttingDown)
            {
                try
                {
                    // If another command holds the controller, the round is skipped and the loop
                    // waits a polling pause.
                    if (!App.GlobalFilterController.IsExecutingCommand)
                    {
                        App.FilterData = new FilterData();
                        Trace.WriteLine(" ################## App.GlobalFilterController.GetFilterData(); ################## ");
                        App.FilterData = App.GlobalFilterController.GetFilterData();

                        // The live values are copied into the shared ActualFilterData. Flow rate
                        // is taken from SollStep.
                        App.ActualFilterData.FlowRate = App.FilterData.SollStep;
                        App.ActualFilterData.TimeSinceLastService = App.FilterData.ActualTime;
                        App.ActualFilterData.TimeUntilNextService = App.FilterData.WartungHours;
                        App.ActualFilterData.RotorSpeed = App.FilterData.Drehzahl;
                        App.ActualFilterData.RunningHours = App.FilterData.RunTime;

                        Trace.WriteLine(string.Format("FLOW RATE: {0}", App.ActualFilterData.FlowRate));

                        // A pump-off reading skips the rest of the round, including the sleep and
                        // the reconnect check. On the tenth in a row, timeoutCount is set to 20
                        // and the throw raises it to 21 in the catch, so a reconnect follows. The
                        // counter is not reset on that path, so every further pump-off reading
                        // triggers the same reconnect until the pump reports on.
                        if (App.FilterData.PumpeOn == 0)
                        {
                            _shutdownFailureCount++;
                            if (_shutdownFailureCount >= 10)
                            {
                                timeoutCount = threshold;
                                throw new Exception("The pump is off!");
                            }
                            continue;
                        }
                        _shutdownFailureCount = 0;
                        // A good reading marks the filter initialized, which also ends any running
                        // SignalPulser loop.
                        App.IsFilterInitialized = true;
                        FilterConnected = true;
                        App.FilterMode = App.GlobalFilterController.GetOperationalMode(App.FilterData.PumpeMode);
                        #region read out change in the mode
                        // Debounce: a repeat of the same differing mode raises the counter. For
                        // example, with the previous mode A and readings B,B,B,B,B,B, the first B
                        // is only recorded and the next five B readings raise the counter to 5, so
                        // the sixth B switches the page.
                        if (App.FilterMode != _previousPumpMode)
                        {
                          
                                if (_lastRecordedPumpMode == App.FilterMode)
                                {
                                    _pumpModeCounter++;
                                }
                                _lastRecordedPumpMode = App.FilterMode;
                                if (_pumpModeCounter >= 5)
                                {
                                    // The data is read again just before the page switch so the
                                    // new page starts from current values.
                                    App.FilterData = App.GlobalFilterController.GetFilterData();
                                    SetActiveTab();
                                    _previousPumpMode = App.FilterMode;
                                    _pumpModeCounter = 0;
                                }                        
                        }
                        // Same debounce with a limit of 4: an unbroken run of a new step is
                        // accepted on its fifth reading.
                        if (App.FilterData.SollStep != _previousSollStep)
                        {
                            if (_lastRecordedSollStep == App.FilterData.SollStep)
                            {
                                _sollStepCounter++;
                            }
                            _lastRecordedSollStep = App.FilterData.SollStep;
                            if (_sollStepCounter >= 4)
                            {
                                // The data is read again and the event raised only when there are
                                // subscribers. The step baseline and counter are updated either
                                // way.
                                if (OnSollStepChanged != null)
                                {
                                    App.FilterData = App.GlobalFilterController.GetFilterData();
                                    OnSollStepChanged(null, null);
                                }
                                _previousSollStep = App.FilterData.SollStep;
                                _sollStepCounter = 0;
                            }
                        }
                        #endregion
                        // The busy flag is cleared after each completed round.
                        App.GlobalFilterController.IsExecutingCommand = false;
                        Thread.Sleep(_pulsePause);
                    }
                    else
                    {
                        Trace.WriteLine("Filter driver busy, skipping the call.");
                        Thread.Sleep(_pulsePause);
                    }
                }
                catch (Exception)
                {
                    // Any failure in the round counts toward the threshold, clears the busy flag
                    // and waits 200 ms.
                    timeoutCount++;
                    App.GlobalFilterController.IsExecutingCommand = false;
                    Thread.Sleep(_errorPause);
                }
                // The reconnect check is skipped while the controller is busy and is tried again
                // on a later round.
                if (!App.GlobalFilterController.IsExecutingCommand)
                {
                    if (timeoutCount >= threshold)
                    {
                        FilterConnected = false;
                        // Cleared so the pulser below runs until a good read sets it again.
                        App.IsFilterInitialized = false;
                        // The mode and its baseline are set to FILTERRENNT so SetActiveTab shows
                        // the connecting page and later readings are debounced against that mode.
                        App.FilterMode = PumpModes.FILTERRENNT;
                        _previousPumpMode = PumpModes.FILTERRENNT;
                        SetActiveTab();
                        // A new pulser is started only when the previous one has stopped, so two
                        // pulsers never run at once.
                        if (_filterInitializationSignalTask.Status != TaskStatus.Running)
                        {
                            _filterInitializationSignalTask = Task.Factory.StartNew(SignalPulser);
                        }

                        try
                        {
                            // The counter is reset before the attempt, so a failed reconnect needs
                            // another 20 failed rounds before the next try.
                            timeoutCount = 0;
                            App.GlobalFilterController.InitializeFilterDriver(App.PortName);
                        }
                        catch (Exception)
                        {
                            // If reopening the known port throws, a full scan of all ports is run
                            // from this thread.
                            ProbeAllAvailablePorts();
                        }
                    }
                }
                else
                {
                    Trace.WriteLine("Filter driver busy, skipping the call.");
                }
            }
        }

        /// <summary>
        /// Signals the pulser to display pulsating connection.
        /// </summary>
        private void SignalPulser()
        {
            // Flips FilterConnected every 200 ms while no filter is initialized, and stops once a
            // probe or a good reading sets App.IsFilterInitialized.
            while (!App.IsFilterInitialized)
            {
                if (!FilterConnected)
                {
                    FilterConnected = true;
                }
                else
                {
                    FilterConnected = false;
                }
                Thread.Sleep(_errorPause);
            }
        }

        /// <summary>
        /// Activates a certain tab in the main application window.
        /// </summary>
        public void SetActiveTab()
        {
            // The template becomes "<window caption> - <mode caption>" in each case that changes
            // the page.
            string title = "{0} - {1}";
            // Changing the tab into its proper source.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                switch (App.FilterMode)
                {
                        // Switch to the page of each non error-mode pump mode
                    case PumpModes.FILTERSTANDARD:
                        title = string.Format(title, Global.JaldenixControlCenter, Global.ConstantFlow);
                        FilterControlViewModel.SelectedSource =
                            new Uri("/View/ConstantFlow.xaml", UriKind.Relative);
                        break;
                    case PumpModes.FILTEREXTENDED:
                        title = string.Format(title, Global.JaldenixControlCenter, Global.ConstantFlow);
                        FilterControlViewModel.SelectedSource =
                            new Uri("/View/ConstantFlow.xaml", UriKind.Relative);
                        break;
                    case PumpModes.FILTERBIO:
                        title = string.Format(title, Global.JaldenixControlCenter, Global.BioMode);
                        FilterControlViewModel.SelectedSource =
                            new Uri("/View/BioMode.xaml", UriKind.Relative);
                        break;
                    case PumpModes.FILTERIMPULS:
                        title = string.Format(title, Global.JaldenixControlCenter, Global.PulseMode);
                        FilterControlViewModel.SelectedSource =
                            new Uri("/View/PulseMode.xaml", UriKind.Relative);
                        break;
                    case PumpModes.FILTERMANUELL:
                        title = string.Format(title, Global.JaldenixControlCenter, Global.ManualMode);
                        FilterControlViewModel.SelectedSource =
                            new Uri("/View/ManualMode.xaml", UriKind.Relative);
                        break;
                        // Switch to error mode page for rotor error
                    case PumpModes.FILTERROTORERROR:
                        // Each error case sets the error type before the shared ErrorModeViewModel
                        // is selected, so the error page opens with the right error.
                        title = string.Format(title, Global.JaldenixControlCenter, Global.RotorError);
                        ErrorModeViewModel.ErrorType = FilterErrors.Rotor;
                        FilterControlViewModel.SelectedViewModel = ErrorModeViewModel;
                        FilterControlViewModel.SelectedSource =
                            new Uri("/View/ErrorMode.xaml", UriKind.Relative);
                        break;
                        // Switch to error mode page for air-pocket error
                    case PumpModes.FILTERLUFTERROR:
                        title = string.Format(title, Global.JaldenixControlCenter, Global.AirError);
                        ErrorModeViewModel.ErrorType = FilterErrors.AirPocket;
                        FilterControlViewModel.SelectedViewModel = ErrorModeViewModel;
                        FilterControlViewModel.SelectedSource =
                            new Uri("/View/ErrorMode.xaml", UriKind.Relative);
                        break;
                        // Switch to error mode page for temperature error
                    case PumpModes.FILTERTEMPERROR:
                        title = string.Format(title, Global.JaldenixControlCenter, Global.TemperatureError);
                        ErrorModeViewModel.ErrorType = FilterErrors.Temperature;
                        FilterControlViewModel.SelectedViewModel = ErrorModeViewModel;
                        FilterControlViewModel.SelectedSource =
                            new Uri("/View/ErrorMode.xaml", UriKind.Relative);
                        break;
                        // Switch to progress page to show the user that the calibration process is taking place.
                    case PumpModes.FILTERCALIB128L:
                        // Calibration also brings the main window back to the FilterControl page
                        // before showing the calibration progress page.
                        App.MainAppWindow.ContentSource = new Uri("View/FilterControl.xaml", UriKind.Relative);
                        title = string.Format(title, Global.JaldenixControlCenter, Global.FilterCalibrating);
                        FilterControlViewModel.SelectedSource =
                            new Uri("/View/FilterCalibrating.xaml", UriKind.Relative);
                        IsCalibrating = true;
                        break;
                    case PumpModes.FILTERCALIB256L:
                        App.MainAppWindow.ContentSource = new Uri("View/FilterControl.xaml", UriKind.Relative);
                        title = string.Format(title, Global.JaldenixControlCenter, Global.FilterCalibrating);
                        FilterControlViewModel.SelectedSource =
                            new Uri("/View/FilterCalibrating.xaml", UriKind.Relative);
                        IsCalibrating = true;
                        break;
                        // Switch to error mode page for general error
                    case PumpModes.FILTERGENERELLERROR:
                        title = string.Format(title, Global.JaldenixControlCenter, Global.PumpError);
                        ErrorModeViewModel.ErrorType = FilterErrors.General;
                        FilterControlViewModel.SelectedViewModel = ErrorModeViewModel;
                        FilterControlViewModel.SelectedSource =
                            new Uri("/View/ErrorMode.xaml", UriKind.Relative);
                        break;
                        
                        // Switch to not-connected mode page
                    case PumpModes.FILTERRENNT:
                        title = string.Format(title, Global.JaldenixControlCenter, Global.TryingToConnectWithTheFilter);
                        FilterControlViewModel.SelectedSource =
                            new Uri("/View/ConnectingToFilter.xaml", UriKind.Relative);
                        break;
                        // Switch to not-connected mode page
                    case PumpModes.FILTERANLAUF:
                        title = string.Format(title, Global.JaldenixControlCenter, Global.TryingToConnectWithTheFilter);
                        FilterControlViewModel.SelectedSource =
                            new Uri("/View/ConnectingToFilter.xaml", UriKind.Relative);
                        break;
                    // do not change the active tab
                    case PumpModes.FILTERZWEIPUNKTREGELUNG:
                        break;
                    case PumpModes.FILTERNACHTMODUS:
                        break;
                    case PumpModes.FILTERWARTUNG:
                        break;
                    case PumpModes.FILTERSPEZIALERROR:
                        break;
                    // Any mode not listed above shows the constant-flow page.
                    default:
                        // always default to constant flow mode
                        title = string.Format(title, Global.JaldenixControlCenter, Global.ConstantFlow);
                        FilterControlViewModel.SelectedSource =
                            new Uri("/View/ConstantFlow.xaml", UriKind.Relative);
                        break;
                }
                IsTabActivated = true;
                Title = title;
                MainLinkGroup.DisplayName = title;
                // IsCalibrating is cleared for every mode except the two calibration modes, so it
                // lasts only as long as the filter reports calibration.
                if (App.FilterMode != PumpModes.FILTERCALIB128L && App.FilterMode != PumpModes.FILTERCALIB256L)
                {
                    IsCalibrating = false;
                }
                // Makes WPF re-evaluate the CanExecute state of its commands after the mode
                // change.
                CommandManager.InvalidateRequerySuggested();
            }));
        }

        #region Private variables

        private Uri _contentSource;

        private FilterControlViewModel _filterControlViewModel;

        private SettingsViewModel _settingsViewModel;

        private ConstantFlowViewModel _constantFlowViewModel;

        private ErrorModeViewModel _errorModeViewModel;

        private bool _filterConnected;

        private Uri _selectedSource;

        private bool _isEnabled;

        private bool _isCalibrating;

        private string _title;

        private string _version;

        private LinkGroupCollection _menuLinksGroup;

        private LinkGroup _mainLinkGroup;

        private ICommand closingCommand;

        private ICommand sourceChangingCommand;

        #endregion
    }
}
