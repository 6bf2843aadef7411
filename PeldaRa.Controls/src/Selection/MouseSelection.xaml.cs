/*
 * A drop-down for choosing the mouse selection mode (rectangle, horizontal, vertical, freehand or
 * magic). The popup shows the icon of the current mode. Five Is…Visible properties decide which
 * modes are offered: each one toggles a stack panel in the markup and calls UpdateItems, which
 * rebuilds listBox and, if needed, falls back to Rectangle. The Selection property keeps the
 * chosen mode in selectedItem and draws its icon from the matching named image element. Loaded and
 * listBox selection changes raise SelectionChanged. MouseSelectionListBoxItem is the list entry
 * type, pairing a mode with a 16×16 icon and a label.
 */
using System.Windows;
using System.Windows.Controls;

using System.ComponentModel;
using PeldaRa.Resources;

namespace PeldaRa.Controls.Selection
{
    public partial class MouseSelection : UserControl
    {
        /// <summary>
        /// Mode used when the list has no selected entry. The defaults offer rectangle, horizontal
        /// and vertical, and hide freehand and magic.
        /// </summary>
        private eMouseSelection selectedItem = eMouseSelection.Rectangle;
        private bool isRectangleVisible = true;
        private bool isHorizontalVisible = true;
        private bool isVerticalVisible = true;
        private bool isFreehandVisible = false;
        private bool isMagicVisible = false;
     
        /// <summary>
        /// Raised with listBox as sender and null arguments. Handlers should read the Selection
        /// property.
        /// </summary>
        public SelectionChangedEventHandler SelectionChanged;

        public MouseSelection()
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            this.Loaded += new RoutedEventHandler(Control_Loaded);
        }

        /// <summary>
        /// Copies the selected entry's icon into the popup. It goes through item.Image, which
        /// clones the picture, because the entry's own Image element already has a parent.
        /// </summary>
        private void UpdatePopupContent()
        {
            MouseSelectionListBoxItem item = listBox.SelectedItem as MouseSelectionListBoxItem;
            if (item != null)
            {
                popup.Content = item.Image;
            }
        }    
    
        /// <summary>
        /// Rebuilds the entries in a fixed order, one for each visible mode. It then keeps the
        /// current mode when that mode is still visible and is not Rectangle. Otherwise it resets
        /// to Rectangle, provided Rectangle is visible. Example: with Freehand selected, hiding
        /// Freehand falls through to Selection = Rectangle. If Rectangle is hidden too,
        /// selectedItem keeps its old value. Only the field and the popup icon change here; the
        /// list selection itself is not set.
        /// </summary>
        private void UpdateItems()
        {
            listBox.Items.Clear();

            if (IsRectangleVisible)
                listBox.Items.Add(new MouseSelectionListBoxItem("/PeldaRa.Controls;component/Resources/Images/DocumentControl/Selection/SelectRectangle.png", eMouseSelection.Rectangle));
            if (IsHorizontalVisible)
                listBox.Items.Add(new MouseSelectionListBoxItem("/PeldaRa.Controls;component/Resources/Images/DocumentControl/Selection/SelectHorizontal.png", eMouseSelection.Horizontal));
            if (IsVerticalVisible)
                listBox.Items.Add(new MouseSelectionListBoxItem("/PeldaRa.Controls;component/Resources/Images/DocumentControl/Selection/SelectVertical.png", eMouseSelection.Vertical));
            if (IsFreehandVisible)
                listBox.Items.Add(new MouseSelectionListBoxItem("/PeldaRa.Controls;component/Resources/Images/DocumentControl/Selection/SelectFreehand.png", eMouseSelection.Freehand));
            if (IsMagicVisible)
                listBox.Items.Add(new MouseSelectionListBoxItem("/PeldaRa.Controls;component/Resources/Images/DocumentControl/Selection/MagicSelect.png", eMouseSelection.Magic));

            if (IsHorizontalVisible && selectedItem == eMouseSelection.Horizontal)
                return;
            if (IsVerticalVisible && selectedItem == eMouseSelection.Vertical)
                return;
            if (IsFreehandVisible && selectedItem == eMouseSelection.Freehand)
                return;
            if (IsMagicVisible && selectedItem == eMouseSelection.Magic)
                return;

            if (IsRectangleVisible)
                Selection = eMouseSelection.Rectangle;
        }

        public eMouseSelection Selection
        {
            set
            {
                // A value outside the five handled modes leaves img null.
                Image img = null;

                switch (value)
                {
                    case eMouseSelection.Rectangle:
                        img = imgRectangle;
                        break;
                    case eMouseSelection.Horizontal:
                        img = imgHorizontal;
                        break;
                    case eMouseSelection.Vertical:
                        img = imgVertical;
                        break;
                    case eMouseSelection.Freehand:
                        img = imgFreehand;
                        break;
                    case eMouseSelection.Magic:
                        img = imgMagic;
                        break;
                }

                // The source is cloned into a new Image because the named image element is already
                // in the visual tree and cannot be placed in the popup too.
                popup.Content = new Image() { Source = img.Source.Clone(), Width = 16, Height = 16 };
                selectedItem = value;
            }
            get
            {               
                // The list's selected entry takes precedence. The field is only the fallback when
                // nothing is selected, such as right after UpdateItems clears the list.
                MouseSelectionListBoxItem item = listBox.SelectedItem as MouseSelectionListBoxItem;
                if (item == null)
                    return selectedItem;
                else
                    return item.Mode;
            }
        }

