/*
 * Edits the image orientation flags and a list of pixel and column defects for the detector. Init
 * copies the flip and rotate flags and the stored defect array into a local list, which is
 * rendered as text items in listDefects. Buttons add a defect at the active acquisition view's
 * cursor, remove the selected one, or write the list back to the settings and persist it. The
 * orientation flags are written back only through SaveSettings, while the defects are written only
 * by the save button.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Controls.Acquisition;

namespace GalneTec.Ninox.Controls
{
    /// <summary>
    /// Interaction logic for Corrections.xaml
    /// </summary>
    public partial class Corrections : UserControl
    {
        #region Fields (5) 

        public Detector detector = null;
        public Settings parent = null;
        /// <summary>
        /// Working copy of the defects; item i here is shown as item i in listDefects, which
        /// removal by selected index relies on.
        /// </summary>
        List<GalneTec.Ninox.Classes.PixelDefect> pixelDefects = new List<GalneTec.Ninox.Classes.PixelDefect>();

        #endregion Fields 

        #region Constructors (1) 

        public Corrections()
        {
            InitializeComponent();
        }

        #endregion Constructors 

        #region Properties (1) 

        public IApplication Application
        {
            get
            {
                return PeldaRa.Library.Global.application;
            }
        }

        #endregion Properties 

        #region Methods (5) 

        // Private Methods (3) 

        private void OnDefectButton_Click(object sender, RoutedEventArgs e)
        {
            // The cursor stays null unless the active document is an acquisition control, and in
            // that case the add buttons do nothing.
            Point? tCursor = null; 
            AcquisitionControl acqControl = Application.Document.ActiveDocumentControl as AcquisitionControl;
            // The int casts truncate the cursor to whole pixels, e.g. X 12.7 becomes 12.
            if (acqControl != null) tCursor = new Point((int)acqControl.CursorPosition.X, (int)acqControl.CursorPosition.Y);

            if (sender == btnAddPixel)
            {
                if (tCursor == null) return;
                pixelDefects.Add(new GalneTec.Ninox.Classes.PixelDefect() { type = GalneTec.Ninox.Classes.PixelDefectType.pixel, position = tCursor.Value });
                UpdateListDefects();
            }
            else if (sender == btnAddColumn)
            {
                if (tCursor == null) return;
                pixelDefects.Add(new GalneTec.Ninox.Classes.PixelDefect() { type = GalneTec.Ninox.Classes.PixelDefectType.column, position = tCursor.Value });
                UpdateListDefects();
            }
            else if (sender == btnRemove)
            {
                if (listDefects.Items.Count == 0) return;
                if (listDefects.SelectedIndex < 0) return;
                // The list entry is removed first, while SelectedIndex still points at the chosen
                // item; removing the item from listDefects afterwards changes the selection.
                pixelDefects.RemoveAt(listDefects.SelectedIndex);
                listDefects.Items.RemoveAt(listDefects.SelectedIndex);
            }
            else if (sender == btnPixelDefectsSave)
            {
                // Only this button copies the defects into the settings and persists them; adding
                // or removing a defect changes only the local list.
                detector.Settings.Corrections.PixelDefects = pixelDefects.ToArray();
                detector.SaveSettings();
            }
        }

        private void UpdateListDefects()
        {
            // Rebuilds the whole display from pixelDefects, so the displayed order matches the
            // list order.
            listDefects.Items.Clear();
            foreach (var item in pixelDefects)
            {
                PeldaRa.Controls.General.TextBlock tText = new PeldaRa.Controls.General.TextBlock();
                switch (item.type)
                {
                    case(GalneTec.Ninox.Classes.PixelDefectType.pixel):

                        // Positions are shown one-based: a stored position of (0,4) displays as
                        // "Pixel: 1,5".
                        tText.Text = "Pixel: " + (item.position.X + 1).ToString() + "," + (item.position.Y + 1).ToString();
                        listDefects.Items.Add(tText);
                        break;

                    case(GalneTec.Ninox.Classes.PixelDefectType.column):
                        // Column defects show only X, also one-based, so X 9 displays as "Column:
                        // 10".
                        tText.Text = "Column: " + (item.position.X + 1).ToString();
                        listDefects.Items.Add(tText);
                        break;
                }
            }
        }

        /// <summary>
        /// Initializes the control
        /// </summary>
        public void Init(Detector detector, Settings parentControl)
        {
            parent = parentControl;
            this.detector = detector;
            // For a missing or closed detector, the orientation boxes and defect list are left as
            // they were.
            if (this.detector == null || !this.detector.IsOpen) 
                return;

            ctrlImageFlipHorizontal.IsChecked = this.detector.Settings.Data.FlipHorizontal;
            ctrlImageFlipVertical.IsChecked = this.detector.Settings.Data.FlipVertical;
            ctrlImageRotate.IsChecked = this.detector.Settings.Data.Rotate;


            // When no defects are stored, the existing local list is kept, which is empty on the
            // first Init.
            if (this.detector.Settings.Corrections.PixelDefects != null)
            {
                // ToList makes a new list, so later adds and removes do not alter the settings
                // array until it is saved.
                pixelDefects = this.detector.Settings.Corrections.PixelDefects.ToList();
                listDefects.Items.Clear();
                foreach (var item in pixelDefects)
                {
                    StackPanel tStack = new StackPanel() { Orientation = Orientation.Horizontal };
                    tStack.Children.Add(new Label() );
                }
            }
            UpdateListDefects();
        }

        /// <summary>
        /// Saves the current control settings
        /// </summary>
        public void SaveSettings()
        {
            if (detector == null || !detector.IsOpen) return;

            // As in the other panels, the casts assume the checkboxes are never null.
            detector.Settings.Data.FlipHorizontal = (bool)ctrlImageFlipHorizontal.IsChecked;
            detector.Settings.Data.FlipVertical = (bool)ctrlImageFlipVertical.IsChecked;
            detector.Settings.Data.Rotate = (bool)ctrlImageRotate.IsChecked;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        #endregion Methods 
    }
}
