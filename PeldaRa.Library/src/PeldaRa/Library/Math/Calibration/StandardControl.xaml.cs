/*
 * Calibration settings page whose code here only loads its XAML content and adds nothing to
 * CalibrationUIBase.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa.Library.Math.Calibration {
    /// <summary>
    /// Interaction logic for StandardControl.xaml
    /// </summary>
    public partial class StandardControl : CalibrationUIBase {
        public StandardControl() {
            InitializeComponent();
        }
    }
}
