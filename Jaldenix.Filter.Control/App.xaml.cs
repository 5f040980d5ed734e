using Jaldenix.Filter.Driver;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using Jaldenix.Filter.Common;
using System.ComponentModel;
using System.Diagnostics;
using FirstFloor.ModernUI.Windows.Controls;
using System.Threading.Tasks;

namespace Jaldenix.Filter.Control
{
    public partial class App : Application, INotifyPropertyChanged
    {
        private SplashWindow splashWindow;
        private MainWindow mainWindow;

        public static MainWindow MainAppWindow;
        public static MainWindowViewModel MainWindowViewModel;

        public static FilterController GlobalFilterController;

        private static bool _isFilterInitialized;
        private static object _sync = new object();
        private readonly object sync = new object();

        public static event EventHandler OnFilterInitialized;

        public static event EventHandler OnFilterUnInitialized;

        public static event EventHandler OnLanguageChanged;

        public static event EventHandler OnUnitSystemChanged;

        public static event EventHandler OnCableTypeChanged;

        public static event EventHandler OnSollStepChanged;

        public static event EventHandler OnProgramShuttingDown;

        /// <summary>
        /// is called by the template
        /// </summary>
        public App()
        {
            // The translation provider is set and the splash shown before Startup, so the splash
            // is already up during the single-instance check and the cable dialog.
            InitializeSplashWindow();
            Startup += OnStartup;
        }


