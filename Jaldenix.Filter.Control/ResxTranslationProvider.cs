using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Jaldenix.Filter.Control
{
    /// <summary>
    /// Translates keys from the compiled .resx resources into the translation manager's current
    /// language.
    /// </summary>
    public class ResxTranslationProvider : ITranslationProvider
    {
        private readonly ResourceManager _resourceManager;

        public ResxTranslationProvider(string baseName, Assembly assembly)
        {
            _resourceManager = new ResourceManager(baseName, assembly);
        }

        public object Translate(string key)
        {
            return _resourceManager.GetString(key, TranslationManager.Instance.CurrentLanguage);
        }

        /// <summary>
        /// The cultures that have resources of their own.
        /// </summary>
        public IEnumerable<CultureInfo> Languages
        {
            get
            {
                return CultureInfo.GetCultures(CultureTypes.AllCultures)
                    .Where(culture => !culture.Equals(CultureInfo.InvariantCulture) &&
                        _resourceManager.GetResourceSet(culture, true, false) != null);
            }
        }
    }
}
