/*
 * Button with a bindable bool IsActive dependency property, false by default, that styles or
 * triggers can read; the class itself never acts on it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Soarer
{
    public class AeroToolBarButton : Button
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(AeroToolBarButton), new UIPropertyMetadata(false));

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }
    }
}
