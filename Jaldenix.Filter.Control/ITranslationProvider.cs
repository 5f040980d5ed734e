/*
 * Contract for a translation source: looks up a value by key and lists supported cultures.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Jaldenix.Filter.Control
{
    public interface ITranslationProvider
    {
        object Translate(String key);
        IEnumerable<CultureInfo> Languages
        {
            get;
        }
    }
}
