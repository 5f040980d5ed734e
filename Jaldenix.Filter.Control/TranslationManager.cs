using System;
using System.Globalization;
using System.Threading;

namespace Jaldenix.Filter.Control
{
    /// <summary>
    /// Holds the current language, which Global's texts follow too, and translates resource keys
    /// into it through the translation provider.
    /// </summary>
    public class TranslationManager
    {
        private static readonly TranslationManager instance = new TranslationManager();
        private CultureInfo _currentLanguage = Thread.CurrentThread.CurrentUICulture;

        public event EventHandler LanguageChanged;

        public static TranslationManager Instance
        {
            get { return instance; }
        }

        public ITranslationProvider TranslationProvider { get; set; }

        public CultureInfo CurrentLanguage
        {
            get { return _currentLanguage; }
            set
            {
                if (!value.Equals(_currentLanguage))
                {
                    _currentLanguage = value;
                    Thread.CurrentThread.CurrentUICulture = value;
                    Resources.Global.Culture = value;
                    if (LanguageChanged != null)
                    {
                        LanguageChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// The text of the key in the current language, or the key marked as missing.
        /// </summary>
        public object Translate(string key)
        {
            object translation = TranslationProvider == null ? null : TranslationProvider.Translate(key);
            return translation ?? string.Format("!{0}!", key);
        }
    }
}