        public static bool IsFilterInitialized
        {
            get { return _isFilterInitialized; }
            set
            {
                // Handlers run while _sync is held. A handler that waits on another thread that
                // also sets this property (for example through Dispatcher.Invoke) can deadlock.
                lock (_sync)
                {
                    // Events fire only on a real change, and sender and args are always null. Each
                    // change raises exactly one of the two events.
                    if (_isFilterInitialized != value)
                    {
                        _isFilterInitialized = value;

                        if (!_isFilterInitialized && OnFilterUnInitialized != null)
                            OnFilterUnInitialized(null, null);

                        if (_isFilterInitialized && OnFilterInitialized != null)
                            OnFilterInitialized(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Is called if the main Application window is in the splashscreen mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnStartup(object sender, StartupEventArgs e)
        {
            SingleInstance.Create("Jaldenix.Portal.Gui", this);
            DispatcherUnhandledException += Current_DispatcherUnhandledException;
            Dispatcher.UnhandledException += Dispatcher_UnhandledException;
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionEventHandler;
            InitializeCountriesList();

            // ShowDialog blocks the UI thread, so the main window is built only after this dialog
            // closes.
            if (GlobalApplicationClass.GetCableType == CableTypes.None)
            {
                SelectCableWindow window = new SelectCableWindow();
                window.DataContext = new SelectCableViewModel(window);
                window.ShowDialog();
            }
            // This thread only sets the culture and then waits in InitializeMainWindow. The
            // windows themselves are built on the UI thread through Dispatcher.Invoke.
            var thread = new Thread(InitializeComponents);
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public void UnhandledExceptionEventHandler(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception. In that case null is passed on, which
            // HandleUnhandledException ignores.
            HandleUnhandledException(e.ExceptionObject as Exception);
        }

        /// <summary>
        /// It handles the unhandled exceptions when it comes from the Dispatcher Thread of the UI. 
        /// It happens, when the UI is still busy while some exception happens on the same thread.
        /// </summary>
        private void Dispatcher_UnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            HandleUnhandledException(e.Exception);
            // Environment.Exit normally does not return, so this line is reached only if the exit
            // call throws.
            e.Handled = true;
        }

        private void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            HandleUnhandledException(e.Exception);
            e.Handled = true;
        }

        /// <summary>
        /// Makes it possible to handle the exceptions that happen in the UI and exits the application
        /// </summary>
        /// <param name="e"></param>
        public static void HandleUnhandledException(Exception e)
        {
            try
            {
                // Every unhandled exception is traced and ends the process with exit code 1.
                Trace.WriteLine(string.Format("Unhandled exception: {0}", e));
                Environment.Exit(1);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Is called if the view is initialized and the windows is maximize
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void mainWindow_WindowLoaded(object sender, EventArgs e)
        {
            // Initialize runs on a pool thread, so it must not touch UI objects directly. An
            // exception it throws goes to HandleUnhandledException.
            Task.Factory.StartNew(MainWindowViewModel.Initialize)
                .ContinueWith(task => HandleUnhandledException(task.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Is used to Initialize the application i.e load all the static data. The Components of MainWindow should be initialized on the 
        /// same thread(Dispatcher thread) but this is not possible because the MainWindow is initialized on the UI Thread. so to avoid UI being
        /// busy during staitc data loading the below functions initializes the components on the Dispatcher thread.
        /// </summary>
        void InitializeComponents()
        {
            // The culture is set before the window and view model exist, so they are built in the
            // chosen language.
            InitializeCurrentCulture();
            InitializeMainWindow();
        }

        /// <summary>
        /// The Splashscreen will be opened at the start of the application. This is the initial screen before the main user interface is initialized.
        /// It takes few seconds.
        /// </summary>
        private void InitializeSplashWindow()
        {
            TranslationManager.Instance.TranslationProvider =
                new ResxTranslationProvider("Jaldenix.Filter.Control.Resources.Global",
                                            System.Reflection.Assembly.GetExecutingAssembly());
            splashWindow = new SplashWindow();
            splashWindow.Show();
        }


        /// <summary>
        /// This is the main User interface window is initialized. 
        /// </summary>
        private void InitializeMainWindow()
        {
            // Invoke is synchronous: the worker thread waits until the main window is shown.
            Current.Dispatcher.Invoke(new Action(() =>
            {
                mainWindow = new MainWindow();
                mainWindow.WindowLoaded += mainWindow_WindowLoaded;
                MainWindowViewModel = new MainWindowViewModel();
                MainWindowViewModel.OnUnitSystemChanged += MainWindowViewModel_OnUnitSystemChanged;
                MainWindowViewModel.OnSollStepChanged += MainWindowViewModel_OnSollStepChanged;
                MainWindowViewModel.OnCableTypeChanged += MainWindowViewModel_OnCableTypeChanged;
                mainWindow.DataContext = MainWindowViewModel;
                MainAppWindow = mainWindow;
                // The main window is shown before the splash closes, so some window is open at
                // every step. With the default OnLastWindowClose mode, closing the splash first
                // would end the application.
                splashWindow.Hide();
                mainWindow.Show();
                splashWindow.Close();
            }));
        }

        void MainWindowViewModel_OnSollStepChanged(object sender, EventArgs e)
        {
            // Unlike the other forwarders, this passes null sender and args.
            if (OnSollStepChanged != null)
                OnSollStepChanged(null, null);
        }

        public static void InitializeCurrentCulture()
        {
            // ApplicationLanguageCode must be a valid culture name, or this throws on the worker
            // thread, outside the dispatcher handlers.
            var language = new CultureInfo(GlobalApplicationClass.ApplicationLanguageCode);
            Jaldenix.Filter.Control.Resources.Global.Culture = language;
            // The default culture of every thread that sets none itself, the UI thread included.
            CultureInfo.DefaultThreadCurrentCulture = language;
            CultureInfo.DefaultThreadCurrentUICulture = language;
            // Metadata for a type can be overridden only once per process, so a second call to
            // this method throws.
            FrameworkElement.LanguageProperty.OverrideMetadata(
                            typeof(FrameworkElement),
                            new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentUICulture.IetfLanguageTag)));

            Current.Dispatcher.Invoke(new Action(() =>
            {
                TranslationManager.Instance.CurrentLanguage = language;
                // Each call adds another handler, so OnLanguageChanged would then fire once per
                // call.
                TranslationManager.Instance.LanguageChanged += Instance_LanguageChanged;
            }));
        }

        static void Instance_LanguageChanged(object sender, EventArgs e)
        {
            if (OnLanguageChanged != null)
                OnLanguageChanged(sender, EventArgs.Empty);
        }

        void MainWindowViewModel_OnUnitSystemChanged(object sender, EventArgs e)
        {
            if (OnUnitSystemChanged != null)
                OnUnitSystemChanged(sender, EventArgs.Empty);
        }

        void MainWindowViewModel_OnCableTypeChanged(object sender, EventArgs e)
        {
            if (OnCableTypeChanged != null)
                OnCableTypeChanged(sender, EventArgs.Empty);
        }

        /// <summary>
        /// The Global list of the countries with all the required information
        /// </summary>
        private void InitializeCountriesList()
        {
            Func<string, System.Windows.Media.Imaging.BitmapImage> getFlagImage =
                (imageName) =>
                {
                    // Flags are loaded as "<Alpha2IsoCode>.png" from the "Countries" folder.
                    return ImageHelper.GetImage(imageName + ".png", "Countries");
                };

            // The list is rebuilt on every startup, and the order of the Add calls is the display
            // order.
            CountriesList = new List<Country>();
            CountriesList.Add(new Country()
            {
                CountryName = "German",
                CountryFlagImageName = EnumHelper.GetAttribute<Languages, CountryAlpha2IsoCodeAttribute>(Languages.German).Alpha2IsoCode,
                CountryLocale = EnumHelper.GetAttribute<Languages, LanguageCodeAttribute>(Languages.German).LanguageCode
            });
            CountriesList.Add(new Country()
            {
                CountryName = "English",
                CountryFlagImageName = EnumHelper.GetAttribute<Languages, CountryAlpha2IsoCodeAttribute>(Languages.English).Alpha2IsoCode,
                CountryLocale = EnumHelper.GetAttribute<Languages, LanguageCodeAttribute>(Languages.English).LanguageCode
            });
            CountriesList.Add(new Country()
            {
                CountryName = "Italian",
                CountryFlagImageName = EnumHelper.GetAttribute<Languages, CountryAlpha2IsoCodeAttribute>(Languages.Italian).Alpha2IsoCode,
                CountryLocale = EnumHelper.GetAttribute<Languages, LanguageCodeAttribute>(Languages.Italian).LanguageCode
            });
            CountriesList.Add(new Country()
            {
                CountryName = "Spanish",
                CountryFlagImageName = EnumHelper.GetAttribute<Languages, CountryAlpha2IsoCodeAttribute>(Languages.Spanish).Alpha2IsoCode,
                CountryLocale = EnumHelper.GetAttribute<Languages, LanguageCodeAttribute>(Languages.Spanish).LanguageCode
            });
            CountriesList.Add(new Country()
            {
                CountryName = "French",
                CountryFlagImageName = EnumHelper.GetAttribute<Languages, CountryAlpha2IsoCodeAttribute>(Languages.French).Alpha2IsoCode,
                CountryLocale = EnumHelper.GetAttribute<Languages, LanguageCodeAttribute>(Languages.French).LanguageCode
            });
            CountriesList.Add(new Country()
            {
                CountryName = "Japaneese",
                CountryFlagImageName = EnumHelper.GetAttribute<Languages, CountryAlpha2IsoCodeAttribute>(Languages.Japanese).Alpha2IsoCode,
                CountryLocale = EnumHelper.GetAttribute<Languages, LanguageCodeAttribute>(Languages.Japanese).LanguageCode
            });

            //PreLoad the country flags
            foreach (Country country in CountriesList)
            {
                // The func is assigned before CountryFlag is read on the next line, which is what
                // loads the flag now.
                country.GetImageFromResourceFunc = getFlagImage;
                var flag = country.CountryFlag;
            }
        }
        public static List<Country> CountriesList { get; set; }

        internal static void ShutDown()
        {
            // The flag is set before the handlers run so they can see it.
            GlobalApplicationClass.ApplicationShuttingDown = true;
            try
            {
                if (OnProgramShuttingDown != null)
                    OnProgramShuttingDown(null, null);
            }
            catch (Exception ex)
            {
                // A failing handler does not keep the application running.
                Trace.WriteLine(string.Format("Shutdown handler failed: {0}", ex));
            }
            // Both shutdown calls run on the UI thread, whichever thread called this.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Application.Current.Dispatcher.InvokeShutdown();
                Application.Current.Shutdown();
            }));
        }

        #region Filter Parameters

        public static FilterTypes FilterType;
        public static FilterData FilterData;
        public static FilterSettingsData FilterSettingsData;
        public static SpecialData SpecialFilterData;
        public static String PortName;
        public static ActualFilterData ActualFilterData;
        public static String FirmwareVersion;
        private bool _isBusy;
        public static PumpModes FilterMode;

        #endregion

        #region INotifyPropertyChanged Members
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                // This is raised even when the value did not change.
                OnPropertyChanged("IsBusy");
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                PropertyChanged(this, e);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion




    }
}
