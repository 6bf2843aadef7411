/*
 * Edits a detector's image orientation settings and its list of defective pixels and columns. Init
 * copies the flip and rotate flags into check boxes, and copies the detector's defect array into a
 * private working list. The add and remove buttons change that list, and UpdateListDefects mirrors
 * it into listDefects. The detector's defects change only when the save button copies the list
 * back and saves the detector's settings. The flip and rotate flags reach detector.Settings only
 * through SaveSettings.
 */
using System;
using System.Windows;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Controls.General;
using PeldaRa.Controls.General.Editors;
using System.Collections.Generic;

namespace DetectorAndor.Controls
{
    public partial class Corrections
    {
        // Singletons
        public IApplication Application => Global.application;

        // variables
        public DetectorAndorCMOS.Detector detector = null;

        /// <summary>
        /// Working copy of the defects. Entry i matches item i of listDefects, and the remove
        /// button relies on that match.
        /// </summary>
        private List<DetectorAndorCMOS.PixelDefect> pixelDefects = new List<DetectorAndorCMOS.PixelDefect>();

        // ------------------------------------------------------------------------
        public Corrections()
        {
            InitializeComponent();
        }
        // ------------------------------------------------------------------------------------------------------------------------------------------------------------
        private void UserControl_Loaded( object sender, RoutedEventArgs e )
        {
        }
        // ------------------------------------------------------------------------------------------------------------------------------------------------------------
        public void Init( DetectorAndorCMOS.Detector detector )
        {
			this.detector = detector;
			if ( this.detector == null || !this.detector.IsOpen ) return;

            ctrlImageFlipHorizontal.IsChecked = this.detector.Settings.Image.FlipHorizontal;
            ctrlImageFlipVertical.IsChecked = this.detector.Settings.Image.FlipVertical;
            ctrlImageRotate.IsChecked = this.detector.Settings.Image.Rotate;

            if ( this.detector.Properties.PixelDefects != null )
            {
                // Copying the array keeps edits made here away from detector.Properties until the
                // save button is used.
                pixelDefects = new List<DetectorAndorCMOS.PixelDefect>( this.detector.Properties.PixelDefects );
                listDefects.Items.Clear();
            }
            else
            {
                pixelDefects = new List<DetectorAndorCMOS.PixelDefect>();
            }

            // Runs even when the detector has no defects, so the list shows the empty working
            // copy.
            UpdateListDefects();
        }
        // ------------------------------------------------------------------------------------------------------------------------------------------------------------
        public void SaveSettings()
        {
            if ( detector == null  || !detector.IsOpen )  return;

            detector.Settings.Image.FlipHorizontal = ctrlImageFlipHorizontal.IsChecked.Value;
            detector.Settings.Image.FlipVertical = ctrlImageFlipVertical.IsChecked.Value;
            detector.Settings.Image.Rotate = ctrlImageRotate.IsChecked.Value;
        }
        // ------------------------------------------------------------------------------------------------------------------------------------------------------------
        private void OnDefectButton_Click( object sender, RoutedEventArgs e )
        {
            Point? p = null;
            // The new defect's position is the cursor position of the active acquisition document,
            // cut to whole pixels. With no such document, p stays null and the add buttons do
            // nothing.
            var dc = Application.Document.ActiveDocumentControl as PeldaRa.Controls.Acquisition.AcquisitionControl;
            if ( dc != null ) p = new Point( (int)dc.CursorPosition.X, (int)dc.CursorPosition.Y );

            if ( sender == btnAddPixel )
            {
                if ( p != null )
                {
                    pixelDefects.Add( new DetectorAndorCMOS.PixelDefect() { type = DetectorAndorCMOS.PixelDefectType.pixel, position = p.Value } );
                    UpdateListDefects();
                }
            }
            else if ( sender == btnAddColumn )
            {
                if ( p != null )
                {
                    // A column defect stores the whole cursor point, but only its X is shown in
                    // the list.
                    pixelDefects.Add( new DetectorAndorCMOS.PixelDefect() { type = DetectorAndorCMOS.PixelDefectType.column, position = p.Value } );
                    UpdateListDefects();
                }
            }
            else if ( sender == btnRemove )
            {
                if ( listDefects.Items.Count <= 0 || listDefects.SelectedIndex < 0 ) return;
                // The working list is changed first, while SelectedIndex still points at the
                // chosen item; removing the list item first would move or clear the selection
                // before it is used.
                pixelDefects.RemoveAt( listDefects.SelectedIndex );
                listDefects.Items.RemoveAt( listDefects.SelectedIndex );
            }
            else if ( sender == btnPixelDefectsSave )
            {
                if ( detector == null ) return;
                // The list is copied into an array for the detector, and then the detector's
                // settings are saved so the defects persist.
                detector.Properties.PixelDefects = pixelDefects.ToArray();
                detector.SaveSettings();
            }
        }
        // ------------------------------------------------------------------------------------------------------------------------------------------------------------
        private void UpdateListDefects()
        {
            // Rebuilds the list from scratch, with one entry per pixel or column defect in list
            // order.
            listDefects.Items.Clear();
            foreach ( var pd in pixelDefects )
            {
                var tb = new PeldaRa.Controls.General.TextBlock();
                switch ( pd.type )
                {
                    case DetectorAndorCMOS.PixelDefectType.pixel:
                        // Positions are shown counting from 1, so a defect stored at (0,4) appears
                        // as Pixel: 1,5.
                        tb.Text = "Pixel: " + ( pd.position.X + 1 ).ToString() + "," + ( pd.position.Y + 1 ).ToString();
                        listDefects.Items.Add( tb );
                        break;
                    case DetectorAndorCMOS.PixelDefectType.column:
                        tb.Text = "Column: " + ( pd.position.X + 1 ).ToString();
                        listDefects.Items.Add( tb );
                        break;
                }
            }
        }
        // ------------------------------------------------------------------------------------------------------------------------------------------------------------
    }
}
