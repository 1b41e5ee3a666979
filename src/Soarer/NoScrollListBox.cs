/*
 * A ListBox that, on preview mouse wheel, moves the nearest ancestor ScrollViewer by the wheel
 * delta instead of scrolling itself. For example, one notch up (delta 120) lowers that viewer's
 * offset by 120.
 */
using System.Windows.Controls;

namespace Soarer
{
    /// <summary>
    /// スクロールしない ListBox
    /// </summary>
    public class NoScrollListBox : ListBox
    {
        protected override void OnPreviewMouseWheel(System.Windows.Input.MouseWheelEventArgs e)
        {
            // 親のスクロール位置をいじることでスクロールを実現
            ScrollViewer viewer = ApplicationHelper.FindAncestor<ScrollViewer>(this);
            viewer.ScrollToVerticalOffset(viewer.VerticalOffset - e.Delta);
        }
    }
}
