using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace PeldaRa.Controls.General
{
    /// <summary>
    /// Draws the brush (a copy of the dragged item) at the item's size over the list, moved by the
    /// offsets that the drag-over handlers set.
    /// </summary>
    public class DragAdorner : Adorner
    {
        private readonly Size size;
        private readonly Brush brush;
        private double offsetX;
        private double offsetY;

        public DragAdorner(UIElement adornedElement, Size size, Brush brush) : base(adornedElement)
        {
            this.size = size;
            this.brush = brush;
            // The drop handlers hit-test the items below, so the copy must not catch the pointer.
            IsHitTestVisible = false;
        }

        public void SetOffsets(double offsetX, double offsetY)
        {
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            (VisualTreeHelper.GetParent(this) as AdornerLayer)?.Update(AdornedElement);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(brush, null, new Rect(size));
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup group = new GeneralTransformGroup();
            group.Children.Add(base.GetDesiredTransform(transform));
            group.Children.Add(new TranslateTransform(offsetX, offsetY));
            return group;
        }
    }
}
