// Stand-in for the Actipro ribbon: the window, ribbon, tabs, groups, button panels and buttons as plain WPF controls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Controls.Ribbon
{
    public class RibbonWindow : Window
    {
        public bool IsGlassEnabled { get; set; }

        /// <summary>The application name in the title bar.</summary>
        public string ApplicationName { get { return Title; } set { Title = value; } }
    }
}

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
    public class ExecuteRoutedEventArgs : RoutedEventArgs
    {
        public ExecuteRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }
    }

    public enum StackPanelItemVariantBehavior
    {
        SmallIconsOnly = 1,
        TextOnly,
    }

    /// <summary>The ribbon: a tab control whose tabs are Tab.</summary>
    public class Ribbon : TabControl
    {
        public IEnumerable<Tab> Tabs { get { return Items.OfType<Tab>(); } }
    }

    /// <summary>A ribbon tab: its items (groups) stand side by side; Label is the tab header.</summary>
    [ContentProperty("Items")]
    public class Tab : TabItem
    {
        public Tab() { Content = RibbonItems.Host(Orientation.Horizontal); }
        public ItemCollection Items { get { return ((ItemsControl)Content).Items; } }
        public string Label { get { return Header as string; } set { Header = value; } }
    }

    /// <summary>A ribbon group: a group box whose items stand side by side; Label is its header.</summary>
    [ContentProperty("Items")]
    public class Group : GroupBox
    {
        public Group() { Content = RibbonItems.Host(Orientation.Horizontal); }
        public ItemCollection Items { get { return ((ItemsControl)Content).Items; } }
        public string Label { get { return Header as string; } set { Header = value; } }
    }

    public class StackPanel : System.Windows.Controls.StackPanel
    {
        public StackPanelItemVariantBehavior ItemVariantBehavior { get; set; }
    }

    public class Separator : System.Windows.Controls.Separator { }

    /// <summary>Ribbon button: shows its image and Label; Click reports an ExecuteRoutedEventArgs.</summary>
    public class Button : System.Windows.Controls.Button
    {
        string label;
        ImageSource imageSourceSmall, imageSourceLarge;

        public string Label { get { return label; } set { label = value; Content = RibbonItems.Face(label, imageSourceSmall, imageSourceLarge); } }
        public ImageSource ImageSourceSmall { get { return imageSourceSmall; } set { imageSourceSmall = value; Content = RibbonItems.Face(label, imageSourceSmall, imageSourceLarge); } }
        public ImageSource ImageSourceLarge { get { return imageSourceLarge; } set { imageSourceLarge = value; Content = RibbonItems.Face(label, imageSourceSmall, imageSourceLarge); } }

        static new readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(EventHandler<ExecuteRoutedEventArgs>), typeof(Button));

        public new event EventHandler<ExecuteRoutedEventArgs> Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            RaiseEvent(new ExecuteRoutedEventArgs(ClickEvent, this));
        }
    }

    /// <summary>Ribbon popup button: its content is the popup content; shows its image and Label.</summary>
    [ContentProperty("PopupContent")]
    public class PopupButton : ActiproSoftware.Windows.Controls.PopupButton
    {
        string label;
        ImageSource imageSourceSmall, imageSourceLarge;

        public string Label { get { return label; } set { label = value; Content = RibbonItems.Face(label, imageSourceSmall, imageSourceLarge); } }
        public ImageSource ImageSourceSmall { get { return imageSourceSmall; } set { imageSourceSmall = value; Content = RibbonItems.Face(label, imageSourceSmall, imageSourceLarge); } }
        public ImageSource ImageSourceLarge { get { return imageSourceLarge; } set { imageSourceLarge = value; Content = RibbonItems.Face(label, imageSourceSmall, imageSourceLarge); } }
    }

    public class SplitButton : PopupButton
    {
        public SplitButton() { DisplayMode = PopupButtonDisplayMode.Split; }
    }

    /// <summary>Gallery of colours to pick from; SelectedItem is the picked SolidColorBrush.</summary>
    public class ColorPickerGallery : ListBox
    {
        public ColorPickerGallery()
        {
            ItemsSource = typeof(Colors).GetProperties().Select(p => new SolidColorBrush((Color)p.GetValue(null))).ToList();
            var swatch = new FrameworkElementFactory(typeof(System.Windows.Shapes.Rectangle));
            swatch.SetValue(WidthProperty, 16.0);
            swatch.SetValue(HeightProperty, 16.0);
            swatch.SetBinding(System.Windows.Shapes.Shape.FillProperty, new System.Windows.Data.Binding());
            ItemTemplate = new DataTemplate { VisualTree = swatch };
        }

        public event EventHandler<ObjectPropertyChangedRoutedEventArgs> SelectedItemChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            SelectedItemChanged?.Invoke(this, new ObjectPropertyChangedRoutedEventArgs(null, this, e.RemovedItems.Cast<object>().FirstOrDefault(), SelectedItem));
        }
    }

    static class RibbonItems
    {
        public static ItemsControl Host(Orientation orientation)
        {
            var panel = new FrameworkElementFactory(typeof(System.Windows.Controls.StackPanel));
            panel.SetValue(System.Windows.Controls.StackPanel.OrientationProperty, orientation);
            return new ItemsControl { ItemsPanel = new ItemsPanelTemplate(panel) };
        }

        /// <summary>The face of a ribbon button: its image (large before small) beside its label.</summary>
        public static object Face(string label, ImageSource small, ImageSource large)
        {
            var face = new System.Windows.Controls.StackPanel { Orientation = Orientation.Horizontal };
            if ((large ?? small) != null)
                face.Children.Add(new Image { Source = large ?? small, Height = large != null ? 32 : 16 });
            if (!string.IsNullOrEmpty(label))
                face.Children.Add(new TextBlock { Text = label, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 2, 0) });
            return face;
        }
    }
}

namespace ActiproSoftware.Windows.DocumentManagement
{
    /// <summary>Told of each opened document; keeps no list, as nothing in the program reads one.</summary>
    public class RecentDocumentManager
    {
        public void NotifyDocumentOpened(Uri uri)
        {
        }
    }
}
