/*
 * Lets the user reorder accounts in the list box by dragging, but only while CanSort is true. A
 * left-button press records which item was pressed and where the cursor sits inside it. If the
 * cursor then moves past the system drag threshold on that same item, a modal drag starts and a
 * half-transparent ghost of the item is added to the list box's adorner layer. QueryContinueDrag
 * moves the ghost with the cursor, and the drop handler works out the target slot and moves the
 * account in the bound collection. DoDragDrop blocks, so the cleanup after it runs only once the
 * drag has ended.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Soarer
{
    public partial class AccountControl
    {
        #region members

        /// <summary>
        /// Every handler returns at once when this is false, so pressing, dragging and dropping
        /// then have no effect.
        /// </summary>
        public bool CanSort;
        private ListBoxItem DragItem;
        /// <summary>
        /// Cursor offset inside the pressed item; it serves both for the drag-threshold test and as
        /// the anchor handed to the ghost.
        /// </summary>
        private Point DragStartPosition;
        /// <summary>
        /// Non-null only while a drag is running; it stops a second drag from starting and lets
        /// QueryContinueDrag skip work when no drag is running.
        /// </summary>
        private DragAdorner DragGhost;

        #endregion members

        #region constructors

        public AccountControl()
        {
            this.InitializeComponent();
        }

        #endregion constructors

        #region event handlers

        private void ListBoxItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (CanSort == false)
                return;

            DragItem = sender as ListBoxItem;
            DragStartPosition = e.GetPosition(DragItem);
        }

        private void ListBoxItem_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (CanSort == false)
                return;

            var listBoxItem = sender as ListBoxItem;
            // Requiring DragItem == listBoxItem means a drag starts only from the item where the
            // press began, not from an item the cursor merely passes over.
            if (e.LeftButton == MouseButtonState.Pressed && DragGhost == null && DragItem == listBoxItem)
            {
                var position = e.GetPosition(listBoxItem);
                if (Math.Abs(position.X - DragStartPosition.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(position.Y - DragStartPosition.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    // Drops are accepted only for the length of this drag; AllowDrop is turned off
                    // again once DoDragDrop returns.
                    this.ListBox.AllowDrop = true;
                    var adornerLayer = AdornerLayer.GetAdornerLayer(this.ListBox);
                    DragGhost = new DragAdorner(this.ListBox, listBoxItem, 0.5, DragStartPosition);
                    adornerLayer.Add(DragGhost);

                    // Blocks until the item is dropped or the drag is cancelled; the lines after
                    // it reset the ghost, the pressed item and AllowDrop in both cases.
                    DragDrop.DoDragDrop(listBoxItem, listBoxItem, DragDropEffects.Move);

                    adornerLayer.Remove(DragGhost);
                    DragGhost = null;
                    DragItem = null;
                    ListBox.AllowDrop = false;
                }
            }
        }

        private void ListBoxItem_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (CanSort == false || DragGhost == null)
                return;

            var window = ApplicationHelper.FindAncestor<Window>(this);
            var currentPosition = ApplicationHelper.GetCurrentPosition(window);
            // Converts the list box origin into window coordinates, so the two offsets below are
            // the cursor position measured from the list box's top-left corner.
            var windowPosition = window.PointFromScreen(ListBox.PointToScreen(new Point(0, 0)));
            DragGhost.LeftOffset = currentPosition.X - windowPosition.X;
            DragGhost.TopOffset = currentPosition.Y - windowPosition.Y;
        }

        private void ListBox_Drop(object sender, DragEventArgs e)
        {
            if (CanSort == false)
                return;

            Point dropPosition = e.GetPosition(ListBox);
            var item = e.Data.GetData(typeof(ListBoxItem)) as ListBoxItem;
            var account = item.DataContext as Twitter.Account;
            var list = ListBox.ItemsSource as Twitter.IndexObservableCollection<Twitter.Account>;
            int oldIndex = list.IndexOf(account);
            // Accounts.Index keeps pointing at the active account after the move.
            var active = list.CurrentItem;

            // The account is placed before the first item whose vertical midpoint lies below the
            // drop point. Example: dragging index 0 of 4 and dropping above the midpoint of index
            // 3 gives i = 3; because removing index 0 shifts the later items up, the target is 2,
            // which lands just before the item that was at index 3.
            int i;
            for (i = 0; i < list.Count; i++)
            {
                var container = ListBox.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                var midpoint = ListBox.PointFromScreen(container.PointToScreen(new Point(0, container.ActualHeight / 2)));
                if (dropPosition.Y < midpoint.Y)
                {
                    list.Move(oldIndex, oldIndex < i ? i - 1 : i);
                    // Move changes positions, so Index is looked up again from the remembered
                    // active account to keep that same account current.
                    list.Index = list.IndexOf(active);
                    return;
                }
            }
            // A drop below every midpoint puts the account last.
            list.Move(oldIndex, list.Count - 1);
            list.Index = list.IndexOf(active);
            return;
        }

        #endregion event handlers
    }
}
