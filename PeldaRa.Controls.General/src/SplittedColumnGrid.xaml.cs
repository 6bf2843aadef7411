/*
 * Places each element of Children in its own grid column, with a draggable GridSplitter on that
 * column's right edge. Children is the content property, so items given as XAML content land
 * there. Its change handler mirrors each add or remove into three places at the same index:
 * InnerGrid's column definitions, InnerGrid's child list and the private splitter list. After
 * every add or remove, UpdateGridColumns renumbers columns from the order of Children and hides
 * the last column's splitter. Reset empties all three, and Move and Replace make no change to
 * InnerGrid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace PeldaRa.Controls.General
{
    [ContentProperty("Children")]
    public partial class SplittedColumnGrid : UserControl
    {
        /// <summary>
        /// Kept in column order: splitter i belongs to column i and to Children[i].
        /// </summary>
        private List<GridSplitter> _gridSplitters = new List<GridSplitter>();

        public SplittedColumnGrid()
        {
            Children = new ObservableCollection<FrameworkElement>();
            Children.CollectionChanged += Children_CollectionChanged;

            InitializeComponent();
        }

        public ObservableCollection<FrameworkElement> Children { get; private set; }

        public void SetColumnWidth(int index, double width)
        {
            // An index out of range is ignored. The width is in pixels, and GridLength throws for
            // negative, NaN or infinite values.
            if (index >= 0 && index < InnerGrid.ColumnDefinitions.Count)
            {
                InnerGrid.ColumnDefinitions[index].Width = new GridLength(width);
            }
        }

        public double GetColumnWidth(int index)
        {
            if (index >= 0 && index < InnerGrid.ColumnDefinitions.Count)
            {
                // Returns the raw number of the GridLength. A column still at its default star
                // width therefore returns its star factor, 1, not pixels, until SetColumnWidth
                // gives it a pixel width.
                return InnerGrid.ColumnDefinitions[index].Width.Value;
            }

            return double.NaN;
        }

        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        // Only the first new item is read. ObservableCollection raises a separate
                        // Add for each inserted item.
                        var newElement = (FrameworkElement)e.NewItems[0];

                        // Add a new column definition
                        var columnDefinition = new ColumnDefinition { MinWidth = 40 };
                        // Inserting at NewStartingIndex shifts later definitions right, so the new
                        // column sits at the same position as the new element in Children.
                        InnerGrid.ColumnDefinitions.Insert(e.NewStartingIndex, columnDefinition);

                        // Create and add a GridSplitter
                        var gridSplitter = new GridSplitter { Width = 5, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Stretch };
                        Grid.SetColumn(gridSplitter, e.NewStartingIndex);
                        _gridSplitters.Insert(e.NewStartingIndex, gridSplitter);

                        var m = newElement.Margin;
                        // Sets the right margin to the splitter width, 5, so the splitter lies in
                        // that gap instead of over the element. Any right margin the caller set is
                        // overwritten.
                        m.Right = gridSplitter.Width;

                        newElement.Margin = m;
                        Grid.SetColumn(newElement, e.NewStartingIndex);
                        InnerGrid.Children.Add(newElement);

                        // Example: with Children [A, B], inserting C at index 1 puts C and its
                        // splitter in column 1. UpdateGridColumns then moves B and B's splitter
                        // from column 1 to column 2.
                        InnerGrid.Children.Add(gridSplitter);
                        // Update column numbers for existing elements and grid splitters
                        UpdateGridColumns();
                    }
                    break;

                case NotifyCollectionChangedAction.Move:
                    break;

                case NotifyCollectionChangedAction.Remove:
                    {
                        // The element and the splitter taken from the list are both removed from
                        // InnerGrid.Children.
                        var oldElement = (FrameworkElement)e.OldItems[0];

                        // Remove the corresponding column definition and GridSplitter
                        if (e.OldStartingIndex < _gridSplitters.Count)
                        {
                            // The splitter at the removed index belongs to the removed element,
                            // because each add inserts its splitter at the element's own index.
                            InnerGrid.Children.Remove(_gridSplitters[e.OldStartingIndex]);
                            _gridSplitters.RemoveAt(e.OldStartingIndex);
                        }
                        if (e.OldStartingIndex < InnerGrid.ColumnDefinitions.Count)
                        {
                            InnerGrid.ColumnDefinitions.RemoveAt(e.OldStartingIndex);
                        }

                        InnerGrid.Children.Remove(oldElement);

                        // Update column numbers for remaining elements and grid splitters
                        UpdateGridColumns();
                    }
                    break;

                case NotifyCollectionChangedAction.Replace:
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // A Reset lists no old items, so InnerGrid is emptied wholesale rather than
                    // item by item.
                    InnerGrid.Children.Clear();
                    InnerGrid.ColumnDefinitions.Clear();
                    _gridSplitters.Clear();
                    break;
            }
        }

        /// <summary>
        /// Each element's column comes from its index in Children, and each splitter's column from
        /// its index in the list. The last column's splitter is hidden, since there is no column to
        /// its right to resize against.
        /// </summary>
        private void UpdateGridColumns()
        {
            for (int i = 0; i < Children.Count; i++)
            {
                Grid.SetColumn(Children[i], i);
            }

            //// Update column numbers for existing grid splitters
            for (int i = 0; i < _gridSplitters.Count; i++)
            {
                var gridSplitter = _gridSplitters[i];
                Grid.SetColumn(gridSplitter, i);

                if (i == Children.Count - 1)
                    gridSplitter.Visibility = Visibility.Hidden;
                else
                    gridSplitter.Visibility = Visibility.Visible;
            }        
        }
    }
}
