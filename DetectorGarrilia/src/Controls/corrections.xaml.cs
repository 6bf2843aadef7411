/*
 * A settings panel for a detector's image orientation and its list of pixel and column defects.
 * Init copies the detector's flip and rotate flags into three check boxes and takes a working copy
 * of its defect array. The add buttons append a defect at the cursor of the active acquisition
 * view to that copy, and UpdateListDefects rebuilds the visible list from it. SaveSettings writes
 * back only the orientation flags. The defect list is written to the detector, and persisted, only
 * by the save-defects button.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using PeldaRa.Controls.General;
using Label = System.Windows.Controls.Label;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Hardware.Detector;
using PeldaRa.Controls.Acquisition;

namespace DetectorGarrilia.Controls
{
    /// <summary>
    /// Interaction logic for Corrections.xaml
    /// </summary>
    public partial class Corrections : UserControl
    {
        public IApplication Application
        {
            get
            {
                return Global.application;
            }
        }

        /// <summary>
        /// Set by Init and left null until then; every other method reads the detector from here.
        /// </summary>
        public Detector detector = null;

        /// <summary>
        /// Working copy of the defects, edited in memory; row i of listDefects shows entry i as
        /// long as every entry is a pixel or column defect, because UpdateListDefects skips other
        /// types.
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
            // A closed or missing detector leaves the check boxes and the list in their XAML
            // defaults.
            if (this.detector == null || this.detector.IsOpen == false)
                return;

            ctrlImageFlipHorizontal.IsChecked = this.detector.Settings.Image.FlipHorizontal;
            ctrlImageFlipVertical.IsChecked = this.detector.Settings.Image.FlipVertical;
            ctrlImageRotate.IsChecked = this.detector.Settings.Image.Rotate;

            if (this.detector.Settings.PixelDefects != null)
            {
                // ToList gives a separate list, so adding or removing entries changes nothing in
                // the detector's settings until the save-defects button writes the array back.
                pixelDefects = this.detector.Settings.PixelDefects.ToList<PixelDefect>();
                listDefects.Items.Clear();

                foreach (PixelDefect item in pixelDefects)
                {
                    StackPanel stack = new StackPanel
                    {
                        Orientation = System.Windows.Controls.Orientation.Horizontal
                    };
                        
                    Label label = new Label();
                    stack.Children.Add(label);
                }
            }
            UpdateListDefects();
        }

        /// <summary>
        /// Writes only the three orientation flags; the defect list is not touched here.
        /// </summary>
        public void SaveSettings()
        {
            if (detector == null || detector.IsOpen == false)
                return;

            detector.Settings.Image.FlipHorizontal = ctrlImageFlipHorizontal.IsChecked.Value;
            detector.Settings.Image.FlipVertical = ctrlImageFlipVertical.IsChecked.Value;
            detector.Settings.Image.Rotate = ctrlImageRotate.IsChecked.Value;
        }

        /// <summary>
        /// One handler serves all four buttons and picks the action by comparing sender with each
        /// button.
        /// </summary>
        private void OnDefectButton_Click(object sender, RoutedEventArgs e)
        {
            // The cursor is read only when the active document is an acquisition view; otherwise
            // pos stays null and both add actions do nothing.
            System.Windows.Point? pos = null;
            // The (int) casts drop the fractional part, so a cursor at 10.7, 4.2 stores the point
            // 10, 4.
            if (Application.Document.ActiveDocumentControl is PeldaRa.Controls.Acquisition.AcquisitionControl)
            pos = new System.Windows.Point
                (
                (int)((AcquisitionControl)Application.Document.ActiveDocumentControl).CursorPosition.X,
                (int)((AcquisitionControl)Application.Document.ActiveDocumentControl).CursorPosition.Y                
                );

            if (sender == btnAddPixel)
                #region Add Pixel Defect Button
            {
                if (pos != null)
                {
                    // add defect
                    pixelDefects.Add(new PixelDefect
                    {
                        type = PixelDefectType.pixel,

                        position = pos.Value,

                    });

                    UpdateListDefects();
                }
            }
            #endregion
            else if (sender == btnAddColumn)
            #region Add Column Defect Button
            {
                if (pos != null)
                {
                    // add defect
                    pixelDefects.Add(new PixelDefect
                    {
                        type = PixelDefectType.column,

                        position = pos.Value,

                    });

                    UpdateListDefects();
                }
            }
            #endregion
            else if (sender == btnRemove)
                #region Remove Selected Button
            {
                if (listDefects.Items.Count == 0)
                    return;

                if (listDefects.SelectedIndex < 0)
                    return;

                // SelectedIndex is read again for the second removal; removing from pixelDefects
                // does not change it, so both removals take the same row.
                pixelDefects.RemoveAt(listDefects.SelectedIndex);
                listDefects.Items.RemoveAt(listDefects.SelectedIndex);                
            }
            #endregion
            else if (sender == btnPixelDefectsSave)
            #region Save Defects
            {
                // Save defects
                detector.Settings.PixelDefects = pixelDefects.ToArray<PixelDefect>();

                // Save settings
                detector.SaveProperties();
                // SaveProperties runs first and SaveSettings second, after the new defect array
                // has been assigned to the settings.
                detector.SaveSettings();
            }
            #endregion
        }

        /// <summary>
        /// Clears and rebuilds the whole list on every call, so the rows always follow the order of
        /// pixelDefects.
        /// </summary>
        private void UpdateListDefects()
        {
            listDefects.Items.Clear();

            foreach (PixelDefect pix in pixelDefects)
            {
                PeldaRa.Controls.General.TextBlock text = new PeldaRa.Controls.General.TextBlock();                

                switch (pix.type)
                {
                    case PixelDefectType.pixel:                                                
                        // Stored positions are zero-based and shown one-based: the point 10, 4
                        // appears as "Pixel: 11,5".
                        text.Text = "Pixel: " + (pix.position.X + 1).ToString() + "," + (pix.position.Y + 1).ToString();
                        listDefects.Items.Add(text);
                        break;
                    case PixelDefectType.column:                        
                        // A column defect shows only its X, so the point 10, 4 appears as "Column:
                        // 11".
                        text.Text = "Column: " + (pix.position.X + 1).ToString();
                        listDefects.Items.Add(text);
                        break;
                    // Any other defect type gets no row.
                    default:
                        break;
                }
            }
        }
    }
}
