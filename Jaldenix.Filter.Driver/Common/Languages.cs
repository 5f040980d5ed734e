using System;

namespace Jaldenix.Filter.Common
{
    /// <summary>
    /// Languages of the program; each names its culture and the image of its flag.
    /// </summary>
    public enum Languages
    {
        [LanguageCode("de-DE"), CountryAlpha2IsoCode("DE")]
        German,
        [LanguageCode("en-GB"), CountryAlpha2IsoCode("GB")]
        English,
        [LanguageCode("it-IT"), CountryAlpha2IsoCode("IT")]
        Italian,
        [LanguageCode("es-ES"), CountryAlpha2IsoCode("ES")]
        Spanish,
        [LanguageCode("fr-FR"), CountryAlpha2IsoCode("FR")]
        French,
        [LanguageCode("ja-JP"), CountryAlpha2IsoCode("JP")]
        Japanese
    }

    /// <summary>
    /// Culture name of a language, such as de-DE.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LanguageCodeAttribute : Attribute
    {
        public LanguageCodeAttribute(string languageCode)
        {
            LanguageCode = languageCode;
        }

        public string LanguageCode { get; private set; }
    }

    /// <summary>
    /// Two-letter ISO code of a language's country, the name of its flag image.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CountryAlpha2IsoCodeAttribute : Attribute
    {
        public CountryAlpha2IsoCodeAttribute(string alpha2IsoCode)
        {
            Alpha2IsoCode = alpha2IsoCode;
        }

        public string Alpha2IsoCode { get; private set; }
    }
}
