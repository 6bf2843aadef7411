/*
 * Gives a themed WPF ListView the same drag-to-reorder behaviour as ListBoxDragDrop. The selected
 * item is dragged under the "silvdata" format once the pointer passes the system threshold.
 * eDragEnter subscribers pick the allowed effect while it hovers, and eDrop reports source, target
 * and Before/After placement. Unlike the list box version, only text blocks are hit-tested and the
 * target must be the event source itself. Inside this namespace ListViewItem names the custom item
 * class below, so payload and target casts expect that type.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace PeldaRa.Controls.General
{
    /// <summary>
    /// Nothing drag-related happens until UseDragDrop is set to true.
    /// </summary>
    public class ListViewDragDrop : System.Windows.Controls.ListView
    {
        #region Private Members

        /// <summary>
        /// Press position relative to the window root; the reference point for the drag threshold.
        /// </summary>
        private System.Windows.Point _startPoint;
        private DragAdorner dragAdorner;
        private bool IsDragInProgress = false;
        /// <summary>
        /// Public effect mask handed to DoDragDrop.
        /// </summary>
        public DragDropEffects DragDropEffect = DragDropEffects.Move;

        /// <summary>
        /// Anchor for the ghost adorner's offsets.
        /// </summary>
        private System.Windows.Point ptMouseDown = new System.Windows.Point();
        private System.Windows.Point mousePosition = new System.Windows.Point();

        #endregion

        #region Constructor

        public ListViewDragDrop()
        {
            // Applies the theme's ListView style when an Application exists; a missing key makes
            // FindResource throw.
            System.Windows.Style style = System.Windows.Application.Current == null ? null : System.Windows.Application.Current.FindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.ListViewStyleKey) as System.Windows.Style;
            if (style != null)
            {
                Style = style;
            }
            UseDragDrop = false;
            
            AllowDrop = true;
            // One handler serves enter, leave and over.
            DragEnter += new DragEventHandler(CheckDropTarget);
            DragLeave += new DragEventHandler(CheckDropTarget);
            DragOver += new DragEventHandler(CheckDropTarget);
        }

        #endregion

        #region InitializeAdornerLayer
        
        /// <summary>
        /// Builds a half-opaque VisualBrush ghost of the item in the list's adorner layer and
        /// remembers the anchor point; the list must sit under an adorner layer.
        /// </summary>
        private System.Windows.Documents.AdornerLayer InitializeAdornerLayer(ListViewItem itemToDrag, System.Windows.Point mousePosition)
        {
            VisualBrush brush = new VisualBrush(itemToDrag);
            dragAdorner = new DragAdorner(this, itemToDrag.RenderSize, brush);
            dragAdorner.Opacity = 0.5;
            
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            layer.Add(dragAdorner);

            ptMouseDown = mousePosition;

            return layer;
        }

        #endregion

        #region Mouse Events

        protected override void OnMouseMove(MouseEventArgs e)
        {            
            mousePosition = e.GetPosition(this);

            base.OnMouseMove(e);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            if (UseDragDrop)
            {
                mousePosition = e.GetPosition(this);

                // && binds tighter than ||, so IsDragInProgress is tested only for the right
                // button.
                if (e.LeftButton == MouseButtonState.Pressed || e.RightButton == MouseButtonState.Pressed && !IsDragInProgress)
                {
                    Point position = e.GetPosition(null);

                    // Either axis exceeding its system threshold starts the drag.
                    if (Math.Abs(position.X - _startPoint.X) > System.Windows.SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(position.Y - _startPoint.Y) > System.Windows.SystemParameters.MinimumVerticalDragDistance)
                    {
                        if (this.SelectedItem != null)
                        {
                            IsDragInProgress = true;
                            object dragData = this.SelectedItem;
                            
                            DataObject data = null;
                            // Same format key that OnDrop and CheckDropTarget read back.
                            data = new DataObject("silvdata", dragData);

                            if (data != null)
                            {
                                // Blocks until the drop ends, so the flag below is cleared only
                                // afterwards.
                                DragDropEffects res = DragDrop.DoDragDrop(this, data, DragDropEffect);
                            }

                            IsDragInProgress = false;
                        }
                    }
                }
            }

            base.OnPreviewMouseMove(e);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Recorded on the tunnelling event, before the ListView's own selection handling.
            _startPoint = e.GetPosition(null);
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnDrop(System.Windows.DragEventArgs e)
        {
            if (UseDragDrop)
            {
                if (eDrop != null)
                {
                    // Null when the format is missing; another payload type makes the cast throw.
                    ListViewItem itemDragged = (ListViewItem)e.Data.GetData("silvdata");

                    DependencyObject hit = InputHitTest(e.GetPosition(this)) as DependencyObject;
                    // Only text blocks count as drop spots; borders and empty space are ignored
                    // here.
                    if (hit is TextBlock || hit is System.Windows.Controls.TextBlock)
                    {
                        // No parent lookup happens here: a source that is a control inside the
                        // item yields null, and nothing is raised.
                        ListViewItem itemOn = e.Source as ListViewItem;

                        if (itemDragged != null && itemOn != null && !itemDragged.Equals(itemOn))
                        {
                            System.Windows.Point p = e.GetPosition(itemOn);
                            double itemOnHeight = itemOn.ActualHeight;
                            eMoveDestination moveDest = eMoveDestination.After;
                            // The upper half of the target means Before. With a height of 30, Y=14
                            // gives Before and Y=16 gives After; a NaN height gives After.
                            if (!double.IsNaN(itemOnHeight) && p.Y < (itemOnHeight / 2))
                                moveDest = eMoveDestination.Before;

                            DragDropListViewEventArgs args = new DragDropListViewEventArgs(itemDragged, itemOn, e.Effects, moveDest);
                            eDrop(this, args);
                        }
                    }
                }
            }
            base.OnDrop(e);
        }

        #endregion
       
        #region CheckDropTarget

        /// <summary>
        /// Moves the ghost, then lets an eDragEnter subscriber choose the effect when the pointer
        /// is over a different item's text. In all other cases the effect is None; the event is
        /// marked handled whenever UseDragDrop is on.
        /// </summary>
        private void CheckDropTarget(object sender, System.Windows.DragEventArgs e)
        {
            if (!UseDragDrop)
                return;

             //Adorner
            if (dragAdorner != null)
            {
                Point p = e.GetPosition(this);

                // For example, anchor (5,5) and pointer (25,45) give offsets (20,40).
                double offsetX = p.X - ptMouseDown.X;
                double offsetY = p.Y - ptMouseDown.Y;
                dragAdorner.SetOffsets(offsetX, offsetY);
            }

            if (eDragEnter != null)
            {
                ListViewItem itemDragged = (ListViewItem)e.Data.GetData("silvdata");

                DependencyObject hit = InputHitTest(e.GetPosition(this)) as DependencyObject;
                if (hit is TextBlock || hit is System.Windows.Controls.TextBlock)
                {
                    ListViewItem itemOn = e.Source as ListViewItem;

                    if (itemDragged != null && itemOn != null && !itemDragged.Equals(itemOn))
                    {
                        System.Windows.Point p = e.GetPosition(itemOn);
                        double itemOnHeight = itemOn.ActualHeight;
                        eMoveDestination moveDest = eMoveDestination.After;
                        if (!double.IsNaN(itemOnHeight) && p.Y < (itemOnHeight / 2))
                            moveDest = eMoveDestination.Before;

                        DragDropListViewEventArgs args = new DragDropListViewEventArgs(itemDragged, itemOn, e.Effects, moveDest);
                        eDragEnter(this, args);
                        // The subscriber's choice becomes the effect reported back to the drag
                        // source.
                        e.Effects = args.Effects;
                        e.Handled = true;
                        return;
                    }
                }
            }
            // No subscriber or no valid target item: refuse the drop.
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        #endregion

        #region Properties

        public bool UseDragDrop { get; set; }
        
        #endregion

        #region Events

        /// <summary>
        /// Raised during enter, over and leave for a different target item.
        /// </summary>
        public event DragDropListViewEventHandler eDragEnter;
        /// <summary>
        /// Raised once per accepted drop.
        /// </summary>
        public event DragDropListViewEventHandler eDrop;
        #endregion
    }

    #region ListViewDragDropEvents
    /// <summary>
    /// Effects is the only field read back after handlers run.
    /// </summary>
    public class DragDropListViewEventArgs : EventArgs
    {
        public ListViewItem source;
        public ListViewItem destination;
        public DragDropEffects Effects;
        public eMoveDestination MoveDestination;

        public DragDropListViewEventArgs(ListViewItem src, ListViewItem dest, DragDropEffects effects, eMoveDestination moveDest)
        {
            source = src;
            destination = dest;
            Effects = effects;
            MoveDestination = moveDest;
        }
    }
    #endregion

    /// <summary>
    /// Shadows the WPF ListViewItem within this namespace; applies the theme's item style, allows
    /// drops and starts with CanDrag true.
    /// </summary>
    public class ListViewItem : System.Windows.Controls.ListViewItem
    {
        #region Constructor

        public ListViewItem()
        {
            System.Windows.Style style = System.Windows.Application.Current == null ? null : System.Windows.Application.Current.FindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.ListViewItemStyleKey) as System.Windows.Style;
            if (style != null)
            {
                Style = style;
            }

            AllowDrop = true;

            CanDrag = true;

            Data = null;
        }

        #endregion

        #region Properties

        public bool CanDrag { get; set; }

        public object Data { get; set; }

        public Type[] DataTypesDropAllowed { get; set; }

        #endregion
    }
}