        public bool IsRectangleVisible
        {
            get
            {
                return isRectangleVisible;
            }
            set
            {
                isRectangleVisible = value;
                // Each visibility setter hides the matching panel in the markup and rebuilds the
                // list, so a hidden mode disappears from both places and can reset the current
                // mode.
                if (value)
                    stackRectangle.Visibility = Visibility.Visible;
                else
                    stackRectangle.Visibility = Visibility.Collapsed;

                UpdateItems();
            }
        }

        public bool IsHorizontalVisible
        {
            get
            {
                return isHorizontalVisible;
            }
            set
            {
                isHorizontalVisible = value;
                if (value)
                    stackHorizontal.Visibility = Visibility.Visible;
                else
                    stackHorizontal.Visibility = Visibility.Collapsed;

                UpdateItems();
            }
        }

        public bool IsVerticalVisible
        {
            get
            {
                return isVerticalVisible;
            }
            set
            {
                isVerticalVisible = value;
                if (value)
                    stackVertical.Visibility = Visibility.Visible;
                else
                    stackVertical.Visibility = Visibility.Collapsed;
                UpdateItems();
            }
        }

        public bool IsFreehandVisible
        {
            get
            {
                return isFreehandVisible;
            }
            set
            {
                isFreehandVisible = value;
                if (value)
                    stackFreehand.Visibility = Visibility.Visible;
                else
                    stackFreehand.Visibility = Visibility.Collapsed;
                UpdateItems();
            }
        }

        public bool IsMagicVisible
        {
            get
            {
                return isMagicVisible;
            }
            set
            {
                isMagicVisible = value;
                if (value)
                    stackMagic.Visibility = Visibility.Visible;
                else
                    stackMagic.Visibility = Visibility.Collapsed;
                UpdateItems();
            }
        }

        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
  
            // Raises SelectionChanged even though the user picked nothing, so listeners learn the
            // starting mode.
            UpdateItems();

            if(SelectionChanged != null)
                SelectionChanged(listBox, null);
        }

        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MouseSelectionListBoxItem item = listBox.SelectedItem as MouseSelectionListBoxItem;
            popup.IsPopupOpen = false;

            // Clearing the list in UpdateItems can raise this event with no selected item. The
            // guard makes that case a no-op apart from closing the popup.
            if (item == null)
                return;

            // Routes through the Selection setter, so the popup icon and the fallback field stay
            // in step with the list.
            Selection = item.Mode;

            if (SelectionChanged != null)
                SelectionChanged(listBox, null);
        }

        private void popup_PopupOpened(object sender, RoutedEventArgs e)
        {
            listBox.Focus();
        }
    }

    /// <summary>
    /// List entry for one selection mode. Mode is what Selection reports, and Image produces a
    /// detached copy of the icon for the popup.
    /// </summary>
    class MouseSelectionListBoxItem : ListBoxItem
    {
        public MouseSelectionListBoxItem()
        {
            // Applies the themed list-item style from the application resources when the resource
            // resolves to a Style.
            Style itemStyle = System.Windows.Application.Current.FindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.ListBoxItemStyleKey) as Style;
            if (itemStyle != null)
                this.Style = itemStyle;
        }

        public MouseSelectionListBoxItem(string imageURI, eMouseSelection mode)
        {
            Style itemStyle = System.Windows.Application.Current.FindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.ListBoxItemStyleKey) as Style;
            if (itemStyle != null)
                this.Style = itemStyle;

            ImageURI = imageURI;
            Mode = mode;

            StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal };
            Image img = Global.GetImageFromURI(imageURI, 16, 16);
            panel.Children.Add(img);

            // The label text is the enum member name, for example "Freehand".
            panel.Children.Add(new Label() { Content = mode.ToString() });
            this.Content = panel;
        }

        public eMouseSelection Mode
        {
            get;
            set;
        }

        public string ImageURI
        {
            get;
            set;
        }

        public Image Image
        {
            get
            {
                try
                {
                    Image img = new Image();
                    // Clones the source of the first child of the content panel, so the copy can
                    // have its own parent. An entry built with the parameterless constructor has
                    // no such content, so the cast fails and the catch returns null.
                    img.Source = ((Image)((StackPanel)this.Content).Children[0]).Source.Clone();
                    img.Width = 16;
                    img.Height = 16;
                    img.Stretch = System.Windows.Media.Stretch.Fill;
                    return img;
                }
                catch
                {
                    return null;
                }
            }
        }
    }
}
