/*
 * Edits image orientation flags, the InGaAs saw-tooth correction flag and a list of defective
 * pixels and columns for a detector. Init copies the flags and the detector's pixel defects into
 * the control. The defects are kept in a private list that mirrors listDefects item for item.
 * SaveSettings writes back only the flags. Defects are added at the cursor position of the active
 * acquisition document and removed by list selection. They reach the detector only when the save
 * button stores them in its properties and saves both properties and settings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library;

namespace DetectorAndor.Controls
{
    /// <summary>
    /// Interaktionslogik für Corrections.xaml
    /// </summary>
    public partial class Corrections : UserControl
    {
        /// <summary>
        /// Camera type code compared with Capabilities.ulCameraType to decide whether the InGaAs
        /// group is shown.
        /// </summary>
        private const uint CameraTypeInGaAs = 14;

        public IApplication Application{
            get { return PeldaRa.Library.Global.application; } 
        }

        public Detector detector = null;
        /// <summary>
        /// Working copy of the defects; index i here matches item i of listDefects, and removal
        /// relies on that.
        /// </summary>
        List<PixelDefect> pixelDefects = new List<PixelDefect>();

        public Corrections()
        {
            InitializeComponent();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void Init(Detector detector)
        {
            this.detector = detector;

            if (this.detector == null || !this.detector.IsOpen)
                return;

            ctrlImageFlipHorizontal.IsChecked = this.detector.Settings.Image.FlipHorizontal;
            ctrlImageFlipVertical.IsChecked = this.detector.Settings.Image.FlipVertical;
            ctrlImageRotate.IsChecked = this.detector.Settings.Image.Rotate;

            ctrlInGaAsCorrection.IsChecked = this.detector.Settings.General.CorrectInGaAsSawToothPattern;
            // Any camera type other than this one hides the InGaAs correction group.
            if (detector.Properties.Capabilities.ulCameraType != CameraTypeInGaAs)
                groupInGaAs.Visibility = System.Windows.Visibility.Collapsed;

            if (this.detector.Properties.PixelDefects != null)
            {
                // A new list is built, so additions and removals here leave the detector's array
                // untouched until save replaces it.
                pixelDefects = new List<PixelDefect>(this.detector.Properties.PixelDefects);
                listDefects.Items.Clear();
            }
            else
            {
                pixelDefects = new List<PixelDefect>();
            }
            UpdateListDefects();
        }

        public void SaveSettings()
        {
            if (detector == null || !detector.IsOpen)
                return;

            detector.Settings.Image.FlipHorizontal = ctrlImageFlipHorizontal.IsChecked.Value;
            detector.Settings.Image.FlipVertical = ctrlImageFlipVertical.IsChecked.Value;
            detector.Settings.Image.Rotate = ctrlImageRotate.IsChecked.Value;

            detector.Settings.General.CorrectInGaAsSawToothPattern = ctrlInGaAsCorrection.IsChecked.Value;
        }

        private void OnDefectButton_Click(object sender, RoutedEventArgs e)
        {
            // The cursor position is truncated to whole pixels. With no active acquisition
            // document it stays null, and both add buttons do nothing.
            Point? position = null;
            PeldaRa.Controls.Acquisition.AcquisitionControl acqCtrl = Application.Document.ActiveDocumentControl as PeldaRa.Controls.Acquisition.AcquisitionControl;
            if (acqCtrl != null)
            {
                position = new Point((int)acqCtrl.CursorPosition.X, (int)acqCtrl.CursorPosition.Y);
            }


            if (sender == btnAddPixel)
            {
                if (position.HasValue)
                {
                    pixelDefects.Add(new PixelDefect()
                    {
                        type = PixelDefectType.pixel,
                        position = position.Value
                    });
                    UpdateListDefects();
                }
            }
            else
            if (sender == btnAddColumn)
            {
                if (position.HasValue)
                {
                    pixelDefects.Add(new PixelDefect()
                    {
                        type = PixelDefectType.column,
                        position = position.Value
                    });
                    UpdateListDefects();
                }
            }
            else
            if (sender == btnRemove)
            {
                if (listDefects.Items.Count > 0 && listDefects.SelectedIndex >= 0)
                {
                    // The data entry is removed first because removing the list item changes
                    // SelectedIndex; doing both at the same index keeps the two lists aligned.
                    pixelDefects.RemoveAt(listDefects.SelectedIndex);
                    listDefects.Items.RemoveAt(listDefects.SelectedIndex);
                }
            }
            else
            if (sender == btnPixelDefectsSave)
            {
                if (detector == null)
                    return;
                // Only this button hands the defects to the detector: they replace
                // Properties.PixelDefects, then properties and settings are both persisted.
                detector.Properties.PixelDefects = pixelDefects.ToArray();
                detector.SaveProperties();
                detector.SaveSettings();
            }
        }

        /// <summary>
        /// Rebuilds the displayed list with 1-based coordinates: a pixel at (0, 4) shows as "Pixel:
        /// 1,5" and a column at X 9 as "Column: 10".
        /// </summary>
        private void UpdateListDefects()
        {
            listDefects.Items.Clear();
            foreach (PixelDefect defect in pixelDefects)
            {
                PeldaRa.Controls.General.TextBlock textBlock = new PeldaRa.Controls.General.TextBlock();
                switch (defect.type)
                {
                    case PixelDefectType.pixel:
                        textBlock.Text = "Pixel: " + (defect.position.X+1).ToString() + "," + (defect.position.Y+1).ToString();
                        listDefects.Items.Add(textBlock);
                        break;
                    case PixelDefectType.column:
                        textBlock.Text = "Column: " + (defect.position.X+1).ToString();
                        listDefects.Items.Add(textBlock);
                        break;
                }
            }
        }
    }
}
