/*
 * Stacks each element of Children in its own grid row, with a transparent 5-pixel GridSplitter
 * along the bottom of that row. Children is the content property. Its change handler mirrors each
 * add or remove into three places at the same index: InnerGrid's row definitions, InnerGrid's
 * child list and the private splitter list. After every add or remove, UpdateGridRows renumbers
 * rows and sets each element's bottom margin. Every row except the last gets a 5-pixel gap for its
 * splitter, and the last row's splitter is hidden. Reset empties all three, and Move and Replace
 * make no change to InnerGrid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

namespace PeldaRa.Controls.General
{
    [ContentProperty("Children")]

    public partial class SplittedRowGrid : UserControl
    {

        /// <summary>
        /// Kept in row order: splitter i belongs to row i and to Children[i].
        /// </summary>
        private List<GridSplitter> _gridSplitters = new List<GridSplitter>();

        
        public SplittedRowGrid()
        {
            Children = new ObservableCollection<FrameworkElement>();
            Children.CollectionChanged += Children_CollectionChanged;

            InitializeComponent();
        }

        public ObservableCollection<FrameworkElement> Children { get; private set; }

        public void SetRowHeight(int index, double height)
        {
            // An index out of range is ignored. The height is in pixels, and GridLength throws for
            // negative, NaN or infinite values.
            if (index >= 0 && index < InnerGrid.RowDefinitions.Count)
            {
                InnerGrid.RowDefinitions[index].Height = new GridLength(height);
            }
        }

        public double GetRowHeight(int index)
        {
            if (index >= 0 && index < InnerGrid.RowDefinitions.Count)
            {
                // A row still at its default star height returns its star factor, 1, not pixels,
                // until SetRowHeight gives it a pixel height.
                return InnerGrid.RowDefinitions[index].Height.Value;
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

                        // Add a new row definition
                        var rowDefinition = new RowDefinition { MinHeight = 40 };
                        // Inserting at NewStartingIndex shifts later definitions down, so the new
                        // row lines up with the new element's index in Children.
                        InnerGrid.RowDefinitions.Insert(e.NewStartingIndex, rowDefinition);

                        // Create and add a GridSplitter
                        var gridSplitter = new GridSplitter { Background = Brushes.Transparent, Height = 5, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Bottom };
                        Grid.SetRow(gridSplitter, e.NewStartingIndex);
                        _gridSplitters.Insert(e.NewStartingIndex, gridSplitter);

                        var m = newElement.Margin;
                        // The bottom margin is zeroed here and then set again by UpdateGridRows,
                        // which also adjusts the element that used to be last.
                        m.Bottom = 0;
                        newElement.Margin = m;

                        Grid.SetRow(newElement, e.NewStartingIndex);
                        InnerGrid.Children.Add(newElement);

                        // Example: adding a third element to [A, B] gives A and B a bottom margin
                        // of 5 and visible splitters, while the new element gets a margin of 0 and
                        // a hidden splitter.
                        InnerGrid.Children.Add(gridSplitter);
                        // Update row numbers for existing elements and grid splitters
                        UpdateGridRows();
                    }
                    break;

                case NotifyCollectionChangedAction.Move:
                    break;

                case NotifyCollectionChangedAction.Remove:
                    {
                        // The element and its splitter both leave InnerGrid.Children.
                        var oldElement = (FrameworkElement)e.OldItems[0];

                        // Remove the corresponding row definition and GridSplitter
                        if (e.OldStartingIndex < _gridSplitters.Count)
                        {
                            // The splitter at the removed index belongs to the removed element,
                            // because each add inserts its splitter at the element's own index.
                            InnerGrid.Children.Remove(_gridSplitters[e.OldStartingIndex]);
                            _gridSplitters.RemoveAt(e.OldStartingIndex);
                        }
                        if (e.OldStartingIndex < InnerGrid.RowDefinitions.Count)
                        {
                            InnerGrid.RowDefinitions.RemoveAt(e.OldStartingIndex);
                        }

                        InnerGrid.Children.Remove(oldElement);

                        // Update row numbers for remaining elements and grid splitters
                        UpdateGridRows();
                    }
                    break;

                case NotifyCollectionChangedAction.Replace:
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // A Reset lists no old items, so InnerGrid is emptied wholesale rather than
                    // item by item.
                    InnerGrid.Children.Clear();
                    InnerGrid.RowDefinitions.Clear();
                    _gridSplitters.Clear();
                    break;
            }
        }
        /// <summary>
        /// Sets each element's row from its index in Children and each splitter's row from its
        /// index in the list.
        /// </summary>
        private void UpdateGridRows()
        {
            for (int i = 0; i < Children.Count; i++)
            {
                // The last element drops its bottom gap because its splitter is hidden. The others
                // keep 5 pixels, which matches the splitter height.
                if (i ==Children.Count - 1)
                {
                    var m = Children[i].Margin;
                    m.Bottom = 0;
                    Children[i].Margin = m;
                }
                else
                {
                    var m = Children[i].Margin;
                    m.Bottom = 5;
                    Children[i].Margin = m;
                }
                Grid.SetRow(Children[i], i);
            }

            // Update row numbers for existing grid splitters
            for (int i = 0; i < _gridSplitters.Count; i++)
            {
                var gridSplitter = _gridSplitters[i];
                Grid.SetRow(gridSplitter, i);

                if (i == Children.Count - 1)
                    gridSplitter.Visibility = Visibility.Hidden;
                else
                    gridSplitter.Visibility = Visibility.Visible;
            }
        }
    }
}
