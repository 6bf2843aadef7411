/*
 * Lets the user resize an image: assigning Image copies its current rendered size into the width
 * and height inputs, and accepting writes those values back as explicit Width and Height.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;

using ActiproSoftware.Windows.Controls.Ribbon;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library;
using ActiproSoftware.Shared.Imaging;

namespace PeldaRa.RTFEditor {
    /// <summary>
    /// Interaction logic for ControlImageProperties.xaml
    /// </summary>
    public partial class ControlImageProperties : UserControl {
        public ControlImageProperties() {
            InitializeComponent();
        }

        Image image = null;
        public Image Image {
            get { return image; }
            set {
                if (image == value) return;
                
                image = value;
                // The int cast truncates the rendered size, e.g. an ActualWidth of 120.7 shows as
                // 120.
                ctrlImageWidth.Value = (int)image.ActualWidth;
                ctrlImageHeight.Value = (int)image.ActualHeight;
            }
        }

        private void OnAcceptChanges(object sender, RoutedEventArgs e) {
            // Fill makes the picture fill the new box, even when the entered width and height
            // change its aspect ratio.
            image.Stretch = Stretch.Fill;
            image.Width = ctrlImageWidth.Value;
            image.Height = ctrlImageHeight.Value;
        }
    }
}
