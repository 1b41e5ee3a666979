using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Soarer
{
    /// <summary>
    /// The half-transparent ghost of a dragged item, drawn over the list that holds it. The offsets
    /// are the cursor's position in the list; the ghost keeps the point where the item was grabbed
    /// under the cursor.
    /// </summary>
    public class DragAdorner : Adorner
    {
        private readonly Rectangle Ghost;
        private readonly Point DragStartPosition;
        private double _LeftOffset;
        private double _TopOffset;

        public DragAdorner(UIElement adornedElement, UIElement dragged, double opacity, Point dragStartPosition)
            : base(adornedElement)
        {
            this.DragStartPosition = dragStartPosition;
            this.Ghost = new Rectangle()
            {
                Width = dragged.RenderSize.Width,
                Height = dragged.RenderSize.Height,
                Fill = new VisualBrush(dragged) { Opacity = opacity },
            };
            this.AddVisualChild(this.Ghost);
            // The ghost must not take the drop or the mouse from the list below it.
            this.IsHitTestVisible = false;
        }

        public double LeftOffset
        {
            get { return this._LeftOffset; }
            set
            {
                this._LeftOffset = value;
                this.UpdatePosition();
            }
        }

        public double TopOffset
        {
            get { return this._TopOffset; }
            set
            {
                this._TopOffset = value;
                this.UpdatePosition();
            }
        }

        private void UpdatePosition()
        {
            var layer = this.Parent as AdornerLayer;
            if (layer != null)
            {
                layer.Update(this.AdornedElement);
            }
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return this.Ghost;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            this.Ghost.Measure(constraint);
            return this.Ghost.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            this.Ghost.Arrange(new Rect(this.Ghost.DesiredSize));
            return finalSize;
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            result.Children.Add(new TranslateTransform(this.LeftOffset - this.DragStartPosition.X, this.TopOffset - this.DragStartPosition.Y));
            return result;
        }
    }
}
