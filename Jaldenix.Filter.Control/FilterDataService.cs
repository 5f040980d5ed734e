using System;
using System.Threading;

using Microsoft.Win32;
using Jaldenix.Filter.Common;
using Jaldenix.Filter.Driver;

namespace Jaldenix.Filter.Control
{
	/// <summary>
	/// This class supports loading and saving filter data.
	/// </summary>
	public class FilterDataService
	{
		/// <summary>
		/// This method retrieves filter settings and filter data.
		/// </summary>
		public static void GetFilterSettingsData()
		{
			// The flag stays set across both reads and any retries, and it is cleared only after
			// the last request.
			App.GlobalFilterController.IsExecutingCommand = true;

			App.SpecialFilterData = App.GlobalFilterController.GetSpecialFilterData(false);
			App.FilterSettingsData = App.GlobalFilterController.GetFilterSettingsData(false);

			//
			// Request special filter data multiple times 
			// if something went wrong previously.
			//
			if (App.SpecialFilterData.StartHour == 0 && App.SpecialFilterData.StartMinute == 0)
			{
				// A start time of 00:00 counts as a failed read. Up to five more requests are made
				// with true, each followed by a 200 ms pause, so a reading that stays at 00:00
				// adds five pauses, about 1 s in total.
				for (int attempt = 1; attempt <= 5; attempt++)
				{
					App.SpecialFilterData = App.GlobalFilterController.GetSpecialFilterData(true);

					// Any nonzero hour or minute counts as a good read and ends the retries early.
					if (App.SpecialFilterData.StartHour != 0 || App.SpecialFilterData.StartMinute != 0)
					{
						break;
					}

					Thread.Sleep(200);
				}
			}

			App.GlobalFilterController.IsExecutingCommand = false;
		}

		/// <summary>
		/// This method retrieves a user filter setting by the given slot number from the registry.
		/// </summary>
		/// <param name="slotNumber">the slot number</param>
		/// <returns>the requested filter settings</returns>
		public static UserFilterSettings GetUserFilterSettings(int slotNumber)
		{
			// get key subpath of the user filter settings
			string keySubPath = string.Format(@"{0}\UserFilterSettings{1}", GlobalApplicationClass.SettingsKeyPath, slotNumber);

			// get subkey with given path of the user filter settings
			RegistryKey userFilterSettingsSubKey = RegistryHelper.GetSubKey(keySubPath, true);

            // Check if the subkey is there
            if (userFilterSettingsSubKey.GetValue("Name", null) == null)
            {
                // A slot with no Name value is treated as empty, and callers get null instead of
                // settings.
                userFilterSettingsSubKey.Close();
                return null;
            }

            // Initialise a new UserFilterSettings instance
            UserFilterSettings userFilterSettings = new UserFilterSettings();

			// Get the saved values from the registry to the UserFilterSettings instance.
			userFilterSettings.Name = (string)userFilterSettingsSubKey.GetValue("Name", null);

			// FilterMode must be present and hold a PumpModes name or number. Otherwise ToString
			// or Enum.Parse throws.
			string filterMode = userFilterSettingsSubKey.GetValue("FilterMode", null).ToString();
			userFilterSettings.FilterMode = (PumpModes)Enum.Parse(typeof(PumpModes), filterMode);

			// The values are read as strings. A missing or non-numeric value becomes -1, so a
			// stored 0 stays distinct from an absent one.
			userFilterSettings.ConstantFlow = ConvertToInt((string)userFilterSettingsSubKey.GetValue("ConstantFlow", null));
			userFilterSettings.FlowRateDay = ConvertToInt((string)userFilterSettingsSubKey.GetValue("FlowRateDay", null));
			userFilterSettings.FlowRateNight = ConvertToInt((string)userFilterSettingsSubKey.GetValue("FlowRateNight", null));
			userFilterSettings.StartHour = ConvertToInt((string)userFilterSettingsSubKey.GetValue("StartHour", null));
			userFilterSettings.StartMinute = ConvertToInt((string)userFilterSettingsSubKey.GetValue("StartMinute", null));
			userFilterSettings.FlowRateHigh = ConvertToInt((string)userFilterSettingsSubKey.GetValue("FlowRateHigh", null));
			userFilterSettings.FlowRateLow = ConvertToInt((string)userFilterSettingsSubKey.GetValue("FlowRateLow", null));
			userFilterSettings.HighDuration = ConvertToInt((string)userFilterSettingsSubKey.GetValue("HighDuration", null));
			userFilterSettings.LowDuration = ConvertToInt((string)userFilterSettingsSubKey.GetValue("LowDuration", null));
			userFilterSettingsSubKey.Close();

			return userFilterSettings;
		}

