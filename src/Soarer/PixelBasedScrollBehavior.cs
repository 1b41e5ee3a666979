/*
 * Adds an attached IsEnabled property for VirtualizingStackPanel. When the value changes, the
 * callback writes it into the panel's non-public IsPixelBased instance property through
 * reflection, so scrolling moves by pixels rather than whole items. On any other element, the
 * change is ignored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Reflection;

namespace Soarer
{
    /// <summary>
    /// VirtualizingStackPanel のスクロールをピクセルベースに
    /// </summary>
    public class PixelBasedScrollBehavior
    {
        /// <summary>
        /// The default is false, and the callback runs only on an actual change. So setting false
        /// on a panel that never had the property does nothing.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(PixelBasedScrollBehavior), new PropertyMetadata(false, IsEnabledChanged));

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        private static void IsEnabledChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender as VirtualizingStackPanel == null)
                return;
            // The property is found by name and is not public, so only reflection can set it.
            PropertyInfo p = typeof(VirtualizingStackPanel).GetProperty("IsPixelBased", BindingFlags.NonPublic | BindingFlags.Instance);
            p.SetValue(sender, e.NewValue, null);
        }
    }
}
