/*
 * Loads files from the Resources folder of the Soarer assembly through pack URIs, returning null
 * whenever building the URI or reading the resource throws.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Soarer
{
    public static class ResourceHelper
    {
        public static BitmapImage GetResource(string path)
        {
            try
            {
                return new BitmapImage(new Uri("pack://application:,,,/Soarer;component/Resources/" + path));
            }
            catch
            {
            }

            return null;
        }

        public static Stream GetResourceStream(string path)
        {
            try
            {
                // A missing resource also ends in null, because the exception from reading Stream
                // is caught; the caller gets the open stream and must close it.
                return Application.GetResourceStream(new Uri("pack://application:,,,/Soarer;component/Resources/" + path)).Stream;
            }
            catch
            {
            }

            return null;
        }
    }
}
