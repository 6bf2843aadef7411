// Stand-in for the Actipro shared controls: a button that opens its PopupContent in a popup, and the animated expander (a plain Expander).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ActiproSoftware.Windows.Controls
{
    public enum PopupButtonDisplayMode
    {
        Split = 1,
    }

    /// <summary>Button whose click opens (or closes) a popup showing PopupContent.</summary>
    public class PopupButton : Button
    {
        readonly Popup popup;

        public PopupButton()
        {
            popup = new Popup { PlacementTarget = this, StaysOpen = false, Child = new ContentPresenter() };
            AddLogicalChild(popup);
            popup.Opened += (s, e) => PopupOpened?.Invoke(this, new RoutedEventArgs(null, this));
            popup.Closed += (s, e) => PopupClosed?.Invoke(this, new RoutedEventArgs(null, this));
        }

        /// <summary>
        /// This is only stored. Split draws no separate drop-down part, so a click anywhere toggles
        /// the popup, unlike the Actipro split button, whose main part clicks without opening it.
        /// </summary>
        public PopupButtonDisplayMode DisplayMode { get; set; }

        /// <summary>Menu opened below the button on a click when there is no PopupContent.</summary>
        public ContextMenu PopupMenu { get; set; }

        public object PopupContent
        {
            get { return ((ContentPresenter)popup.Child).Content; }
            set { ((ContentPresenter)popup.Child).Content = value; }
        }

        public event EventHandler<CancelRoutedEventArgs> PopupOpening;
        public event RoutedEventHandler PopupOpened;
        public event RoutedEventHandler PopupClosed;

        public bool IsPopupOpen
        {
            get { return popup.IsOpen; }
            set
            {
                if (value && !popup.IsOpen)
                    PopupOpening?.Invoke(this, new CancelRoutedEventArgs(null, this));
                // The popup opens even when a PopupOpening handler sets Cancel, whereas the
                // Actipro button then stays closed.
                popup.IsOpen = value;
            }
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (PopupContent != null)
                IsPopupOpen = !IsPopupOpen;
            else if (PopupMenu != null)
            {
                PopupMenu.PlacementTarget = this;
                PopupMenu.Placement = PlacementMode.Bottom;
                PopupMenu.IsOpen = true;
            }
        }
    }

    public class AnimatedExpander : Expander
    {
    }
}

namespace ActiproSoftware.Windows.Controls.ColorSelection
{
    /// <summary>Holds the picked colour (no spectrum is drawn).</summary>
    public class SpectrumColorPicker : Control
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(System.Windows.Media.Color), typeof(SpectrumColorPicker),
            new FrameworkPropertyMetadata(System.Windows.Media.Colors.White, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((SpectrumColorPicker)d).SelectedColorChanged?.Invoke(d, new RoutedPropertyChangedEventArgs<System.Windows.Media.Color>((System.Windows.Media.Color)e.OldValue, (System.Windows.Media.Color)e.NewValue))));

        public System.Windows.Media.Color SelectedColor
        {
            get { return (System.Windows.Media.Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<System.Windows.Media.Color> SelectedColorChanged;
    }
}
