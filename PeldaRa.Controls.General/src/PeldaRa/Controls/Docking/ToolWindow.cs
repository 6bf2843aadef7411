/*
 * Tool window for the docking library that calls the overridable Opened hook on Loaded and Closing
 * on Unloaded. Its RemoveContent clears the hosted content after removing it from the window's
 * logical children, mirroring the content window but without activation hooks.
 */
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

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
    public class ToolWindow : ActiproSoftware.Windows.Controls.Docking.ToolWindow
    {
        public ToolWindow() 
        {
            this.Loaded += new RoutedEventHandler(OnLoaded);
            this.Unloaded += new RoutedEventHandler(OnUnloaded);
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
            // With no content the call does nothing, so repeated calls are harmless.
            if (Content != null)
            {
                RemoveLogicalChild(Content);
                Content = null;
            }
        }

        // Virtual functions
        public virtual void Opened()
        { }
        public virtual void Closing()
        { }      
    }
}
