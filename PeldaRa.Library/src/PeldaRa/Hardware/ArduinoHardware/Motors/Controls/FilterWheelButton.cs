/*
 * A WPF button that shows a round image stacked above a text label. Setting State swaps the image
 * for one of several PNGs embedded in the assembly. Setting Text updates the label. Images are
 * loaded through ImageFromResource, which returns null instead of throwing when a resource cannot
 * be loaded.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PeldaRa.Hardware.ArduinoHardware.Motors.Controls
{
    public class FilterWheelButton : Button
    {
        #region Variables

        /// <summary>
        /// Backing field for Text; it stays null until Text is set, while the label shows "Text"
        /// from the constructor.
        /// </summary>
        private string text;
        /// <summary>
        /// Starts as None without running the State setter, so the first image comes from the
        /// constructor rather than from the switch below.
        /// </summary>
        private State state = State.None;
        private Image image = new Image();
        private Label label = new Label();
        private StackPanel stack = new StackPanel();

        #endregion Variables

        #region Properties

        /// <summary>
        /// Held only for callers; nothing in this class reads it.
        /// </summary>
        public string Position { get; set; }

        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                this.text = value;
                this.label.Content = this.text;
            }
        }

        public State State
        {
            get
            {
                return this.state;
            }
            set
            {
                this.state = value;
                // A State value with no case here leaves the previous image in place. A resource
                // that fails to load sets the source to null, which hides the circle.
                switch (this.state)
                {
                    case State.None: this.image.Source = ImageFromResource("PeldaRa.Library.Hardware.ArduinoHardware.Motors.FilterWheel.images.kreis.png"); break;
                    case State.Selected: this.image.Source = ImageFromResource("PeldaRa.Library.Hardware.ArduinoHardware.Motors.FilterWheel.images.kreisSel.png"); break;
                    case State.Active: this.image.Source = ImageFromResource("PeldaRa.Library.Hardware.ArduinoHardware.Motors.FilterWheel.images.kreisAct.png"); break;
                }
            }
        }

        #endregion Properties

        #region Constructors

        public FilterWheelButton()
        {
            this.stack.Orientation = System.Windows.Controls.Orientation.Vertical;
            this.image.Source = ImageFromResource("PeldaRa.Library.Hardware.RamanInterfaceBox.FilterWheel.images.kreis.png");
            this.image.SnapsToDevicePixels = true;
            // Stretch.None draws the PNG at its own pixel size instead of scaling it to the
            // button.
            this.image.Stretch = Stretch.None;

            this.label.HorizontalContentAlignment = HorizontalAlignment.Center;
            this.label.VerticalAlignment = VerticalAlignment.Center;
            this.label.Foreground = (Brush)Brushes.Black;
            this.label.Content = "Text";
            this.stack.Children.Add(image);
            this.stack.Children.Add(label);
            this.Content = stack;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Looks the name up in the assembly of the runtime type, so a subclass in another assembly
        /// would search there. Returns null when the name is not found or decoding throws, and
        /// callers assign that null straight to Image.Source.
        /// </summary>
        private ImageSource ImageFromResource(string name)
        {
            try
            {
                Assembly assembly = this.GetType().Assembly;
                string[] ss = assembly.GetManifestResourceNames();
                // Get a stream for the embedded resource.
                System.IO.Stream s = assembly.GetManifestResourceStream(name);
                if (s != null)
                {
                    // Decode the embedded PNG and take its first frame.
                    BitmapDecoder decoder = new PngBitmapDecoder(s, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    // Assign the image source.
                    ImageSource imageSource = decoder.Frames[0];
                    // Only the first decoded frame is used as the image.
                    return imageSource;
                }
                else
                    return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion Methods
    }
}
