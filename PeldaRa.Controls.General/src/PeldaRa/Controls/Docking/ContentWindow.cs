/*
 * Document window for a docking site that hosts a given control either floating or as a document,
 * and turns its Loaded and Unloaded events into overridable Opened and Closing hooks. The two
 * static helpers create the window, enable rafting, set title and content, then place and activate
 * it. Both return null without creating anything when the control is null. RemoveContent detaches
 * the hosted control from the window's logical tree.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using System.Drawing;

using ActiproSoftware;
using ActiproSoftware.Ribbon;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Input;
using ActiproSoftware.Windows.Data;
using ActiproSoftware.Windows.Themes;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Ribbon;

namespace PeldaRa.Controls.Docking
{
    public class ContentWindow : DocumentWindow
    {
        public ContentWindow(DockSite dockSite) : base(dockSite) 
        {
            this.Loaded += new RoutedEventHandler(OnLoaded);
            this.Unloaded += new RoutedEventHandler(OnUnloaded);
        }

        public static ContentWindow OpenControlFloating(
            DockSite dockSite,
            String title,
            System.Windows.Controls.Control control,
            System.Windows.Size? size = null, 
            System.Windows.Point? position= null)
        {
            if (control == null)
                return (null);
            var contentWindow = new ContentWindow(dockSite);
            contentWindow.CanRaft = true;
            contentWindow.Title = title;
            contentWindow.Content = control;

            // Picks the Float overload from the optional arguments given: neither uses default
            // placement, size alone keeps the default position, position alone keeps the default
            // size, and both pass position then size.
            if (size == null && position == null)
            {
                contentWindow.Float();
            }
            else if (size != null && position == null)
                contentWindow.Float((System.Windows.Size)size);
            else if (size == null && position != null)
                contentWindow.Float((System.Windows.Point)position);
            else if (size != null && position != null)
                contentWindow.Float((System.Windows.Point)position, (System.Windows.Size)size);
            
            // Any exception from activation is discarded, and the floating window is still
            // returned.
            try
            {
                contentWindow.Activate();
            }
            catch (Exception)
            { }
            return(contentWindow);
        }

        public static ContentWindow OpenControlAsDocument(
            DockSite dockSite,
            String title,
            System.Windows.Controls.Control control)
        {
            if (control == null)
                return (null);

            var contentWindow = new ContentWindow(dockSite);
            contentWindow.CanRaft = true;
            contentWindow.Title = title;
            contentWindow.Content = control;
            // Unlike the floating helper, this call is not guarded, so an activation failure
            // reaches the caller and no window is returned.
            contentWindow.Activate();

            return (contentWindow);
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            Opened();
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Closing();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        public void RemoveContent()
        {
            if (Content != null)
            {
                RemoveLogicalChild(Content);
                Content = null;
            }
        }

        // Virtual functions
        public virtual void Opened()
        { }
        /// <summary>
        /// Runs from the Unloaded handler; WPF can raise Loaded and Unloaded more than once, for
        /// example when an element is moved between containers, so overrides of Opened and Closing
        /// may run repeatedly.
        /// </summary>
        public virtual void Closing()
        { }
        public virtual void Activated()
        { }
        public virtual void Deactivated()
        { }

    }
}
