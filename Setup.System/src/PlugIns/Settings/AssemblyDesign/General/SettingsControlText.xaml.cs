/*
 * Edits the text and the text and background colour names of a GeneralObject. The constructor
 * fills both colour lists with one entry per public property of System.Windows.Media.Brushes. Each
 * entry shows a colour swatch and the colour's name, and keeps the name in Tag. Initialize selects
 * the entries whose Tag equals the object's stored names. Accepting writes the text and both Tag
 * strings back and flags the design as changed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Designer.Objects;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.General
{
  /// <summary>
  /// Interaktionslogik für SettingsControlText.xaml
  /// </summary>
  public partial class SettingsControlText : UserControl
  {
    private GeneralObject generalObject = null;

    public SettingsControlText()
    {
      InitializeComponent();

      // Removes any items declared in XAML, so the lists hold only the generated colour entries.
      comboTextColor.Items.Clear();
      comboBackColor.Items.Clear();

      Type d = typeof(System.Windows.Media.Brushes);
      // The named brush properties, such as Red or AliceBlue, whose names BrushConverter can parse
      // back into brushes.
      System.Reflection.PropertyInfo[] colors = d.GetProperties();

      var converter = new System.Windows.Media.BrushConverter();

      foreach (System.Reflection.PropertyInfo prop in colors)
      {
        ComboBoxItem item = new ComboBoxItem();

        StackPanel panel = new StackPanel();
        panel.Orientation = Orientation.Horizontal;
        Label label = new Label();
        label.Width = 20;
        // For example, "Red" converts to a solid red brush that fills the 20-unit swatch.
        label.Background = converter.ConvertFromString(prop.Name) as System.Windows.Media.Brush;
        TextBlock text = new TextBlock();
        text.Text = prop.Name;
        panel.Children.Add(label);
        panel.Children.Add(text);

        item.Content = panel;
        item.Tag = prop.Name;
        comboTextColor.Items.Add(item);

        // Each list needs its own item and panel, because a WPF element can have only one parent.
        item = new ComboBoxItem();

        panel = new StackPanel();
        panel.Orientation = Orientation.Horizontal;
        label = new Label();
        label.Width = 20;
        label.Background = converter.ConvertFromString(prop.Name) as System.Windows.Media.Brush;
        text = new TextBlock();
        text.Text = prop.Name;
        panel.Children.Add(label);
        panel.Children.Add(text);

        item.Content = panel;
        item.Tag = prop.Name;
        comboBackColor.Items.Add(item);
      }
    }

    public void Initialize(Designer.DesignerItem designerItem)
    {
      generalObject = designerItem as GeneralObject;
      if (generalObject != null)
      {
        ctrlTextBox.Text = generalObject.Text;
        foreach (ComboBoxItem item in comboTextColor.Items)
        {
          // The comparison is exact and case-sensitive, so a stored "red" would not match "Red"
          // and no entry would be selected.
          if ((string)item.Tag == generalObject.ForeColor)
          {
            comboTextColor.SelectedItem = item;
            break;
          }
        }
        foreach (ComboBoxItem item in comboBackColor.Items)
        {
          if ((string)item.Tag == generalObject.BackColor)
          {
            comboBackColor.SelectedItem = item;
            break;
          }
        }
        // Puts the cursor in the text box so the user can type at once.
        ctrlTextBox.Focus();
      }
    }

    private void OnAcceptChanges(object sender, RoutedEventArgs e)
    {
      if (generalObject != null)
      {
        generalObject.Text = ctrlTextBox.Text;
        // Both lists need a selection here. If Initialize matched no Tag and the user picked none,
        // SelectedItem is null and reading Tag throws.
        generalObject.ForeColor = (string)((ComboBoxItem)comboTextColor.SelectedItem).Tag;
        generalObject.BackColor = (string)((ComboBoxItem)comboBackColor.SelectedItem).Tag;
        Global.AssemblyDesign.mainControl.IsChanged = true;
      }
    }
  }
}
