/*
 * Moves designer items on a DesignerCanvas by dragging a thumb whose DataContext is the
 * DesignerItem. Drag start fades the item, hides its adorners and lifts it to z-index 99, saving
 * the old index. Each delta moves every selected item by the mouse change, turned through the
 * item's rotation and flip, and refreshes their lines. Completion restores look and z-index and,
 * for one selected item with raster on, snaps its center to the grid before marking the canvas
 * changed.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace PeldaRa.Designer.Classes
{
    public class DragThumb : Thumb
    {
        /// <summary>
        /// Z-index saved at drag start; a saved 99 is not written back since the item already has
        /// it.
        /// </summary>
        int zIndex = 0;
        public DragThumb()
        {
            DragStarted += new DragStartedEventHandler(this.DragThumb_DragStarted);
            DragDelta += new DragDeltaEventHandler(this.DragThumb_DragDelta);
            DragCompleted += new DragCompletedEventHandler(this.DragThumb_DragCompleted);
        }

        #region EventHandlers

        void DragThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            DesignerItem designerItem = this.DataContext as DesignerItem;

            if (designerItem != null)
            {
                designerItem.Opacity = 0.7;
                designerItem.HideAdornerLayer();
                zIndex = designerItem.ZIndex;
                Panel.SetZIndex(designerItem, 99);
            }
        }

        void DragThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            DesignerItem designerItem = this.DataContext as DesignerItem;
            if (designerItem != null)
            {
                designerItem.Opacity = 1.0;
                designerItem.ShowAdornerLayer();
                if (zIndex != 99)
                    Panel.SetZIndex(designerItem, zIndex);
                if (designerItem != null)
                {
                    DesignerCanvas designer = VisualTreeHelper.GetParent(designerItem) as DesignerCanvas;
                    // Nothing is marked changed when the item is not directly on a canvas or
                    // nothing is selected.
                    if (designer == null || designer.SelectedItems.Count == 0)
                        return;
                    if (designer.SelectedItems.Count == 1)
                    {
                        if (designer.UseRaster)
                        {
                            // Snapping applies only with a single selection, raster on, and a
                            // nonzero change on at least one axis.
                            if (e.HorizontalChange != 0 || e.VerticalChange != 0)
                            {
                                designerItem.CheckDisconnect();
                                {
                                    // Rounds the center to the nearest raster point per axis: with
                                    // Raster.X 20 and center X 47, Lcount is 2 and the fraction
                                    // 0.35 is under 0.5, so X becomes 40; at 53 the fraction 0.65
                                    // rounds up to 60. The half size is then taken off again to
                                    // get Left and Top.
                                    double left = Canvas.GetLeft(designerItem);
                                    double top = Canvas.GetTop(designerItem);
                                    left += designerItem.ActualWidth * 0.5;//using center
                                    top += designerItem.ActualHeight * 0.5;

                                    int Lcount = (int)(left / designer.Raster.X);
                                    int Tcount = (int)(top / designer.Raster.Y);

                                    double L = Math.Abs(Lcount - left / designer.Raster.X);
                                    double T = Math.Abs(Tcount - top / designer.Raster.Y);
                                    if (L < 0.5) left = Lcount * designer.Raster.X;
                                    else left = (Lcount + 1) * designer.Raster.X;
                                    if (T < 0.5) top = Tcount * designer.Raster.Y;
                                    else top = (Tcount + 1) * designer.Raster.Y;

                                    left -= designerItem.ActualWidth * 0.5;//using center
                                    top -= designerItem.ActualHeight * 0.5;//using center

                                    Canvas.SetLeft(designerItem, left);
                                    Canvas.SetTop(designerItem, top);
                                    designerItem.UpdateConnectionLines();
                                    designer.IsChanged();
                                }
                            }
                        }
                        else
                        {
                            designer.IsChanged();
                        }

                        designer.InvalidateMeasure();
                    }
                    else
                    {
                        // With several items selected there is no snapping; the canvas is only
                        // marked changed.
                        designer.IsChanged();
                    }
                }
            }
        }

        /// <summary>
        /// The mouse change goes through the item's rotation and flip before use: at 90 degrees a
        /// change of (10, 0) becomes (0, 10). The same vector moves every selected item, the
        /// dragged one only if selected, and NaN positions count as 0.
        /// </summary>
        void DragThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            DesignerItem designerItem = this.DataContext as DesignerItem;
            DesignerCanvas designer = VisualTreeHelper.GetParent(designerItem) as DesignerCanvas;
            if (designer != null)
            {
                // we only move DesignerItems
                double left = Canvas.GetLeft(designerItem);
                double top = Canvas.GetTop(designerItem);

                if (double.IsNaN(left)) left = 0;
                if (double.IsNaN(top)) top = 0;
                
                Point position = new Point(e.HorizontalChange, e.VerticalChange);

                if (designerItem.RenderTransform != null)
                {
                    TransformGroup tg = new TransformGroup();
                    tg.Children.Add(new RotateTransform(designerItem.RotationAngle));

                    ScaleTransform flip = designerItem.GetFlipTransformation();
                    if (flip != null)
                        tg.Children.Add(flip);

                    position=tg.Transform(position);
                }
                
                foreach (DesignerItem item in designer.SelectedItems)
                {
                    left = Canvas.GetLeft(item);
                    top = Canvas.GetTop(item);
                    if (double.IsNaN(left)) left = 0;
                    if (double.IsNaN(top)) top = 0;
                    Canvas.SetLeft(item, left + position.X);
                    Canvas.SetTop(item, top + position.Y);
                    item.UpdateConnectionLines();
                }

                designer.InvalidateMeasure();

                e.Handled = true;
            }
        }

        #endregion
    }
}
