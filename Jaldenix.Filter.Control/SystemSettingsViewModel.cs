using Jaldenix.Filter.Common;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using FirstFloor.ModernUI.Presentation;
using Microsoft.Win32;

namespace Jaldenix.Filter.Control
{
    /// <summary>
    /// Systemsetings ViewModelClass
    /// </summary>
    public class SystemSettingsViewModel : ViewModelBase, IViewModelBase
    {
        #region Fields

        /// <summary>
        /// Backing field for SelectedCountry
        /// </summary>
        private Country _selectedCountry;
        /// <summary>
        /// Backing field for SelectedCable
        /// </summary>
        private CableTypes _selectedCableType;
        /// <summary>
        /// Backing field for SelectedUnitSystem
        /// </summary>
        private UnitSystems _selectedUnitSystem;

        private ICommand _selectCableCommand;
        private ICommand _selectUnitSystemCommand;
        private ICommand _saveCommand;

        /// <summary>
        /// The previous values hold the last saved state. CanSave compares against them, and Save
        /// refreshes them once the changes are applied.
        /// </summary>
        private CableTypes _previousCableType;
        private Country _previousCountry;
        private UnitSystems _previousUnitSystem;

        #endregion

        #region Events
        /// <summary>
        /// OnUnitSystemChanged Event
        /// </summary>
        public event EventHandler OnUnitSystemChanged;

        /// <summary>
        /// OnCableTypeChanged Event
        /// </summary>
        public event EventHandler OnCableTypeChanged;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public SystemSettingsViewModel()
        {
            Languages language = GlobalApplicationClass.GetLanguage;
            // FirstOrDefault returns null when no country's locale matches the language code, so
            // SelectedCountry can start out as null.
            this.SelectedCountry = App.CountriesList.Where(c => c.CountryLocale == language.GetAttribute<Languages, LanguageCodeAttribute>().LanguageCode).FirstOrDefault();
            // Each snapshot is taken after its setter runs, so a new view model starts with
            // nothing to save.
            _previousCountry = SelectedCountry;

            this.SelectedCableType = GlobalApplicationClass.GetCableType;
            this._previousCableType = SelectedCableType;

            this.SelectedUnitSystem = GlobalApplicationClass.GetUnitSystem;
            this._previousUnitSystem = SelectedUnitSystem;
        }
        #endregion

        #region public Properties

        /// <summary>
        /// SelectedCountry Property setter an getter
        /// </summary>
        public Country SelectedCountry
        {
            get
            {
                return _selectedCountry;
            }

            set
            {
                _selectedCountry = value;
                base.OnPropertyChanged(() => this.SelectedCountry);
            }
        }

        /// <summary>
        /// SelectedCable Property setter an getter
        /// </summary>
        public CableTypes SelectedCableType
        {
            get
            {
                return _selectedCableType;
            }

            set
            {
                _selectedCableType = value;
                base.OnPropertyChanged(() => this.SelectedCableType);
            }
        }

        /// <summary>
        /// SelectedUnitSystem Property setter an getter
        /// </summary>
        public UnitSystems SelectedUnitSystem
        {
            get
            {
                return _selectedUnitSystem;
            }

            set
            {
                _selectedUnitSystem = value;
                base.OnPropertyChanged(() => this.SelectedUnitSystem);
            }
        }

        /// <summary>
        /// Languages collection view
        /// </summary>
        public ICollectionView Languages
        {
            get;
            private set;
        }
        #endregion

        #region public Commands
        /// <summary>
        /// SelectCableCommand Command for corresponding Cable (Bound with ComboBoxItemParameter)
        /// </summary>
        public ICommand SelectCableCommand
        {
            get
            {
                // The command is created on first access and reused. It can execute only when a
                // parameter is supplied.
                return _selectCableCommand ??
                  (_selectCableCommand = new RelayCommand(
                                         a => SelectCable(a),
                                         b => b != null
                                         ));
            }
        }

