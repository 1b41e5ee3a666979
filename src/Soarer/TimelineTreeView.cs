/*
 * A TreeView for timelines that exposes the ScrollViewer from its template and a
 * VerticalScrollOffset property. The getter reads the live offset from the ScrollViewer. The
 * setter stores the value and scrolls at once, and the change callback also scrolls later through
 * the dispatcher, so a value set by binding is applied too. The Type, IsActionHidden and Settings
 * properties hold per-timeline options for other code to read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace Soarer
{
    public class TimelineTreeView : TreeView
    {
        private ScrollViewer _scrollViewer;
        /// <summary>
        /// The ScrollViewer is found lazily and cached once found. Before the template has produced
        /// visual children it returns null, and the lookup is tried again on the next access.
        /// </summary>
        public ScrollViewer ScrollViewer
        {
            get
            {
                if (_scrollViewer == null && VisualTreeHelper.GetChildrenCount(this) > 0)
                {
                    // TreeViewのChildrenはBorder型。そのBorderの最初の要素がScrollViewer
                    Border border = VisualTreeHelper.GetChild(this, 0) as Border;
                    if (VisualTreeHelper.GetChildrenCount(border) > 0)
                    {
                        _scrollViewer = VisualTreeHelper.GetChild(border, 0) as ScrollViewer;
                    }
                }
                return _scrollViewer;
            }
        }

        public enum TimelineType
        {
            None, Timeline, Activity
        }
        public TimelineType Type
        {
            get;
            set;
        }

        public static readonly DependencyProperty IsActionHiddenProperty = DependencyProperty.Register("IsActionHidden", typeof(bool), typeof(TimelineTreeView), new UIPropertyMetadata(false));

        public bool IsActionHidden
        {
            get { return (bool)GetValue(IsActionHiddenProperty); }
            set { SetValue(IsActionHiddenProperty, value); }
        }

        public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register("Settings", typeof(Settings.Settings), typeof(TimelineTreeView), new UIPropertyMetadata(null));

        public Settings.Settings Settings
        {
            get { return (Settings.Settings)GetValue(SettingsProperty); }
            set { SetValue(SettingsProperty, value); }
        }

        /// <summary>
        /// The CLR getter returns the live ScrollViewer offset, not the stored value. Reading
        /// through GetValue or a binding gives the last value set, which goes stale once the user
        /// scrolls.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollOffsetProperty = DependencyProperty.Register("VerticalScrollOffset", typeof(double), typeof(TimelineTreeView), new UIPropertyMetadata(0.0, OnVerticalOffsetChanged));

        private static void OnVerticalOffsetChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            TimelineTreeView treeView = target as TimelineTreeView;
            if (treeView == null) return;

            // The scroll is queued on the dispatcher, and ScrollViewer is looked up only when it
            // runs. If ScrollViewer is still null at that point, the change is dropped.
            treeView.Dispatcher.BeginInvoke(
                 new Action(() =>
                 {
                     if (treeView.ScrollViewer != null)
                     {
                         treeView.ScrollViewer.ScrollToVerticalOffset((double)e.NewValue);
                     }
                 }));
        }

        public double VerticalScrollOffset
        {
            get
            {
                if (ScrollViewer != null)
                {
                    return ScrollViewer.VerticalOffset;
                }

                // With no ScrollViewer yet, the offset is reported as 0.
                return 0d;
            }

            set
            {
                SetValue(VerticalScrollOffsetProperty, value);
                // An unchanged stored value raises no change callback, so the ScrollViewer is
                // moved here too.
                if (ScrollViewer != null)
                {
                    ScrollViewer.ScrollToVerticalOffset(value);
                }
            }
        }
    }
}
