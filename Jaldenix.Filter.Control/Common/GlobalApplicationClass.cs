/*
 * Reads and writes the program's settings as string values under one key below HKEY_CURRENT_USER.
 * Every get and set opens that key again through RegistryHelper, which creates the key when it is
 * missing, and disposes it straight away. Missing values fall back to defaults: English for the
 * language, None for the cable, Metric for the unit system and null for the COM port. Enums are
 * stored by name, and a stored value that does not parse also falls back to its default.
 * ApplicationShuttingDown is kept only in memory.
 */
using System;
using System.Linq;
using Microsoft.Win32;

namespace Jaldenix.Filter.Common
{
    /// <summary>
    /// The program's settings, kept in the registry beside the presets: COM port, language, unit
    /// system and cable type; and the shutdown flag.
    /// </summary>
    public static class GlobalApplicationClass
    {
        public const string SettingsKeyPath = @"SOFTWARE\Jaldenix\ControlCenter";

        public static bool ApplicationShuttingDown { get; set; }

        /// <summary>
        /// Culture name of the chosen language; English until one is chosen.
        /// </summary>
        public static string ApplicationLanguageCode
        {
            get
            {
                return GetValue("Language") ?? Languages.English.GetAttribute<Languages, LanguageCodeAttribute>().LanguageCode;
            }
        }

        public static Languages GetLanguage
        {
            get
            {
                string languageCode = ApplicationLanguageCode;
                // Matches the stored culture name against each member's LanguageCode; a name that
                // matches none, such as fr-CA, gives default(Languages), which is German, the
                // first member.
                return EnumHelper.GetEnumList<Languages>()
                    .FirstOrDefault(language => language.GetAttribute<Languages, LanguageCodeAttribute>().LanguageCode == languageCode);
            }
        }

        public static void SetLanguage(string languageCode)
        {
            SetValue("Language", languageCode);
        }

        public static CableTypes GetCableType
        {
            get { return GetEnum("CableType", CableTypes.None); }
        }

        public static void SetCableType(CableTypes cableType)
        {
            SetValue("CableType", cableType.ToString());
        }

        public static UnitSystems GetUnitSystem
        {
            get { return GetEnum("UnitSystem", UnitSystems.Metric); }
        }

        public static void SetUnitSystem(UnitSystems unitSystem)
        {
            SetValue("UnitSystem", unitSystem.ToString());
        }

        public static string GetComPort
        {
            get { return GetValue("ComPort"); }
        }

        public static bool IsComPortSet()
        {
            return !string.IsNullOrEmpty(GetComPort);
        }

        public static void SetComPort(string portName)
        {
            SetValue("ComPort", portName);
        }

        private static T GetEnum<T>(string name, T defaultValue) where T : struct
        {
            T value;
            // Enum.TryParse also accepts numbers, so a stored "2" reads as UnitSystems.Custom;
            // null or unknown text gives defaultValue.
            return Enum.TryParse(GetValue(name), out value) ? value : defaultValue;
        }

        private static string GetValue(string name)
        {
            using (RegistryKey key = RegistryHelper.GetSubKey(SettingsKeyPath, false))
            {
                // A value stored under a registry type other than string reads as null here.
                return key.GetValue(name, null) as string;
            }
        }

        private static void SetValue(string name, string value)
        {
            using (RegistryKey key = RegistryHelper.GetSubKey(SettingsKeyPath, true))
            {
                key.SetValue(name, value, RegistryValueKind.String);
            }
        }
    }
}
