/*
 * TextBlock whose inlines can be supplied through a bindable Content property. When a new,
 * non-empty InlineCollection arrives, its inlines replace the block's current ones.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Soarer
{
    public class BindableTextBlock : TextBlock
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(InlineCollection), typeof(BindableTextBlock), new UIPropertyMetadata(null, OnPropertyChanged));

        public static void OnPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = sender as BindableTextBlock;
            var inlines = e.NewValue as InlineCollection;
            // A null or empty new value leaves the inlines already shown unchanged.
            if (inlines != null && inlines.FirstInline != null)
            {
                // The inlines are snapshotted into a list before Clear and AddRange, so the set to
                // add is fixed before this block's collection changes.
                var items = new List<Inline>(inlines);
                textBlock.Inlines.Clear();
                textBlock.Inlines.AddRange(items);
            }
        }

        public InlineCollection Content
        {
            get { return (InlineCollection)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
    }
}
