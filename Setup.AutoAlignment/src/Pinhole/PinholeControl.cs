using System.Windows.Controls;

namespace Setup.AutoAlignment.Pinhole
{
    /// <summary>
    /// Panel to turn the pinhole wheel (Global.ThorlabsPinhole) to one of its 16 positions.
    /// </summary>
    public class PinholeControl : UserControl
    {
        public PinholeControl()
        {
            ComboBox positions = new ComboBox { Margin = new System.Windows.Thickness(4) };
            for (int i = 1; i <= 16; i++)
                positions.Items.Add(i);
            positions.SelectionChanged += (s, e) => Global.ThorlabsPinhole.MoveTo((int)positions.SelectedItem);
            Content = positions;
        }
    }
}
