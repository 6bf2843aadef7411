/*
 * A TreeView that takes the theme's tree style and, when UseDragDrop is set, runs its own drag and
 * drop. Once the pointer moves past the system drag distance over a text element, the selected
 * item is dragged under the custom format "sitvdata". Enter, over and leave all go to
 * CheckDropTarget, which raises eDragEnter so a handler can choose the allowed effect. OnDrop
 * raises eDrop either with the dragged and target items, or with dropped file paths.
 * DragDropEventArgs carries these values both ways, and the TreeViewItem subclass gives items the
 * theme style and accepts drops.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

namespace PeldaRa.Controls.General
{
    public class TreeViewDragDrop : TreeView
    {
        /// <summary>
        /// Pointer position at the last left-button press, relative to the root. The drag threshold
        /// is measured from here.
        /// </summary>
        Point _startPoint;
        DragAdorner dragAdorner = null;

        public TreeViewDragDrop()
        {
            Style style = Application.Current != null ? Application.Current.FindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.TreeViewStyleKey) as Style : null;
            if (style != null)
            {
                base.Style = style;
            }

            UseDragDrop = false;

            this.AllowDrop = true;
            this.Drop += TreeViewDragDrop_Drop;
            // Enter, leave and over share one handler, so eDragEnter fires repeatedly while the
            // pointer moves, and again when it leaves.
            DragEnter += CheckDropTarget;
            DragLeave += CheckDropTarget;
            DragOver += CheckDropTarget;
        }

        /// <summary>
        /// Paints a half-transparent copy of the item into the adorner layer. It records the
        /// pointer position so CheckDropTarget can move the copy by the pointer's displacement from
        /// it.
        /// </summary>
        AdornerLayer InitializeAdornerLayer(TreeViewItem itemToDrag, Point mousePosition)
        {
            VisualBrush dragAdornerBrush = new VisualBrush(itemToDrag);

            dragAdorner = new DragAdorner(this, itemToDrag.RenderSize, dragAdornerBrush);
            dragAdorner.Opacity = 0.5;

            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
            adornerLayer.Add(dragAdorner);

            ptMouseDown = mousePosition;
            return adornerLayer;
        }
        private bool IsDragInProgress = false;
        public bool UseDragDrop { get; set; }
        /// <summary>
        /// The effects passed to DoDragDrop as allowed; Move by default.
        /// </summary>
        public DragDropEffects DragDropEffect = DragDropEffects.Move;

        public event DragDropEventHandler eDragEnter;
        public event DragDropEventHandler eDrop;

        private Point ptMouseDown = new Point();
        Point mousePosition = new Point();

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

                // A right-button move also qualifies, but only while no drag is already running.
                if (e.LeftButton == MouseButtonState.Pressed || (e.RightButton == MouseButtonState.Pressed && !IsDragInProgress))
                {
                    Point position = e.GetPosition(null);

                    // Either axis exceeding the system minimum starts a drag. For example, a
                    // 5-pixel move beyond a 4-pixel minimum counts.
                    if (Math.Abs(position.X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                          Math.Abs(position.Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        // Get the element under the mouse
                        object res = InputHitTest(e.GetPosition(this));
                        // Only a press over a text element with a selection starts a drag, so
                        // expanders and blank space are excluded. The dragged data is
                        // SelectedItem, not necessarily the item under the pointer.
                        if (SelectedItem != null && res is System.Windows.Controls.TextBlock)
                        {
                            IsDragInProgress = true;

                            // Take the selected item as drag data
                            object data = SelectedItem;

                            // Initialize the drag & drop operation
                            DataObject dragData = null;
                            // "sitvdata" is the format OnDrop and CheckDropTarget read back to
                            // tell a drag from this tree apart from a file drop.
                            dragData = new DataObject("sitvdata", data);

                            if (dragData != null)
                            {
                                // DoDragDrop blocks until the drop or cancel, so the flag below is
                                // cleared only after the whole operation.
                                DragDropEffects de = DragDrop.DoDragDrop(this, dragData, DragDropEffect);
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
            _startPoint = e.GetPosition(null);
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            if (UseDragDrop)
            {
                if (eDrop != null)
                {
                    // The payload is cast to TreeViewItem, so this path expects the tree's items
                    // to be TreeViewItem instances. When the format is absent, GetData returns
                    // null and the file-drop branch runs.
                    TreeViewItem treeViewItem = (TreeViewItem)e.Data.GetData("sitvdata");
                    if (treeViewItem != null)
                    {
                        DependencyObject hitResult = this.InputHitTest(e.GetPosition(this)) as DependencyObject;

                        // Compares by type name, so any class named TextBlock matches.
                        if (hitResult.GetType().Name == "TextBlock")
                        {
                            TreeViewItem treeViewItemDrop = e.Source as TreeViewItem;
                            if (treeViewItemDrop != null)
                            {
                                DragDropEventArgs dragDropArgs = new DragDropEventArgs(treeViewItem, treeViewItemDrop,
                                    e.Effects);

                                eDrop(this, dragDropArgs);
                            }
                        }


                    }
                    else
                    {
                        // Files dropped from outside arrive as a string array of paths. They are
                        // passed in Data, with source and destination both null.
                        object slData = e.Data.GetData(DataFormats.FileDrop);
                        if (slData != null && slData.GetType() == typeof(string[]))
                        {

                            DragDropEventArgs dragDropArgs = new DragDropEventArgs(null, null, e.Effects);
                            dragDropArgs.Data = slData;
                            eDrop(this, dragDropArgs);

                            // Returning here skips base.OnDrop; every other path reaches it.
                            return;
                        }
                    }
                }
            }
            base.OnDrop(e);

        }

        private void TreeViewDragDrop_Drop(object sender, DragEventArgs e)
        {
            var fileComplPaths = e.Data.GetData(DataFormats.FileDrop);

        }

        /// <summary>
        /// A handler that exits early when UseDragDrop is false leaves Effects and Handled
        /// untouched. Otherwise it moves the drag image, then asks eDragEnter whether this position
        /// accepts the drop. With no handler, or no matching target, the position is refused.
        /// </summary>
        void CheckDropTarget(object sender, DragEventArgs e)
        {
            if (!UseDragDrop) return;

            if (dragAdorner != null)
            {
                Point mousePosition = e.GetPosition(this);
                // Example: a press at (10, 20) and a pointer at (35, 50) shift the drag image by
                // (25, 30).
                var deltaX = mousePosition.X - ptMouseDown.X;
                var deltaY = mousePosition.Y - ptMouseDown.Y;

                dragAdorner.SetOffsets(deltaX, deltaY);
            }

            if (eDragEnter != null)
            {
                object data = e.Data.GetData("sitvdata"); if (data is TreeViewItem)
                {
                    TreeViewItem treeViewItemDrag = (TreeViewItem)data;
                    Point ptInTreeView = e.GetPosition(this);

                    DependencyObject hitResult = this.InputHitTest(e.GetPosition(this)) as DependencyObject;
                    if (hitResult != null && hitResult.GetType().Name == "TextBlock")
                    {
                        TreeViewItem treeViewItemDrop = e.Source as TreeViewItem;
                        if (treeViewItemDrop != null)
                        {
                            DragDropEventArgs dragDropArgs = new DragDropEventArgs(treeViewItemDrag, treeViewItemDrop, e.Effects);

                            eDragEnter(this, dragDropArgs);

                            // Copies back whatever effect the handler chose, which decides the
                            // cursor and the effect the drag reports.
                            e.Effects = dragDropArgs.Effects;
                            e.Handled = true;
                            return;
                        }
                    }


                }
                else
                {
                    object slData = e.Data.GetData(DataFormats.FileDrop);
                    if (slData != null && slData.GetType() == typeof(string[]))
                    {

                        DragDropEventArgs dragDropArgs = new DragDropEventArgs(null, null, e.Effects);
                        dragDropArgs.Data = slData;

                        eDragEnter(this, dragDropArgs);

                        e.Effects = dragDropArgs.Effects;
                        e.Handled = true;
                        return;

                    }
                }
            }

            // Any case not accepted above ends here, which shows the no-drop cursor.
            e.Effects = DragDropEffects.None;
            e.Handled = true; return;
        }
    }

    /// <summary>
    /// Passes the dragged item, the target item and the effect to handlers. Handlers may change
    /// Effects. For file drops both items are null and Data holds the path array.
    /// </summary>
    public class DragDropEventArgs : EventArgs
    {
        public TreeViewItem source;
        public TreeViewItem destination;
        public DragDropEffects Effects;
        public object Data;


        public DragDropEventArgs(TreeViewItem src, TreeViewItem dest, DragDropEffects effects)
        {
            source = src;
            destination = dest;
            Effects = effects;
        }
    }

    /// <summary>
    /// A tree item that takes the theme's item style and accepts drops, so drag events reach it as
    /// a target.
    /// </summary>
    public class TreeViewItem : System.Windows.Controls.TreeViewItem
    {
        public TreeViewItem()
        {
            Style style = Application.Current != null ? Application.Current.FindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.TreeViewItemStyleKey) as Style : null;
            if (style != null)
            {
                base.Style = style;
            }

            base.AllowDrop = true;
            CanDrag = true;

            Data = null;
        }

        public bool CanDrag { get; set; }
        public object Data { get; set; }
        public string StringInfo { get; set; }
        
        public Type[] DataTypesDropAllowed { get; set; }

    }
}
