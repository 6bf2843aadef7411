using System;
using System.Windows;
using System.Windows.Threading;

namespace PeldaRa
{
    /// <summary>
    /// Lets the user interface redraw and handle its input while a long job runs on its thread.
    /// </summary>
    public static class BackgroundThreadingSolution
    {
        /// <summary>
        /// Runs the dispatcher until every queued operation down to Background priority is done.
        /// </summary>
        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Redraws the element now.
        /// </summary>
        public static void Refresh(this UIElement element)
        {
            element.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { }));
        }
    }
}
