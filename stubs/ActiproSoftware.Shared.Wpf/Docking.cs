// Stand-in for the Actipro docking controls: the dock site lays out plain tab controls, docking windows are tabs, a floated window opens in its own Window.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ActiproSoftware.Windows.Controls.Docking
{
    public class DockingWindowEventArgs : RoutedEventArgs
    {
        public DockingWindowEventArgs(DockingWindow window) : base(null, window) { Window = window; }
        public DockingWindow Window { get; private set; }
    }

    public class DockingWindowStateChangedEventArgs : DockingWindowEventArgs
    {
        public DockingWindowStateChangedEventArgs(DockingWindow window) : base(window) { }
    }

    public class DockingWindowContextMenuEventArgs : DockingWindowEventArgs
    {
        public DockingWindowContextMenuEventArgs(DockingWindow window) : base(window) { }
    }

    /// <summary>Root of the docking layout: its content holds the containers, and it reports what happens to its windows.</summary>
    public class DockSite : ContentControl
    {
        readonly List<DocumentWindow> documentWindows = new List<DocumentWindow>();

        /// <summary>
        /// This is only stored. A floated Window here is never maximised on a double-click, whereas
        /// Actipro's raft is when this is true.
        /// </summary>
        public bool AreRaftingWindowsMaximizedOnDoubleClick { get; set; }
        public DockingWindow ActiveWindow { get; private set; }

        public List<DocumentWindow> DocumentWindows { get { return documentWindows.ToList(); } }
        /// <summary>
        /// Lists only tool windows found below the dock site in the logical tree. Closed ones and
        /// ones floated into their own Window are left out, whereas Actipro's list keeps every tool
        /// window registered with the dock site.
        /// </summary>
        public List<ToolWindow> ToolWindows { get { return Descendants(this).OfType<ToolWindow>().ToList(); } }

        public event EventHandler<DockingWindowEventArgs> WindowActivated;
        public event EventHandler<DockingWindowEventArgs> WindowDeactivated;
        public event EventHandler<DockingWindowEventArgs> WindowOpening;
        public event EventHandler<DockingWindowEventArgs> WindowOpened;
        public event EventHandler<DockingWindowEventArgs> WindowClosing;
        public event EventHandler<DockingWindowEventArgs> WindowClosed;
        public event EventHandler<DockingWindowStateChangedEventArgs> WindowStateChanged;
        public event EventHandler<DockingWindowContextMenuEventArgs> WindowContextMenu;
        // Windows are not dragged in this stand-in, so these never fire.
        public event RoutedEventHandler WindowDragging { add { } remove { } }
        public event RoutedEventHandler WindowDragged { add { } remove { } }

        internal static IEnumerable<DependencyObject> Descendants(DependencyObject parent)
        {
            foreach (var child in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                    yield return descendant;
            }
        }

        internal void Opening(DockingWindow window)
        {
            WindowOpening?.Invoke(this, new DockingWindowEventArgs(window));
            if (window is DocumentWindow document && !documentWindows.Contains(document))
                documentWindows.Add(document);
        }

        internal void Opened(DockingWindow window) { WindowOpened?.Invoke(this, new DockingWindowEventArgs(window)); }

        internal void ContextMenuShown(DockingWindow window) { WindowContextMenu?.Invoke(this, new DockingWindowContextMenuEventArgs(window)); }

        internal void Floated(DockingWindow window) { WindowStateChanged?.Invoke(this, new DockingWindowStateChangedEventArgs(window)); }

        internal void Activate(DockingWindow window)
        {
            if (ActiveWindow == window)
                return;
            var previous = ActiveWindow;
            ActiveWindow = window;
            if (previous != null)
                WindowDeactivated?.Invoke(this, new DockingWindowEventArgs(previous));
            WindowActivated?.Invoke(this, new DockingWindowEventArgs(window));
        }

        internal void Closing(DockingWindow window) { WindowClosing?.Invoke(this, new DockingWindowEventArgs(window)); }

        internal void Closed(DockingWindow window)
        {
            if (window is DocumentWindow document)
                documentWindows.Remove(document);
            if (ActiveWindow == window)
                ActiveWindow = null;
            WindowClosed?.Invoke(this, new DockingWindowEventArgs(window));
        }
    }

    /// <summary>Lays out its children side by side (Horizontal) or one above the other (Vertical), in equal shares.</summary>
    public class SplitContainer : UniformGrid
    {
        /// <summary>
        /// No splitter is placed between the children, so the user cannot resize them, unlike the
        /// Actipro split container.
        /// </summary>
        public SplitContainer() { Rows = 1; }

        public Orientation Orientation
        {
            get { return Columns == 1 ? Orientation.Vertical : Orientation.Horizontal; }
            set { Rows = value == Orientation.Horizontal ? 1 : 0; Columns = value == Orientation.Vertical ? 1 : 0; }
        }
    }

    public class ToolWindowContainer : TabControl { }
    public class TabbedMdiContainer : TabControl { }
    public class TabbedMdiHost : ContentControl { }
    public class Workspace : ContentControl { }

    /// <summary>A pane of the dock site, shown as a tab: Title is its tab header.</summary>
    public abstract class DockingWindow : TabItem
    {
        DockSite dockSite;
        readonly MenuItem closeItem = new MenuItem { Header = "Close" };

        protected DockingWindow() : this(null) { }

        protected DockingWindow(DockSite dockSite)
        {
            this.dockSite = dockSite;
            closeItem.Click += (s, e) => Close();
            ContextMenu = new ContextMenu { Items = { closeItem } };
        }

        public string Title
        {
            get { return Header as string; }
            set { Header = value; }
        }

        public bool? CanRaft { get; set; }
        public bool? CanClose { get; set; }

        public DockSite DockSite
        {
            get
            {
                for (DependencyObject parent = this; dockSite == null && parent != null; parent = LogicalTreeHelper.GetParent(parent))
                    dockSite = parent as DockSite;
                return dockSite;
            }
        }

        public bool IsOpen { get { return Host != null; } }

        ItemsControl Host { get { return ItemsControl.ItemsControlFromItemContainer(this); } }

        public void Activate() { Activate(true); }

        public void Activate(bool focus)
        {
            if (!IsOpen)
                Open(DockSite == null ? null : Descendants<TabbedMdiContainer>(DockSite).FirstOrDefault() ?? (ItemsControl)Descendants<ToolWindowContainer>(DockSite).FirstOrDefault(), false);
            IsSelected = true;
            if (focus)
                Focus();
            DockSite?.Activate(this);
        }

        public void Float() { Float(null, null); }
        public void Float(Size size) { Float(null, size); }
        public void Float(Point location) { Float(location, null); }
        public void Float(Point location, Size size) { Float((Point?)location, size); }

        /// <summary>Moves the window into a tab control in a window of its own.</summary>
        void Float(Point? location, Size? size)
        {
            bool moving = IsOpen;
            Detach();
            var tabs = new TabControl();
            var raft = new Window { Title = Title, Content = tabs, Owner = DockSite == null ? null : Window.GetWindow(DockSite), ShowInTaskbar = false };
            if (size.HasValue) { raft.Width = size.Value.Width; raft.Height = size.Value.Height; } else raft.SizeToContent = SizeToContent.WidthAndHeight;
            if (location.HasValue) { raft.WindowStartupLocation = WindowStartupLocation.Manual; raft.Left = location.Value.X; raft.Top = location.Value.Y; }
            raft.Closed += (s, e) => { if (Host == tabs) Close(); };
            Open(tabs, moving);
            DockSite?.Floated(this);
            raft.Show();
            DockSite?.Activate(this);
        }

        void Open(ItemsControl host, bool moving)
        {
            if (!moving)
                DockSite?.Opening(this);
            host?.Items.Add(this);
            if (!moving)
                DockSite?.Opened(this);
        }

        void Detach()
        {
            var host = Host;
            if (host == null)
                return;
            host.Items.Remove(this);
            if (host.Parent is Window raft && raft.IsVisible)
                raft.Close();
        }

        public void Close()
        {
            DockSite?.Closing(this);
            Detach();
            DockSite?.Closed(this);
        }

        /// <summary>The tab's context menu offers Close when the window can be closed.</summary>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            closeItem.IsEnabled = CanClose != false;
            DockSite?.ContextMenuShown(this);
            base.OnContextMenuOpening(e);
        }

        protected override void OnSelected(RoutedEventArgs e)
        {
            base.OnSelected(e);
            DockSite?.Activate(this);
        }

        static IEnumerable<T> Descendants<T>(DockSite site) { return DockSite.Descendants(site).OfType<T>(); }
    }

    public class ToolWindow : DockingWindow
    {
        public ToolWindow() { }
    }

    public class DocumentWindow : DockingWindow
    {
        public DocumentWindow(DockSite dockSite) : base(dockSite) { }
    }
}
