using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Jaldenix.Filter.Control
{
    public static class ImageHelper
    {
        /// <summary>
        /// Loads an image compiled into the program from Images, or from the named folder below it.
        /// </summary>
        public static BitmapImage GetImage(string imageName, string folder)
        {
            string path = Path.Combine("Images", folder, imageName).Replace('\\', '/');
            return new BitmapImage(new Uri("pack://application:,,,/Jaldenix.Filter.Control;component/" + path));
        }
    }
}
