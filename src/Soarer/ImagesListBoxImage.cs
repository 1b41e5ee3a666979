/*
 * Pairs a WPF image source with its path string for display.
 */
using System;

namespace Soarer
{
    public class ImagesListBoxImage
    {
        public System.Windows.Media.ImageSource Source { get; set; }
        public String Path { get; set; }
    }
}
