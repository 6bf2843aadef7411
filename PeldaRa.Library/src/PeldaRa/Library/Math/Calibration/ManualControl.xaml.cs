/*
 * Edits a list of manual calibration points held in parent.settings.Points, each shown as a
 * ManualPointItem row with an integer position and a double value. Add and Remove change the
 * shared point list directly and then call Update to rebuild the rows. Edits typed into rows reach
 * the list only when Save copies every row back, sorts by X and calls parent.SaveSettings. The
 * parent field must be set before Init or Update run, since they read its settings without a null
 * check.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Controls.General.Editors;

namespace PeldaRa.Library.Math.Calibration {
    /// <summary>
    /// Interaction logic for ManualPointItem.xaml
    /// </summary>
    public partial class ManualPointItem : UserControl {
        public ManualPointItem() {
            InitializeComponent();
        }

        public int Position {
            get { return ctrlPosition.Value; }
            set { ctrlPosition.Value = value; }
        }

        public double Value {
            get { return ctrlValue.Value; }
            set { ctrlValue.Value = value; }
        }
    }

    /// <summary>
    /// Interaction logic for ManualControl.xaml
    /// </summary>
    public partial class ManualControl : CalibrationUIBase {
        internal Manual parent;

        public ManualControl () {
            InitializeComponent();
        }

        /// <summary>
        /// Orders points ascending by X, and equal X values compare as equal.
        /// </summary>
        private static int CompareByX(Point x, Point y) {
            if (x.X == y.X) return 0;
            else if (x.X > y.X) return 1;
            else return -1;
        }

        /// <summary>
        /// Sorts only when a position to select is given, so a point added without a document stays
        /// at the end; the row whose X equals that position is selected and its value editor
        /// focused.
        /// </summary>
        public void Update(int? selectedPixelPosition = null) {
            if(selectedPixelPosition != null) {
                parent.settings.Points.Sort(CompareByX);
            }

            ctrlList.Items.Clear ();
            foreach(var pt in parent.settings.Points) {
                var ctrl = new ManualPointItem();
                ctrl.Position = (int)pt.X;
                ctrl.Value = pt.Y;

                ctrlList.Items.Add (ctrl);
                if (selectedPixelPosition != null && selectedPixelPosition.Value == pt.X) {
                    ctrlList.SelectedItem = ctrl;
                    ctrl.ctrlValue.Focus();
                }
            }
        }

        public override bool Init(CalibrationBase calibrationBase) {
            Update ();
            return true;
        }

        private void btnNew_Click(object sender, RoutedEventArgs e) {
            if (parent == null) return;

            IDocumentControl document = parent.Application.UserInterface.GetActiveDocumentWindow();
            if (document != null) {
                double currentValue = document.CursorPosition.X;
                // The value defaults to the cursor X and is replaced by the x calibration entry at
                // the truncated index when the array is long enough; for example, cursor 12.7 with
                // 20 entries reads ValueArray[12].
                if (document.Document != null && document.Document.xCalibration != null && document.Document.xCalibration.ValueArray != null && document.Document.xCalibration.ValueArray.Length > document.CursorPosition.X)
                    currentValue = document.Document.xCalibration.ValueArray[(int)document.CursorPosition.X];
                parent.settings.Points.Add (new Point(document.CursorPosition.X, currentValue)); 
                Update((int)document.CursorPosition.X);
            }
            else {
                parent.settings.Points.Add (new Point()); 
                Update();
            }
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e) {
            if (parent == null) return;

            if(ctrlList.SelectedItems.Count > 0) {
                // SelectedIndex lines up with Points because Update builds the rows in list order.
                parent.settings.Points.RemoveAt (ctrlList.SelectedIndex);
                Update ();
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e) {
            if (parent == null) return;

            parent.settings.Points.Clear ();
            foreach(ManualPointItem ctrl in ctrlList.Items) {
                parent.settings.Points.Add (new Point (ctrl.Position, ctrl.Value));
            }
            parent.settings.Points.Sort (CompareByX);

            Update ();
            parent.SaveSettings ();
        }
    }
}
