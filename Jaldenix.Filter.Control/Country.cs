using System;
using System.Windows.Media.Imaging;

namespace Jaldenix.Filter.Control
{
    /// <summary>
    /// A language that the program offers, with its flag.
    /// </summary>
    public class Country
    {
        private BitmapImage _countryFlag;

        public string CountryName { get; set; }

        public string CountryFlagImageName { get; set; }

        public string CountryLocale { get; set; }

        public Func<string, BitmapImage> GetImageFromResourceFunc { get; set; }

        /// <summary>
        /// Loaded through GetImageFromResourceFunc on first read.
        /// </summary>
        public BitmapImage CountryFlag
        {
            get { return _countryFlag ?? (_countryFlag = GetImageFromResourceFunc(CountryFlagImageName)); }
        }
    }
}
