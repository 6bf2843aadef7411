/*
 * Turns a themed WPF ListBox into a drag-and-drop reorder source and target. A left-button press
 * records the start point. Once the pointer moves past the system drag threshold while UseDragDrop
 * is on, the selected item is packed under the "silvdata" format and a blocking drag begins. While
 * the drag passes over the list, CheckDropTarget asks eDragEnter subscribers which effect to
 * allow. OnDrop then raises eDrop with the dragged item, the item under the pointer and whether to
 * place it before or after. Both handlers expect the payload to be a ListBoxItemDragDrop.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace PeldaRa.Controls.General
{
    /// <summary>
    /// Items are expected to be ListBoxItemDragDrop controls, either directly or as the logical
    /// parent of a selected control, because drop and target handling cast the payload to that
    /// type.
    /// </summary>
    public class ListBoxDragDrop : System.Windows.Controls.ListBox
    {
        #region Private Members

        /// <summary>
        /// Position of the last left-button press relative to the window root; set in
        /// OnPreviewMouseLeftButtonDown and compared in OnPreviewMouseMove to detect a drag.
        /// </summary>
        private System.Windows.Point _startPoint;
        /// <summary>
        /// Ghost image of the dragged item, assigned only by InitializeAdornerLayer; while it is
        /// null, CheckDropTarget skips the offset update.
        /// </summary>
        private DragAdorner dragAdorner;
        /// <summary>
        /// True only for the duration of the blocking DoDragDrop call.
        /// </summary>
        private bool IsDragInProgress = false;
        /// <summary>
        /// Effect mask offered to DoDragDrop; callers can change it before a drag starts.
        /// </summary>
        public DragDropEffects DragDropEffect = DragDropEffects.Move;

        /// <summary>
        /// Adorner anchor: offsets applied to the ghost are the current drag position minus this
        /// point.
        /// </summary>
        private System.Windows.Point ptMouseDown = new System.Windows.Point();
        private System.Windows.Point mousePosition = new System.Windows.Point();

        #endregion

        #region Constructor

        public ListBoxDragDrop()
        {
            // Applies the theme's shared ListBox style when an Application exists. FindResource
            // throws if the key is not found, and a resource that is not a Style leaves the
            // default style in place.
            System.Windows.Style style = System.Windows.Application.Current == null ? null : System.Windows.Application.Current.FindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.ListBoxStyleKey) as System.Windows.Style;
            if (style != null)
                Style = style;

            // Dragging is opt-in: drag start, target checks and drop handling all do nothing while
            // this is false.
            UseDragDrop = false; 

            // Drops are enabled regardless, so drag events always reach CheckDropTarget, which
            // then decides the effect.
            AllowDrop = true;
            // One handler serves enter, leave and over, so the effect and the ghost position are
            // refreshed on each.
            DragEnter += new DragEventHandler(CheckDropTarget);
            DragLeave += new DragEventHandler(CheckDropTarget);
            DragOver += new DragEventHandler(CheckDropTarget);
        }

        #endregion

        #region InitializeAdornerLayer

        /// <summary>
        /// Creates a half-transparent ghost painted by a VisualBrush of the item, so it mirrors the
        /// item's live appearance. Adds it to the nearest adorner layer above the list and stores
        /// the anchor for later offsets. Requires such a layer to exist above the list.
        /// </summary>
        private System.Windows.Documents.AdornerLayer InitializeAdornerLayer(ListBoxItemDragDrop itemToDrag, System.Windows.Point mousePosition)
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

        /// <summary>
        /// Tracks the pointer relative to the list even while dragging is off.
        /// </summary>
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

                // && binds tighter than ||, so IsDragInProgress is tested only in the right-button
                // case; a held left button always reaches the distance test.
                if (e.LeftButton == MouseButtonState.Pressed || e.RightButton == MouseButtonState.Pressed && !IsDragInProgress)
                {
                    // Measured against the same window-root reference as _startPoint so the two
                    // can be subtracted.
                    Point position = e.GetPosition(null);

                    // A drag starts when either axis moves beyond its system threshold. For
                    // example, with a horizontal threshold of 4, a move from x=100 to x=105
                    // qualifies and x=103 does not, unless the vertical change does.
                    if (Math.Abs(position.X - _startPoint.X) > System.Windows.SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(position.Y - _startPoint.Y) > System.Windows.SystemParameters.MinimumVerticalDragDistance)
                    {
                        // Only the selected item is dragged, so the press must first have selected
                        // something.
                        if (this.SelectedItem != null)
                        {
                            IsDragInProgress = true;
                            object dragData = this.SelectedItem;
                            
                            DataObject data = null;
                            // Wraps the item under the "silvdata" format, the same key OnDrop and
                            // CheckDropTarget read back.
                            data = new DataObject("silvdata", dragData);

                            if (data != null)
                            {
                                // DoDragDrop blocks until the drop completes or is cancelled,
                                // which is why the flag can be cleared right after it.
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
            // Recorded on the tunnelling event, before the ListBox's own handling, as the
            // reference point for the drag threshold.
            _startPoint = e.GetPosition(null);
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnDrop(System.Windows.DragEventArgs e)
        {
            if (UseDragDrop)
            {
                // Without an eDrop subscriber the drop goes straight to the base handler.
                if (eDrop != null)
                {
                    // GetData returns null when the format is absent, and the null check below
                    // filters that case; a payload of another type makes this cast throw.
                    ListBoxItemDragDrop itemDragged = (ListBoxItemDragDrop)e.Data.GetData("silvdata");

                    // Drops count only over a text block or border inside an item, not over empty
                    // list space.
                    DependencyObject hit = InputHitTest(e.GetPosition(this)) as DependencyObject;
                    if (hit is TextBlock || hit is System.Windows.Controls.TextBlock || hit is System.Windows.Controls.Border)
                    {
                        ListBoxItemDragDrop itemOn = e.Source as ListBoxItemDragDrop;
                        // The event source may be the item itself or a control placed directly in
                        // it; in the latter case its logical parent is used.
                        if (itemOn == null && e.Source is System.Windows.Controls.Control)
                        {
                            System.Windows.Controls.Control control = e.Source as System.Windows.Controls.Control;
                            if (control.Parent is ListBoxItemDragDrop)
                                itemOn = (ListBoxItemDragDrop)control.Parent;
                        }                       

                        // Dropping an item onto itself raises nothing.
                        if (itemDragged != null && itemOn != null && !itemDragged.Equals(itemOn))
                        {
                            System.Windows.Point p = e.GetPosition(itemOn);
                            double itemOnHeight = itemOn.ActualHeight;
                            eMoveDestination moveDest = eMoveDestination.After;
                            // The upper half of the target means Before, otherwise After. With a
                            // 20-high item, Y=8 gives Before and Y=15 gives After; a NaN height
                            // always gives After.
                            if (!double.IsNaN(itemOnHeight) && p.Y < (itemOnHeight / 2))
                                moveDest = eMoveDestination.Before;

                            DragDropListBoxEventArgs args = new DragDropListBoxEventArgs(itemDragged, itemOn, e.Effects, moveDest);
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
        /// Moves the ghost adorner, then, when an eDragEnter subscriber exists and the pointer is
        /// over a different item's text or border, lets that subscriber set args.Effects and copies
        /// it back. In every other case the effect becomes None. Once UseDragDrop is on, the event
        /// is always marked handled.
        /// </summary>
        private void CheckDropTarget(object sender, System.Windows.DragEventArgs e)
        {
            if (!UseDragDrop)
                return;

             //Adorner
            if (dragAdorner != null)
            {
                Point p = e.GetPosition(this);

                // For example, anchor (10,40) and pointer (30,70) shift the ghost by (20,30).
                double offsetX = p.X - ptMouseDown.X;
                double offsetY = p.Y - ptMouseDown.Y;
                dragAdorner.SetOffsets(offsetX, offsetY);
            }

            if (eDragEnter != null)
            {
                ListBoxItemDragDrop itemDragged = (ListBoxItemDragDrop)e.Data.GetData("silvdata");

                DependencyObject hit = InputHitTest(e.GetPosition(this)) as DependencyObject;
                if (hit is TextBlock || hit is System.Windows.Controls.TextBlock || hit is System.Windows.Controls.Border)
                {
                    ListBoxItemDragDrop itemOn = e.Source as ListBoxItemDragDrop;
                    if (itemOn == null && e.Source is System.Windows.Controls.Control)
                    {
                        System.Windows.Controls.Control control = e.Source as System.Windows.Controls.Control;
                        if (control.Parent is ListBoxItemDragDrop)
                            itemOn = (ListBoxItemDragDrop)control.Parent;
                    }

                    if (itemDragged != null && itemOn != null && !itemDragged.Equals(itemOn))
                    {
                        System.Windows.Point p = e.GetPosition(itemOn);
                        double itemOnHeight = itemOn.ActualHeight;
                        eMoveDestination moveDest = eMoveDestination.After;
                        if (!double.IsNaN(itemOnHeight) && p.Y < (itemOnHeight / 2))
                            moveDest = eMoveDestination.Before;

                        DragDropListBoxEventArgs args = new DragDropListBoxEventArgs(itemDragged, itemOn, e.Effects, moveDest);
                        eDragEnter(this, args);
                        // Subscribers allow or refuse the drop by changing args.Effects, whose
                        // incoming value is the effect the drag offered.
                        e.Effects = args.Effects;
                        e.Handled = true;
                        return;
                    }
                }
            }
            // Reached when there is no subscriber or the pointer is not over a different item, so
            // the cursor shows that no drop is allowed.
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        #endregion

        #region Properties

        public bool UseDragDrop { get; set; }
        
        /// <summary>
        /// Resolves the selection to its ListBoxItemDragDrop: the selected item itself, or the
        /// logical parent of a selected control; null otherwise.
        /// </summary>
        public ListBoxItemDragDrop SelectedDragDropItem
        {
            get
            {
                ListBoxItemDragDrop item = SelectedItem as ListBoxItemDragDrop;
                if (item == null && SelectedItem is System.Windows.Controls.Control)
                {
                    System.Windows.Controls.Control control = SelectedItem as System.Windows.Controls.Control;
                    if (control.Parent is ListBoxItemDragDrop)
                        item = (ListBoxItemDragDrop)control.Parent;
                }
                return item;
            }
        }
        
        #endregion

        #region Events

        /// <summary>
        /// Raised on enter, over and leave while over a different item; handlers set Effects to
        /// accept or refuse.
        /// </summary>
        public event DragDropListBoxEventHandler eDragEnter;
        /// <summary>
        /// Raised once per accepted drop with source, destination and Before/After placement.
        /// </summary>
        public event DragDropListBoxEventHandler eDrop;
        #endregion
    }

    #region ListBoxDragDropEvents
    /// <summary>
    /// Effects is the one field read back after eDragEnter handlers run; the others are only inputs
    /// to the handler.
    /// </summary>
    public class DragDropListBoxEventArgs : EventArgs
    {
        public ListBoxItemDragDrop source;
        public ListBoxItemDragDrop destination;
        public DragDropEffects Effects;
        public eMoveDestination MoveDestination;

        public DragDropListBoxEventArgs(ListBoxItemDragDrop src, ListBoxItemDragDrop dest, DragDropEffects effects, eMoveDestination moveDest)
        {
            source = src;
            destination = dest;
            Effects = effects;
            MoveDestination = moveDest;
        }
    }
    #endregion

    /// <summary>
    /// Item container for ListBoxDragDrop: applies the theme's item style, accepts drops, and
    /// starts with CanDrag true and Data null.
    /// </summary>
    public class ListBoxItemDragDrop : System.Windows.Controls.ListBoxItem
    {
        #region Constructor

        public ListBoxItemDragDrop()
        {
            System.Windows.Style style = System.Windows.Application.Current == null ? null : System.Windows.Application.Current.FindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.ListBoxItemStyleKey) as System.Windows.Style;
            if (style != null)
                Style = style;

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