        /// <summary>
        /// Method to select a new Cable when user selects a different Cable within the hamburger menu.
        /// </summary>
        /// <param name="parameter">TextBlock that represents the appropriate Cable</param>
        private void SelectCable(object parameter)
        {
            // The parameter's text is compared with the enum names. Any text other than
            // JaldenixCable or UsbCable selects Smartboard.
            string cableType = parameter.ToString();
            if (cableType == CableTypes.JaldenixCable.ToString())
            {
                SelectedCableType = CableTypes.JaldenixCable;
            }
            else if (cableType == CableTypes.UsbCable.ToString())
            {
                SelectedCableType = CableTypes.UsbCable;
            }
            else
            {
                SelectedCableType = CableTypes.Smartboard;
            }

        }


        /// <summary>
        /// SelectUnitSystemCommand Command for corresponding Unit System (Bound with ComboBoxItemParameter)
        /// </summary>
        public ICommand SelectUnitSystemCommand
        {
            get
            {
                return _selectUnitSystemCommand ??
                  (_selectUnitSystemCommand = new RelayCommand(
                                         a => SelectUnitSystem(a),
                                         b => b != null
                                         ));
            }
        }


        /// <summary>
        /// Method to select a new unit system when user selects a different unit system within the hamburger menu.
        /// </summary>
        /// <param name="parameter">TextBlock that represents the appropriate unit system</param>
        private void SelectUnitSystem(object parameter)
        {
            // Any text other than Metric or Imperial selects Custom.
            string unitSystem = parameter.ToString();
            if (unitSystem == UnitSystems.Metric.ToString())
            {
                SelectedUnitSystem = UnitSystems.Metric;
            }
            else if (unitSystem == UnitSystems.Imperial.ToString())
            {
                SelectedUnitSystem = UnitSystems.Imperial;
            }
            else
            {
                SelectedUnitSystem = UnitSystems.Custom;
            }

        }
        /// <summary>
        /// Save Command.
        /// </summary>
        /// <returns>Readonly ICommand</returns>
        public ICommand SaveCommand
        {
            get
            {
                return _saveCommand ??
                  (_saveCommand = new RelayCommand(
                                         a => Save(),
                                         b => CanSave()
                                         ));
            }
        }

        /// <summary>
        /// Returns the Save Command permission status
        /// </summary>
        /// <returns></returns>
        private bool CanSave()
        {
            // Save is enabled only while at least one selection differs from its saved value.
            // Countries are compared with the != operator on Country.
            return SelectedCableType != this._previousCableType ||
                SelectedUnitSystem != this._previousUnitSystem ||
                SelectedCountry != this._previousCountry;
        }
        #endregion


        #region public Methods
        /// <summary>
        /// Method to save the chnaged systemsettings
        /// </summary>
        private void Save()
        {
            //Localization
            if (SelectedCountry != this._previousCountry)
            {
                // The language is stored first and then the translation culture is switched to the
                // same locale.
                GlobalApplicationClass.SetLanguage(SelectedCountry.CountryLocale);
                TranslationManager.Instance.CurrentLanguage = new CultureInfo(SelectedCountry.CountryLocale);

                // Link display names are plain strings assigned here, so they have to be
                // translated again after the culture changes.
                foreach (Link link in App.MainWindowViewModel.MainLinkGroup.Links)
                    link.DisplayName = TranslationManager.Instance.TranslationProvider.Translate(link.ResourceCode).ToString();
            }


            //Unit System
            if (SelectedUnitSystem != this._previousUnitSystem)
            {
                GlobalApplicationClass.SetUnitSystem(SelectedUnitSystem);

                // The sender is the new UnitSystems value, not this view model, so handlers read
                // the new value from sender.
                if (OnUnitSystemChanged != null)
                    OnUnitSystemChanged(SelectedUnitSystem, EventArgs.Empty);
            }

            //Cable Type
            if (SelectedCableType != this._previousCableType)
            {
                GlobalApplicationClass.SetCableType(SelectedCableType);
                // As with the unit system, the sender is the new CableTypes value.
                if (OnCableTypeChanged != null)
                    OnCableTypeChanged(SelectedCableType, EventArgs.Empty);
            }

            // The snapshots are updated only after all handlers have run, so CanSave stays false
            // until the user changes something again.
            this._previousCableType = SelectedCableType;
            this._previousUnitSystem = SelectedUnitSystem;
            this._previousCountry = SelectedCountry;
        }
        #endregion
    }
}
