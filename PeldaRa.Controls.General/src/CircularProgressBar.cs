/*
 * Shows a busy indicator: a steel-blue dashed ring, 40 units across, turning once a second without
 * end, above a centred caption that the Text property reads and writes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace PeldaRa.Controls.General
{
    /// <summary>
    /// Busy indicator of the busy window: a turning dashed circle with a text beneath it.
    /// </summary>
    public class CircularProgressBar : UserControl
    {
        readonly System.Windows.Controls.TextBlock text = new System.Windows.Controls.TextBlock { HorizontalAlignment = HorizontalAlignment.Center };

        public CircularProgressBar()
        {
            RotateTransform rotate = new RotateTransform();
            // The origin 0.5, 0.5 makes the ring turn about its centre instead of its top-left
            // corner. The dash values scale with the stroke thickness of 4, so the ring shows
            // 16-unit dashes and 8-unit gaps, which makes the turning visible.
            Ellipse circle = new Ellipse { Width = 40, Height = 40, StrokeThickness = 4, Stroke = Brushes.SteelBlue, StrokeDashArray = new DoubleCollection { 4, 2 }, RenderTransformOrigin = new Point(0.5, 0.5), RenderTransform = rotate };
            // The animation runs on the ring's own transform, so it starts here in the constructor
            // and repeats from 0 to 360 degrees each second.
            rotate.BeginAnimation(RotateTransform.AngleProperty, new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1))) { RepeatBehavior = RepeatBehavior.Forever });
            System.Windows.Controls.StackPanel panel = new System.Windows.Controls.StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(circle);
            panel.Children.Add(text);
            Content = panel;
        }

        /// <summary>
        /// The caption lives only in the TextBlock, so setting Text shows it at once beneath the
        /// ring.
        /// </summary>
        public string Text
        {
            get { return text.Text; }
            set { text.Text = value; }
        }
    }
}
