/*
 * Edits a named postprocessing setup, which is an ordered list of postprocessing functions, each
 * with its own parameters. On load the window fills the list from the given setup, or starts empty
 * when none is given. It also builds an add menu from the plug-ins available online and wires
 * drag-and-drop reordering. Selecting a list item builds one editor per online parameter in
 * ctrlSettings, each tagged with its Param. The "ok" toolbar action reads those editors back into
 * the parameters, and "save" copies the list order into the setup, writes all setups and closes
 * the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;

namespace PeldaRa
{
    // Interaction logic for WindowPostprocessingSetup.xaml.
    public partial class WindowPostprocessingSetup : PeldaRa.Controls.General.Windows.Window
    {
        /// <summary>
        /// The setup being edited; it stays null in create mode until "save" makes one.
        /// </summary>
        private Library.PlugInSystem.PostprocessingSetup Setup = null;
        /// <summary>
        /// The function whose parameters are shown in ctrlSettings, and the only one "ok" writes
        /// into. It is null when nothing is selected or the selected item carries no
        /// PostprocessingFunction.
        /// </summary>
        private Library.PlugInSystem.PostprocessingFunction Function = null;

        /// <summary>
        /// True when the window was opened without a setup, so "save" must create and register one.
        /// </summary>
        private bool IsNewItem = false;

        public WindowPostprocessingSetup(Library.PlugInSystem.PostprocessingSetup setup)
            : base()
        {
            InitializeComponent();
            this.Setup = setup;
            this.Loaded += new RoutedEventHandler(WindowPostprocessingSetup_Loaded);
        }

        void WindowPostprocessingSetup_Loaded(object sender, RoutedEventArgs e)
        {
            // A null setup means create mode with an empty name and an empty list.
            if (this.Setup == null)
            {
                this.Title = "Postprocessing-Setup (New)";
                this.IsNewItem = true;
                ctrlSettingsName.Text = "";
            }
            else
            {
                this.Title = "Postprocessing-Setup (Edit)";
                this.IsNewItem = false;
                ctrlSettingsName.Text = Setup.Name;
                listSetups.Items.Clear();

                foreach (Library.PlugInSystem.PostprocessingFunction  function in this.Setup.Functions)
                {
                    ListViewItem item = new ListViewItem();

                    // Only the last dot-separated part of the stored name is shown, so a name
                    // "A.B.Gain" reads "Gain". The full name stays on the function kept in Tag.
                    string[] spl = function.Name.Split('.');

                    item.Content = spl[spl.Length-1];
                    // Selection, drop and "save" all read the function back from this Tag. Items
                    // without it get no editors, are not reordered by a drop and are left out when
                    // saving.
                    item.Tag = function;
                    item.Height = 20;

                    listSetups.Items.Add(item);
                }
            }

            // A fresh menu is built on each load, with one button for each plug-in whose
            // IsOnlineAvailable is true. Each button carries its plug-in in Tag for
            // btnAddItem_Click.
            this.btnAddItem.PopupMenu = new ContextMenu();
            this.btnAddItem.PopupMenu.Items.Clear();

            foreach (Library.PlugInSystem.PostprocessingBase postprocessing in Library.PlugInSystem.Postprocessing.PlugIns)
            {
                if (postprocessing.IsOnlineAvailable)
                {
                    Controls.General.ButtonAdvanced btn = new Controls.General.ButtonAdvanced();
                    btn.Text = postprocessing.Name;
                    btn.ImageSource = postprocessing.Icon.Source;
                    btn.Tag = postprocessing;
                    btn.Click += new RoutedEventHandler(btnAddItem_Click);

                    this.btnAddItem.PopupMenu.Items.Add(btn);
                }
            }

            this.listSetups.DragDropEffect = DragDropEffects.Move;
            this.listSetups.SelectionChanged += new SelectionChangedEventHandler(listSetups_SelectionChanged);
            this.listSetups.eDragEnter += (s, dragDropEventArgs) =>
            {
                // Dropping an item onto itself is shown as not allowed.
                if (dragDropEventArgs.source == dragDropEventArgs.destination)
                    dragDropEventArgs.Effects = DragDropEffects.None;
            };
            this.listSetups.eDrop += (s, dragDropEventArgs) =>
            {  
                // Reordering happens only when both items hold a PostprocessingFunction. Others,
                // such as a tag-less placeholder, stay where they are.
                if (dragDropEventArgs.source.Tag == null || dragDropEventArgs.destination.Tag == null)
                    return;

                Library.PlugInSystem.PostprocessingFunction source = dragDropEventArgs.source.Tag as Library.PlugInSystem.PostprocessingFunction;
                Library.PlugInSystem.PostprocessingFunction destination = dragDropEventArgs.destination.Tag as Library.PlugInSystem.PostprocessingFunction;

                if (source != null && destination != null)
                {
                    ListViewItem item = dragDropEventArgs.source;
                    this.listSetups.Items.Remove(item);
                    // The destination index is looked up after the source is removed, so the moved
                    // item lands just before the destination. With A,B,C,D, dropping A on C gives
                    // B,A,C,D, and dropping D on B gives A,D,B,C.
                    int index = this.listSetups.Items.IndexOf(dragDropEventArgs.destination);

                    this.listSetups.Items.Insert(index, item);

                }
            };

            this.ctrlSettingsName.Focus();
        }

        void btnAddItem_Click(object sender, RoutedEventArgs e)
        {
            // The popup is closed first, so the menu goes away even when the clicked entry carries
            // no plug-in.
            this.btnAddItem.IsPopupOpen = false;

            Library.PlugInSystem.PostprocessingBase plugin = (sender as Control).Tag as Library.PlugInSystem.PostprocessingBase;
            if (plugin == null)
                return;

            // The new function takes the plug-in's CompleteName, which the load code later
            // shortens to its last dot-separated part. It also takes the plug-in's Parameters
            // object as its settings.
            Library.PlugInSystem.PostprocessingFunction item = new Library.PlugInSystem.PostprocessingFunction();
            item.Name = plugin.CompleteName;
            item.Settings = plugin.Parameters;

            ListViewItem it = new ListViewItem();
            it.Content = plugin.Name;
            it.Tag = item;

            listSetups.Items.Add(it);
            // Selecting the new item raises SelectionChanged, so its parameter editors appear at
            // once.
            listSetups.SelectedItem = it;
        }

        void listSetups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The panel is rebuilt on every selection change. Editors of the previous function are
            // discarded without being written back, because only "ok" stores their values.
            this.ctrlSettings.Children.Clear();

            ListViewItem li = this.listSetups.SelectedItem as ListViewItem;
            if (li == null)
            {
                Function = null;
                return;
            }

            Library.PlugInSystem.PostprocessingFunction function = li.Tag as Library.PlugInSystem.PostprocessingFunction;
            this.Function = function;

            if (function == null)
                return;

            StackPanel panel = new StackPanel();

            // Each editor's outermost element gets the Param in Tag. Panel-based editors put the
            // label at index 0 and the value control at index 1, and the "ok" branch of
            // ToolBarButton_Click depends on both rules. Parameters whose IsOnlineAvailable is
            // false, and types without a case, get no editor.
            foreach (Library.PlugInSystem.Parameters.Param param in function.Settings.Parameters)
            {
                if (!param.IsOnlineAvailable)
                    continue;

                switch (param.Type)
                {
                    case Library.PlugInSystem.Parameters.ParamTypes.ppBool:

                        CheckBox checkbox = new CheckBox();
                        checkbox.HorizontalContentAlignment = HorizontalAlignment.Left;
                        checkbox.Content = param.Name;
                        checkbox.IsChecked = (bool)param.GetValue();
                        checkbox.Tag = param;

                        this.ctrlSettings.Children.Add(checkbox);

                        break;

                    case Library.PlugInSystem.Parameters.ParamTypes.ppDouble:
                    case Library.PlugInSystem.Parameters.ParamTypes.ppFloat:
                        panel = new StackPanel();
                        panel.Orientation = Orientation.Horizontal;
                        panel.Children.Add(new TextBlock() { Text = param.Name, Width = 120 });
                        panel.Children.Add(new DoubleEditBox() { Value = (double)param.GetValue(), Tag = param });
                        panel.Tag = param;
                        this.ctrlSettings.Children.Add(panel);
                        break;

                    case Library.PlugInSystem.Parameters.ParamTypes.ppInt:
                        panel = new StackPanel();
                        panel.Orientation = Orientation.Horizontal;
                        panel.Children.Add(new TextBlock() { Text = param.Name, Width = 120 });
                        panel.Children.Add(new IntegerEditBox() { Value = (int)param.GetValue(), Tag = param });
                        panel.Tag = param;
                        this.ctrlSettings.Children.Add(panel);
                        break;

                    case Library.PlugInSystem.Parameters.ParamTypes.ppString:
                        panel = new StackPanel();
                        panel.Orientation = Orientation.Horizontal;
                        panel.ToolTip = param.Description;

                        TextBlock block = new TextBlock();
                        block.Width = 120;
                        block.Text = param.Name;
                        panel.Children.Add(block);

                        TextBox textBox = new TextBox();
                        textBox.Width = 120;
                        textBox.Text = (string)param.GetValue();
                        panel.Children.Add(textBox);

                        panel.Tag = param;

                        this.ctrlSettings.Children.Add(panel);

                        break;

                    case Library.PlugInSystem.Parameters.ParamTypes.ppFilename:

                        // The filename editor adds a browse button after the text box, at index 2,
                        // so the text box stays at index 1 where "ok" reads it.
                        StackPanel panelFilename = new StackPanel();
                        panelFilename.Orientation = Orientation.Horizontal;
                        panelFilename.ToolTip = param.Description;

                        TextBlock blockFilename = new TextBlock();
                        blockFilename.Width = 120;
                        blockFilename.Text = param.Name;
                        panelFilename.Children.Add(blockFilename);

                        TextBox textBoxFilename = new TextBox();
                        textBoxFilename.Width = 200;
                        textBoxFilename.Text = param.Value;
                        panelFilename.Children.Add(textBoxFilename);

                        Button buttonFilename = new Button();
                        buttonFilename.Content = PeldaRa.Resources.Images.File.Open;
                        buttonFilename.Click += (object obj, RoutedEventArgs args) =>
                        {
                            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();

                            string description = "";
                            string extensions = "Supported Files|";

                            // With no registered file-import plug-ins, the dialog offers only all
                            // files.
                            if (Library.PlugInSystem.PlugIns.PlugInsRegisteredFileImport.Count < 1)
                            {
                                dialog.Filter = "All Files|*.*";
                                if ((bool)dialog.ShowDialog())
                                    textBoxFilename.Text = dialog.FileName;
                                return;
                            }

                            // Builds one filter pair per import plug-in, plus a combined first
                            // entry. With plug-ins "Text"/"txt" and "CSV"/"csv", the filter
                            // becomes "Supported Files|*.txt;*.csv|Text|*.txt|CSV|*.csv|All
                            // Files|*.*".
                            foreach (Library.PlugInSystem.RegisteredPlugIn_FileImport plugin in Library.PlugInSystem.PlugIns.PlugInsRegisteredFileImport)
                            {
                                if (description != "")
                                    description += "|";

                                description += plugin.Description;
                                description += "|";
                                description += "*." + plugin.Extension;

                                extensions += "*.";
                                extensions += plugin.Extension;
                                extensions += ";";
                            }

                            // Drops the separator left after the last extension.
                            if (extensions.EndsWith(";"))
                                extensions = extensions.Remove(extensions.Length - 1, 1);

                            dialog.Filter = extensions + "|" + description + "|All Files|*.*";

                            // A true result means a file was chosen. Its path goes into the text
                            // box and reaches the parameter only through "ok".
                            if ((bool)dialog.ShowDialog())
                            {
                                textBoxFilename.Text = dialog.FileName;
                            }
                        };
                        panelFilename.Children.Add(buttonFilename);

                        panelFilename.Tag = param;

                        this.ctrlSettings.Children.Add(panelFilename);

                        break;

                    default:
                        break;
                }

            }
        }

        private void ToolBarButton_Click(object sender, RoutedEventArgs e)
        {
            Control control = sender as Control;

            if (control == null)
                return;

            // Toolbar buttons are told apart by the string in their Tag.
            switch ((string)control.Tag)
            {
                case "add":
                    // This placeholder has no Tag, so it shows no editors, a drop does not move
                    // it, and "save" leaves it out.
                    ListViewItem li = new ListViewItem();
                    li.Content = "newItem";
                    listSetups.Items.Add(li);

                    break;

                case "remove":
                    // The editors are cleared first because they belong to the item being removed.
                    this.ctrlSettings.Children.Clear();

                    if (listSetups.SelectedItem != null)
                    {
                        ListViewItem lis = listSetups.SelectedItem as ListViewItem;
                        listSetups.Items.Remove(lis);
                    }

                    break;

                case "ok":
                    {
                        // Nothing is applied when no function is selected.
                        if (this.Function == null)
                            return;

                        // Every child of ctrlSettings must carry a Param in Tag, as the selection
                        // handler sets up. The editor's value is read back according to the
                        // parameter's type and stored with SetValue; a CheckBox passes its bool?
                        // here.
                        foreach (FrameworkElement control2 in ctrlSettings.Children)
                        {
                            Library.PlugInSystem.Parameters.Param function = control2.Tag as Library.PlugInSystem.Parameters.Param;
                            switch (function.Type)
                            {
                                case Library.PlugInSystem.Parameters.ParamTypes.ppBool:
                                    function.SetValue(((CheckBox)control2).IsChecked);
                                    break;

                                case Library.PlugInSystem.Parameters.ParamTypes.ppDouble:
                                case Library.PlugInSystem.Parameters.ParamTypes.ppFloat:
                                    function.SetValue(((DoubleEditBox)((StackPanel)control2).Children[1]).Value);
                                    break;

                                case Library.PlugInSystem.Parameters.ParamTypes.ppInt:
                                    function.SetValue(((IntegerEditBox)((StackPanel)control2).Children[1]).Value);
                                    break;

                                case Library.PlugInSystem.Parameters.ParamTypes.ppString:
                                case Library.PlugInSystem.Parameters.ParamTypes.ppFilename:
                                    {
                                        StackPanel stackPanel = control2 as StackPanel;

                                        TextBox textBoxVariants = (stackPanel.Children[1] as TextBox);
                                     
                                        function.SetValue(textBoxVariants.Text);
                                    }
                                    break;
                            }
                        }
                    }

                    break;

                case "save":

                    // An empty name stops the save, returns focus to the name box and keeps the
                    // window open.
                    if (this.ctrlSettingsName.Text == "")
                    {
                        MessageBox.Show("The setup must have a name to save!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        this.ctrlSettingsName.Focus();
                        return;
                    }



                    // In create mode the new setup is added to the global list before its fields
                    // are filled.
                    if (this.IsNewItem)
                    {
                        this.Setup = new Library.PlugInSystem.PostprocessingSetup();
                        Global.PostprocessingSetups.Add(this.Setup);
                    }
                
                        this.Setup.Name = this.ctrlSettingsName.Text;

                    // Functions are rebuilt from the list, so the saved order is the on-screen
                    // order after any drag-and-drop, and removed items disappear.
                    this.Setup.Functions.Clear();

                    foreach (ListViewItem item in this.listSetups.Items)
                        if (item.Tag is Library.PlugInSystem.PostprocessingFunction)
                            this.Setup.Functions.Add(item.Tag as Library.PlugInSystem.PostprocessingFunction);

                    // Every setup in Global.PostprocessingSetups is written, not only this one.
                    // Editor values not yet applied with "ok" are not read by this branch.
                    Library.PlugInSystem.PostprocessingSetups.Save(Global.PostprocessingSetups);


                    this.Close();
                    break;

                default:
                    break;
            }
        }
    }
}