        /// <summary>
        /// This method stores a user filter setting by the given slot number to the registry.
        /// </summary>
        /// <param name="slotNumber">the slot number</param>
        /// <param name="userFilterSettings">the XFLOW user filter settings</param>
        public static void SetUserFilterSettings(int slotNumber, UserFilterSettings userFilterSettings)
        {
            // This uses the same path as GetUserFilterSettings, so slot 3 maps to
            // SOFTWARE\Jaldenix\ControlCenter\UserFilterSettings3.
            string keySubPath = string.Format(@"{0}\UserFilterSettings{1}", GlobalApplicationClass.SettingsKeyPath, slotNumber);
            RegistryKey userFilterSettingsSubKey = RegistryHelper.GetSubKey(keySubPath, true);

            // Store the user's given name in the registry. 
            // If the user left it emtpy store the default name in the registry.
            if (userFilterSettings.Name != null)
            {
                userFilterSettingsSubKey.SetValue("Name", userFilterSettings.Name, RegistryValueKind.String);
            }
            else
            {
                // A null name is replaced by the filter mode's text, so the slot still counts as
                // occupied on load. An empty name is not null and is stored as it is.
                userFilterSettingsSubKey.SetValue("Name", userFilterSettings.FilterMode, RegistryValueKind.String);
            }

            // Every value is written as a string, because GetUserFilterSettings casts each one to
            // string before parsing.
            userFilterSettingsSubKey.SetValue("FilterMode", userFilterSettings.FilterMode, RegistryValueKind.String);
            userFilterSettingsSubKey.SetValue("ConstantFlow", userFilterSettings.ConstantFlow, RegistryValueKind.String);
            userFilterSettingsSubKey.SetValue("FlowRateDay", userFilterSettings.FlowRateDay, RegistryValueKind.String);
            userFilterSettingsSubKey.SetValue("FlowRateNight", userFilterSettings.FlowRateNight, RegistryValueKind.String);
            userFilterSettingsSubKey.SetValue("StartHour", userFilterSettings.StartHour, RegistryValueKind.String);
            userFilterSettingsSubKey.SetValue("StartMinute", userFilterSettings.StartMinute, RegistryValueKind.String);
            userFilterSettingsSubKey.SetValue("FlowRateHigh", userFilterSettings.FlowRateHigh, RegistryValueKind.String);
            userFilterSettingsSubKey.SetValue("FlowRateLow", userFilterSettings.FlowRateLow, RegistryValueKind.String);
            userFilterSettingsSubKey.SetValue("HighDuration", userFilterSettings.HighDuration, RegistryValueKind.String);
            userFilterSettingsSubKey.SetValue("LowDuration", userFilterSettings.LowDuration, RegistryValueKind.String);
            userFilterSettingsSubKey.Close();
        }

        /// <summary>
        /// Formats the flow rate in the given unit system.
        /// 
        /// PRE: none.
        /// POST: none.
        /// </summary>
        /// <param name="value">value</param>
        /// <returns>formatted string</returns>
        public static string FormatFlowRate(float value)
        {
            string text = string.Empty;

            if (GlobalApplicationClass.GetUnitSystem == UnitSystems.Metric)
            {
                // The cast truncates toward zero without converting units, so 12.9 shows as "12
                // l/h", or as "12 gal/h" under Imperial.
                text = string.Format("{0} l/h", (int)value);
            }
            else if (GlobalApplicationClass.GetUnitSystem == UnitSystems.Imperial)
            {
                text = string.Format("{0} gal/h", (int)value);
            }

            // Any other unit system, such as Custom, gets an empty string.
            return text;
        }

		/// <summary>
		/// Converts the given string to an integer.
		/// </summary>
		/// <param name="input">integer as string</param>
		/// <returns>converted integer</returns>
		private static int ConvertToInt(string input)
		{
			int output = 0;

			if (Int32.TryParse(input, out output))
			{
				return output;
			}

			// Null, empty or non-numeric input returns -1 rather than 0.
			return -1;
		}
	}
}
