/*
 * Event data that hands a WPF DrawingContext to render handlers through a public field set by the
 * constructor.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace PeldaRa.Library
{
    public class RenderEventArgs : EventArgs
    {
        public DrawingContext DrawingContext;

        public RenderEventArgs(DrawingContext drawingContext)
        {
            DrawingContext = drawingContext;
        }
    }
}
