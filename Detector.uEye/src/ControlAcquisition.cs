/*
 * Builds in code a window with a camera list, Start and Stop buttons and an image. Start readies
 * the chosen detector and starts a 100 ms timer that shows a new image each tick; Stop, also run
 * on closing, halts the timer and aborts the detector.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Detector
{
    /// <summary>
    /// The "IDS Imaging" window: pick a camera, show its live image.
    /// </summary>
    public class ControlAcquisition : Window
    {
        private readonly ComboBox ctrlDetector = new ComboBox() { MinWidth = 200 };
        private readonly Image ctrlImage = new Image();
        private readonly DispatcherTimer timer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(100) };
        /// <summary>
        /// Set by Start; the tick and Stop read it only while the timer runs.
        /// </summary>
        private Detector detector = null;

        public ControlAcquisition()
        {
            Title = "IDS Imaging";
            Width = 800;
            Height = 600;
            Button start = new Button() { Content = "Start", Margin = new Thickness(4, 0, 0, 0) };
            Button stop = new Button() { Content = "Stop", Margin = new Thickness(4, 0, 0, 0) };
            start.Click += (s, e) => Start();
            stop.Click += (s, e) => Stop();
            StackPanel bar = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(4) };
            bar.Children.Add(ctrlDetector);
            bar.Children.Add(start);
            bar.Children.Add(stop);
            DockPanel.SetDock(bar, Dock.Top);
            DockPanel panel = new DockPanel();
            panel.Children.Add(bar);
            panel.Children.Add(ctrlImage);
            Content = panel;

            // With no driver the list has no items, so SelectedItem stays null and Start does
            // nothing.
            if (Global.Driver != null)
                ctrlDetector.ItemsSource = Global.Driver.Detectors;
            ctrlDetector.SelectedIndex = 0;
            timer.Tick += (s, e) => ctrlImage.Source = detector.AcquireImage();
            Closed += (s, e) => Stop();
        }

        private void Start()
        {
            // Aborts any running detector before the new choice replaces it.
            Stop();
            detector = ctrlDetector.SelectedItem as Detector;
            if (detector == null || (!detector.IsOpen && !detector.Open()) || !detector.SetupAcquisition())
                return;
            timer.Start();
        }

        private void Stop()
        {
            // The timer runs only after a successful setup, so Abort is never called twice or
            // without one.
            if (!timer.IsEnabled) return;
            timer.Stop();
            detector.Abort();
        }
    }
}
