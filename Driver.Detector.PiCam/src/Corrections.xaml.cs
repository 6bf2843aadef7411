/*
 * Edits the detector's image orientation flags and its list of pixel and column defects. Init
 * copies the flip and rotate flags into the checkboxes and copies the stored defect array into a
 * working list, then redraws the list box from that list. The button handler adds defects at the
 * acquisition cursor, removes the selected one, or writes the list back to the detector and saves
 * it. SaveSettings writes only the orientation checkboxes back, so defect edits are kept only
 * through the save button. Init, SaveSettings and the defect save all do nothing unless a detector
 * is set and open.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ActiproSoftware.Collections.ObjectModel;
using PeldaRa.Controls;
using PeldaRa.Controls.Acquisition;
using PeldaRa.Controls.Document;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using TextBlock = PeldaRa.Controls.General.TextBlock;
using System.Windows;
using System.Windows.Controls;
using DetectorPiCam.Classes;
using PixelDefect = DetectorPiCam.Classes.PixelDefect;
using PixelDefectType = DetectorPiCam.Classes.PixelDefectType;

namespace DetectorPiCam.Controls
{
    /// <summary>
    /// Interaction logic for Corrections.xaml
    /// </summary>
    public partial class Corrections : UserControl
    {
        /// <summary>
        /// Read from Global.application each time it is used, so it follows whatever host is
        /// current.
        /// </summary>
        public IApplication Application => Global.application;

        public Detector detector = null;
        public Settings parent = null;
        /// <summary>
        /// Working copy of the defects; adds and removes change only this list until the save
        /// button copies it into the detector settings.
        /// </summary>
        List<PixelDefect> pixelDefects = new List<PixelDefect>();

        public Corrections()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void Init(Detector detector, Settings parentControl)
        {
            parent = parentControl;
            this.detector = detector;

            // Detector and parent are stored even when the detector is closed, but the controls
            // then keep their current values.
            if (this.detector == null || !this.detector.IsOpen)
                return;

            // Image 
            ctrlImageFlipHorizontal.IsChecked = this.detector.SettingsBase.Data.FlipHorizontal;
            ctrlImageFlipVertical.IsChecked = this.detector.SettingsBase.Data.FlipVertical;
            ctrlImageRotate.IsChecked = this.detector.SettingsBase.Data.Rotate;

            // Pixel Defects
            if (this.detector.Settings.Corrections.PixelDefects != null)
            {
                // ToList makes a new list, so later edits do not touch the settings array until it
                // is saved.
                pixelDefects = this.detector.Settings.Corrections.PixelDefects.ToList();
                listDefects.Items.Clear();
                foreach (PixelDefect item in pixelDefects)
                {
                    var panel = new StackPanel { Orientation = Orientation.Horizontal };
                    panel.Children.Add(new Label());

                }
            }

            // When the stored defects are null, the list box shows whatever pixelDefects already
            // held, which starts out empty.
            UpdateListDefects();
        }

        public void SaveSettings()
        {
            if (detector == null || !detector.IsOpen)
                return;

            // Needs each checkbox to hold true or false, because .Value on a null IsChecked
            // throws.
            detector.SettingsBase.Data.FlipHorizontal = ctrlImageFlipHorizontal.IsChecked.Value;
            detector.SettingsBase.Data.FlipVertical = ctrlImageFlipVertical.IsChecked.Value;
            detector.SettingsBase.Data.Rotate = ctrlImageRotate.IsChecked.Value;
        }

        private void OnDefectButton_Click(object sender, RoutedEventArgs e)
        {
            // Stays null unless the active document is an AcquisitionControl, and then both add
            // buttons do nothing.
            Point? cursorPosition = null;

            var acquisitionControl = Application.Document.ActiveDocumentControl as AcquisitionControl;
            if (acquisitionControl != null)
                cursorPosition = new Point((int)acquisitionControl.CursorPosition.X, (int)acquisitionControl.CursorPosition.Y);

            if (sender == btnAddPixel)
            {
                if (cursorPosition.HasValue)
                {
                    pixelDefects.Add(new PixelDefect() { type = PixelDefectType.pixel, position = cursorPosition.Value });
                    UpdateListDefects();
                }
            }
            else if (sender == btnAddColumn)
            {
                if (cursorPosition.HasValue)
                {
                    // A column defect keeps the full cursor point, but the list shows only its X.
                    pixelDefects.Add(new PixelDefect() { type = PixelDefectType.column, position = cursorPosition.Value });
                    UpdateListDefects();
                }
            }
            else if (sender == btnRemove)
            {
                // SelectedIndex is -1 when nothing is selected, so this also covers an empty list.
                if (listDefects.Items.Count == 0 || listDefects.SelectedIndex < 0)
                    return;

                // The same index works in both collections because UpdateListDefects adds one
                // entry per pixel or column defect, in list order. The list entry is removed
                // directly rather than by a full redraw.
                pixelDefects.RemoveAt(listDefects.SelectedIndex);
                listDefects.Items.RemoveAt(listDefects.SelectedIndex);
            }
            else if (sender == btnPixelDefectsSave)
            {
                if (detector == null || !detector.IsOpen)
                    return;

                // ToArray stores a separate snapshot, and SaveSettings then persists it together
                // with the other detector settings.
                detector.Settings.Corrections.PixelDefects = pixelDefects.ToArray();
                detector.SaveSettings();
            }
        }

        private void UpdateListDefects()
        {
            listDefects.Items.Clear();

            foreach (PixelDefect pixelDefect in pixelDefects)
            {
                TextBlock textBlock = new TextBlock();
                
                // Only the pixel and column types are listed; a defect of any other type gets no
                // entry.
                switch (pixelDefect.type)
                {
                    case PixelDefectType.pixel:
                        // Positions are shown 1-based, so a defect at (0, 4) reads "Pixel: 1,5".
                        textBlock.Text = "Pixel: " + (pixelDefect.position.X + 1) + "," + (pixelDefect.position.Y + 1);
                        listDefects.Items.Add(textBlock);
                        break;

                    case PixelDefectType.column:
                        textBlock.Text = "Column: " + (pixelDefect.position.X + 1);
                        listDefects.Items.Add(textBlock);
                        break;
                }
            }
        }
    }
}
